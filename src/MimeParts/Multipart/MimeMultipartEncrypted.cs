using System;
using ixletor.MessageView.Headers;
using ixletor.MessageView.MimeParts.Message;

namespace ixletor.MessageView.MimeParts.Multipart {
	/// <summary>
	/// The <see cref="MimeMultipartEncrypted"/> class describes a multipart-encrypted MIME
	/// structure.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Multipart-encrypted structures are used to store encryption-laden S/MIME messages.
	/// </para>
	/// </remarks>
	[Serializable]
	public sealed class MimeMultipartEncrypted : MimeMultipart {
		private EncryptedMimePart mimeEncryptedPart;
		private MimePart mimeControlPart;

		internal MimeMultipartEncrypted(MimeMessageRFC822 aRoot, MimePart aParent, MimeTokenReader aReader, MimeHeaderSet aHeaders)
			: base(aRoot, aParent, aReader, aHeaders, true) {

			// Expects the control part at index 0 and the encrypted part at index 1. Slot 1 is
			// replaced by the wrapper, so indexing and enumeration return it.
			try {
				// If there are fewer than two children, the exception is swallowed, and
				// ControlPart or EncryptedPart stay null.
				mimeControlPart = this[0];
				mimeEncryptedPart = new EncryptedMimePart(this, aRoot, this[1]);
				this.parts.SetValue(mimeEncryptedPart, 1);
			}
			catch{}
		}

		/// <summary>
		/// Gets the <see cref="MimePart"/> that is encrypted within this multipart.
		/// </summary>
		public EncryptedMimePart EncryptedPart {
			get { return mimeEncryptedPart; }
		}

		/// <summary>
		/// Gets the control part of the <see cref="MimeMultipartEncrypted"/> structure.
		/// </summary>
		public MimePart ControlPart {
			get { return mimeControlPart; }
		}

		/// <summary>
		/// Only the encrypted wrapper is finished; the control part is not visited.
		/// </summary>
		internal override void Finish() {
			if(mimeEncryptedPart != null) mimeEncryptedPart.Finish();
		}
	}
}
