namespace ixletor.MessageView {
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Security.Cryptography;
    using System.Text;
    using System.Drawing.Imaging;
    using ixletor.MessageView.Headers;

    internal class MimeUtil {
        private MimeUtil() {
        }

        public static HtmlOrPlainPartSelector CreateInstance() {
            return new HtmlOrPlainPartSelector();
        }

        public static string ToHex(byte[] data) {
            int high;
            int low;
            MemoryStream output = new MemoryStream(data.Length * 2);
            foreach (byte value in data) {
                high = value >> 4;
                low = value & 0x0F;
                output.WriteByte((high > 9) ? ((byte) (0x37 + high)) : ((byte) (0x30 + high)));
                output.WriteByte((low > 9) ? ((byte) (0x37 + low)) : ((byte) (0x30 + low)));
            }
            return Encoding.ASCII.GetString(output.GetBuffer(), 0, data.Length * 2);
        }

        /// <summary>
        /// Each call consumes a process-wide counter, so names are unique within a run but restart
        /// from 1. The extension comes from the subtype, or the raw subtype when it is unknown.
        /// </summary>
        public static string AttachmentFileName(ContentTypeHeader contentType) {
            StringBuilder name = new StringBuilder();
            name.AppendFormat("att{00000}", AttachmentCounter++);
            name.Append(ExtensionForSubType(contentType.SubType));
            return name.ToString();
        }

        /// <summary>
        /// Enum names are returned as declared, for example "Base64". QuotedPrintable and Other
        /// produce an empty string.
        /// </summary>
        public static string TransferEncodingToken(TransferEncoding encoding) {
            switch (encoding) {
                case TransferEncoding.Binary:
                case TransferEncoding.Base64:
                case TransferEncoding.Uue:
                case TransferEncoding.Xxe:
                    return Enum.GetName(typeof(TransferEncoding), encoding);

                case TransferEncoding.EightBit:
                    return "8bit";

                case TransferEncoding.SevenBit:
                    return "7bit";
            }
            return string.Empty;
        }

        /// <summary>
        /// The subtype must match exactly, so matching is case-sensitive. Unknown or null subtypes
        /// are returned as they are, not given an extension.
        /// </summary>
        public static string ExtensionForSubType(string subType) {
            if (ObjectCaches.ServiceTable == null) {
                Hashtable table = new Hashtable(0x18, 0.5f);
                table.Add("plain", 0);
                table.Add("richtext", 1);
                table.Add("enriched", 2);
                table.Add("jpeg", 3);
                table.Add("tiff", 4);
                table.Add("octet-stream", 5);
                table.Add("msword", 6);
                table.Add("basic", 7);
                table.Add("mpeg", 8);
                table.Add("quicktime", 9);
                table.Add("rfc822", 10);
                ObjectCaches.ServiceTable = table;
            }
            object index = subType;
            if (((subType != null) && ((index = ObjectCaches.ServiceTable[index]) != null))
            && (index is int)) {
                switch (((int)index)) {
                    case 0: return ".txt";

                    case 1:
                    case 2: return ".rtf";

                    case 3: return ".jpg";

                    case 4: return ".tif";

                    case 5: return ".bin";

                    case 6: return ".doc";

                    case 7: return ".wav";

                    case 8: return ".mpg";

                    case 9: return ".mov";

                    case 10: return ".eml";
                }
            }
            return subType;
        }

