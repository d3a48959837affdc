using System;

namespace ixletor.MessageView.Headers
{
	/// <summary>
	/// Specifies the content transfer encoding of a MimePart.
	/// </summary>
	[Serializable]
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum TransferEncoding
	{
		/// <summary>
		/// 7bit
		/// </summary>
		SevenBit,

		/// <summary>
		/// 8bit
		/// </summary>
		EightBit,

		/// <summary>
		/// Binary
		/// </summary>
		Binary,

		/// <summary>
		/// Base64
		/// </summary>
		Base64,

		/// <summary>
		/// Quoted-printable
		/// </summary>
		QuotedPrintable,

		/// <summary>
		/// Uuencode
		/// </summary>
		Uue,

		/// <summary>
		/// Xxencode
		/// </summary>
		Xxe,

		/// <summary>
		/// Other
		/// </summary>
		Other
	}
}
