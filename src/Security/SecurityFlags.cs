using System;

namespace ixletor.MessageView.Security
{
	/// <summary>
	/// Security options applied while displaying a message.
	/// </summary>
	[Flags]
	internal enum SecurityFlags
	{
		/// <summary>
		/// Each value is its own bit so options combine with OR; the values below 16 and 2048 are
		/// left unassigned.
		/// </summary>
		AllowRemote = 16,
		AllowScripts = 32,
		AllowSounds = 64,
		AllowAttachments = 128,
		BlockExternal = 256,
		WarnOnLinks = 512,
		TrustSender = 1024,
		Encrypted = 4096
	}
}
