using System;
using System.Text;
using System.Security.Cryptography;

namespace ixletor.MessageView
{
	/// <summary>
	/// A crypto transform that decodes a quoted printable stream
	/// </summary>
	internal class QuotedPrintableDecoder : ICryptoTransform
	{
		#region Private Data
		private byte escChar;	// this character indicates an encoded value follows

		private QuotedPrintableLineBuffer parser;

		#endregion

		#region ctor

		/// <summary>
		/// Constructs a new instance of this class
		/// </summary>
		public QuotedPrintableDecoder() 
			: this('=')
		{
		}

		/// <summary>
		/// Constructs a new instance of this class with a specified escape character
		/// </summary>
		/// <param name="escape">the escape character</param>
		public QuotedPrintableDecoder(char escape)
		{
			this.escChar = (byte)escape;
			parser = new QuotedPrintableLineBuffer(escChar);
		}
		#endregion

		#region Convenience Methods
		/// <summary>
		/// wrapper with defaults to decode a whole array
		/// </summary>
		/// <param name="src">the source data</param>
		internal byte[] DecodeAll(byte[] src)
		{
			// pass on using default values
			return TransformFinalBlock(src, 0, src.Length);
		}
		#endregion

		#region Decode Methods
		/// <summary>
		/// The actual crunchy bit
		/// </summary>
		/// <param name="b">The supplied array of byes</param>
		/// <param name="index">the first valid byte</param>
		/// <param name="count">the number of valid bytes</param>
		/// <returns>the decoded array</returns>
		public byte[] TransformFinalBlock(byte[] b, int index, int count)
		{
			// One output byte per plain character and one per three-byte escape; for "a=41b" that
			// is 3.
			int set = 0;

			// work out how big our decoded array should be
			for(int i=index;i<index+count;i++)
			{
				if(b[i] == escChar)
					i += 2;
				set ++;
			}

			byte[] result = new byte[set];
			int written = TransformBlock(b, index, count, result, 0);
			if(written < result.Length)
			{
				byte[] trimmed = new byte[written];
				Buffer.BlockCopy(result, 0, trimmed, 0, written);
				result = trimmed;
			}
			return result;
		}

		/// <summary>
		/// Transforms a QP encoded stream stream
		/// </summary>
		/// <param name="inputBuffer">the input buffer</param>
		/// <param name="inputOffset">the offset into the buffer to process</param>
		/// <param name="inputCount">the total size of the data</param>
		/// <param name="outputBuffer">The buffer to write the decoded output too</param>
		/// <param name="outputOffset">the offset at which to write the output to</param>
		/// <returns>the number of bytes written</returns>
		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// have to special case this as we will never know if the next stream should
			// start with a '=' char (which should be treated as an escape char).  This can
			// only occur if we receive a block of one as we attempt to read this until we 
			// pass '=' to the stream
			if(inputCount == 1 && parser.State.Phase == -1 && inputBuffer[inputOffset] != escChar)
			{
				outputBuffer[outputOffset] = inputBuffer[inputOffset];
				return 1;
			}
			
			// start parsing
			parser.SetInput(inputBuffer, inputOffset, inputCount);
			return parser.CopyDecoded(outputBuffer, outputOffset);
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets a value inidcating if the same decoder instance can be used for several
		/// blocks
		/// </summary>
		bool ICryptoTransform.CanReuseTransform
		{
			get { return true; }

		}

		/// <summary>
		/// Gets the input block size
		/// </summary>
		/// <remarks>Must always be 1 for arbitrary QP ecnoded chars</remarks>
		int ICryptoTransform.InputBlockSize
		{
			get { return 1; }

		}

		/// <summary>
		/// Gets the output block size
		/// </summary>
		/// <remarks>Must always be 1 for arbitrary QP ecnoded chars</remarks>
		int ICryptoTransform.OutputBlockSize
		{
			get { return 1; }

		}

		/// <summary>
		/// Gets a values indicating that the encoder can handle multiple blocks
		/// </summary>
		/// <remarks>Must always be true</remarks>
		bool ICryptoTransform.CanTransformMultipleBlocks
		{
			get { return true; }
		}

		#endregion

		#region Static Methods
		public static string DecodeToString(string str, char escape)
		{
			// Any failure gives an empty string; the decoded bytes are read as ASCII.
			try 
			{
				return System.Text.Encoding.ASCII.GetString(DecodeBytes(str, escape));
			}
			catch 
			{
				return string.Empty;
			}
		}

