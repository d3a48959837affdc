using System;
using System.Runtime.InteropServices;

namespace ixletor.MessageView.Security {
	/// <summary>
	/// The <see cref="DownloadControlSet"/> class is a simple data container that defines behavior for an
	/// associated <see cref="MimeSecurityPlugin"/> object.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This class is typically used by a <see cref="MimeSecurityPlugin"/> override to describe
	/// features that are authorized or restricted for that plugin instance.
	/// </para>
	/// <para>
	/// There are three default instances of this class available through the <see langword="static"/>
	/// <see cref="LowTemplate"/>, <see cref="MediumTemplate"/> and <see cref="HighTemplate"/> properties.
	/// These templates can be copied and the properties can be modified to create new instances based on
	/// the settings described in those templtes.
	/// </para>
	/// </remarks>
	[Serializable, Guid("A3E05046-9D11-4d2e-9315-70B93DBE5CAA")]
	public class DownloadControlSet {
		/// <summary>
		/// Returns a <see cref="DownloadControlSet"/> object with all features enalbed.
		/// </summary>
		/// <value>
		/// A <see cref="DownloadControlSet"/> object that allows all features.
		/// </value>
		public static readonly DownloadControlSet LowTemplate = new ReadOnlyDownloadControlSet(true, true, true, true, true, true, true, true);

		/// <summary>
		/// Gets a <see cref="DownloadControlSet"/> object that enables a medium range of features.
		/// </summary>
		/// <value>
		/// A <see cref="DownloadControlSet"/> object that allows a medium range of features.
		/// </value>
		/// <remarks>
		/// <para>
		/// This template has a medium range of features enabled while restricting more advanced features.
		/// </para>
		/// </remarks>
		public static readonly DownloadControlSet MediumTemplate = new ReadOnlyDownloadControlSet(true, true, true, false, false, false, false, true);

		/// <summary>
		/// Gets a <see cref="DownloadControlSet"/> object that restricts all advanced features.
		/// </summary>
		/// <value>
		/// A <see cref="DownloadControlSet"/> object that restricts all advanced features.
		/// </value>
		public static readonly DownloadControlSet HighTemplate = new ReadOnlyDownloadControlSet(false, false, false, false, false, false, false, false);

		/// <summary>
		/// All eight fields start false, so the parameterless constructor gives a set that permits
		/// nothing, matching HighTemplate's values.
		/// </summary>
		private bool downloadImages, downloadVideos, downloadSounds, executeScripts;
		private bool executeJavaApplets, downloadActiveX, executeActiveX, downloadFrames;

		/// <summary>
		/// Initializes a new instance of the <see cref="DownloadControlSet"/> class.
		/// </summary>
		public DownloadControlSet() {}

