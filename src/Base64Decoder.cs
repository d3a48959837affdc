using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace ixletor.MessageView
{
	/// <summary>
	/// A class to act as a transform for base64
	/// </summary>
	internal class Base64Decoder : ICryptoTransform
	{
		#region Private Data

		/// <summary>
		/// Byte0 to Byte3 overlay Packed, so which byte holds which bits depends on the platform
		/// byte order; both loops below rely on that.
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Pack = 1)]
		private struct PackedBlock
		{
			[FieldOffset(0)]
			public byte Byte0;
			[FieldOffset(1)]
			public byte Byte1;
			[FieldOffset(2)]
			public byte Byte2;
			[FieldOffset(3)]
			public byte Byte3;
			[FieldOffset(0)]
			public uint Packed;
		}

		private int written;		// tracks the number of bytes written

		/// <summary>
		/// Each group of four sets this to the bytes it holds: 3, or 2 and 1 for '=' and '=='
		/// padding.
		/// </summary>
		private int bytesLeftover;	// tracks padding

		private PackedBlock block;

		/// <summary>
		/// Both tables are static and must be filled before the first group is decoded.
		/// </summary>
		private static byte[] charIndex;	// maps a character to its table index
		private static byte[] indexValue;	// maps a table index to its value

		/// <summary>
		/// index and scratch carry an unfinished group of four over to the next call.
		/// </summary>
		private int index = 0;		// current received chars received
		private byte[] scratch = new byte[4];	// the chars received so far
		#endregion

		#region Constructors
		public Base64Decoder() {}

		/// <summary>
		/// charIndex gives each character its place in the base64 alphabet ('=' gives 0), and
		/// indexValue gives each byte with its 8 bits in reverse order.
		/// </summary>
		static Base64Decoder()
		{
			string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
			charIndex = new byte[256];
			for (int i = 0; i < alphabet.Length; i++)
				charIndex[alphabet[i]] = (byte)i;

			indexValue = new byte[256];
			for (int i = 0; i < 256; i++)
				for (int bit = 0; bit < 8; bit++)
					if ((i & (1 << bit)) != 0)
						indexValue[i] |= (byte)(0x80 >> bit);
		}
		#endregion

		#region Encode / Decode Methods
		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			// get the expected buffer - rounded up to closest number
			byte[] buf = new byte[(int) Math.Ceiling((inputCount + index) / 4.0)*3];

			// escape early if we have no data
			if(inputCount > 0)
			{
				// parse once
				int write;
				if((write = TransformBlock(inputBuffer, inputOffset, inputCount, buf, 0)) != buf.Length)
				{
					byte[] result =	new byte[write];
					
					// move the data to the new array
					System.Buffer.BlockCopy(buf, 0, result, 0, write);
					return result;
				}
			}

			// return the buffer if not
			return buf;
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			written = 0;
			if(BitConverter.IsLittleEndian)
			{
				// get all the chars in
				for (int i = inputOffset; i < inputOffset + inputCount; i++)
				{
					byte ib = inputBuffer[i];
					// Characters outside the base64 alphabet, line breaks included, are skipped
					// without counting toward a group.
					if((ib >= (byte)'A' && ib <= (byte)'Z') ||
						(ib >= (byte)'a' && ib <= (byte)'z') ||
						(ib >= (byte)'0' && ib <='9') ||
						(ib == '+') || (ib == '/') || (ib == '='))
					{
						// store the data
						this.scratch[index++] = ib;

						// decode time
						if(index == 4)
						{
							// nullify the data
							this.block.Packed = 0;
							// decode the bytes
							bytesLeftover = (scratch[3] != '=') ? 3 : (scratch[2] != '=') ? 2 : 1;
							this.block.Byte3 |= indexValue[charIndex[scratch[3]]];
							this.block.Packed >>= 2;
							this.block.Byte2 |= indexValue[charIndex[scratch[2]]];
							this.block.Packed >>= 2;
							this.block.Byte1 |= indexValue[charIndex[scratch[1]]];
							this.block.Packed >>= 2;
							this.block.Byte0 |= indexValue[charIndex[scratch[0]]];
							this.block.Packed >>= 2;

							// output to buffer
							this.written += bytesLeftover;

							if(bytesLeftover == 3)
							{
								outputBuffer[outputOffset++] = indexValue[this.block.Byte0];
								outputBuffer[outputOffset++] = indexValue[this.block.Byte1];
								outputBuffer[outputOffset++] = indexValue[this.block.Byte2];
							}
							else if(bytesLeftover > 0)
							{
								outputBuffer[outputOffset++] = indexValue[this.block.Byte0];
								if(bytesLeftover == 2)
									outputBuffer[outputOffset++] = indexValue[this.block.Byte1];
							}

							// reset the buffer
							this.index = 0;
						}
					}
				}
			}
			else
			{
				// get all the chars in
				for (int i = inputOffset; i < inputOffset + inputCount; i++)
				{
					byte ib = inputBuffer[i];
					if((ib >= (byte)'A' && ib <= (byte)'Z') ||
						(ib >= (byte)'a' && ib <= (byte)'z') ||
						(ib >= (byte)'0' && ib <='9') ||
						(ib == '+') || (ib == '/') || (ib == '='))
					{
						// store the data
						this.scratch[index++] = ib;

						// decode time
						if(index == 4)
						{
							// nullify the data
							this.block.Packed = 0;
							// decode the bytes
							bytesLeftover = (scratch[3] != '=') ? 3 : (scratch[2] != '=') ? 2 : 1;
							this.block.Byte3 |= charIndex[scratch[3]];
							this.block.Packed >>= 2;
							this.block.Byte2 |= charIndex[scratch[2]];
							this.block.Packed >>= 2;
							this.block.Byte1 |= charIndex[scratch[1]];
							this.block.Packed >>= 2;
							this.block.Byte0 |= charIndex[scratch[0]];
							this.block.Packed >>= 2;

							// output to buffer
							this.written += bytesLeftover;

							if(bytesLeftover == 3)
							{
								outputBuffer[outputOffset++] = this.block.Byte0;
								outputBuffer[outputOffset++] = this.block.Byte1;
								outputBuffer[outputOffset++] = this.block.Byte2;
							}
							else if(bytesLeftover > 0)
							{
								outputBuffer[outputOffset++] = this.block.Byte0;
								if(bytesLeftover == 2)
									outputBuffer[outputOffset++] = this.block.Byte1;
							}

							// reset the buffer
							this.index = 0;
						}
					}
				}
			}
			return written;
		}
		#endregion
        
		#region ICryptoTransform Members
		bool ICryptoTransform.CanReuseTransform
		{
			get { return false; }
		}

		int ICryptoTransform.InputBlockSize
		{
			get { return 4; }
		}

		int ICryptoTransform.OutputBlockSize
		{
			get { return 3; }
		}

		bool ICryptoTransform.CanTransformMultipleBlocks
		{
			get { return true; }
		}

		#endregion
		#region IDisposable Members
		public void Dispose()
		{
			// no resources to dispose of
		}
		#endregion
	}
}
