using ixletor.MessageView.Headers;
using ixletor.MessageView.MimeParts;

namespace ixletor.MessageView
{
	/// <summary>
	/// Returns the first part in array order whose content type is text/html or text/plain, which
	/// ever comes first. Null entries are skipped, and the method returns null when nothing
	/// matches.
	/// </summary>
	internal class HtmlOrPlainPartSelector : IDisplayPartSelector
	{
		public MimePart SelectDisplayPart(MimePart[] A_0)
		{
			foreach (MimePart mimePart in A_0)
			{
				if (mimePart == null)
				{
					continue;
				}
				string contentType = (string)(StructuredHeader)mimePart.ContentType;
				if (contentType != "text/html" && contentType != "text/plain")
				{
					continue;
				}
				MimePart result = mimePart;
				return result;
			}
			return null;
		}
	}
}
