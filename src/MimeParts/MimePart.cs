/*
 * Base of the parsed MIME tree. Each part records where its body lies in the original message, its
 * parsed headers, and optionally a decoded copy written to the message's backing store during
 * parsing. CreateMimePart picks a concrete subclass from the Content-Type, and subclass
 * constructors read their body from a shared MimeTokenReader, so parts are built in stream order.
 * GetStream returns the stored copy when there is one; otherwise it re-reads the byte range from
 * the parent's or the message's original stream through a decoding wrapper. Containers override
 * the virtual tree walks for attachments, the display part and content-ID lookup.
 */
using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using ixletor.MessageView.Storage;
using ixletor.MessageView.MimeParts.Multipart;
using ixletor.MessageView.MimeParts.Message;
using ixletor.MessageView.Headers;
using ixletor.MessageView.Headers.Params;

namespace ixletor.MessageView.MimeParts
{
	/// <summary>
	/// The MessageView MimePart class is the root oject for other MIME-derived parts
	/// that can also be MIME parts.
	/// </summary>
	[Serializable()]
	public abstract class MimePart
	{
		#region Constructors

		/// <summary>
		/// Every part gets a fresh Guid, which UniqueID exposes.
		/// </summary>
		internal MimePart()
		{
			id = Guid.NewGuid();
		}
		/// <summary>
		/// When headers are given, this reads the transfer encoding, type, MD5, ID and disposition
		/// from them. A missing Content-ID gets a generated one, and a missing disposition gets the
		/// shared inline default. Without headers, only an empty HeaderCollection is set, and
		/// ContentType, ContentID and ContentDisposition stay null.
		/// </summary>
		internal MimePart(MimeMessageRFC822 message, MimeHeaderSet headerExtractor) : this()
		{
			this.messageRoot = message;
			if (headerExtractor != null)
			{
				this.headers = headerExtractor.Headers;
				this.dataStart = headerExtractor.SourceOffset;
				this.transferEncoding = (TransferEncoding)headerExtractor.GetHeaderValue("content-transfer-encoding");
				this.contentType = headerExtractor.GetContentType(this);
				this.contentMD5 = (ContentMD5Header)headerExtractor.GetHeaderValue("content-md5");
				if (this.contentMD5 != null)
				{
					// This back-reference lets IsValid read this part's decoded stream.
					this.contentMD5.part = this;
				}
				this.contentID = (string)headerExtractor.GetHeaderValue("content-id");
				if (this.contentID == null)
				{
					this.contentID = MimeUtil.NewId();
				}
				this.contentDisposition = (ContentDispositionHeader)headerExtractor.GetHeaderValue("content-disposition");
				if (this.contentDisposition == null)
				{
					this.contentDisposition = ContentDispositionHeader.Default;
				}
			}
			else
			{
				this.headers = new HeaderCollection();
			}
		}
		/// <summary>
		/// Passing readNow as false lets subclasses that read their own body, or defer it, skip
		/// ReadBody.
		/// </summary>
		internal MimePart(MimeMessageRFC822 message, MimePart parent, MimeTokenReader lineManager, MimeHeaderSet headerExtractor, bool readNow) : this (message, headerExtractor)
		{
			this.parentPart = parent;

			if (readNow)
			{
				ReadBody(lineManager);
			}
		}

