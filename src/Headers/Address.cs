/*
 * Models parsed RFC 822 addresses, either a single mailbox or a named group of mailboxes, and
 * provides the hand-written tokenizer that builds them from header text. Parser keeps one cursor
 * (charIndex) over the input string. Every Read, Peek and Expect method advances it, and most
 * first skip whitespace and parenthesised comments, so calls must follow the order the grammar
 * expects. AddressParser.ParseAddress reads a phrase, then peeks one character to choose between a
 * group, a bracketed or bare mailbox, or a separator. The same cursor also serves the
 * ";name=value" parameter reader and the date reader used by other headers.
 */
using System.Text.RegularExpressions;
using System.Collections;
using ixletor.MessageView.Headers.Params;

namespace ixletor.MessageView.Headers
{
	/// <summary>
	/// Represents a RFC822 address of either a recipient or an originator of a MimeMessageRFC822. An address can
	/// either be a Group address or a simple Mailbox address.
	/// </summary>
	[System.Serializable]
	public abstract class Address
	{
		/// <summary>
		/// Mailbox may overwrite this after base construction with a decoded display name.
		/// </summary>
		internal string displayValue;

		/// <summary>
		/// A null display is stored as empty, so Display and ToString return an empty string rather
		/// than null when constructed this way.
		/// </summary>
		internal Address(string display)
		{
			if (display == null)
			{
				this.displayValue = string.Empty;
			}
			else
			{
				this.displayValue = display;
			}
		}

		/// <summary>
		/// Returns the display representation of an address if one is available. The display representation
		/// is useful for showing in a GUI element, like in a message view, where the user usually would 
		/// rather identify a mailbox address with first and last names, or maybe a nickname (IE: user@foo.com (John Doe)
		/// or John.Doe@foo.com (John Doe), or John Doe)
		/// </summary>
		public string Display
		{
			get {return this.displayValue;}
		}

		public override string ToString()
		{
			return this.displayValue;
		}
	}

	/// <summary>
	/// Represents an Address that is a group. Such an address has the form "GroupName:user1@host1,user2@host2, ... userN@host>;"
	/// This type of address indicates a group of possibly many other Mailbox addresses.
	/// </summary>
	[System.Serializable]
	public sealed class Group : Address
	{
		private MailboxCollection list;

		/// <summary>
		/// Delegates to the collection overload, which passes the group name to the base so it
		/// becomes Display, and then wraps the parsed array in a MailboxCollection.
		/// </summary>
		internal Group(string groupName, Mailbox[] list) : this(groupName, new MailboxCollection(list))
		{
			this.list = new MailboxCollection(list);
		}

		internal Group(string groupName, MailboxCollection list) : base(groupName)
		{
			this.list = list;
		}

		/// <summary>
		/// Returns the collection of Mailbox addresses that belong to this group. 
		/// The group name is accessed through the Display property.
		/// </summary>
		public MailboxCollection Mailboxes
		{
			get {return list;}
		}

	}

	/// <summary>
	/// Represents an Address that is a single mailbox. Such an address has the form "user@host" or "Display &lt;user@host&gt;".
	/// </summary>
	[System.Serializable]
	public sealed class Mailbox : Address
	{
		private string address;

		/// <summary>
		/// The address doubles as the display value until a display name replaces it; a null
		/// address becomes empty.
		/// </summary>
		internal Mailbox(string address) : base(address)
		{
			this.address = (address == null) ? string.Empty : address;
		}

		/// <summary>
		/// Starts from the address-only constructor, so Display holds the address. A non-empty
		/// display name is decoded with HeaderParser.DecodeMimeWords and then replaces it. An empty
		/// display name leaves Display as the address.
		/// </summary>
		internal Mailbox(string display, string address) : this(address)
		{
			if (display != null && display != string.Empty)
			{
				display = HeaderParser.DecodeMimeWords(display);
			}

			if (display != string.Empty)
			{
				base.displayValue = display;
			}
		}

		/// <summary>
		/// Returns the address of this particular mailbox in the form user@host.
		/// The display representation of this mailbox is available through the Display property.
		/// </summary>
		public string Address
		{
			get {return address;}
		}
	}

