/*
 * Wraps a stream in a StreamWriter whose first failure silently blocks all later writes, so
 * CloseSucceeded can report that the stored copy is incomplete.
 */
using System.IO;
using System.Text;

namespace ixletor.MessageView.MimeParts
{
	/// <summary>
	/// Writes decoded body lines, each ended with CRLF as mail is, and remembers whether every
	/// write succeeded.
	/// </summary>
	internal class BodyWriter : StreamWriter
	{
		private bool writeSucceeded = true;

		public BodyWriter(Stream stream) : base(stream, MimeUtil.DefaultEncoding)
		{
			// Output is buffered and pushed when the buffer fills or on Close. A write error may
			// therefore surface only in CloseSucceeded.
			AutoFlush = false;
			NewLine = "\r\n";
		}

		public override void WriteLine(string value)
		{
			if (writeSucceeded)
			{
				try
				{
					base.WriteLine(value);
				}
				catch
				{
					writeSucceeded = false;
				}
			}
		}

		public bool CloseSucceeded()
		{
			try
			{
				base.Close();
			}
			catch
			{
				return false;
			}
			return writeSucceeded;
		}
	}
}
