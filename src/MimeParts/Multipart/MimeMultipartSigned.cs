using System;
using System.Collections;
using ixletor.MessageView.Headers;
using ixletor.MessageView.MimeParts.Message;
using ixletor.MessageView.Security;

namespace ixletor.MessageView.MimeParts.Multipart {
	/// <summary>
	/// The <see cref="MimeMultipartSigned"/> class describes a multipart-signed MIME
	/// structure.  Multipart-signed structures are used in signed S/MIME messages.
	/// </summary>
	/// <remarks>
	/// Unlike other multipart derivatives, MPEF will automatically request <see cref="VerificationState"/>
	/// information from your plugin if <see cref="MimeSecurityPlugin"/> is present when the
	/// <see cref="MimeMessageRFC822.Finish()"/> method is called.
	/// </remarks>
	[Serializable]
	public sealed class MimeMultipartSigned : MimeMultipart {
		private SignedMimePart mimeSignedPart;
		private MimePart mimeControlPart;
		private VerificationState verificationState;

		/// <summary>
		/// Passes false to the base constructor, and the children are then parsed here by the loop
		/// below.
		/// </summary>
		internal MimeMultipartSigned(MimeMessageRFC822 aRoot, MimePart aParent, MimeTokenReader aReader, MimeHeaderSet aHeaders)
			: base(aRoot, aParent, aReader, aHeaders, false) {

			try {
				MimeToken boundary, lastBoundary = MimeToken.Sentinel;
				ArrayList
					mps = new ArrayList();
				Headers.Params.MultipartParams mparams = (Headers.Params.MultipartParams)((ContentTypeHeader)aHeaders.GetHeaderValue("content-type")).Params;
				// Reads tokens until one has a null Key, which is the reader's end of input.
				while((boundary = aReader.ReadLine()).Text != null) {
					// Only opening delimiters start a part. The first becomes the signed part, the
					// second the control part, and any later parts are skipped.
					if(mparams.IsDelimiter(boundary.Text) && !mparams.IsCloseDelimiter(boundary.Text)) {
						aReader.BeginSection(mparams.delimiter);
						if(mimeSignedPart == null)
							mps.Add(mimeSignedPart = new SignedMimePart(messageRoot, null, aReader));
						else if(mimeControlPart == null)
							mps.Add(mimeControlPart = ParseSubPart(aReader));
						aReader.EndSection(mparams.delimiter);
					}
					lastBoundary = boundary;
				}
				if(lastBoundary.Text != null) {
					// bodyEnd lands on the last character of the final token read. For example, a
					// token at position 100 with a 10-character key gives 109.
					bodyEnd = lastBoundary.Position + lastBoundary.Text.Length - 1;
				}
				parts = (MimePart[])mps.ToArray(typeof(MimePart));
			}
			catch(Exception e) {
				// Any parse failure surfaces as a MessageViewException wrapping the original
				// exception.
				throw new MessageViewException(e);
			}
		}

		internal override MimePart GetDisplayPart(IDisplayPartSelector selector) {
			// Display always comes from the signed content, never from the control part; a body
			// with no part has nothing to display.
			if(mimeSignedPart == null) return null;
			return mimeSignedPart.GetDisplayPart(selector);
		}

		/// <summary>
		/// Gets the portion of the multipart-signed MIME stream that represents the signed content.
		/// </summary>
		/// <value>
		/// A <see cref="SignedMimePart"/> object that is the signed content.
		/// </value>
		public SignedMimePart SignedPart {
			get { return mimeSignedPart; }
		}

		/// <summary>
		/// Gets the portion of the multipart-signed MIME stream that represents the signature content.
		/// </summary>
		/// <value>
		/// A <see cref="MimePart"/> object that contains machine readable content for the signature.
		/// </value>
		public MimePart ControlPart {
			get { return mimeControlPart; }
		}

		/// <summary>
		/// Gets the verification state of the multipart-signed VMIME stream.
		/// </summary>
		/// <value>
		/// One of the values of <see cref="VerificationState"/> indicating that the signature has been
		/// verified.
		/// </value>
		public VerificationState VerificationState {
			get { return verificationState; }
		}

		internal override void Finish() {
			if(mimeSignedPart != null) mimeSignedPart.Finish();

			// An exception thrown by the plugin is swallowed, leaving verificationState at its
			// default value.
			try {
				if(messageRoot.securityPlugin != null)
					this.verificationState = messageRoot.securityPlugin.Verify(this);
			}
			catch{}
		}
	}
}
