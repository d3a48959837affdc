using System;
using System.IO;
using ixletor.MessageView.Headers;
using ixletor.MessageView.Headers.Params;
using ixletor.MessageView;

namespace ixletor.MessageView.MimeParts.Message {
	/// <summary>
	/// The <see cref="MimeMessageExternalBody"/> class describes an external-body reference.
	/// </summary>
	[Serializable]
	public sealed class MimeMessageExternalBody : MimeMessage {
		MimeHeaderSet externalBodyPart;

		internal MimeMessageExternalBody(MimeMessageRFC822 aRoot, MimePart aParent,
			MimeTokenReader aReader, MimeHeaderSet aHeaders) : base(aRoot, aParent, aReader, aHeaders)
		{
			// Skips empty tokens between the outer headers and the inner header block of the
			// external body.
			while(aReader.PeekLine().Text == string.Empty)
				aReader.ReadLine();

			// The inner headers must be read before ReadBody, which consumes the rest of the part.
			externalBodyPart = aReader.ReadBlock();
			ReadBody(aReader);
		}

		/// <summary>
		/// The content is external: it comes from the security plugin, or is null where the
		/// plugin cannot fetch it.
		/// </summary>
		public override Stream GetStream() {
			return messageRoot.securityPlugin.GetExternalBodyStream(this);
		}
	}
}
