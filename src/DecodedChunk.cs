using System;

namespace ixletor.MessageView
{

	/// <summary>
	/// Stores one line of encoded data and decodes it to binary when it is
	/// first written
	/// </summary>
	internal class DecodedChunk
	{
		public byte[] SourceBytes;
		private byte[] data;
		private int pos;

		/// <summary>
		/// SourceBytes holds 6-bit values with the line length first and the data groups of four
		/// after it.
		/// </summary>
		public DecodedChunk(byte[] chars)
		{
			this.SourceBytes = chars;
		}

		/// <param name="output">the stream to write to</param>
		/// <param name="fixedSize">true when the output cannot grow; it then takes only what it
		/// has room for, and the rest waits for the next output</param>
		public int WriteTo(System.IO.Stream output, bool fixedSize)
		{
			// check we have some data ready
			if(data == null) PrepareData();

			// output the data
			int count = data.Length-pos;
			if(fixedSize) count = Math.Min((int)(output.Length-output.Position), count);
			output.Write(data, pos, count);
			this.pos += count;

			return count;
		}

		#region Properties
		/// <summary>
		/// Gets a value indicating if the block has not been completely written
		/// </summary>
		public bool HasRemaining
		{
			get { return pos != data.Length; }
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// Decodes the encoded data
		/// </summary>
		private void PrepareData()
		{
			// check we arent zero length
			if(SourceBytes == null || SourceBytes.Length == 0)
				data = new byte[0];
			else
			{
				// The length byte limits the output, and so does the number of whole groups of
				// four; each group of four values packs into three bytes, and the last group may
				// hold fewer, so writes past the end are dropped.
				data = new byte[Math.Min(SourceBytes[0], (SourceBytes.Length-1)/4*3)];
				for(int i=0; i<(data.Length+2)/3; i++)
				{
					try
					{
						data[i*3+0] = (byte)((SourceBytes[i*4+1] << 2) | (SourceBytes[i*4+2] >> 4));
						data[i*3+1] = (byte)((SourceBytes[i*4+2] << 4) | (SourceBytes[i*4+3] >> 2));
						data[i*3+2] = (byte)((SourceBytes[i*4+3] << 6) | (SourceBytes[i*4+4]));
					}
					catch
					{
					}
				}
				// The source is dropped after decoding; the splitter reads it before that happens.
				this.SourceBytes = null;
			}
		}
		#endregion
	}
}
