using System;

namespace ixletor.MessageView.Headers
{
    /// <summary>
    /// Hold the value for a content type header.
    /// </summary>
    [Serializable]
    public sealed class ContentTypeHeader : StructuredHeader
    {
        private string _type = "text"; //First part of a content-type header (e.g. Text)
        private string _subType = "plain"; //Second part, e.g. HTML

        /// <summary>
        /// Overloaded constructor, pass the part of the header after
        /// Content-Type: and this will sort it out for you.
        /// </summary>
        internal ContentTypeHeader(string token) : base()
        {
            // The token is read with the address tokenizer; any parse failure below resets the
            // value to text/plain.
            var _header = new AddressParser(token);

            try
            {
                _type = _header.ReadAtom().ToLower();
                _header.ExpectChar('/', true);
                _subType = _header.ReadAtom().ToLower();

                System.Collections.Specialized.ListDictionary _paramCol = _header.ReadParameters();

                // Multipart types and message/partial and message/external-body get a
                // subtype-specific parameter class; every other type shares ContentTypeParams.
                if(_type == "multipart")
                {
                    switch(_subType)
                    {
                        case "related":
                        base.parameters = new Params.MultipartRelatedParams(_paramCol);
                        break;

                        case "encrypted":
                        base.parameters = new Params.MultipartEncryptedParams(_paramCol);
                        break;
                     
                        case "signed":
                        base.parameters = new Params.MultipartSignedParams(_paramCol);
                        break;
                     
                        default:
                        base.parameters = new Params.MultipartParams(_paramCol);
                        break;
                    }
                }
                else if(_type == "message" && _subType == "partial")
                    base.parameters = new Params.MessagePartialParams(_paramCol);
                else if(_type == "message" && _subType == "external-body")
                    base.parameters = new Params.MessageExternalBodyParams(_paramCol);
                else
                    base.parameters = new Params.ContentTypeParams(_paramCol);
            }
            catch
            { 
                // Reset both parts together so a failure after the type was read cannot leave a
                // mismatched pair such as "image/plain".
                _type = "text";
                _subType = "plain";
            }

            // value always holds the lowercased normalized form, e.g. "Text/HTML; charset=x" gives
            // "text/html".
            value = _type + "/" + _subType;
        }

        /// <summary>
        /// Gets the first part of the content type. e.g. text/html gives text.
        /// </summary>
        public string Type { get { return _type; } }

        /// <summary>
        /// Gets the second part of the content type. e.g. text/html gives html.
        /// </summary>
        public string SubType { get { return _subType; } }

        /// <summary>
        /// Get the best guess at the content type of a MimePart. In the
        /// absence of better information this will return text/plain for
        /// Text parts and message/rfc822 for MimeMultipartDigest parts.
        /// </summary>
        /// <param name="subject">The MimePart to guess at.</param>
        /// <returns>A new ContentTypeHeader.</returns>
        internal static ContentTypeHeader ForPart(MimeParts.MimePart subject)
        {
            // A digest part gets message/rfc822 as its default; every other part gets text/plain.
            if(subject is MimeParts.Multipart.MimeMultipartDigest)
                return new ContentTypeHeader("message/rfc822");
            else
                return new ContentTypeHeader("text/plain");
        }
    }
}
