using System;

namespace ixletor.MessageView.MimeParts
{
	internal class ConsoleLoggingStream : DelegatingStream
	{
		public override void Write(byte[] buffer, int offset, int count)
		{
			Console.WriteLine(count);
			base.Write(buffer, offset, count);
		}
	}
}
