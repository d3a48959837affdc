/*
 * Leaf part types for the simple media types. All of them except MimeText read their body at once
 * through MimePart.ReadBody. MimeText reads its own body line by line, storing the text and
 * pulling out embedded 'begin <number> <name>' … 'end' blocks as separate MimeApplication
 * attachments.
 */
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

		/// <summary>
		/// Every application part counts as an attachment, whatever its disposition.
		/// </summary>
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
		/// <summary>
		/// Passes readNow as false so the base does not consume the body; this constructor reads it
		/// instead. Any failure is rethrown as a MessageViewException.
		/// </summary>
		internal MimeText(MimeMessageRFC822 message, MimePart parent, MimeTokenReader lineManager, MimeHeaderSet headerExtractor)
			: base(message, parent, lineManager, headerExtractor, false)
		{
			try
			{
				BodyWriter sw = null;
				try
				{
					// If creating or wrapping the store stream fails, sw stays null, and lines are
					// then located but not stored.
					sw = new BodyWriter(MimeUtil.WrapStream(message.decodedStore.Create(this), ContentTransferEncoding, CryptoStreamMode.Write));
				}
				catch{}

				MimeToken thisLine;
				MimeToken lastLine = MimeToken.Sentinel;
				// Unlike ReadBody, this loop ends when ReadLine returns a token whose Text is
				// null.
				while ((thisLine = lineManager.ReadLine()).Text != null)
				{
					if (thisLine.Text != string.Empty && bodyStart == -1)
					{
						bodyStart = thisLine.Position;
					}

					if (thisLine.Text.ToLower().StartsWith("begin "))
					{
						string[] spaceSeparate = thisLine.Text.Split();
						// A line such as "begin 644 photo.jpg" starts an embedded file only when
						// its second word parses as a number. Otherwise, or when anything below
						// throws, the line is kept as ordinary text.
						if (spaceSeparate.Length >= 3)
						{
							try
							{
								int.Parse(spaceSeparate[1]);

								// The line after "begin" is peeked, not consumed, to detect the
								// encoding, and the third word becomes the file name.
								MimeHeaderSet hpps = MimeHeaderSet.BuildAttachmentHeaders(DecodingTransform.DetectEncoding(lineManager.PeekLine().Text), spaceSeparate[2]);
								
								if (attachments == null)
								{
									attachments = new ArrayList();
								}

								// Section markers are pushed before the embedded file is parsed
								// and popped in reverse order, even when parsing throws.
								lineManager.BeginSection("end");
								lineManager.BeginSection(" ");
								lineManager.BeginSection("'");

								try
								{
									// Embedded files get this text part's parent as their parent,
									// not the text part itself.
									attachments.Add(new MimeApplication(message, base.parentPart, lineManager, hpps));
								}
								finally
								{
									lineManager.EndSection("'");
									lineManager.EndSection(" ");
									lineManager.EndSection("end");
								}
								MimeToken lr;
								// Consumes lines through the 'end' line. The begin line, the
								// embedded content and the 'end' line never reach the stored text.
								do
								{
									lr = lineManager.ReadLine();
								}
								while (lr.Text != null && !lr.Text.ToLower().StartsWith("end"));
								// the text goes on after the embedded file, and may hold more of them
								continue;
							}
							catch{}
						}
					}
						
					if (sw != null)
					{
						sw.WriteLine(thisLine.Text);
					}

					lastLine = thisLine;
				}

				// lastLine skips begin … end blocks, so a text that ends with an embedded file
				// ends its range at the last plain line. With no plain lines at all, bodyEnd stays
				// -1.
				if (lastLine.Text != null)
				{
					bodyEnd = lastLine.Position + lastLine.Text.Length - 1;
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

		/// <summary>
		/// Embedded files are handed out only once. The list is then cleared, so a later call adds
		/// only the part itself, if its disposition marks it as an attachment.
		/// </summary>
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
