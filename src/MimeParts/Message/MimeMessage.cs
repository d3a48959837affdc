using System;

namespace ixletor.MessageView.MimeParts.Message {
	/// <summary>
	/// The <see cref="MimeMessage"/> class is the base of the message/* MIME parts.
	/// </summary>
	[Serializable]
	public abstract class MimeMessage : MimePart {
		/// <summary>
		/// Reads nothing itself; each subtype reads its own content from the reader.
		/// </summary>
		internal MimeMessage(MimeMessageRFC822 aRoot, MimePart aParent,
			MimeTokenReader aReader, MimeHeaderSet aHeaders) : base(aRoot, aParent, aReader, aHeaders, false) {}
	}
}
