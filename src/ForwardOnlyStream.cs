using System;
using System.IO;

namespace ixletor.MessageView
{
	/// <summary>
	/// A stream that cannot be sought
	/// </summary>
	internal abstract class ForwardOnlyStream : StreamAdapter
	{
		/// <summary>
		/// Create a new instance of this class to filter the data for a
		/// other stream
		/// </summary>
		/// <param name="stream">The stream to apply the filter on</param>
		public ForwardOnlyStream(Stream stream)
		: base(stream)
		{
			// check we can read
			if(!stream.CanRead)
				throw new NotSupportedException();
		}

		#region Seeking
		/// <summary>
		/// always return false
		/// </summary>
		override public bool CanSeek
		{
			// Wrappers of this kind only read forward, so any seek, length or position request
			// throws.
			get { return false; }
		}

		/// <summary>
		/// not supported exception is thrown
		/// </summary>
		override public long Length
		{
			get { throw new NotSupportedException();  }
		}

		/// <summary>
		/// not supported exception is thrown
		/// </summary>
		override public long Position
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// not supported exception is thrown
		/// </summary>
		override public long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// not supported exception is thrown
		/// </summary>
		override public void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