        public static string NewId() {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Only US zone abbreviations are known. Anything else, including a numeric offset, yields
        /// "-0000". A null zone throws.
        /// </summary>
        public static string TimeZoneOffset(string zone) {
            switch (zone.ToUpper()) {
                case "EDT":
                    return "-0400";

                case "EST":
                case "CDT":
                    return "-0500";

                case "CST":
                case "MDT":
                    return "-0600";

                case "MST":
                case "PDT":
                    return "-0700";

                case "PST":
                    return "-0800";
            }
            return "-0000";
        }

        /// <summary>
        /// Copies until Read returns 0. The target stream is not flushed or closed here.
        /// </summary>
        public static void CopyStream(Stream source, Stream target) {
            int count;
            byte[] buffer = new byte[0x1000];
            while ((count = source.Read(buffer, 0, 0x1000)) > 0) {
                target.Write(buffer, 0, count);
            }
        }

        /// <summary>
        /// Encodings with no transform, such as 7bit, 8bit and binary, pass the stream through
        /// unchanged.
        /// </summary>
        public static Stream WrapStream(Stream stream, TransferEncoding encoding, CryptoStreamMode mode) {
            ICryptoTransform transform = CreateTransform(encoding);
            if (transform != null) {
                return new CryptoStream(stream, transform, mode);
            }
            return stream;
        }

        public static ICryptoTransform CreateTransform(TransferEncoding encoding) {
            switch (encoding) {
                case TransferEncoding.QuotedPrintable:
                    return new QuotedPrintableDecoder();

                case TransferEncoding.Base64:
                    return new Base64Decoder();

                case TransferEncoding.Uue:
                    return new UuDecodeTransform();

                case TransferEncoding.Xxe:
                    return new XxDecodeTransform();
            }
            return null;
        }
        
        /// <summary>
        /// Each invalid path character is replaced with '_', so the length stays the same. The
        /// string is copied only when a replacement is needed.
        /// </summary>
        public static string SanitizePath(string path) {
            if (path.IndexOfAny(Path.InvalidPathChars) > -1) {
                StringBuilder result = new StringBuilder(path);
                foreach (char invalid in Path.InvalidPathChars) {
                    result.Replace(invalid, '_');
                }
                return result.ToString();
            }
            return path;
        }

        /// <summary>
        /// Formats are compared with Equals against the known formats. Anything unmatched is
        /// labelled as generic binary.
        /// </summary>
        public static string MimeTypeForImage(ImageFormat format) {
            if (format.Equals(ImageFormat.Bmp)) {
                return "image/bmp";
            }
            if (format.Equals(ImageFormat.Gif)) {
                return "image/gif";
            }
            if (format.Equals(ImageFormat.Icon)) {
                return "image/x-icon";
            }
            if (format.Equals(ImageFormat.Jpeg)) {
                return "image/jpeg";
            }
            if (format.Equals(ImageFormat.Png)) {
                return "image/png";
            }
            if (format.Equals(ImageFormat.Tiff)) {
                return "image/tiff";
            }
            return "application/octet-stream";
        }

        /// <summary>
        /// Maps 0 to '+', 1 to '-', 2 to 11 to '0' to '9', 12 to 37 to 'A' to 'Z', and 38 to 122 to
        /// 'a' onward. For example, 12 + 0x35 = 65 gives 'A'. Values outside these ranges are
        /// returned unchanged.
        /// </summary>
        public static int EncodeSymbol(int symbol) {
            if (symbol == 0) {
                return 43;
            }
            if (symbol == 1) {
                return 0x2d;
            }
            if ((symbol >= 2) && (symbol <= 11)) {
                return (symbol + 0x2e);
            }
            if ((symbol >= 12) && (symbol <= 0x25)) {
                return (symbol + 0x35);
            }
            if ((symbol >= 0x26) && (symbol <= 0x7a)) {
                return (symbol + 0x3b);
            }

            return symbol;
        }

        /// <summary>
        /// Advances the stream past the first CR LF CR LF, the blank line that ends a header block.
        /// Any other byte resets the match. If no blank line is found, the stream is left at its
        /// end.
        /// </summary>
        public static void SkipHeaderBlock(Stream stream) {
            int value;
            int state = 0;
            while ((value = stream.ReadByte()) != -1) {
                if ((((state == 0) || (state == 1)) && (value == 13))) {
                    state = 1;
                } else {
                    if ((((state == 1) || (state == 2)) && (value == 10))) {
                        state = 2;
                    } else if ((((state == 2) || (state == 3)) && (value == 13))) {
                        state = 3;
                    } else {
                        if (((state == 3) && (value == 10))) {
                            return;
                        }
                        state = 0;
                    }
                }
            }
        }
        
        /// <summary>
        /// The single-byte code page that mail is read and stored in, one character to a byte:
        /// the system's default code page where that is one other than US-ASCII, else ISO-8859-1.
        /// </summary>
        public static readonly Encoding DefaultEncoding = Encoding.Default.IsSingleByte && Encoding.Default.CodePage != 20127 ? Encoding.Default : Encoding.GetEncoding(28591);

        public static object SyncLock = null;
        public readonly static PlainTextPartSelector DefaultSettings = new PlainTextPartSelector();        
        public static string Separator = " ";
        public static Exception SharedException = new Exception();
        internal static int AttachmentCounter = 1;
    }