		/// <summary>
		/// Consumes lines until the reader returns MimeToken.Sentinel at the end of this part. When
		/// the store supplies a stream, each line also goes through a wrapper chosen by the
		/// transfer encoding into that stream. bodyStart becomes the position of the first
		/// non-empty line, and bodyEnd the last byte of the last line read, so the range can be
		/// read again from the original stream.
		/// </summary>
		internal void ReadBody(MimeTokenReader lineManager)
		{
			if (messageRoot.decodedStore != null)
			{
				stream = messageRoot.decodedStore.Create(this);
				if (stream != null)
				{
					writer = new BodyWriter(MimeUtil.WrapStream(stream, ContentTransferEncoding, CryptoStreamMode.Write));
				}
			}

			MimeToken lastLineRead, currentLineRead = MimeToken.Sentinel;
			while ((lastLineRead = lineManager.ReadNext(writer == null)) != MimeToken.Sentinel)
			{
				if (lastLineRead.Text != string.Empty && bodyStart == -1)
				{
					bodyStart = lastLineRead.Position;
				}
				if (writer != null)
				{
					writer.WriteLine(lastLineRead.Text);
				}
				currentLineRead = lastLineRead;
			}

			// When no line was read, this value comes from MimeToken.Sentinel.
			this.bodyEnd = currentLineRead.Position + currentLineRead.Length - 1;

			if (writer != null)
			{
				// GetStream uses the stored copy only when every write and the close succeeded.
				isStored = writer.CloseSucceeded();
			}

		}

		#endregion

		#region Internal members

		/// <summary>
		/// Leaf lookup; containers override this to search their children.
		/// </summary>
		internal virtual MimePart GetMimePartForContentID(string contentID)
		{
			return (this.contentID == contentID ? this : null);
		}

		/// <summary>
		/// Only parts whose disposition is attachment are listed here. MimeApplication and MimeText
		/// override this to list more.
		/// </summary>
		internal virtual void GetAttachments(ArrayList list)
		{
			if (contentDisposition != null && contentDisposition.ContentDispositionType == ContentDispositionType.Attachment)
			{
				list.Add(this);
			}
		}

		internal virtual MimePart GetDisplayPart(IDisplayPartSelector selector)
		{
			return this;
		}

		internal virtual void GetAllMimeParts(ArrayList list)
		{
			list.Add(this);
		}

		/// <summary>
		/// Writes the content returned by GetStream to a new or truncated file, and both streams
		/// are closed afterwards.
		/// </summary>
		internal virtual void WriteToFile(string filename)
		{
			using (System.IO.Stream fileStream = File.Create(filename))
			using (System.IO.Stream source = GetStream())
			{
				MimeUtil.CopyStream(source, fileStream);
			}
		}

		/// <summary>
		/// Returns the stream associated with the contents of the MimePart, with 
		/// the transfer encodings and characters sets decoded.
		/// The returned stream is guaranteed to be seekable and thus allow random access.
		/// </summary>
		/// <returns>The decoded Stream object associated with this MimePart</returns>

		public virtual System.IO.Stream GetStream()
		{
			// The opened stream is also kept in the stream field. When the store cannot open it,
			// control falls through to decoding from the original bytes.
			if (isStored)
			{
				if ((stream = messageRoot.decodedStore.Open(this)) != null)
				{
					return stream;
				}
			}

			// Nested parts take their bytes from the parent's original stream and top-level parts
			// from the message's. When that call returns null, as the base GetOriginalStream does,
			// GetStream returns null.
			if (parentPart != null)
			{
				return GetDecodingRangeStream(parentPart.GetOriginalStream());
			}
			else
			{
				return GetDecodingRangeStream(messageRoot.GetOriginalStream());
			}
		}



		internal virtual System.IO.Stream GetOriginalStream()
		{
			return null;
		}
		#endregion

		#region Public members

		/// <summary>
		/// Returns the MIME headers associated with this MimePart. The headers themselves are exposed
		/// using the the HeaderCollection class.
		/// </summary>
		public virtual HeaderCollection Headers
		{
			get	{return headers;}
		}

		/// <summary>
		/// Returns a Content-ID header in standard format. This header is automatically added if no content-ID
		/// header is present in this MimePart. The returned ID can be used to include this MimePart as part of
		/// another MimePart that can refer to this one like text/html.
		/// </summary>
		public virtual string ContentID
		{
			get { return this.contentID; }
		}

		/// <summary>
		/// Returns the Content-MD5 header attached to this MimePart, as defined in RFC 1864, which is useful for
		/// verifying that the content of this header is correct.
		/// </summary>
		public virtual ContentMD5Header ContentMD5
		{
			get	{ return this.contentMD5; }
		}

