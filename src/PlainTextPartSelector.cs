using ixletor.MessageView.Headers;
using ixletor.MessageView.MimeParts;

namespace ixletor.MessageView
{
	/// <summary>
	/// Returns the first text/plain part in array order, or null when there is none.
	/// </summary>
	internal class PlainTextPartSelector : IDisplayPartSelector
	{
		public MimePart SelectDisplayPart(MimePart[] A_0)
		{
			foreach (MimePart mimePart in A_0)
			{
				string contentType = (string)(StructuredHeader)mimePart.ContentType;
				if (contentType == "text/plain")
				{
					MimePart result = mimePart;
					return result;
				}
			}
			return null;
		}
	}
}
