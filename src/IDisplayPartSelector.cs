/*
 * Contract for choosing which MIME part of a message gets displayed.
 */
namespace ixletor.MessageView
{
	using ixletor.MessageView.MimeParts;
	
	internal interface IDisplayPartSelector
	{
		MimePart SelectDisplayPart(MimePart[] parts);
	}
};
