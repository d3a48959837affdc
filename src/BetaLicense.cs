/*
 * A beta license that records its issue date and a count; IsValidToday accepts it only while that
 * issue date equals today's local date.
 */
using System;
using System.ComponentModel;

namespace ixletor.MessageView
{
	internal class BetaLicense : License
	{
		private int usageCount;

		private DateTime issueDate;

		public override string LicenseKey
		{
			get
			{
				return "ixletor.MessageView BETA License";
			}
		}

		internal BetaLicense(DateTime A_0, int A_1) : base()
		{
			this.issueDate = A_0;
			this.usageCount = A_1;
		}

		public bool IsValidToday()
		{
			return this.issueDate == DateTime.Now.Date;
		}

		public override void Dispose()
		{
		}
	}
}
