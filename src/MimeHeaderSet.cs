/*
 * Parses a MIME part's header block and turns its fields into typed values. Lines arrive through
 * Add and Parse, which unfold continuation lines into one field and store each finished field in
 * Headers under its lowercase name. EnsureParsed flushes the last pending field. GetHeaderValue
 * maps a name to a parsed object when the header is present, or to a default when it is missing.
 * It caches most results in values, so later calls return the same object.
 */
namespace ixletor.MessageView {
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Text;
    using ixletor.MessageView.Headers;

    internal struct HeaderField {
        public string Name;
        public string Value;

        /// <summary>
        /// Splits at the first colon only, so "Date: Mon, 10:30" keeps "Mon, 10:30" as its value. A
        /// line with no colon has no second part and throws IndexOutOfRangeException, which is how
        /// Add rejects lines that are not fields.
        /// </summary>
        public HeaderField(string line) {
            string[] parts = line.Split(new char[] { ':' }, 2);
            // Names are lowercased so that lookups in Headers and in the name tables match
            // whatever case the message used.
            this.Name = parts[0].Trim().ToLower();
            this.Value = parts[1].Trim();
        }
    }

    internal partial class MimeHeaderSet {
        internal HeaderCollection Headers;
        private ListDictionary values = new ListDictionary();
        private StringBuilder lineBuffer = new StringBuilder();
        private HeaderField currentField;
        private bool parsed = false;
        public long SourceOffset = -1;

        public MimeHeaderSet() {
            this.Headers = new HeaderCollection();
        }

        public MimeHeaderSet(HeaderCollection headers) {
            this.Headers = headers;
        }

        /// <summary>
        /// Feeding the sentinel, whose Text is null, stores any pending field and sets parsed, so
        /// the last field of a block is not lost when no line follows it.
        /// </summary>
        public void EnsureParsed() {
            if (!this.parsed) {
                this.Parse(MimeToken.Sentinel);
            }
        }

        /// <summary>
        /// A present header returns the parse that GetHeaderValue already cached. A missing one
        /// gets null from GetHeaderValue because content-type has no default case, so ForPart
        /// builds a default for this part and caches it.
        /// </summary>
        public ContentTypeHeader GetContentType(ixletor.MessageView.MimeParts.MimePart part) {
            if (this.GetHeaderValue("content-type") != null) {
                return (ContentTypeHeader)(this.values["content-type"] = this.GetHeaderValue("content-type"));
            }
            ContentTypeHeader header = ContentTypeHeader.ForPart(part);
            this.values["content-type"] = header;
            return header;
        }

