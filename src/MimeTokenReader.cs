/*
 * Reads a MIME stream line by line into tokens that hold each line's text and byte offset. Every
 * line read can also be copied to an optional passthrough stream. LineSource does the reading and
 * keeps a queue of lines read ahead. MimeTokenReader sits above it: it gathers header blocks and
 * keeps a stack of section boundaries, so that reading stops at the current boundary or at any
 * enclosing one. When such a line appears, it is pushed back and the Sentinel token, whose Text is
 * null, is returned until a matching EndSection clears the stop.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;

namespace ixletor.MessageView
{
	internal class MimeToken
	{
		public string Text;
		public long Position;
		public int Length;

		public MimeToken(string recordData, long streamPosition)
		{
			this.Text				= recordData;
			// A null text gives length 0, unless the three-argument constructor sets the length,
			// as it does for lines that are skipped while scanning for boundaries.
			this.Length				= ((recordData==null)?0:Text.Length);
			this.Position			= streamPosition;			
		}
		public MimeToken(string recordData, long streamPosition, int length) : this(recordData, streamPosition)
		{
			this.Length = length;
		}

		public static bool operator != (MimeToken A, MimeToken B)
		{			
			return !(A==B);
		}		

		public static bool operator == (MimeToken A, MimeToken B)
		{			
			return A.Text==B.Text && A.Length==B.Length && A.Position==B.Position;
		}

		public override bool Equals(object o)
		{
			MimeToken other = (MimeToken) o;
			return Text==other.Text && Length==other.Length && Position==other.Position;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Null text and position -1 mark the end of the input or of the current section; callers
		/// test Text for null.
		/// </summary>
		public static MimeToken Sentinel = new MimeToken(null, -1);
	}
		
	#region MimeTokenReader
	internal class MimeTokenReader
	{
		private LineSource source;
		private string context;		
		private MimeToken record;
		private bool hasPushedBack;
		private MimeToken pushedBack;
		Stack contexts = new Stack();
		private bool didFindContextEnd = false;
		private string contextEndLine = string.Empty;

		public MimeTokenReader(LineSource source)
		{
			this.source = source;
		}

		public MimeHeaderSet ReadBlock()
		{
			return ReadBlockSkippingBlanks(false);
		}

		public MimeHeaderSet ReadBlockSkippingBlanks(bool skipBlankLines)
		{
			if (skipBlankLines)
			{
				// Each peeked line is queued, so NextSegment drops that queued blank line rather
				// than reading a new one. At the end of the input the Sentinel's null Text is not
				// empty, so the loop stops.
				while (source.PeekSegment().Text == string.Empty)
				{
					source.NextSegment(false);
				}
			}

			MimeHeaderSet headers = new MimeHeaderSet();
			// The loop ends at the end of the input, at a section boundary, or at the first empty
			// line, which is consumed and closes the header block.
			while ((record = ReadLine()).Text != null)
			{
				try
				{
					if (record.Text != string.Empty)
					{
						headers.Add(record);
					}
					else
					{
						break;
					}
				}
				catch
				{
					// A line that the header set rejects is handed back, so the next read returns
					// it as body text.
					PushedBack = record;
					break;
				}
			}
			headers.EnsureParsed();
			return headers;
		}

		public MimeToken PeekLine()
		{
			return source.PeekSegment();
		}

		public MimeToken ReadLine()
		{
			return ReadNext(false);
		}

		public MimeToken ReadNext(bool onlyBoundaries)
		{
			if (didFindContextEnd) return MimeToken.Sentinel;
			// The pushed-back token is returned once, because the getter clears the flag.
			if (hasPushedBack) return PushedBack;

			// The match is by prefix against the current boundary and every enclosing one. For
			// example, in a section begun with "--b2" inside one begun with "--b1", the line
			// "--b1" also matches, so an inner part that lacks its close delimiter still ends at
			// the outer boundary.
			if ((record = source.NextSegment(onlyBoundaries)).Text != null && context != null && IsRecordUnderContext(record.Text))
			{
				PushedBack = record;
				contextEndLine = record.Text;
				didFindContextEnd = true;
				return MimeToken.Sentinel;
			}

			return record;
		}

		private bool IsRecordUnderContext(string line)
		{			
			if (line.StartsWith(context)) return true;
			foreach (string outer in contexts)
			{
				if (line.StartsWith(outer)) return true;
			}
			return false;
		}

		#region Context Helper Methods

		public void BeginSection(string name)
		{
			if (context != null)
			{				
				contexts.Push(context);
			}
			context = name;
		}

		public void EndSection(string name)
		{
			if (didFindContextEnd)
			{
				// The stop stays set only if the line that caused it does not start with this
				// section's name. Ending "--b2" after "--b1" was seen leaves it set, so the
				// enclosing reader stops as well. The pushed-back line is then read again by
				// whichever section owns it.
				didFindContextEnd = !contextEndLine.StartsWith(name);
			}
			context = (contexts.Count > 0) ? (string)contexts.Pop() : null;
		}
		#endregion

		public void Close()
		{
			try
			{
				// Errors from closing the passthrough copy are ignored. The fields are set to null
				// afterwards, so the reader must not be read after Close.
				source.CloseCopy();
			}
			catch
			{				
			}
			context = null;
			source = null;
			contexts = null;
		}

		private MimeToken PushedBack
		{
			get
			{
				hasPushedBack = false;
				return pushedBack;
			}
			set
			{
				hasPushedBack = true;
				pushedBack = value;
			}
		}
	}
	#endregion

	#region LineSource - reads the next line
	internal class LineSource
	{
		/// <summary>
		/// The line most recently read.
		/// </summary>
		private string line;
		/// <summary>
		/// Writes a copy of every line read to the passthrough stream.
		/// </summary>
		private StreamWriter passthrough;
		/// <summary>
		/// Encapsulates the stream from which we read.
		/// </summary>
		private StreamReader source;
		private MimeToken lastToken;
		/// <summary>
		/// Holds lines that were read ahead by PeekSegment.
		/// </summary>
		private Queue recordBuffer;
		/// <summary>
		/// Position of the next line in the stream.
		/// </summary>
		private long position;
		/// <summary>
		/// Passthrough flag.
		/// </summary>
		private bool passthroughIsReadable;

		/// <summary>
		/// Creates a line source.
		/// </summary>
		/// <param name="source">Source input stream of data in MIME format.</param>
		/// <param name="passthrough">Destination stream.</param>
		public LineSource(Stream source, Stream passthrough)
		{
			this.recordBuffer = new Queue();
			// -1 means not yet known. The passthrough's position is used first, then the source's,
			// and 0 if neither stream can seek.
			this.position = -1;
			this.passthroughIsReadable = false;
			if (passthrough!=null)
			{
				passthroughIsReadable = true;
				this.passthrough = new StreamWriter(passthrough, MimeUtil.DefaultEncoding);
				// CRLF endings keep the copy's offsets in step with the position count, which adds
				// two bytes for each line.
				this.passthrough.NewLine = "\r\n";
				if (passthrough.CanSeek) position = passthrough.Position;
			}
			if (position == -1 && source.CanSeek) 
			{
				position = source.Position;
			}
			else if (position == -1)
			{
				position = 0;
			}
			this.source = new StreamReader(source, MimeUtil.DefaultEncoding);
		}

		public MimeToken NextSegment(bool onlyBoundaries)
		{
			// Lines read ahead by PeekSegment are returned first, in the order they were read.
			if (recordBuffer.Count > 0) return (MimeToken)recordBuffer.Dequeue();
			return ReadSegment(onlyBoundaries);
		}

		private MimeToken ReadSegment(bool onlyBoundaries)
		{
			if (recordBuffer.Count > 0) return (MimeToken)recordBuffer.Dequeue();

			if ((line = source.ReadLine()) != null)
			{
				if (!onlyBoundaries || IsBoundary(line))
				{
					lastToken = new MimeToken(line, position);
				}
				else
				{
					// The token carries no text, only the line's offset and length.
					lastToken = new MimeToken(null, position, line.Length);
				}

				if (passthroughIsReadable)
				{
					try
					{
						passthrough.WriteLine(line);
					}
					catch
					{
						passthroughIsReadable = false;
					}
				}

				// Every line is counted as ending in CRLF, at one byte per character. For example,
				// a 10-character line at offset 100 puts the next line at 112.
				position += line.Length + 2;
				return lastToken;
			}
			return MimeToken.Sentinel;
		}

		/// <summary>
		/// Closes the passthrough copy.
		/// </summary>
		public bool CloseCopy()
		{	
			if (passthrough != null) passthrough.Close();
			return passthroughIsReadable;
		}

		public MimeToken PeekSegment()
		{
			// The peeked line moves the position and is written to the passthrough now, not when
			// it is later taken from the queue. If a line is already queued, ReadSegment dequeues
			// it and it is queued again, so repeated peeks return the same line.
			MimeToken token = ReadSegment(false);
			recordBuffer.Enqueue(token);
			return token;
		}

		private bool IsBoundary(string text)
		{
			// Any line of more than two characters that starts with "--" counts, so the reader
			// above must still decide which boundary it is.
			return text.Length > 2 && text[0] == '-' && text[1] == '-';
		}
	}
	#endregion
}