		/// <summary>
		/// Returns the Content-Type header representing the type of content associated with this MimePart, as defined
		/// in RFC 1521.
		/// </summary>
		public virtual ContentTypeHeader ContentType
		{
			get	{ return this.contentType; }
		}

		/// <summary>
		/// Returns the Content-Disposition header, as defined in RFC 1806, which is useful for determining whether
		/// this MimePart is an attachment or not.
		/// </summary>
		public virtual ContentDispositionHeader ContentDisposition
		{
			get	{ return this.contentDisposition; }
		}

		/// <summary>
		/// Returns the Content-Transfer-Encoding header, defined in RFC 1521, which describes how the
		/// stream of this MimePart is encoded.
		/// </summary>
		public virtual TransferEncoding ContentTransferEncoding
		{
			get	{ return this.transferEncoding; }
		}

		/// <summary>
		/// Returns a unique ID that can be used to distinguish this MimePart from other MimeParts belonging to
		/// the same MessageView object. The structured format of this ID is dependent upon the particular
		/// implementation of MessageView, so it should be thought of as a unique string to match another
		/// the MimePart objects to each other.
		/// </summary>
		public Guid UniqueID
		{
			get { return id; }
		}


		/// <summary>
		/// The setter stores any of the four known store types directly and wraps everything else,
		/// null included, in a SafeBackingStore. The store belongs to the whole message, not only
		/// to this part.
		/// </summary>
		public IBackingStore DecodedBackingStore
		{
			get { return messageRoot.decodedStore; }
			set 
			{ 
				if (value == null || 
					(!(value is HybridBackingStore)
   					&& !(value is MemoryBackingStore)
   					&& !(value is TempFileBackingStore)
   					&& !(value is ixletor.MessageView.Storage.SeekableBackingStore))) 
				{
					messageRoot.decodedStore = new ixletor.MessageView.Storage.SafeBackingStore(value);
				}
				else
				{
					messageRoot.decodedStore = value;
				}
			}
		}

		/// <summary>
		/// Returns the file name associated with this MimePart, if any filenames are indicated in the headers.
		/// </summary>
		public string Filename
		{
			get 
			{
				// Computed once, then cached. The disposition's filename parameter takes
				// precedence over the content type's name parameter, and either is passed through
				// MimeUtil.SanitizePath. When neither is present, MimeUtil.AttachmentFileName
				// derives a name from the type.
				if (this.filename == null)
				{
					// A part created without headers has neither header, and gets their defaults.
					ContentDispositionParams param = (ContentDispositionParams)(ContentDisposition ?? ContentDispositionHeader.Default).Params;
					ContentTypeHeader type = ContentType ?? ContentTypeHeader.ForPart(this);
					if (param.Filename != null && param.Filename != string.Empty)
					{
						filename = MimeUtil.SanitizePath(param.Filename);
					}
					else
					{
						ContentTypeParams typeParam = (ContentTypeParams)type.Params;
						if (typeParam.Name != null && typeParam.Name != string.Empty) 
						{
							filename = MimeUtil.SanitizePath(typeParam.Name);
						}
						else
						{
							filename = MimeUtil.AttachmentFileName(type);
						}
					}
				}

				return filename;
			}
		}
		#endregion
		/// <summary>
		/// Parts that parse their content lazily override this, so that calling it forces that
		/// work.
		/// </summary>
		internal virtual void Finish()
		{
		}

		/// <summary>
		/// Limits the source to the range from bodyStart to bodyEnd, then decodes the transfer
		/// encoding as it is read.
		/// </summary>
		internal virtual System.IO.Stream GetDecodingRangeStream(System.IO.Stream stream)
		{
			if (stream != null)
			{
				return MimeUtil.WrapStream(new BufferedRangeStream(stream, this.bodyStart, this.bodyEnd), ContentTransferEncoding, CryptoStreamMode.Read);
			}
			else
			{
				return null;
			}
		}
		#region Data members