        /// <summary>
        /// name must be lowercase, since field names and table keys are. For example, a missing
        /// "cc" maps to default case 3 and returns an empty AddressCollection. That result is
        /// cached, so the next call returns the same instance.
        /// </summary>
        public object GetHeaderValue(string name) {
            if (LookupTables.HeaderParsers == null) {
                Hashtable present = new Hashtable(0x1a, 0.5f);
                present.Add("content-id", 0);
                present.Add("content-md5", 1);
                present.Add("content-type", 2);
                present.Add("content-transfer-encoding", 3);
                present.Add("content-disposition", 4);
                present.Add("from", 5);
                present.Add("to", 6);
                present.Add("cc", 7);
                present.Add("bcc", 8);
                present.Add("reply-to", 9);
                present.Add("subject", 10);
                present.Add("date", 11);
                LookupTables.HeaderParsers = present;
                if (LookupTables.HeaderDefaults == null) {
                    Hashtable missing = new Hashtable(0x16, 0.5f);
                    missing.Add("content-id", 0);
                    missing.Add("from", 1);
                    missing.Add("to", 2);
                    missing.Add("cc", 3);
                    missing.Add("bcc", 4);
                    missing.Add("reply-to", 5);
                    missing.Add("content-disposition", 6);
                    missing.Add("content-transfer-encoding", 7);
                    missing.Add("subject", 8);
                    missing.Add("date", 9);
                    LookupTables.HeaderDefaults = missing;
                }
            }
            // Any exception from a parser, such as one raised by a malformed date or address,
            // makes the call return null, and nothing is cached for that name.
            try {
                if (!this.parsed) {
                    this.EnsureParsed();
                }
                if (this.values.Contains(name)) {
                    return this.values[name];
                }
                object index = name;
                // A missing header with no default entry, such as content-md5, falls through to
                // return null.
                if (this.Headers[name] == null) {
                    if (((name != null) && ((index = LookupTables.HeaderDefaults[index]) != null))
                        && (index is int)) {
                        switch (((int)index)) {
                            case 0:
                                return this.values[name] = MimeUtil.NewId();

                            case 1:
                            case 2:
                            case 3:
                            case 4:
                            case 5:
                                return this.values[name] = new AddressCollection();

                            case 6:
                                return this.values[name] = ContentDispositionHeader.Default;

                            // Unlike the other defaults this value is not cached, but each call
                            // yields the same enum value.
                            case 7:
                                return TransferEncoding.EightBit;

                            case 8:
                                return this.values[name] = string.Empty;

                            case 9:
                                return this.values[name] = DateTime.MinValue;
                        }
                    }
                    return null;
                }
                if (((name != null) && ((index = LookupTables.HeaderParsers[index]) != null))
                    && (index is int)) {
                    switch (((int)index)) {
                        case 0:
                            return this.values[name] = HeaderParser.TrimAngleBrackets(this.Headers["content-id"]);

                        case 1:
                            return this.values[name] = new ContentMD5Header(this.Headers["content-md5"]);

                        case 2:
                            return this.values[name] = new ContentTypeHeader(this.Headers["content-type"]);

                        case 3:
                            // The value is lowercased first. "base64" and "binary" are then
                            // matched to enum members by name, ignoring case. Other values are
                            // matched by substring, so "x-uuencode" gives Uue and an unknown token
                            // gives Other.
                            string encoding = this.Headers["content-transfer-encoding"].ToLower();
                            switch (encoding) {
                                case "quoted-printable":
                                    return this.values[name] = TransferEncoding.QuotedPrintable;

                                case "8bit":
                                    return this.values[name] = TransferEncoding.EightBit;

                                case "7bit":
                                    return this.values[name] = TransferEncoding.SevenBit;

                                case "base64":
                                case "binary":
                                    return this.values[name] = (TransferEncoding) Enum.Parse(typeof(TransferEncoding), encoding, true);
                            }
                            if (encoding.IndexOf("uue") > -1) {
                                return this.values[name] = TransferEncoding.Uue;
                            }
                            if (encoding.IndexOf("xxe") > -1) {
                                return this.values[name] = TransferEncoding.Xxe;
                            }
                            return this.values[name] = TransferEncoding.Other;

                        case 4:
                            return this.values[name] = new ContentDispositionHeader(this.Headers["content-disposition"]);

                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                            // Cases 5 to 9 are from, to, cc, bcc and reply-to. Because name is the
                            // same lowercase key, Headers[name] reads that field.
                            return this.values[name] = HeaderParser.ParseAddresses(this.Headers[name]);

                        case 10:
                            return this.values[name] = HeaderParser.DecodeMimeWords(this.Headers["subject"]);

                        case 11:
                            return this.values[name] = HeaderParser.ParseDate(this.Headers["date"]);
                    }
                }
                // A present header without a parser case, such as message-id, returns its raw
                // string and is not cached.
                return this.Headers[name];
            } catch {
                return null;
            }
        }

        /// <summary>
        /// Invalid path characters in fileName become '_'. The content-id is wrapped in angle
        /// brackets, which GetHeaderValue trims off again when reading it. An encoding with no
        /// token, such as QuotedPrintable, writes an empty transfer-encoding value.
        /// </summary>
        public static MimeHeaderSet BuildAttachmentHeaders(TransferEncoding encoding, string fileName) {
            HeaderCollection headers = new HeaderCollection();
            headers.AddHeader("content-type", "application/octet-stream");
            headers.AddHeader("content-disposition", "attachment; filename=" + MimeUtil.SanitizePath(fileName));
            headers.AddHeader("content-transfer-encoding", MimeUtil.TransferEncodingToken(encoding));
            headers.AddHeader("content-id", "<" + MimeUtil.NewId() + ">");
            return new MimeHeaderSet(headers);
        }
    }
}
