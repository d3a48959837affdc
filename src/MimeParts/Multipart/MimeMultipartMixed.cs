using System;
using ixletor.MessageView.Headers;

namespace ixletor.MessageView.MimeParts.Multipart {
	/// <summary>
	/// The <see cref="MimeMultipartMixed"/> class describes a multipart-mixed MIME
	/// structure.  Multipart-mixed structures are commonly used in Internet e-mail
	/// to include an attachment in a message.
	/// </summary>
	[Serializable]
	public sealed class MimeMultipartMixed : MimeMultipart {
		internal MimeMultipartMixed(MimeMessageRFC822 aRoot, MimePart aParent, MimeTokenReader aReader, MimeHeaderSet aHeaders)
			: base(aRoot, aParent, aReader, aHeaders, true) {}

		internal override MimePart GetDisplayPart(IDisplayPartSelector selector) {
			// Same rule as the base class: the first child decides the display part, and an empty
			// multipart yields null.
			if(parts.Length > 0) return parts[0].GetDisplayPart(selector);
			return null;
		}
	}
}