		private Guid id;
		internal MimeMessageRFC822 messageRoot;
		/// <summary>
		/// Offsets into the original stream, where -1 means not yet set. dataStart comes from the
		/// header set's SourceOffset, bodyStart is the first non-empty body line, and bodyEnd is
		/// the last body byte, inclusive.
		/// </summary>
		internal long dataStart = -1;
		internal long bodyStart = -1;
		internal long bodyEnd = -1;
		/// <summary>
		/// The live stream and writer are left out of serialization.
		/// </summary>
		[NonSerialized()]
		internal Stream stream = null;
		[NonSerialized()]
		internal BodyWriter writer = null;
		internal bool isStored = false;
		internal HeaderCollection headers;
		private string contentID;
		private string filename;
		private ContentMD5Header contentMD5;
		private ContentTypeHeader contentType;
		private TransferEncoding transferEncoding;
		private ContentDispositionHeader contentDisposition;
		internal MimePart parentPart;

		#endregion
		/// <summary>
		/// The new part gets this part's parent, not this part, as its parent.
		/// </summary>
		internal MimePart ParseSubPart(MimeTokenReader lineManager)
		{
		    return ParseSubPart(lineManager, parentPart);
		}
	    internal MimePart ParseSubPart(MimeTokenReader lineManager, MimePart parent)
		{
			// ReadBlock reads the sub-part's headers first; the chosen subclass then reads its
			// body from the same reader.
			return CreateMimePart(lineManager, lineManager.ReadBlock(), parent);
		}

		internal MimePart ParseSubPart(MimeTokenReader lineManager, MimeHeaderSet headerExtractor)
		{
			return CreateMimePart(lineManager, headerExtractor, parentPart);
		}

		/// <summary>
		/// Unknown multipart subtypes become MimeMultipartMixed. Unknown message subtypes and
		/// unknown top-level types become MimeApplication, which always lists itself as an
		/// attachment.
		/// </summary>
		internal MimePart CreateMimePart(MimeTokenReader lineManager, MimeHeaderSet headerExtractor, MimePart parent)
		{
			ContentTypeHeader contentType = headerExtractor.GetContentType(this);
			switch (contentType.Type) 
			{
				case "text":
					return new MimeText(messageRoot, parent, lineManager, headerExtractor);
				case "image":
					return new MimeImage(messageRoot, parent, lineManager, headerExtractor);
				case "audio":
					return new MimeAudio(messageRoot, parent, lineManager, headerExtractor);
				case "video":
					return new MimeVideo(messageRoot, parent, lineManager, headerExtractor);
				case "application":
					return new MimeApplication(messageRoot, parent, lineManager, headerExtractor);
				case "multipart":
					switch (contentType.SubType)
					{
						case "alternative":
							return new MimeMultipartAlternative(messageRoot, parent, lineManager, headerExtractor);
						case "related":
							return new MimeMultipartRelated(messageRoot, parent, lineManager, headerExtractor);
						case "digest":
							return new MimeMultipartDigest(messageRoot, parent, lineManager, headerExtractor);
						case "encrypted":
							return new MimeMultipartEncrypted(messageRoot, parent, lineManager, headerExtractor);
						case "parallel":
							return new MimeMultipartParallel(messageRoot, parent, lineManager, headerExtractor);
						case "signed":
							return new MimeMultipartSigned(messageRoot, parent, lineManager, headerExtractor);
					}
					return new MimeMultipartMixed(messageRoot, parent, lineManager, headerExtractor);
				case "message":
					switch (contentType.SubType)
					{
						case "rfc822":
							return new MimeMessageRFC822(messageRoot, parent, lineManager, headerExtractor);
						case "partial":
							return new MimeMessagePartial(messageRoot, parent, lineManager, headerExtractor);
						case "external-body":
							return new MimeMessageExternalBody(messageRoot, parent, lineManager, headerExtractor);
					}
					return new MimeApplication(messageRoot, parent, lineManager, headerExtractor);

			}
			return new MimeApplication(messageRoot, parent, lineManager, headerExtractor);
		}
	}
}
