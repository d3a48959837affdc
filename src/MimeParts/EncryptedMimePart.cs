/*
 * Represents an encrypted part whose content is decrypted and parsed only when first requested,
 * using the message's security plugin. Finish forces that step.
 */
using System;
using System.Configuration.Install;
using Microsoft.Win32;
using ixletor.MessageView.MimeParts.Multipart;

namespace ixletor.MessageView.MimeParts
{
	/// <summary>
	/// Defines a mime part that is in stored in an encrypted fashion.
	/// </summary>
	[Serializable()]
	public class EncryptedMimePart : MimePart
	{
		
		private MimePart underlyingMimePart = null;
		private MimeMultipartEncrypted multipartEncrypted;

		internal EncryptedMimePart(MimeMultipartEncrypted multipartEncrypted, MimeMessageRFC822 message, MimePart parent) : base(message, parent, null, null, false)
		{
			this.multipartEncrypted = multipartEncrypted;
		}

		public MimePart EnclosedMimePart
		{
			get
			{
				// Stays null when there is no plugin or it returns no decryptor, and the getter
				// then tries again on each call. The decrypted bytes come from the parent part's
				// stream and are parsed as a complete sub-part with its own headers.
				if (underlyingMimePart == null && base.messageRoot.securityPlugin != null)
				{
					System.Security.Cryptography.ICryptoTransform decryptor = base.messageRoot.securityPlugin.CreateDecryptor(multipartEncrypted);
					if (decryptor != null)
					{
						System.IO.Stream decrypted = new System.Security.Cryptography.CryptoStream(this.parentPart.GetStream(), decryptor, System.Security.Cryptography.CryptoStreamMode.Read);
						MimeTokenReader lineManager = new MimeTokenReader(new LineSource(decrypted, null));
						underlyingMimePart = base.ParseSubPart(lineManager);
						decrypted.Close();
					}
				}
				return underlyingMimePart;
			}
		}

		internal override void Finish()
		{
			// Reading the property is what performs the decryption and parsing.
			MimePart mp = EnclosedMimePart;
		}
	}
}
