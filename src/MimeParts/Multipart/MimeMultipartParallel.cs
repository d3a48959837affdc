using System;
using System.Collections;
using ixletor.MessageView.Headers;

namespace ixletor.MessageView.MimeParts.Multipart {
	/// <summary>
	/// The <see cref="MimeMultipartParallel"/> class describes a multipart-parallel MIME
	/// structure.  Multipart-parallel structures are similar to <see cref="MimeMultipartMixed"/>
	/// structures except that the ordered of the parts is unknown and may be indentical in nature.
	/// </summary>
	/// <seealso cref="MimeMultipartMixed"/>
	[Serializable]
	public sealed class MimeMultipartParallel : MimeMultipart {
		internal MimeMultipartParallel(MimeMessageRFC822 aRoot, MimePart aParent, MimeTokenReader aReader, MimeHeaderSet aHeaders)
			: base(aRoot, aParent, aReader, aHeaders, true) {}

		internal override void GetAttachments(ArrayList list) {
			// Every child's GetAllMimeParts is used here, so all of its parts are added to the
			// list, not only those that report as attachments.
			foreach(MimePart part in parts) {
				part.GetAllMimeParts(list);
			}
		}
	}
}
