using System;
using System.IO;
using System.ComponentModel;
using System.Security.Cryptography;
using ixletor.MessageView.MimeParts;
using ixletor.MessageView.MimeParts.Multipart;
using ixletor.MessageView.MimeParts.Message;

namespace ixletor.MessageView.Security {
	/// <summary>
	/// The <see cref="MimeSecurityPlugin"/> class defines the basic language to create downloading and execution control
	/// for MPEF-based S/MIME plugins.
	/// </summary>
	/// <remarks>
	/// <para>
	/// When MPEF classes encounter security-related hooks in MIME data, they call the functions provided in this class.
	/// </para>
	/// </remarks>
	public abstract class MimeSecurityPlugin {
		/// <summary>
		/// Asks the plugin if streams are to be filtered through an encyrption object.
		/// </summary>
		/// <param name="multipartEncrypted">A <see cref="MimeMultipartEncrypted"/> object that is to be decrypted.</param>
		/// <returns>An <see cref="ICryptoTransform"/> instance.</returns>
		/// <remarks>
		/// <para>
		/// If the plugin implements functionality to decrypt S/MIME message streams, it can return a preconfigured
		/// object here to do so.
		/// </para>
		/// </remarks>
		public abstract ICryptoTransform CreateDecryptor(MimeMultipartEncrypted multipartEncrypted);

		/// <summary>
		/// Asks the plugin for the verification state of a message.
		/// </summary>
		/// <param name="multipartSigned">The <see cref="MimeMultipartSigned"/> object that needs to be verified.</param>
		/// <returns>One of the values of <see cref="VerificationState"/>.</returns>
		/// <remarks>
		/// <para>
		/// If the plugin implements signature verification, it should return a value from this function that
		/// describes the evidence state or validity of the message.
		/// </para>
		/// </remarks>
		public abstract VerificationState Verify(MimeMultipartSigned multipartSigned);

		/// <summary>
		/// Asks a plugin for a stream that originates externally to the message.
		/// </summary>
		/// <param name="messageExternalBody">A <see cref="MimeMessageExternalBody"/> object containing a pointer to an external entity.</param>
		/// <returns>A <see cref="Stream"/> object that provides the content or <see langword="null"/> if the data is
		/// not available.</returns>
		/// <remarks>
		/// <para>
		/// Most plugins will not be aware of how to take the data present in an external-body and acquire it.
		/// If the plugin does understand external data, it should return a stream that can access the data.
		/// </para>
		/// <para>
		/// If the plugin is not certain what to do with external data, the plugin should return <see langword="null"/>.
		/// </para>
		/// </remarks>
		public abstract Stream GetExternalBodyStream(MimeMessageExternalBody messageExternalBody);

		/// <summary>
		/// A default implementation of <see cref="MimeSecurityPlugin"/>.
		/// </summary>
		public static MimeSecurityPlugin Standard = new DefaultSecurityPlugin();
	}

	/// <summary>
	/// This is the plugin behind MimeSecurityPlugin.Standard. It offers no decryptor, never
	/// verifies, and cannot fetch external bodies.
	/// </summary>
	internal class DefaultSecurityPlugin : MimeSecurityPlugin {
		public DefaultSecurityPlugin() {}
		public override ICryptoTransform CreateDecryptor(MimeMultipartEncrypted multipartEncrypted) {
			// A null result means no decrypting transform is offered for this part.
			return null;
		}

		public override VerificationState Verify(MimeMultipartSigned multipartSigned) {
			// Every signed part is reported as NotVerified, whatever its content.
			return VerificationState.NotVerified;
		}

		public override Stream GetExternalBodyStream(ixletor.MessageView.MimeParts.Message.MimeMessageExternalBody messageExternalBody) {
			// Null is the documented answer when external data is not available.
			return null;
		}
	}

	/// <summary>
	/// Built only by the three static template fields of DownloadControlSet. The getters are
	/// overridden, but no setters are declared here.
	/// </summary>
	[Serializable, ImmutableObject(true)]
	internal class ReadOnlyDownloadControlSet : DownloadControlSet {
		/// <summary>
		/// The argument order must match the DownloadControlSet constructor, because values are
		/// forwarded position by position.
		/// </summary>
		public ReadOnlyDownloadControlSet(bool downloadImages, bool downloadVideos, bool downloadSounds, bool executeScripts,
			bool executeJavaApplets, bool downloadActiveX, bool executeActiveX, bool downloadFrames)
			: base(downloadImages, downloadVideos, downloadSounds, executeScripts, executeJavaApplets,
			downloadActiveX, executeActiveX, downloadFrames) {}

		public override bool DownloadImages {
			get { return base.DownloadImages; }
			set { throw new NotSupportedException(); }
		}

		public override bool DownloadVideos {
			get { return base.DownloadVideos; }
			set { throw new NotSupportedException(); }
		}

		public override bool DownloadSounds {
			get { return base.DownloadSounds; }
			set { throw new NotSupportedException(); }
		}

		public override bool ExecuteScripts {
			get { return base.ExecuteScripts; }
			set { throw new NotSupportedException(); }
		}

		public override bool ExecuteJavaApplets {
			get { return base.ExecuteJavaApplets; }
			set { throw new NotSupportedException(); }
		}

		public override bool DownloadActiveX {
			get { return base.DownloadActiveX; }
			set { throw new NotSupportedException(); }
		}

		public override bool ExecuteActiveX {
			get { return base.ExecuteActiveX; }
			set { throw new NotSupportedException(); }
		}

		public override bool DownloadFrames {
			get { return base.DownloadFrames; }
			set { throw new NotSupportedException(); }
		}
	}
}
