using System;
using System.Collections;
using ixletor.MessageView.Headers;

namespace ixletor.MessageView.MimeParts.Multipart {
	/// <summary>
	/// The <see cref="MimeMultipartAlternative"/> class describes a multipart-alternative MIME
	/// structure.  Multipart-alternative structures are commonly used in Internet e-mail
	/// in the form of HTML/plaintext alternative messages.
	/// </summary>
	[Serializable]
	public sealed class MimeMultipartAlternative : MimeMultipart {
		internal MimeMultipartAlternative(MimeMessageRFC822 aRoot, MimePart aParent, MimeTokenReader aReader, MimeHeaderSet aHeaders)
			: base(aRoot, aParent, aReader, aHeaders, true) {}

		internal override MimePart GetDisplayPart(IDisplayPartSelector selector) {
			ArrayList l = new ArrayList();
			MimePart retval = null;
			foreach(MimePart mp in this) {
				if((retval = mp.GetDisplayPart(selector)) != null) {
					l.Add(retval);
				}
			}
			// Candidates are gathered in document order and then reversed, so the selector sees
			// the last alternative first. Children with no display part are left out, and the
			// array passed may be empty.
			l.Reverse();
			return selector.SelectDisplayPart((MimePart[])l.ToArray(typeof(MimePart)));
		}
	}
}
