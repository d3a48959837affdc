using System;
using System.Collections;
using ixletor.MessageView.Headers.Params;

namespace ixletor.MessageView.MimeParts.Multipart {
	public abstract partial class MimeMultipart {
		/// <summary>
		/// With parseParts the children are read here: each delimiter opens a section that its
		/// child reads up to the next delimiter, the close delimiter opens none, and the body
		/// runs from the first line read to the last. Without it the subclass reads them itself.
		/// </summary>
		internal MimeMultipart(MimeMessageRFC822 aRoot, MimePart aParent, MimeTokenReader aReader, MimeHeaderSet aHeaders, bool parseParts)
			: base(aRoot, aParent, aReader, aHeaders, false) {
			if(!parseParts) return;

			try {
				MimeToken boundary, lastBoundary = MimeToken.Sentinel;
				ArrayList mps = new ArrayList();
				MultipartParams mparams = (MultipartParams)ContentType.Params;
				while((boundary = aReader.ReadLine()).Text != null) {
					if(bodyStart == -1) bodyStart = boundary.Position;
					if(mparams.IsDelimiter(boundary.Text) && !mparams.IsCloseDelimiter(boundary.Text)) {
						aReader.BeginSection(mparams.delimiter);
						mps.Add(ParseSubPart(aReader));
						aReader.EndSection(mparams.delimiter);
					}
					lastBoundary = boundary;
				}
				if(lastBoundary.Text != null) {
					bodyEnd = lastBoundary.Position + lastBoundary.Text.Length - 1;
				}
				parts = (MimePart[])mps.ToArray(typeof(MimePart));
			}
			catch(Exception e) {
				throw new MessageViewException(e);
			}
		}
	}
}