	/// <summary>
	/// Represents a collection of Mailbox objects, whether they belong to a Group or from a From:, To:, CC:, or BCC:
	/// Header.
	/// </summary>
	[System.Serializable]
	public sealed class MailboxCollection : AddressCollectionBase
	{
		internal MailboxCollection(Mailbox[] list) : base(list)
		{
		}

		/// <summary>
		/// The cast is unchecked; the constructor only ever receives a Mailbox array, so every
		/// element is a Mailbox.
		/// </summary>
		public Mailbox this[int index]
		{
			get {return (Mailbox)InnerList[index];}
		}
	}

	/// <summary>
	/// Cursor-based tokenizer. currentChar is scratch state that ReadQuoted and SkipWhitespace
	/// overwrite while scanning. At end of input the readers return string.Empty or -1 instead of
	/// throwing; only ExpectChar and ReadUntilAny throw, and only when throwOnFail is set.
	/// </summary>
	internal class Parser
	{
		protected string input;
		protected int currentChar;
		private int charIndex;
		private int inputLength;

		/// <summary>
		/// input must not be null, because its Length is read here.
		/// </summary>
		public Parser(string input)
		{
			this.input = input;
			this.inputLength = input.Length;
		}

		/// <summary>
		/// Unlike PeekChar, this does not skip whitespace or comments. Callers therefore peek first
		/// to place the cursor on the character they then consume.
		/// </summary>
		public int ReadChar()
		{
			if (charIndex < inputLength)
			{
				return input[charIndex++];
			}
			return -1;
		}

		/// <summary>
		/// Skips whitespace and comments, so it moves the cursor even though it consumes no token.
		/// </summary>
		public int PeekChar()
		{
			SkipWhitespace();
			if (charIndex < inputLength)
			{
				return input[charIndex];
			}
			return -1;
		}

		/// <summary>
		/// Reads atoms separated by dots, allowing whitespace and comments around each dot, and
		/// joins them with single dots. For example, "john . doe (x)" gives "john.doe". A trailing
		/// dot with nothing after it is kept, so "a." gives "a.". The recursion depth grows with
		/// the number of dots.
		/// </summary>
		public string ReadDotAtom()
		{
			SkipWhitespace();

			if (charIndex >= inputLength) return string.Empty;

			int sStart = charIndex;
			while (charIndex < inputLength && IsAtomChar(input[charIndex]))	
			{
				charIndex++;
			}
	
			// The atom is empty when the cursor sits on a special character such as '<' or '@'.
			// ReadPhrase relies on this empty result to stop.
			string atom = input.Substring(sStart, charIndex - sStart);
			SkipWhitespace();

			if (PeekChar() == '.')
			{
				charIndex++;
				return atom + '.' + ReadDotAtom();
			}
			else 
			{
				return atom;
			}
		}

		/// <summary>
		/// Uses the wider special set that also stops at '/', '?' and '='. Unlike ReadDotAtom, it
		/// keeps '.' inside the atom and does not skip trailing whitespace.
		/// </summary>
		public string ReadAtom()
		{
			SkipWhitespace();

			if (charIndex >= inputLength) return string.Empty;

			int sStart = charIndex;
			while (charIndex < inputLength && IsAtomCharSimple(input[charIndex]))	
			{
				charIndex++;
			}

			return input.Substring(sStart, charIndex - sStart);
		}

		/// <summary>
		/// Collects words, each either a quoted string or a dot-atom, recursively and joins them
		/// with single spaces. For example, John  "Q" Doe &lt;a@b&gt; gives "John Q Doe" and leaves
		/// the cursor on '&lt;'. The phrase ends at the first empty word, such as at '&lt;', '@',
		/// ':', ',' or end of input, or at an empty quoted string.
		/// </summary>
		public string ReadPhrase()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			SkipWhitespace();
			if (charIndex < inputLength && input[charIndex] == '\"')
			{
				sb.Append(ReadQuotedString());
			}
			else
			{
				sb.Append(ReadDotAtom());
			}

			if (sb.Length > 0) 
			{
				string nextPhrase = ReadPhrase();
				if (nextPhrase.Length > 0)
				{
					return sb.Append(" " + nextPhrase).ToString();
				}
			}

			return sb.ToString();
		}

