using System;
using ixletor.MessageView.Headers;

namespace ixletor.MessageView.MimeParts.Multipart {
	/// <summary>
	/// The <see cref="MimeMultipartDigest"/> class describes a multipart-digest MIME
	/// structure.  Multipart-digest structures are commonly used in Internet e-mail
	/// in the form of digests of e-mail messages, typically from an e-mail list subscription.
	/// </summary>
	[Serializable]
	public sealed class MimeMultipartDigest : MimeMultipart {
		/// <summary>
		/// Adds nothing to MimeMultipart. Display, attachment and lookup behaviour are all
		/// inherited.
		/// </summary>
		internal MimeMultipartDigest(MimeMessageRFC822 aRoot, MimePart aParent, MimeTokenReader aReader, MimeHeaderSet aHeaders)
			: base(aRoot, aParent, aReader, aHeaders, true) {}
	}
}
