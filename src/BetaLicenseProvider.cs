/*
 * Grants a BetaLicense by reading a 160-character key string from the License registry key under
 * HKEY_LOCAL_MACHINE and decrypting it with keys from a KeyWindow until LicenseKey.IsValid passes.
 * A granted license is cached in MessageView.sharedHelper and reused until the local date changes.
 * Every failure path ends in a LicenseException.
 */
using System;
using System.ComponentModel;
using Microsoft.Win32;

namespace ixletor.MessageView
{
	internal class BetaLicenseProvider : LicenseProvider
	{
		private KeyWindow keyWindow;

		private readonly int keyCount;

		public BetaLicenseProvider() : base()
		{
			// For a given Random implementation, the fixed seed and the 2484 discarded draws give
			// the same keyCount on every run, somewhere in 0..119.
			Random random = new Random(28);
			for (long num = 1L; num <= 2484L; num += 1L)
			{
				random.Next(120);
			}
			this.keyCount = random.Next(120);
		}

		public override License GetLicense(LicenseContext A_0, Type A_1, object A_2, bool A_3)
		{
			BetaLicense cachedLicense = MessageView.sharedHelper;
			if (cachedLicense != null && cachedLicense.IsValidToday())
			{
				return cachedLicense;
			}
			if (A_2 is MessageView)
			{
				((MessageView)A_2).licenseUsageMode = A_0.UsageMode;
			}
			// The empty catch also swallows the LicenseException thrown inside the try, so callers
			// get the one thrown after it.
			try
			{
				this.keyWindow = new KeyWindow();
				RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\talvolio solutions\\MessageView\\License", true);
				string text = null;
				if (registryKey != null)
				{
					text = (string)registryKey.GetValue(null);
				}
				if (text == null || text.Length != 160)
				{
					throw new LicenseException(A_1, A_2, "The beta period has expired. Please visit http://www.ixletor.example to check for a new version of MessageView.");
				}
				LicenseKey storedKey = new LicenseKey(text);
				// Each start index i takes a fresh clone and decrypts it with window keys i, i+1,
				// and so on, one on top of the other, stopping at the first state that validates.
				for (int i = 0; i < this.keyCount; i++)
				{
					LicenseKey candidate = storedKey.Clone();
					for (int num = i; num < this.keyCount; num++)
					{
						candidate.Decrypt(this.keyWindow.GetKeyAt(num));
						if (candidate.IsValid())
						{
							if (i != 0)
							{
								// A match found from a later start is re-encrypted with keys num
								// down to 0 and written back before the license is returned.
								for (int num2 = num; num2 >= 0; num2--)
								{
									candidate.Encrypt(this.keyWindow.GetKeyAt(num2));
								}
								registryKey.SetValue(null, candidate.ToString());
								registryKey.Close();
							}
							// The count passed in is num + 1, the one-based window position of the
							// key that made the key valid.
							MessageView.sharedHelper = new BetaLicense(DateTime.Now.Date, num + 1);
							return MessageView.sharedHelper;
						}
					}
				}
				registryKey.Close();
			}
			catch
			{
			}
			throw new LicenseException(A_1, A_2, "The beta period has expired. Please visit www.ixletor.example to check for a new version of MessageView");
		}
	}
}