		public static byte[] DecodeBytes(string str, char escape)
		{
			try 
			{
				return new QuotedPrintableDecoder(escape).DecodeAll(System.Text.Encoding.ASCII.GetBytes(str));
			}
			catch 
			{
				return new byte[0];
			}
		}

		public static byte[] DecodeBytes(string str)
		{
			try 
			{
				return new QuotedPrintableDecoder().DecodeAll(System.Text.Encoding.ASCII.GetBytes(str));
			}
			catch 
			{
				return new byte[0];
			}
		}
		#endregion

		#region IDisposable Members

		void IDisposable.Dispose()
		{
		}

		#endregion
		/// <summary>
		/// Decodes the escaped values of a block, keeping an escape that is split
		/// between two blocks
		/// </summary>
		private class QuotedPrintableLineBuffer
		{
			private byte escChar;		// this char is used to escape teh following chars

			private byte[] buf;			// buffer
			private int start;
			private int count;

			public EscapeState State = new EscapeState();

			// an escape completed at the start of the input, kept apart from one held back at its end
			private EscapeState completed;

			/// <summary>
			/// Constructs a new instance of this class
			/// </summary>
			/// <param name="escChar">the escape char</param>
			public QuotedPrintableLineBuffer(byte escChar)
			{
				this.escChar = escChar;
			}

			/// <summary>
			/// Sets the data to decode
			/// </summary>
			/// <param name="b">the new data</param>
			/// <param name="index">the first byte of the data</param>
			/// <param name="length">the number of bytes</param>
			public void SetInput(byte[] b, int index, int length)
			{
				// set up
				this.buf = b;
				this.start = index;
				this.count = length;

				// complete an escape left over from the previous block
				if(State.Phase != -1)
				{
					if(State.Phase == 0 && this.count > 0)
					{
						State.HexHigh = this.buf[this.start++];
						State.Phase += 1;
						this.count--;
					}

					if(State.Phase == 1 && this.count > 0)
					{
						State.HexLow = this.buf[this.start++];
						State.Phase += 1;
						this.count--;
					}

					if(State.Phase == 2)
					{
						completed = State;
						State = new EscapeState();
					}
				}

				// hold back an escape that is cut off at the end of the data
				if(this.count != 0)
				{
					if(this.count >= 2 && b[this.start + this.count - 2] == escChar)
					{
						State.HexHigh = b[index + length - 1];
						State.Phase = 1;
						this.count -= 2;
						return;
					}

					if(this.count >= 1 && b[this.start + this.count - 1] == escChar)
					{
						State.Phase = 0;
						this.count--;
					}
				}
			}

			public int CopyDecoded(byte[] b, int offset)
			{
				int written = 0;
				
				// output an escape completed from the previous block
				if(completed != null)
				{
					// A CR and LF after the escape is a soft line break and gives no output.
					if(completed.HexHigh != 13 && completed.HexLow != 10)
					{
						// Digits above '9' are read as upper case 'A' to 'F'.
						b[offset++] = (byte)(((completed.HexHigh <= '9' ? completed.HexHigh-'0' : completed.HexHigh-'A'+10)<<4) + (completed.HexLow <= '9' ? completed.HexLow-'0' : completed.HexLow-'A'+10));
						written ++;
					}
					completed = null;
				}

				byte high, low;
				int set;
				int copyFrom = this.start;
				for(int i = this.start; i < this.start + this.count; i++)
				{
					if(this.buf[i] == escChar)
					{
						// move the plain data before the escape
						if((set = i - copyFrom) > 0)
						{
							Buffer.BlockCopy(this.buf, copyFrom, b, offset, set);
							offset += set;
							written += set;
						}

						// soft line breaks produce no output
						high = this.buf[++i];
						low = this.buf[++i];
						if(high != 13 && low != 10)
						{
							b[offset++] = (byte)(((high <= '9' ? high-'0' : high-'A'+10)<<4) + (low <= '9' ? low-'0' : low-'A'+10));
							written ++;
						}

						copyFrom = i + 1;
					}
				}

				// don't forget to move the rest of the data
				if((set = this.start + this.count - copyFrom) > 0)
				{
					Buffer.BlockCopy(this.buf, copyFrom, b, offset, set);
					offset += set;
					written += set;
				}

				return written;
			}

			/// <summary>
			/// Holds an escape that is split between two blocks
			/// </summary>
			internal class EscapeState
			{
				public byte HexHigh;
				public byte HexLow;
				public int Phase = -1;
			}
		}
	}
}
