/*
 * Parses a Content-Disposition value into its disposition token, a matching enum value and its
 * parameters. Both are read with one AddressParser, so the parameter reading starts where the
 * token ended.
 */
using ixletor.MessageView.Headers.Params;

namespace ixletor.MessageView.Headers
{
	/// <summary>
	/// Represents the contents and accompanying parameters of a Content-Disposition header
	/// </summary>
	[System.Serializable]
	public sealed class ContentDispositionHeader : StructuredHeader
	{
		/// <summary>
		/// Shared by every part that lacks the header; it is created on first use by Default.
		/// </summary>
		private static ContentDispositionHeader empty;
		private ContentDispositionType contentDispositionType = ContentDispositionType.Other;

		internal ContentDispositionHeader(string input)
		{
			AddressParser tokenizer = new AddressParser(input);
			base.value = tokenizer.ReadAtom();
			try
			{ 
				// Hyphens are removed and case is ignored, so "ATTACHMENT" maps to
				// ContentDispositionType.Attachment. Unknown or empty tokens make Enum.Parse
				// throw, which falls back to Other.
				contentDispositionType = (ContentDispositionType)System.Enum.Parse(typeof(ContentDispositionType), Value.Replace("-", string.Empty), true);
			}
			catch
			{
				contentDispositionType = ContentDispositionType.Other;
			}
			base.parameters = new ContentDispositionParams(tokenizer.ReadParameters());
		}
		
		/// <summary>
		/// Returns the disposition type that is contained within this header, which is useful for finding 
		/// out if the MimePart this header belongs to is an attachment (ContentDispositionType.Attachment)
		/// </summary>
		public ContentDispositionType ContentDispositionType
		{
			get { return this.contentDispositionType; }
		}

		internal static ContentDispositionHeader Default
		{
			get 
			{
				if (empty == null) 
				{
					empty = new ContentDispositionHeader("inline");
				}
				return empty;	
			}
		}
	}
}
