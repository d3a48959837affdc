namespace ixletor.MessageView
{
	/// <summary>
	/// Writes the output as lines of data to a supplied stream
	/// </summary>
	internal class ChunkWriter
	{
		private System.IO.MemoryStream output;

		// true while the output is a fixed buffer rather than a stream that grows
		private bool fixedSize;

		// this block we are processing
		private DecodedChunk current;

		// pool of blocks which are pending decoding later
		private System.Collections.Queue pending = new System.Collections.Queue();

		/// <summary>
		/// Empty constructor
		/// </summary>
		public ChunkWriter()
		{
		}

		/// <summary>
		/// Writes data to the new output venue
		/// </summary>
		/// <param name="output">the stream to write to</param>
		/// <returns>the number of char written</returns>
		/// <remarks>further calls to out contiue output to this new stream</remarks>
		public int SetOutput(System.IO.MemoryStream output)
		{
			return SetOutput(output, false);
		}

		private int SetOutput(System.IO.MemoryStream output, bool fixedSize)
		{
			// reset the vars
			this.output = output;
			this.fixedSize = fixedSize;

			// continue to output the block
			if(current != null)
				return Write();

			return 0;
		}

		/// <summary>
		/// Overridden convenience to write to a buffer
		/// </summary>
		/// <param name="buffer">the buffer to write to</param>
		/// <param name="offset">the start offset for the write</param>
		/// <returns>the number of characters written</returns>
		public int SetOutput(byte[] buffer, int offset)
		{
			return SetOutput(new System.IO.MemoryStream(buffer, offset, buffer.Length-offset), true);
		}

		/// <summary>
		/// Gets some data to process and output
		/// </summary>
		/// <param name="chunk">The data to process</param>
		/// <returns>the number of characters written</returns>
		public int Push(DecodedChunk chunk)
		{
			// blocks are already waiting, queue behind them
			if(pending.Count > 0)
			{
				// queue and ret
				pending.Enqueue(chunk);
				return 0;
			}

			// check we are ready for data
			if(this.current == null)
				this.current = chunk;
			else
				pending.Enqueue(chunk);

			return Write();
		}

		#region private methods
		private int Write()
		{
			// write any data left
			int written = current.WriteTo(output, fixedSize);

			// Stops at the first chunk that is not fully written and keeps it as current for the
			// next SetOutput.
			if(!current.HasRemaining)
			{
				// clear for use
				current = null;

				// keep writing queued blocks until one cannot be completely
				// written or the queue is empty
				while(pending.Count > 0)
				{
					current = (DecodedChunk)pending.Dequeue();
					written += current.WriteTo(output, fixedSize);

					// check we have stuff remaining
					if(current.HasRemaining)
						break;

					// fully written, clear for use
					current = null;
				}
			}

			return written;
		}
		#endregion
	}
}
