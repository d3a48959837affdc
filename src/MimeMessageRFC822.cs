/*
 * Parses an RFC 822 message into a part tree and exposes its main header fields, body and
 * attachments. Every public constructor funnels into the four-argument one. That constructor marks
 * the instance as the message root, installs the backing stores and security plugin, then reads
 * headers and body through a LineSource and MimeTokenReader. The internal constructor parses a
 * message nested inside another one from the parent's reader. Several overrides behave differently
 * for a root and for a nested message, chosen by comparing messageRoot with this.
 */
using ixletor.MessageView.Headers;
using ixletor.MessageView.MimeParts;
using ixletor.MessageView.MimeParts.Message;
using ixletor.MessageView.Security;
using ixletor.MessageView.Storage;
using System;
using System.Collections;
using System.IO;

namespace ixletor.MessageView
{
	[global::System.Serializable]
	public sealed partial class MimeMessageRFC822 : MimeMessage
	{
		/// <summary>
		/// Set from LineSource.CloseCopy once a root message has been parsed; nested messages leave
		/// it false.
		/// </summary>
		private bool decodeFlag = false;

		private DateTime date;

		private MimePart body;

		private string subject;

		private AddressCollection to = null;

		private AddressCollection cc = null;

		private AddressCollection bcc = null;

		private AddressCollection from = null;

		private AddressCollection replyTo = null;

		private AttachmentCollection attachments = null;

		/// <summary>
		/// The NonSerialized members are runtime plumbing that serialization does not carry.
		/// </summary>
		[NonSerialized]
		internal IBackingStore encodedStore = null;

		[NonSerialized]
		internal IBackingStore decodedStore = null;

		[NonSerialized]
		internal MimeSecurityPlugin securityPlugin = null;

		[NonSerialized]
		internal MimePartStreamCache originalStreamCache = new MimePartStreamCache();

		public MimeMessageRFC822(Stream stream) : this(stream, (IBackingStore)null, MimeSecurityPlugin.Standard)
		{
		}

		/// <summary>
		/// useOriginalStream makes the input stream itself the encoded store through a
		/// SeekableBackingStore. Otherwise null is passed, and the EncodedBackingStore setter wraps
		/// it.
		/// </summary>
		public MimeMessageRFC822(Stream stream, bool useOriginalStream) : this(stream, useOriginalStream ? new SeekableBackingStore(stream) : null, null, MimeSecurityPlugin.Standard)
		{
		}

		public MimeMessageRFC822(Stream stream, IBackingStore decodedBackingStore) : this(stream, null, decodedBackingStore, MimeSecurityPlugin.Standard)
		{
		}

		public MimeMessageRFC822(Stream stream, IBackingStore encodedBackingStore, IBackingStore decodedBackingStore) : this(stream, encodedBackingStore, decodedBackingStore, MimeSecurityPlugin.Standard)
		{
		}

		public MimeMessageRFC822(Stream stream, MimeSecurityPlugin securityPlugin) : this(stream, (IBackingStore)null, securityPlugin)
		{
		}

		public MimeMessageRFC822(Stream stream, bool useOriginalStream, MimeSecurityPlugin securityPlugin) : this(stream, useOriginalStream ? new SeekableBackingStore(stream) : null, null, securityPlugin)
		{
		}

		public MimeMessageRFC822(Stream stream, IBackingStore decodedBackingStore, MimeSecurityPlugin securityPlugin) : this(stream, null, decodedBackingStore, securityPlugin)
		{
		}

		/// <summary>
		/// The base constructor runs before the null check, with DefaultHeaders as this message's
		/// own headers.
		/// </summary>
		public MimeMessageRFC822(Stream stream, IBackingStore encodedBackingStore, IBackingStore decodedBackingStore, MimeSecurityPlugin securityPlugin) : base(null, null, null, MimeMessageRFC822.DefaultHeaders)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			// Only a root message points messageRoot at itself; the overrides below use that test
			// to pick root behaviour.
			base.messageRoot = this;
			// Must come before the Create call below, because the setter guarantees encodedStore
			// is non-null.
			this.EncodedBackingStore = encodedBackingStore;
			this.DecodedBackingStore = decodedBackingStore;
			this.securityPlugin = securityPlugin;
			try
			{
				// LineSource gets a store created for this message, and GetOriginalStream later
				// opens that same store for it.
				LineSource lineSource = new LineSource(stream, this.encodedStore.Create(this));
				MimeTokenReader tokenReader = new MimeTokenReader(lineSource);
				this.ParseMessage(tokenReader);
				this.decodeFlag = lineSource.CloseCopy();
				// Finish runs only after the whole message is parsed and the copy is closed.
				this.body.Finish();
			}
			catch (ArgumentException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new MessageViewException(ex);
			}
		}

		/// <summary>
		/// Builds a message nested as a part of a parent message, sharing the parent's token
		/// reader. Its headers are the ones given, not DefaultHeaders.
		/// </summary>
		internal MimeMessageRFC822(MimeMessageRFC822 message, MimePart parent, MimeTokenReader reader, MimeHeaderSet headers) : base(message, parent, reader, headers)
		{
			// Unlike the root constructor, this one wraps every exception, argument errors
			// included. It makes no copy and does not call Finish.
			try
			{
				this.ParseMessage(reader);
			}
			catch (Exception ex)
			{
				throw new MessageViewException(ex);
			}
		}