    internal class ErrorCodes {
        public const int ErrorBadFormat = -5512;
        public const int ErrorNotImplemented = -2147467263;
        public const int ErrorFail = -2147467259;
        public const int ErrorPending = -2147483638;
        public const int ErrorNoInterface = -2147467262;
        public const int ErrorDataFormat = -2146697199;
        public const int ErrorDataMissing = -2146697210;
        public const int DefaultLevel = 1;
        public const int MarkerCode = 0x111;
        public const int EscapeChar = 0x1b;
        public const int ShortLimit = 15;
        public const int MaxSymbol = 0x1f;
        public const int BaudRate = 0x960;
        public static Guid InterfaceId = new Guid("de4ba900-59ca-11cf-9592-444553540000");

        private ErrorCodes() {
        }
    }


    internal struct HeaderField {
        public string Name;
        public string Value;

        /// <summary>
        /// Splits at the first colon only, so colons inside the value are kept. A line with no
        /// colon throws when reading the second part. Names are lower-cased to match the lookup
        /// tables.
        /// </summary>
        public HeaderField(string line) {
            string text = line;
            string[] parts;
            char[] separators = new char[1]; separators[0] = ':';
            parts = text.Split(separators, 2);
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
        /// Parses only once. Later calls do nothing until the parsed flag is reset.
        /// </summary>
        public void EnsureParsed() {
            if (!this.parsed) {
                this.Parse(MimeToken.Sentinel);
            }
        }

        /// <summary>
        /// Uses the parsed header when present. Otherwise a type derived from the part is cached,
        /// so later lookups by name see it.
        /// </summary>
        public ContentTypeHeader GetContentType(ixletor.MessageView.MimeParts.MimePart part) {
            if (this.GetHeaderValue("content-type") != null) {
                return (ContentTypeHeader)(this.values["content-type"] = this.GetHeaderValue("content-type"));
            }
            ListDictionary cache = this.values;
            string key = "content-type";
            object header = ContentTypeHeader.ForPart(part);
            cache[key] = header;
            return (ContentTypeHeader)header;
        }

        /// <summary>
        /// Results are cached per name in the values dictionary, so each header is converted once.
        /// The lookup tables are shared statics built on first use. Any exception during parsing or
        /// conversion returns null instead of propagating.
        /// </summary>
        public object GetHeaderValue(string name) {
            if (ObjectCaches.ControlTable == null) {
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
                ObjectCaches.ControlTable = present;
                if (ObjectCaches.ClassTable == null) {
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
                    ObjectCaches.ClassTable = missing;
                }
            }
            try {
                if (!this.parsed) {
                    this.EnsureParsed();
                }
                if (this.values.Contains(name)) {
                    return this.values[name];
                }
                object index = name;
                // When the header is absent, defaults are returned and cached so later calls stay
                // consistent. A new content-id is generated once and then reused. Names with no
                // default give null.
                if (this.Headers[name] == null) {
                    if (((name != null) && ((index = ObjectCaches.ClassTable[index]) != null))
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

                            // The default transfer encoding is not cached. A header added later is
                            // still picked up.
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
                if (((name != null) && ((index = ObjectCaches.ControlTable[index]) != null))
                    && (index is int)) {
                    switch (((int)index)) {
                        case 0:
                            return this.values[name] = HeaderParser.TrimAngleBrackets(this.Headers["content-id"]);

                        case 1:
                            return this.values[name] = new ContentMD5Header(this.Headers["content-md5"]);

                        case 2:
                            return this.values[name] = new ContentTypeHeader(this.Headers["content-type"]);

                        case 3:
                            // Matching is case-insensitive. Any token containing "uue" or "xxe" is
                            // treated as that encoding, and anything not recognised maps to Other
                            // rather than failing.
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
                            // from, to, cc, bcc and reply-to all share the same address parser and
                            // are keyed by their own name.
                            return this.values[name] = HeaderParser.ParseAddresses(this.Headers[name]);

                        case 10:
                            return this.values[name] = HeaderParser.DecodeMimeWords(this.Headers["subject"]);

                        case 11:
                            return this.values[name] = HeaderParser.ParseDate(this.Headers["date"]);
                    }
                }
                // A header present but not in the table is returned as its raw string.
                return this.Headers[name];
            } catch {
                return null;
            }
        }

        /// <summary>
        /// The file name is sanitized before it goes into the disposition header. The content-id is
        /// wrapped in angle brackets, which the reader strips again.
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

    internal class LicenseKey {
        RijndaelManaged cipher = new RijndaelManaged();
        MD5CryptoServiceProvider hasher = new MD5CryptoServiceProvider();
        byte[] keyData = new byte[80];
        byte[] block = new byte[0x10];

        /// <summary>
        /// Copies the first 80 bytes only, so a shorter array throws and longer input is cut.
        /// </summary>
        internal LicenseKey(byte[] data) {
            this.Initialize();
            Buffer.BlockCopy(data, 0, this.keyData, 0, 80);
        }

        /// <summary>
        /// Fills bytes 0 to 63 with four random Guids, then writes their digest into bytes 64 to
        /// 79, so a new key passes the digest comparison.
        /// </summary>
        public LicenseKey() {
            this.Initialize();
            for (int i = 0; i < 4; i++) {
                Guid.NewGuid().ToByteArray().CopyTo(this.keyData, i * 0x10);
            }
            HashComputer.ComputeDigest(this.keyData).CopyTo(this.keyData, 0x40);
        }

        /// <summary>
        /// Expects at least 160 characters, five runs of 32 hex digits in the "N" Guid form. That
        /// is the same layout ToString produces, so the two round-trip.
        /// </summary>
        public LicenseKey(string text) {
            this.Initialize();
            for (int i = 0; i < 5; i++) {
                Guid part = new Guid(text.Substring(i * 0x20, 0x20));
                part.ToByteArray().CopyTo(this.keyData, i * 0x10);
            }
        }

        public LicenseKey Clone() {
            return new LicenseKey(this.keyData);
        }

        /// <summary>
        /// The key data is always 80 bytes, five 16-byte blocks. With padding turned off, CBC needs
        /// whole blocks, so all 80 bytes transform and the length stays 80.
        /// </summary>
        public void Decrypt(DateHash key) {
            this.cipher.Key = key.Hash;
            this.keyData = this.cipher.CreateDecryptor().TransformFinalBlock(this.keyData, 0, 80);
        }

        public void Encrypt(DateHash key) {
            this.cipher.Key = key.Hash;
            this.keyData = this.cipher.CreateEncryptor().TransformFinalBlock(this.keyData, 0, 80);
        }

        public bool IsValid() {
            Random selector = new Random(5);
            byte[] noise;
            if ((selector.Next(2) == 1) && !IntegrityChecker.CheckPrimaryHash()) {
                noise = new byte[new Random().Next(0x13)];
                new Random((DateTime.Now.DayOfYear + DateTime.Now.Second) - 0x2b).NextBytes(noise);
                this.hasher.ComputeHash(noise, this.keyData[new Random().Next(this.keyData.Length)], (noise.Length / 2) - 3);
                return IntegrityChecker.CheckSecondaryHash();
            }
            // The first 64 bytes feed the digest, and bytes 64 to 79 hold the stored copy. The key
            // is valid only when the two match as Guids.
            Guid computed = new Guid(HashComputer.ComputeDigest(this.keyData));
            Buffer.BlockCopy(this.keyData, 0x40, this.block, 0, 0x10);
            Guid stored = new Guid(this.block);
            return (computed == stored);
        }
    

        /// <summary>
        /// Each 16-byte block becomes 32 hex digits, for 160 characters in total.
        /// </summary>
        public override string ToString() {
            StringBuilder result = new StringBuilder(160);
            for (int i = 0; i < 5; i++) {
                Buffer.BlockCopy(this.keyData, i * 0x10, this.block, 0, 0x10);
                Guid part = new Guid(this.block);
                result.Append(part.ToString("N"));
            }
            return result.ToString();
        }
    
        /// <summary>
        /// Mode, padding, key size, block size and IV must all match between encryptor and
        /// decryptor. Changing any of them makes existing keys undecodable.
        /// </summary>
        private void Initialize() {
            this.cipher.Mode = CipherMode.CBC;
            this.cipher.Padding = PaddingMode.None;
            this.cipher.KeySize = 0x80;
            this.cipher.BlockSize = 0x80;
            this.cipher.IV = new byte[0x10];
            this.cipher.IV[0] = 0x10;
            this.cipher.IV[1] = 0xb6;
            this.cipher.IV[2] = 0x7b;
            this.cipher.IV[3] = 0x17;
            this.cipher.IV[4] = 0xc6;
            this.cipher.IV[5] = 0xde;
            this.cipher.IV[6] = 210;
            this.cipher.IV[7] = 7;
            this.cipher.IV[8] = 0x17;
            this.cipher.IV[9] = 0xb0;
            this.cipher.IV[10] = 0x15;
            this.cipher.IV[11] = 0x35;
            this.cipher.IV[12] = 0x51;
            this.cipher.IV[13] = 0xf2;
            this.cipher.IV[14] = 0x2d;
            this.cipher.IV[15] = 0x62;
        }
    }

    internal class DateHash {
        public byte[] Hash;

        public DateHash(DateTime date) {
            MemoryStream stream = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            // Only the date part is serialized, so every time on the same calendar day hashes to
            // the same 16-byte MD5 value. That value is the AES-128 key length set by the licence
            // cipher.
            formatter.Serialize(stream, date.Date);
            this.Hash = new MD5CryptoServiceProvider().ComputeHash(stream.ToArray());
            char[] limit = new char[10]; limit[0] = '0';
            limit[1] = '1';
            limit[2] = '.';
            limit[3] = limit[0];
            limit[4] = '3';
            limit[5] = limit[2];
            limit[6] = '2';
            limit[7] = limit[3];
            limit[8] = limit[7];
            limit[9] = '5';
            // Any date later than the limit built into the character array above makes
            // construction throw, so no key can be derived for dates past it.
            if (date > DateTime.Parse(new string(limit))) {
                throw new Exception();
            }
        }
    }

    internal class KeyWindow {
        private DateHash[] hashes = new DateHash[60];

        /// <summary>
        /// Builds one date key for today and for each of the 59 days before it. Index 0 is today
        /// and index 59 is 59 days ago. If any of those dates is past the limit, the constructor
        /// throws.
        /// </summary>
        public KeyWindow() {
            DateTime today = DateTime.Now.Date;
            int day;
            for (day = 0; day < 60; day++) {
                this.hashes[day] = new DateHash(today.AddDays((double)-day));
            }
        }

        /// <summary>
        /// The index must be from 0 to 59, or the array access throws.
        /// </summary>
        public DateHash GetKeyAt(int index) {
            return this.hashes[index];
        }
    }
}
