using System;

namespace ixletor.MessageView.Headers
{
	/// <summary>
	/// Specifies the message disposition type.
	/// </summary>
	[Serializable]
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum ContentDispositionType
	{
		/// <summary>
		/// Inline
		/// </summary>
		Inline,
		
		/// <summary>
		/// Attachment
		/// </summary>
		Attachment,

		/// <summary>
		/// Other
		/// </summary>
		Other
	}
}