		/// <summary>
		/// Initializes a new instance of the <see cref="DownloadControlSet"/> class based on the contents of the
		/// specified <paramref name="template"/> object.
		/// </summary>
		/// <param name="template">Another <see cref="DownloadControlSet"/> object that describes configuration parameters.</param>
		public DownloadControlSet(DownloadControlSet template)
			: this(template.DownloadImages, template.DownloadVideos, template.DownloadSounds, template.ExecuteScripts,
			template.ExecuteJavaApplets, template.DownloadActiveX, template.ExecuteActiveX, template.DownloadFrames) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="DownloadControlSet"/> class.
		/// </summary>
		/// <param name="downloadImages">A bool indicating that image downloads are permitted.</param>
		/// <param name="downloadVideos">A bool indicating that video downloads are permitted.</param>
		/// <param name="downloadSounds">A bool indicating that sound downloads are permitted.</param>
		/// <param name="executeScripts">A bool indicating that invocation of scripting languages is permitted.</param>
		/// <param name="executeJavaApplets">A bool indicating that Java applet execution is permitted.</param>
		/// <param name="downloadActiveX">A bool indicating that ActiveX downloads are permitted.</param>
		/// <param name="executeActiveX">A bool indicating that ActiveX code execution is permitted.</param>
		/// <param name="downloadFrames">A bool indicating that downloading frames are permitted.</param>
		internal DownloadControlSet(bool downloadImages, bool downloadVideos, bool downloadSounds, bool executeScripts,
			bool executeJavaApplets, bool downloadActiveX, bool executeActiveX, bool downloadFrames) {
			// Each parameter goes to the field of the same name, and the order of the assignments
			// has no effect. The template constructor passes values through the public getters, so
			// an overriding subclass is read through its overrides.
			this.downloadFrames = downloadFrames; this.executeActiveX = executeActiveX; this.downloadActiveX = downloadActiveX;
			this.executeJavaApplets = executeJavaApplets; this.executeScripts = executeScripts; this.downloadSounds = downloadSounds;
			this.downloadVideos = downloadVideos; this.downloadImages = downloadImages;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the plugin authorizes the use of images.
		/// </summary>
		/// <value>
		/// <see langword="true"/> to authorize image downloads; otherwise, <see langword="false"/>.
		/// </value>
		public virtual bool DownloadImages {
			// The properties are virtual so that ReadOnlyDownloadControlSet can override them; the
			// templates are instances of that subclass.
			get { return downloadImages; }
			set { downloadImages = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the plugin authorizes the use of video.
		/// </summary>
		/// <value>
		/// <see langword="true"/> to authorize video downloads; otherwise, <see langword="false"/>.
		/// </value>
		public virtual bool DownloadVideos {
			get { return downloadVideos; }
			set { downloadVideos = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the plugin authorizes the use of sounds.
		/// </summary>
		/// <value>
		/// <see langword="true"/> to authorize sound downloads; otherwise, <see langword="false"/>.
		/// </value>
		public virtual bool DownloadSounds {
			get { return downloadSounds; }
			set { downloadSounds = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the plugin authorizes the execution of scripts.
		/// </summary>
		/// <value>
		/// <see langword="true"/> to authorize execution of scripts; otherwise, <see langword="false"/>.
		/// </value>
		public virtual bool ExecuteScripts {
			get { return executeScripts; }
			set { executeScripts = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the plugin authorizes the execution of Java applets.
		/// </summary>
		/// <value>
		/// <see langword="true"/> to authorize execution of Java applets; otherwise, <see langword="false"/>.
		/// </value>
		public virtual bool ExecuteJavaApplets {
			get { return executeJavaApplets; }
			set { executeJavaApplets = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the plugin authorizes the use of ActiveX.
		/// </summary>
		/// <value>
		/// <see langword="true"/> to authorize downloading ActiveX content; otherwise, <see langword="false"/>.
		/// </value>
		public virtual bool DownloadActiveX {
			get { return downloadActiveX; }
			set { downloadActiveX = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the plugin authorizes the execution of ActiveX content.
		/// </summary>
		/// <value>
		/// <see langword="true"/> to authorize execution of ActiveX content; otherwise, <see langword="false"/>.
		/// </value>
		public virtual bool ExecuteActiveX {
			get { return executeActiveX; }
			set { executeActiveX = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the plugin authorizes the use of frames.
		/// </summary>
		/// <value>
		/// <see langword="true"/> to authorize frame downloads; otherwise, <see langword="false"/>.
		/// </value>
		public virtual bool DownloadFrames {
			get { return downloadFrames; }
			set { downloadFrames = value; }
		}

		/// <summary>
		/// Builds a SecurityFlags value starting from zero. Some flags are added when a field is
		/// true and others when a field is false, so a set that permits nothing does not yield
		/// zero.
		/// </summary>
		internal SecurityFlags GetFlags() {
			SecurityFlags retval = 0;
			if(downloadImages) retval |= SecurityFlags.AllowRemote;
			if(downloadVideos) retval |= SecurityFlags.AllowScripts;
			if(downloadSounds) retval |= SecurityFlags.AllowSounds;
			if(!executeScripts) retval |= SecurityFlags.AllowAttachments;
			if(!executeJavaApplets) retval |= SecurityFlags.BlockExternal;
			if(!executeActiveX) retval |= SecurityFlags.WarnOnLinks;
			if(!downloadActiveX) retval |= SecurityFlags.TrustSender;
			if(!downloadFrames) retval |= SecurityFlags.Encrypted;
			return retval;
		}
	}
}
