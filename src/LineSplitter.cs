using System;

namespace ixletor.MessageView
{
	/// <summary>
	/// A class to collate data as it comes down the pipe and organise it into
	/// lines as opposed to data sections
	/// </summary>
	internal class LineSplitter
	{

		private ByteDecoder decoder;
		private byte[] buf;
		private int next;
		private int lastChar;

		/// <summary>
		/// Collects the bytes of a line that continues past the end of the current input.
		/// </summary>
		private System.IO.MemoryStream dataPool = new System.IO.MemoryStream(80);
		private System.Collections.Queue pendingBlock = new System.Collections.Queue();

		/// <summary>
		/// Constructs this guy
		/// </summary>
		public LineSplitter(ByteDecoder decoder) 
			: base()
		{
			this.decoder = decoder;
		}

		#region Writing Output
		/// <summary>
		/// Sets up the stream parser to process the data
		/// </summary>
		/// <param name="buffer">the buffer to parse</param>
		/// <param name="start">the first byte to parse</param>
		/// <param name="count">the number of bytes to parse</param>
		public void SetInput(byte[] buffer, int start, int count)
		{
			this.buf = buffer;
			this.next = start;
			this.lastChar = start+count-1;

			// A line carried over from the last input is finished with the first line of this one
			// and queued ahead of the rest.
			if(dataPool.Length > 0)
			{
				DecodedChunk b = NextChunk();
				if(b != null)
				{
					// we are in the middle of reading data - complete the pooled line
					dataPool.Write(b.SourceBytes, 0, b.SourceBytes.Length);

					// cache this data
					this.pendingBlock.Enqueue(new DecodedChunk(dataPool.ToArray()));

					// reset the stream
					dataPool.SetLength(0);
				}
			}
		}
		#endregion

		/// <summary>
		/// Gets the next data block from the buffer
		/// </summary>
		/// <returns>the object containing the valid data</returns>
		public DecodedChunk NextChunk()
		{
			// check if we have something pending
			if(pendingBlock.Count > 0)
				return (DecodedChunk)pendingBlock.Dequeue();

			if(next <= lastChar)
			{
				int _start = next;

				// get the next block
				int _next = GetNextCopyIndex();

				// A line counts only once its CR/LF is seen; otherwise the tail goes to the pool
				// and null means more input is needed.
				if(_next != -1)
				{
					byte[] _data = new byte[_next - _start];

					if(_data.Length == 0)
						System.Console.WriteLine(String.Empty);
                    
					System.Buffer.BlockCopy(this.buf, _start, _data, 0, _data.Length);

					// transform the data into something we can work with
					decoder.Decode(_data);
					return new DecodedChunk(_data);
				}
				else
				{
					// write any remaining data to our pool, decoded as the rest of its line will be
					byte[] _tail = new byte[lastChar-_start+1];
					System.Buffer.BlockCopy(this.buf, _start, _tail, 0, _tail.Length);
					decoder.Decode(_tail);
					dataPool.Write(_tail, 0, _tail.Length);
				}
			}

			// return a null - we're waiting for some more data
			return null;
		}

		#region private methods
		/// <summary>
		/// returns the index of the line break ending the current line and moves
		/// past the break
		/// </summary>
		/// <returns>the index of the first CR/LF character or -1</returns>
		private int GetNextCopyIndex()
		{
			// Returns the index of the first CR or LF and moves next past the whole run of breaks,
			// so CRLF and blank lines end only one line.
			int start = -1;
			int result = lastChar+1;

			for(int i=next; i<=lastChar; i++)
			{
				// cr/lf detection - use start until we find some piece
				if(buf[i] == 13 || buf[i] == 10)
				{
					// set the start
					if(start == -1) start = i;
				}
				else if(start != -1)
				{
					// we have some data to return
					result = i;
					break;
				}
			}

			// set the next start
			next = result;

			// return the start or a -1
			return start;
		}
		#endregion
	}
}
