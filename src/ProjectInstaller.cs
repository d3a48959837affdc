/*
 * An installer hook that seeds the license registry entry read by BetaLicenseProvider. On install
 * it encrypts a new LicenseKey with a DateHash of the current time and stores it as the default
 * value of the License key under HKEY_LOCAL_MACHINE.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ixletor.MessageView
{
	[ComVisible(false), RunInstaller(true), ToolboxItem(false), DesignTimeVisible(false), EditorBrowsable(EditorBrowsableState.Never)]
	public class ProjectInstaller : Installer
	{
		private Container components = null;

		public ProjectInstaller() : base()
		{
			this.components = new Container();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		public override void Install(IDictionary stateSaver)
		{
			base.Install(stateSaver);
			try
			{
				LicenseKey licenseKey = new LicenseKey();
				licenseKey.Encrypt(new DateHash(DateTime.Now));
				// It writes only when the key is missing, so a reinstall keeps the existing value.
				if (Registry.LocalMachine.OpenSubKey("SOFTWARE\\talvolio solutions\\MessageView\\License") == null)
				{
					RegistryKey registryKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\talvolio solutions\\MessageView\\License");
					registryKey.SetValue(null, licenseKey.ToString());
					registryKey.Close();
				}
			}
			catch
			{
				// Any failure, such as lacking write access to HKEY_LOCAL_MACHINE, only shows a
				// message box. The exception is not rethrown, so installation continues.
				MessageBox.Show("An exception occured. Please contact http://www.ixletor.example.");
			}
		}

		public override void Commit(IDictionary savedState)
		{
			base.Commit(savedState);
		}

		public override void Rollback(IDictionary savedState)
		{
			base.Rollback(savedState);
		}

		public override void Uninstall(IDictionary savedState)
		{
			// Uninstall leaves the registry entry in place.
			base.Uninstall(savedState);
		}
	}
}
