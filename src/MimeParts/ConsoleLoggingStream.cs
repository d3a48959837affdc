/*
 * Passes writes through to the inner stream, printing each write's byte count to the console
 * first.
 */
using System;
using System.IO;

namespace ixletor.MessageView.MimeParts
{
	internal class ConsoleLoggingStream : DelegatingStream
	{
		public ConsoleLoggingStream(Stream inner) : base(inner)
		{
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			Console.WriteLine(count);
			base.Write(buffer, offset, count);
		}
	}
}
