namespace ixletor.MessageView.Security
{
	/// <summary>
	/// Specifies the state that the encrypted/signed MimePart in.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum VerificationState
	{
		/// <summary>
		/// Verification of the signature has not happened.
		/// </summary>
		NotVerified,
		
		/// <summary>
		/// Signature is invalid.
		/// </summary>
		Invalid,
		
		/// <summary>
		/// Signature verified.
		/// </summary>
		Verified
	}
}
