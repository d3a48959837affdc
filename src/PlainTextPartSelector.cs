/*
 * Returns the first part whose content type is exactly text/plain, or null. Every entry is
 * dereferenced, so parts must hold no null elements.
 */
using ixletor.MessageView.Headers;
using ixletor.MessageView.MimeParts;

namespace ixletor.MessageView
{
	internal class PlainTextPartSelector : IDisplayPartSelector
	{
		public MimePart SelectDisplayPart(MimePart[] parts)
		{
			foreach (MimePart mimePart in parts)
			{
				string contentType = mimePart.ContentType;
				if (contentType == "text/plain")
				{
					return mimePart;
				}
			}
			return null;
		}
	}
}
