/*
 * Holds the signed content of a signed multipart. The constructor records the raw lines, headers
 * included, and writes them as plain lines to the backing store when one is available.
 * EnclosedMimePart later parses them into the real part. The tree walks delegate to that enclosed
 * part and return nothing until it has been parsed, which Finish forces.
 */
using System;
using System.IO;
using System.Collections;
using ixletor.MessageView.Headers;
using ixletor.MessageView.Storage;

namespace ixletor.MessageView.MimeParts
{
	/// <summary>
	/// This class represents signed MimePart objects (such as from multipart/signed messages).
	/// </summary>
	[Serializable()]
	public sealed class SignedMimePart : MimePart
	{
		private MimePart underlyingMimePart = null;

		/// <summary>
		/// No headers are passed, so the span starts at the very first line, even an empty one.
		/// dataStart and bodyStart both take that line's position.
		/// </summary>
		internal SignedMimePart(MimeMessageRFC822 message, MimePart parent, MimeTokenReader lineManager) :  base(message, parent, null, null, false)
		{
			if (message.decodedStore != null)
			{
				stream = message.decodedStore.Create(this);
				if (stream != null)
				{
					writer = new BodyWriter(stream);
				}
			}

			MimeToken thisLine;
			MimeToken lastLine = MimeToken.Sentinel;
			while ((thisLine = lineManager.ReadNext(writer == null)) != MimeToken.Sentinel)
			{
				if (bodyStart == -1)
				{
					this.dataStart = thisLine.Position;
					bodyStart = thisLine.Position;
				}
				if (writer != null)
				{
					writer.WriteLine(thisLine.Text);
				}

				lastLine = thisLine;
			}

			bodyEnd = lastLine.Position + lastLine.Length - 1;

			if (writer != null)
			{
				isStored = writer.CloseSucceeded();
			}
		}

		internal override MimePart GetMimePartForContentID(string contentID)
		{
			if (this.underlyingMimePart != null) return this.underlyingMimePart.GetMimePartForContentID(contentID);
			return null;
		}

		internal override void GetAttachments(ArrayList list)
		{
			if (underlyingMimePart != null) underlyingMimePart.GetAttachments(list);
		}


		internal override MimePart GetDisplayPart(IDisplayPartSelector selector)
		{
			if (underlyingMimePart != null) return underlyingMimePart.GetDisplayPart(selector);
			return null;
		}

		/// <summary>
		/// Returns the underlying MimePart associated with this Signed MimePart.
		/// This is useful for getting at the true contents of this MimePart, rather than the cryptographically signed blob.
		/// </summary>
		public MimePart EnclosedMimePart
		{
			get 
			{
				if (underlyingMimePart == null)
				{
					// Parses from the raw signed content that GetStream returns, and the enclosed
					// part's parent is this part.
					MimeTokenReader lm = new MimeTokenReader(new LineSource(GetStream(), null));
					underlyingMimePart = base.ParseSubPart(lm, this);
					lm.Close();
				}
				return underlyingMimePart; 
			}
		}

		/// <summary>
		/// Prefers the stored raw copy. Otherwise it caches the message's original stream in
		/// originalStreamCache, keyed by this part, and reads the range from dataStart to bodyEnd
		/// from it. Any exception gives null.
		/// </summary>
		internal override Stream GetOriginalStream()
		{

			try
			{
				if (isStored)
				{
					return messageRoot.DecodedBackingStore.Open(this);
				}
				else if (!messageRoot.originalStreamCache.Contains(this))
				{
					messageRoot.originalStreamCache.Add(this, messageRoot.GetOriginalStream());
				}

			
				return GetDecodingRangeStream(messageRoot.originalStreamCache.OpenStream(this)); 
			}
			catch 
			{
				return null;
			}
		}


		/// <summary>
		/// The range starts at dataStart, the first line of the signed block.
		/// </summary>
		internal override Stream GetDecodingRangeStream(Stream stream)
		{
			return MimeUtil.WrapStream(new BufferedRangeStream(stream, dataStart, bodyEnd), ContentTransferEncoding, System.Security.Cryptography.CryptoStreamMode.Read); 
		}

		internal override void Finish()
		{
			MimePart mp = EnclosedMimePart;
		}

		/// <summary>
		/// Returns the raw signed content, the same data that EnclosedMimePart parses.
		/// </summary>
		public override Stream GetStream()
		{
			return GetOriginalStream();
		}
	}
}
