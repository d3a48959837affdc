using System;
using System.IO;

namespace ixletor.MessageView
{
	/// <summary>
	/// Adapts a substream
	/// </summary>
	/// <remarks>
	/// This does not create a copy of the underlying stream, only alters the access
	/// to it.  The underlying stream must not be altered once it is placed
	/// into the constructor of this class
	/// </remarks>
	internal class BufferedRangeStream : DelegatingStream
	{
		/// <summary>
		/// The section runs from startAt to endAt inclusive, as offsets in the inner stream;
		/// negative bounds are clamped to zero.
		/// </summary>
		private long startAt;
		private long endAt;

		/// <summary>
		/// Holds at most 4096 bytes of the section; pos is the read cursor and max the count
		/// loaded.
		/// </summary>
		private byte[] data = new Byte[4096];
		private int pos;
		private int max;

		public BufferedRangeStream(Stream inner, long startAt, long endAt)
		: base(inner)
		{
			if(startAt < 0)
				startAt = 0;

			if(endAt < 0)
				endAt = 0;

			this.startAt = startAt;
			this.endAt = endAt;

			// read the inital 4096 bytes
			SetInternalPosition(this.startAt);
		}

		/// <summary>
		/// Refills the window whenever it is drained and recurses until n bytes are copied or max
		/// comes back zero at the end of the section.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int n)
		{
			try
			{
				int read = 0;

				// end of our section
				if(max == 0)
					return 0;

				// reload data?
				if(pos == max)
					SetInternalPosition(startAt + max);

				// can we read anything?
				if(n > 0)
				{
					// read from the data we have
					read = (int)Math.Min(n, max - pos);
					Buffer.BlockCopy(data, pos, buffer, offset, read);
					this.pos += read;

					// recursively read some more
					if(read < n)
						return read + Read(buffer, offset+read, n-read);
				}

				return read;
			}
			catch(Exception ex)
			{
				throw new MessageViewException(ex);
			}
		}

		/// <summary>
		/// Gets or sets the position of the stream managed by this class
		/// </summary>
		override public long Position
		{
			// startAt moves forward on every refill, so startAt plus pos gives the absolute
			// position in the inner stream.
			get { return this.startAt + pos; }
			set
			{
				base.Position = value;
				this.startAt = base.Position;
				SetInternalPosition(startAt);
			}
		}

		/// <summary>
		/// Reads min(4096, endAt - position + 1) bytes; for example endAt 9999 and position 8192
		/// loads 1808 bytes, and a position past endAt leaves max at zero.
		/// </summary>
		private void SetInternalPosition(long position)
		{
			lock(this)
			{
				this.startAt = position;
				int available;

				// is there data to load
				if((available = Math.Min(data.Length, (int)(endAt - startAt + 1))) > 0)
				{
					inner.Seek(position, SeekOrigin.Begin);
					max = inner.Read(data, 0, available);
				}
				else
					max = 0;

				this.pos = 0;
			}
		}
	}
}
