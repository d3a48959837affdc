using System;
using ixletor.MessageView.Headers;
using ixletor.MessageView;

namespace ixletor.MessageView.MimeParts.Message {
	/// <summary>
	/// The <see cref="MimeMessagePartial"/> class describes a split RFC822 message.
	/// </summary>
	[Serializable]
	public sealed class MimeMessagePartial : MimeMessage {
		/// <summary>
		/// Adds nothing to MimeMessage. Part number and total are found in MessagePartialParams.
		/// </summary>
		internal MimeMessagePartial(MimeMessageRFC822 aRoot, MimePart aParent,
			MimeTokenReader aReader, MimeHeaderSet aHeaders) : base(aRoot, aParent, aReader, aHeaders) {}
	}
}
