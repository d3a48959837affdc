using System;
using ixletor.MessageView.Headers;

namespace ixletor.MessageView.MimeParts.Multipart {
	/// <summary>
	/// The <see cref="MimeMultipartRelated"/> class describes a multipart-related MIME
	/// structure.  Multipart-related structures are commonly used in Internet e-mail
	/// when an e-mail contains association with one or more embedded pieces of content.
	/// </summary>
	[Serializable]
	public sealed class MimeMultipartRelated : MimeMultipart {
		internal MimeMultipartRelated(MimeMessageRFC822 aRoot, MimePart aParent, MimeTokenReader aReader, MimeHeaderSet aHeaders)
			: base(aRoot, aParent, aReader, aHeaders, true) {}

		internal override MimePart GetDisplayPart(IDisplayPartSelector selector) {
			// When the start parameter is present, the part with that Content-ID is displayed
			// instead of the first child. The parameter is written <id>, the Content-IDs without
			// the brackets.
			if(((Headers.Params.MultipartRelatedParams)ContentType.Params).Start != null) {
				return this.GetMimePartForContentID(HeaderParser.TrimAngleBrackets(((Headers.Params.MultipartRelatedParams)ContentType.Params).Start)).GetDisplayPart(selector);
			}
			// With no start parameter, this falls back to the first child, or to null when there
			// are no children.
			if(parts.Length > 0) return parts[0].GetDisplayPart(selector);
			return null;
		}
	}
}