		/// <summary>
		/// Opens this message's original encoded text and caches the opened store entry per
		/// message. The root gets the stream as is, and a nested message gets it filtered through
		/// GetDecodingRangeStream. Any failure returns null rather than throwing.
		/// </summary>
		internal override Stream GetOriginalStream()
		{
			try
			{
				if (!this.originalStreamCache.Contains(this))
				{
					// Every message reads from the root's encoded store; nested instances never
					// set their own.
					this.originalStreamCache.Add(this, base.messageRoot.encodedStore.Open(this));
				}
				if (base.messageRoot == this)
				{
					return this.originalStreamCache.OpenStream(this);
				}
				return base.GetDecodingRangeStream(this.originalStreamCache.OpenStream(this));
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Uses the same lookup as the indexer, which yields null when no part in the body has that
		/// Content-ID.
		/// </summary>
		public bool ContainsMimePart(string contentID)
		{
			return this.body.GetMimePartForContentID(contentID) != null;
		}

		public MimePart this[string contentID]
		{
			get
			{
				return this.body.GetMimePartForContentID(contentID);
			}
		}

		internal override MimePart GetDisplayPart(IDisplayPartSelector selector)
		{
			// A nested message returns null, so display selection never descends into an embedded
			// message through this override.
			if (base.messageRoot == this)
			{
				return this.body.GetDisplayPart(selector);
			}
			return null;
		}

		internal override MimePart GetMimePartForContentID(string contentID)
		{
			return this.body.GetMimePartForContentID(contentID);
		}

		internal override void GetAttachments(ArrayList list)
		{
			// The root reports the attachments found in its body. A nested message reports itself
			// as a single attachment, so an embedded message is listed as one item rather than as
			// its parts.
			if (base.messageRoot == this)
			{
				this.body.GetAttachments(list);
				return;
			}
			list.Add(this);
		}

		public AddressCollection From
		{
			get
			{
				return this.from;
			}
		}

		public AddressCollection To
		{
			get
			{
				return this.to;
			}
		}

		public AddressCollection Cc
		{
			get
			{
				return this.cc;
			}
		}

		public AddressCollection Bcc
		{
			get
			{
				return this.bcc;
			}
		}

		public AddressCollection ReplyTo
		{
			get
			{
				return this.replyTo;
			}
		}

		public string Subject
		{
			get
			{
				return this.subject;
			}
		}

		public DateTime Date
		{
			get
			{
				return this.date;
			}
		}

		public MimePart Body
		{
			get
			{
				return this.body;
			}
		}

		public AttachmentCollection Attachments
		{
			get
			{
				return this.attachments;
			}
		}

		public IBackingStore EncodedBackingStore
		{
			get
			{
				return this.encodedStore;
			}
			set
			{
				// The four listed store types are used directly. Null or any other implementation
				// is wrapped in SafeBackingStore, so encodedStore is never null after assignment.
				if (value == null || (!(value is HybridBackingStore) && !(value is MemoryBackingStore) && !(value is TempFileBackingStore) && !(value is SeekableBackingStore)))
				{
					this.encodedStore = new SafeBackingStore(value);
					return;
				}
				this.encodedStore = value;
			}
		}

		private void ParseMessage(MimeTokenReader reader)
		{
			// ReadBlock consumes the header block first, so the reader sits at the body when
			// ParseSubPart runs.
			MimeHeaderSet headers = reader.ReadBlock();
			this.body = this.ParseSubPart(reader, headers);
			// The message's own text runs from its first header line to the end of its body.
			this.bodyStart = headers.SourceOffset;
			this.bodyEnd = this.body.bodyEnd;
			// Header values come back as object and are cast to their expected types. If the date
			// value is not a boxed DateTime, the unboxing cast throws.
			this.from = (AddressCollection)headers.GetHeaderValue("from");
			this.to = (AddressCollection)headers.GetHeaderValue("to");
			this.subject = (string)headers.GetHeaderValue("subject");
			this.date = (DateTime)headers.GetHeaderValue("date");
			this.cc = (AddressCollection)headers.GetHeaderValue("cc");
			this.bcc = (AddressCollection)headers.GetHeaderValue("bcc");
			this.replyTo = (AddressCollection)headers.GetHeaderValue("reply-to");
			ArrayList arrayList = new ArrayList();
			// Attachments are gathered only after the body is fully parsed, and the collection is
			// a snapshot of that list.
			this.body.GetAttachments(arrayList);
			this.attachments = new AttachmentCollection((MimePart[])arrayList.ToArray(typeof(MimePart)));
		}

		/// <summary>
		/// Built once on first use and then shared by every root message, so all of them carry the
		/// same generated content-id.
		/// </summary>
		private static MimeHeaderSet DefaultHeaders
		{
			get
			{
				if (MimeMessageRFC822.defaultHeaders == null)
				{
					HeaderCollection headerCollection = new HeaderCollection();
					headerCollection.AddHeader("content-id", "<" + MimeUtil.NewId() + ">");
					headerCollection.AddHeader("content-type", "message/rfc822");
					MimeMessageRFC822.defaultHeaders = new MimeHeaderSet(headerCollection);
				}
				return MimeMessageRFC822.defaultHeaders;
			}
		}

		private static MimeHeaderSet defaultHeaders = null;
	}
}