		public string ReadQuotedString()
		{
			return ReadQuoted('\"');
		}

		public string ReadToken()
		{
			SkipWhitespace();

			if (charIndex >= inputLength) return string.Empty;

			int sStart = charIndex;
			while (charIndex < inputLength && !char.IsWhiteSpace(input[charIndex]))	
			{
				charIndex++;
			}
			return input.Substring(sStart, charIndex - sStart);
		}

		/// <summary>
		/// Expects the cursor on the opening delimiter, which it skips without checking. It scans
		/// to the closing delimiter, stepping over the character after each backslash, then removes
		/// backslash escapes and leaves the cursor just past the closing delimiter. For example,
		/// the quoted text a\"b gives a"b. Without a closing delimiter, the rest of the input is
		/// returned.
		/// </summary>
		public string ReadQuoted(int quote)
		{
			int pos = ++charIndex;
			// An opening delimiter that is the last character yields an empty string.
			if (charIndex >= inputLength) return string.Empty;

			while (charIndex < inputLength) 
			{
				currentChar = input[charIndex];
				if (currentChar == quote) break;
				if (currentChar == '\\')	// escape
				{
					charIndex++;
				}
				charIndex++;
			}
			// A backslash quotes the character after it; one at the very end stays as it is.
			return Regex.Replace(input.Substring(pos, System.Math.Min(charIndex++, inputLength) - pos), @"\\(.)", "$1");
		}

