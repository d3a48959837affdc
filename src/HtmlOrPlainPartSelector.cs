/*
 * Returns the first non-null part whose content type is exactly text/html or text/plain, whichever
 * comes first in the array, or null when none matches.
 */
using ixletor.MessageView.Headers;
using ixletor.MessageView.MimeParts;

namespace ixletor.MessageView
{
	internal class HtmlOrPlainPartSelector : IDisplayPartSelector
	{
		public MimePart SelectDisplayPart(MimePart[] parts)
		{
			foreach (MimePart mimePart in parts)
			{
				if (mimePart == null)
				{
					continue;
				}
				string contentType = mimePart.ContentType;
				if (contentType != "text/html" && contentType != "text/plain")
				{
					continue;
				}
				return mimePart;
			}
			return null;
		}
	}
}
