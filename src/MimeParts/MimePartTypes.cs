using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using ixletor.MessageView.Storage;
using ixletor.MessageView.Headers;

namespace ixletor.MessageView.MimeParts
{
	/// <summary>
	/// Represents a MimePart with a content-type of application.
	/// </summary>
	[Serializable()]
	public sealed class MimeApplication : MimePart
	{
		internal MimeApplication(MimeMessageRFC822 message, MimePart parent, MimeTokenReader lineManager, MimeHeaderSet headerExtractor)
			: base(message, parent, lineManager, headerExtractor, true)
		{
		}

		internal override void GetAttachments(ArrayList list)
		{
			list.Add(this);
		}
	}

	/// <summary>
	/// Represents a MimePart with a content-type of audio.
	/// </summary>
	[Serializable()]
	public sealed class MimeAudio : MimePart
	{
		internal MimeAudio(MimeMessageRFC822 message, MimePart parent, MimeTokenReader lineManager, MimeHeaderSet headerExtractor)
			: base(message, parent, lineManager, headerExtractor, true)
		{
		}
	}

	/// <summary>
	/// Represents a MimePart with a content-type of image.
	/// </summary>
	[Serializable()]
	public sealed class MimeImage : MimePart
	{
		internal MimeImage(MimeMessageRFC822 message, MimePart parent, MimeTokenReader lineManager, MimeHeaderSet headerExtractor)
			: base(message, parent, lineManager, headerExtractor, true)
		{
		}
	}

	/// <summary>
	/// Represents a MimePart with a content-type of text.
	/// </summary>
	[Serializable()]
	public sealed class MimeText : MimePart
	{
		private ArrayList attachments;
		internal MimeText(MimeMessageRFC822 message, MimePart parent, MimeTokenReader lineManager, MimeHeaderSet headerExtractor)
			: base(message, parent, lineManager, headerExtractor, false)
		{
			try
			{
				BodyWriter sw = null;
				try
				{
					sw = new BodyWriter(MimeUtil.WrapStream(message.decodedStore.Create(this), ContentTransferEncoding, CryptoStreamMode.Write));
				}
				catch{}

				MimeToken thisLine;
				MimeToken lastLine = MimeToken.Empty;
				while ((thisLine = lineManager.Read()).Data != null)
				{
					if (thisLine.Data != string.Empty && bodyStart == -1)
					{
						bodyStart = thisLine.StartIndex;
					}

					if (thisLine.Data.ToLower().StartsWith("begin "))
					{
						string[] spaceSeparate = thisLine.Data.Split();
						if (spaceSeparate.Length >= 3)
						{
							try
							{
								int.Parse(spaceSeparate[1]);

								MimeHeaderSet hpps = MimeHeaderSet.BuildAttachmentHeaders(DecodingTransform.DetectEncoding(lineManager.Peek().Data), spaceSeparate[2]);
								
								if (attachments == null)
								{
									attachments = new ArrayList();
								}

								lineManager.PushTerminator("end");
								lineManager.PushTerminator(" ");
								lineManager.PushTerminator("'");

								attachments.Add(new MimeApplication(message, base.parentPart, lineManager, hpps));

								lineManager.PopTerminator("'");
								lineManager.PopTerminator(" ");
								lineManager.PopTerminator("end");
								MimeToken lr;
								do
								{
									lr = lineManager.Read();
								}
								while (lr.Data != null && !lr.Data.ToLower().StartsWith("end"));
								break;
							}
							catch{}
						}
					}
						
					if (sw != null)
					{
						sw.WriteLine(thisLine.Data);
					}

					lastLine = thisLine;
				}

				if (lastLine.Data != null)
				{
					bodyEnd = lastLine.StartIndex + lastLine.Data.Length - 1;
				}

				if (sw != null)
				{
					isStored = sw.CloseSucceeded();
				}
			}
			catch (Exception e)
			{
				throw new MessageViewException(e);
			}
		}
		internal override MimePart GetDisplayPart(IDisplayPartSelector selector)
		{
			return this;
		}

		internal override void GetAttachments(ArrayList list)
		{
			if (attachments != null)
			{
				list.AddRange(attachments);
				attachments = null;
			}

			base.GetAttachments(list);
		}
	}

	/// <summary>
	/// Represents a MimePart with a content-type of video.
	/// </summary>
	[Serializable()]
	public sealed class MimeVideo : MimePart
	{
		internal MimeVideo(MimeMessageRFC822 message, MimePart parent, MimeTokenReader lineManager, MimeHeaderSet headerExtractor)
			: base(message, parent, lineManager, headerExtractor, true)
		{
		}
	}
}
