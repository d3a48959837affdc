using System;
using System.Security.Cryptography;
using ixletor.MessageView.Headers;

namespace ixletor.MessageView
{
	/// <summary>
	/// A base class giving the UU and XX decoders crypto transform capabilities
	/// </summary>
	internal abstract class DecodingTransform : ICryptoTransform
	{
		private LineSplitter	splitter;
		private ChunkWriter	writer = new ChunkWriter();

		public DecodingTransform(ByteDecoder t)
		{
			this.splitter = new LineSplitter(t);
		}

		#region ICryptoTransform Members
		/// <summary>
		/// Decodes every complete line in the input; bytes after the last line break stay in the
		/// splitter's pool.
		/// </summary>
		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			splitter.SetInput(inputBuffer, inputOffset, inputCount);

			DecodedChunk b;
			System.IO.MemoryStream ms;
			writer.SetOutput(ms = new System.IO.MemoryStream(inputCount));
			while ((b = splitter.NextChunk()) != null)
				writer.Push(b);
			return ms.ToArray();
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			DecodedChunk b;
			// Output held back from an earlier call is written first, so decoded bytes keep their
			// order across blocks.
			int written = writer.SetOutput(outputBuffer, outputOffset);

			splitter.SetInput(inputBuffer, inputOffset, inputCount);

			while((b = splitter.NextChunk()) != null)
				written += writer.Push(b);

			return written;
		}

		/// <summary>
		/// Informs the caller that the transform can be reused
		/// </summary>
		bool ICryptoTransform.CanReuseTransform
		{
			get { return true; }
		}

		/// <summary>
		/// Returns the input block size
		/// </summary>
		int ICryptoTransform.InputBlockSize
		{
			get { return 4; }
		}

		/// <summary>
		/// Returns the output block size
		/// </summary>
		int ICryptoTransform.OutputBlockSize
		{
			get { return 3; }
		}

		/// <summary>
		/// always true
		/// </summary>
		bool ICryptoTransform.CanTransformMultipleBlocks
		{
			get { return true; }
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
		}

		#endregion

		/// <summary>
		/// Picks XX when the first byte equals the length symbol for (length - 1) / 4 * 3 bytes;
		/// for a 61 byte line that is 45. Anything else, including an empty string, counts as UU.
		/// </summary>
		public static TransferEncoding DetectEncoding(string str)
		{
			byte[] bytes = System.Text.Encoding.Default.GetBytes(str);
			int len = (bytes.Length-1) / 4 * 3;

			// try to get a first char for the array
			if(bytes.Length > 0 && bytes[0] == MimeUtil.EncodeSymbol(len))
				return TransferEncoding.Xxe;
			else
				return TransferEncoding.Uue;
		}
	}

	/// <summary>
	/// A subclass implementing a non padded transform for UU decoding
	/// </summary>
	internal class UuDecodeTransform : DecodingTransform
	{
		public UuDecodeTransform() 
			: base(new UuByteDecoder())
		{
		}
	}

	/// <summary>
	/// A subclass implementing a non padded transform for XX decoding
	/// </summary>
	internal class XxDecodeTransform : DecodingTransform
	{
		public XxDecodeTransform() 
			: base(new XxByteDecoder())
		{
		}
	}

	/// <summary>
	/// A simple interface to implement to transform either XXE or UUE
	/// </summary>
	internal abstract class ByteDecoder
	{
		abstract public void Decode(byte[] chars);	
	}

	/// <summary>
	/// Transforms chars for UUE
	/// </summary>
	internal class UuByteDecoder : ByteDecoder
	{
		public UuByteDecoder() 
		{
		}

		#region Overridden Methods

		/// <summary>
		/// Transforms the chars into ones suitable for decoding (6 bit -
		/// removes empty top 2 bits)
		/// </summary>
		/// <param name="chars">the data to transform</param>
		public override void Decode(byte[] chars)
		{
			// shift each char down by 32 and just get the first six bits
			for (int i=0; i<chars.Length; ++i)
				chars[i] = (byte)(((int)chars[i] - 32) & 0x3F);
		}
		#endregion
	}

	/// <summary>
	/// Transforms chars for XXE
	/// </summary>
	internal class XxByteDecoder : ByteDecoder
	{
		public XxByteDecoder() 
		{
		}

		#region Overridden Methods

		/// <summary>
		/// Transforms the chars into ones suitable for decoding (6 bit values)
		/// </summary>
		/// <param name="chars">the data to transform</param>
		public override void Decode(byte[] chars)
		{
			// map each XX character onto its six bit value
			for (int i=0; i<chars.Length; ++i)
			{
				// get the char
				byte c = (byte)(chars[i] & 0x7F);

				// now work out char
				if (c == '+')
					chars[i] = 0;
				else if (c == '-')
					chars[i] = 1;
				else if(c >= '0' && c <= '9')
					chars[i] = (byte)(((int)c - 46) & 0x3F);
				else if(c >= 'A' && c <= 'Z')
					chars[i] = (byte)(((int)c - 53) & 0x3F);
				else if(c >= 'a' && c <= 'z')
					chars[i] = (byte)(((int)c - 59) & 0x3F);
			}
		}
		#endregion
	}
}
