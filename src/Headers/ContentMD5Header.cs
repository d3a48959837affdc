/*
 * Holds the expected digest from a Content-MD5 header and checks it on demand against the MD5 of
 * its part's decoded stream. MimePart sets the part field right after construction. IsValid
 * computes the digest once and caches the result.
 */
using ixletor.MessageView.MimeParts;
using System.Security.Cryptography;
using System;

namespace ixletor.MessageView.Headers
{
	/// <summary>
	/// Represents the contents and accompanying parameters of a Content-MD5 header, which holds an RFC1864-typed
	/// MIME header. 
	/// </summary>
	[System.Serializable]
	public sealed class ContentMD5Header : StructuredHeader
	{
		internal MimePart part;
		private bool validRun = false;
		private bool valid = false;
		private Guid actualMD5;
		private byte[] expectedMD5;

		/// <summary>
		/// The header holds the base64 form of the 16-byte digest.
		/// </summary>
		internal ContentMD5Header(string token)
		{
			base.value = token.Trim();
			// Throws FormatException on text that is not base64, so a malformed header fails at
			// construction.
			this.expectedMD5 = Convert.FromBase64String(base.value);
		}

		/// <summary>
		/// Returns the computed digest only after IsValid has run; before that it is the default
		/// Guid.
		/// </summary>
		public Guid ToGuid()
		{
			return actualMD5;
		}

		/// <summary>
		/// Returns a value indicating whether this MimePart has been correctly decoded or not. 
		/// This property can be used to warn the end-user if a particular MimePart is known to
		/// have been poorly encoded.
		/// </summary>
		/// <returns>A boolean value indicating true if the MimePart has been correctly decoded,
		/// or false if the MimePart could not be correctly decoded.</returns>
		public bool IsValid()
		{
			// Both digests are compared as Guids, which hold exactly 16 bytes. new Guid throws
			// ArgumentException when the decoded header has any other length. When the part has no
			// stream, actualMD5 keeps its default value.
			if (!validRun)
			{
				System.IO.Stream s = part.GetStream();
				if (s != null)
				{
					actualMD5 = new Guid(new MD5CryptoServiceProvider().ComputeHash(s));
					s.Close();
				}
				validRun = true;
				valid = (actualMD5 == new Guid(expectedMD5));
			}

			return valid;
		} 
	}
}