		/// <summary>
		/// Skips forward over any characters until it finds expect, then consumes it. Text before
		/// the expected character is passed over, not rejected. At end of input it throws when
		/// throwOnFail is set and otherwise returns false.
		/// </summary>
		public bool ExpectChar(int expect, bool throwOnFail)
		{
			SkipWhitespace();
			while ((charIndex < inputLength) && (input[charIndex] != expect))
			{
				charIndex++;
			}
			if ((charIndex < inputLength) && (input[charIndex] == expect))
			{
				charIndex++;
				return true;
			}
			else if (throwOnFail)
			{
				throw new System.Exception();
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Works like ExpectChar but stops at the first of several characters and returns the one
		/// it consumed. This lets list loops tell ',' (another item) from a terminator such as ';'
		/// or ':'.
		/// </summary>
		public char ReadUntilAny(bool throwOnFail, params char[] expect)
		{
			SkipWhitespace();
			while ((charIndex < inputLength) && (System.Array.IndexOf(expect, input[charIndex]) == -1))
			{
				charIndex++;
			}
			if ((charIndex < inputLength) && (System.Array.IndexOf(expect, input[charIndex]) > -1))
			{
				return input[charIndex++];
			}
			else if (throwOnFail)
			{
				throw new System.Exception();
			}
			else
			{
				// At the end of the input no expected character follows.
				return '\0';
			}
		}

		/// <summary>
		/// Skips runs of whitespace and parenthesised comments. Comments may nest and may contain
		/// backslash escapes, and the recursion handles any whitespace or further comments that
		/// follow. For example, "  (a (b) c) x" leaves the cursor on x. An unclosed comment runs to
		/// the end of the input.
		/// </summary>
		protected void SkipWhitespace()
		{
			while (charIndex < inputLength && char.IsWhiteSpace(input[charIndex]))
			{
				charIndex++;
			}

			if (charIndex >= inputLength) return;

			if (input[charIndex] == '(')
			{
				int level = 0;
				while (charIndex < inputLength)
				{
					currentChar = input[charIndex];
					if (currentChar == '(')	// descending
					{
						level++;
					}
					else if (currentChar == ')')	// ascending
					{
						level--;
					}
					else if (currentChar == '\\')	// escape
					{
						charIndex++;
					}
					charIndex++;
					if (level == 0)
					{
						break;
					}
				}
				SkipWhitespace();
			}
		}

		/// <summary>
		/// Address atoms exclude the specials, space, tab and characters 0 to 31. '.' counts as
		/// special here so that ReadDotAtom can split on it.
		/// </summary>
		private bool IsAtomChar(int chr)
		{
			return !IsTspecialOrCTL(chr) && !IsSpaceOrTab(chr) && !IsCChar(chr);
		}

		private bool IsAtomCharSimple(int chr)
		{
			return !IsTspecialSimpleOrCTL(chr) && !IsSpaceOrTab(chr) && !IsCChar(chr);
		}

		private bool IsTspecialOrCTL(int chr)
		{
			return (chr == '(' || 
				chr == ')' || 
				chr == '<' || 
				chr == '>' || 
				chr == '[' || 
				chr == ']' || 
				chr == ':' || 
				chr == ';' || 
				chr == '@' || 
				chr == '\\' || 
				chr == ',' || 
				chr == '.' || 
				chr == '"');
		}

		private bool IsTspecialSimpleOrCTL(int chr)
		{
			return (chr == '(' || 
				chr == ')' || 
				chr == '<' || 
				chr == '>' || 
				chr == '@' || 
				chr == ',' || 
				chr == ';' || 
				chr == ':' || 
				chr == '\\' || 
				chr == '"' || 
				chr == '/' || 
				chr == '[' || 
				chr == ']' || 
				chr == '?' || 
				chr == '=');
		}

		/// <summary>
		/// Returns true if an octet is CTL
		/// </summary>
		private bool IsCChar(int chr)
		{
			return (chr >= 0 && chr <= 31);
		}

		private bool IsSpaceOrTab(int chr)
		{
			return (chr == ' ' || chr == '\t');
		}
	}

	/// <summary>
	/// Adds the address grammar on top of Parser. It also provides the parameter and date readers
	/// that other header classes use with the same cursor.
	/// </summary>
	internal class AddressParser : Parser
	{
		public AddressParser(string input) : base(input)
		{
		}
		/// <summary>
		/// Called with the cursor on '['. It returns the text up to ']' without either bracket.
		/// </summary>
		public string ReadDomainLiteral()
		{
			return ReadQuoted(']');
		}

		/// <summary>
		/// Reads comma-separated mailboxes until ';' or end of input. Any parse error ends the list
		/// silently while keeping the mailboxes already read, so a malformed member truncates the
		/// group instead of failing the whole address.
		/// </summary>
		private Mailbox[] ReadGroupList()
		{
			System.Collections.ArrayList results = new System.Collections.ArrayList();
			try
			{
				do 
				{ 
					results.Add(ReadMailbox()); 
				} while (ReadUntilAny(false, ',', ';') == ',');
			}
			catch {}

			return (Mailbox[])results.ToArray(typeof(Mailbox));
		}

		/// <summary>
		/// For "Team: a@b, c@d;" it reads the phrase "Team", sees ':' and returns a Group of two
		/// mailboxes. For "Ann &lt;a@b&gt;" it sees '&lt;'. For "a@b" it reads the phrase "a" and
		/// sees '@'. A leading ',' is consumed and parsing restarts; anything else, including end
		/// of input, throws.
		/// </summary>
		public Address ParseAddress()
		{
			string phrase = ReadPhrase();
			switch (PeekChar())
			{
				case ':':
					ReadChar();
					Mailbox[] list = ReadGroupList();
					return new Group(phrase, list);
				case '<':
				case '@':
					return ReadMailbox(phrase);
				case ',':
					ReadChar();
					return ParseAddress();
				default:
					throw new System.Exception();
			}
		}

		/// <summary>
		/// Consumes the character the caller just peeked. With '&lt;', it skips an optional route,
		/// reads local@domain, requires the closing '&gt;' and keeps the phrase as the display
		/// name. With '@', the phrase was the local part, so the mailbox gets no separate display
		/// name.
		/// </summary>
		private Mailbox ReadMailbox(string phrase)
		{
			switch (ReadChar())
			{
				case '<':
					if (PeekChar() == '@') //expect a route
					{
						ReadRoute();
					}
					string localDomain = ReadAddressSpec();
					ExpectChar('>', true);
					return new Mailbox(phrase, localDomain);
				case '@':
					return new Mailbox(phrase + '@' + ReadDomainOrLiteral());
				default:
					throw new System.Exception();
			}
		}

		private Mailbox ReadMailbox()
		{
			return ReadMailbox(ReadPhrase());
		}

		/// <summary>
		/// Builds local@domain. ExpectChar throws when no '@' follows, which makes the whole
		/// address fail.
		/// </summary>
		private string ReadAddressSpec()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(ReadLocalPart());
			ExpectChar('@', true);
			sb.Append('@' + ReadDomainOrLiteral());
			return sb.ToString();
		}

		private void ReadRoute()
		{
			do 
			{ 
				ReadChar();
				ReadDomainOrLiteral();
			} while (ReadUntilAny(false, ',', ':') == ',');
		}

		/// <summary>
		/// Peeks the next non-blank character to choose between a bracketed domain literal and a
		/// dot-atom.
		/// </summary>
		private string ReadDomainOrLiteral()
		{
			SkipWhitespace();
			if (PeekChar() == '[')
			{
				return ReadDomainLiteral();
			}
			return ReadDotAtom();
		}

		private string ReadLocalPart()
		{
			SkipWhitespace();
			if (PeekChar() == '\"')
			{
				return ReadQuotedString();
			}
			return ReadDotAtom();
		}

		/// <summary>
		/// Reads ";name=value" pairs until no further ';' is found. Names without '*' go straight
		/// into the result. Names containing '*' all go to one ParameterParser, whose combined
		/// result is merged at the end. Any exception stops reading but keeps what was gathered so
		/// far.
		/// </summary>
		public System.Collections.Specialized.ListDictionary ReadParameters()
		{
			ParameterDictionary ret = new ParameterDictionary();
			ParameterParser builder = null;
			try
			{
				while (ExpectChar(';', false))
				{
					HeaderPair paramProp = ReadParameter();
					if (paramProp.Key.IndexOf('*') == -1)
					{
						ret.Add(paramProp.Key, paramProp.Data);
					}
					else
					{
						if (builder == null)
						{
							builder = new ParameterParser();
						}
						builder.ApplyHeaderValue(paramProp);
					}
				}
			}
			catch {}

			if (builder != null)
			{
				ret.AddParameters((builder.ToListDictionary()));
			}

			return ret;
		}

		/// <summary>
		/// Any exception while reading the name, '=' or value yields a fresh HeaderPair instead of
		/// propagating.
		/// </summary>
		public HeaderPair ReadParameter()
		{
			SkipWhitespace();
			HeaderPair paramProp = new HeaderPair();
			try
			{
				paramProp.Key = ReadAtom();
				ExpectChar('=', true);
				paramProp.Data = ReadAttributeValue();
			}
			catch 
			{
				return new HeaderPair();
			}

			return paramProp;
		}


		/// <summary>
		/// Quoted values are unescaped. Unquoted values are read as a simple atom, so "name=a.b"
		/// keeps the dot.
		/// </summary>
		private string ReadAttributeValue()
		{
			if (PeekChar() == '\"')
			{
				return ReadQuotedString();
			}
			return ReadAtom();
		}

		/// <summary>
		/// Reads five whitespace-separated tokens: three for the date, one for the time of day and
		/// one for the zone. The time is added to the date and the zone offset is subtracted. For
		/// example, time 10:00:00 with zone +0200 gives 08:00 on that date.
		/// </summary>
		public System.DateTime ReadDate()
		{
			System.DateTime d = System.DateTime.Parse(ReadToken() + " " + ReadToken() + " " + ReadToken());
			d = d + (System.TimeSpan.Parse(ReadToken()) - new TimeZoneOffset(ReadToken()).offset);
			return d;
		}

		struct TimeZoneOffset
		{
			public System.TimeSpan offset;

			/// <summary>
			/// Takes a numeric zone such as "+0200" or "-0500"; a name is first turned into its
			/// numeric form by MimeUtil.TimeZoneOffset, e.g. "EST" gives "-0500".
			/// </summary>
			public TimeZoneOffset(string zone)
			{
				if (!zone.StartsWith("+") && !zone.StartsWith("-"))
				{
					zone = MimeUtil.TimeZoneOffset(zone);
				}
				// Hours come from the two characters after the sign and minutes from the next two.
				// For example, "-0530" gives 5:30, which is then negated.
				offset = new System.TimeSpan(int.Parse(zone.Substring(1, 2)), int.Parse(zone.Substring(3, 2)), 0);
				if (zone.StartsWith("-"))
				{
					offset = offset.Negate();
				}
			}
		}
	}
}
