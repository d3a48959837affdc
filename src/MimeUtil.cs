/*
 * Static helpers for reading and writing MIME data: hex text, attachment file names and
 * extensions, transfer-encoding tokens, the decoding transforms behind WrapStream, time-zone
 * offsets, stream copying, skipping a header block and image MIME types. ExtensionForSubType
 * builds its name table lazily in LookupTables and switches on the index stored there, as
 * MimeHeaderSet does. A shared static counter numbers attachment names across all calls.
 */
namespace ixletor.MessageView {
    using System;
    using System.Collections;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System.Drawing.Imaging;
    using ixletor.MessageView.Headers;

    internal class MimeUtil {
        private MimeUtil() {
        }

        public static HtmlOrPlainPartSelector CreateHtmlOrPlainSelector() {
            return new HtmlOrPlainPartSelector();
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte: 0x30 plus 0 to 9 gives '0' to '9', and 0x37
        /// plus 10 to 15 gives 'A' to 'F', so 0xAF becomes "AF". Only data.Length*2 bytes are
        /// decoded because GetBuffer may return a longer array.
        /// </summary>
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
        /// The format item {00000} is just index 0, so no zero padding is added. With the counter
        /// at 1 and subtype jpeg, the name is att1.jpg, and the shared counter advances on every
        /// call.
        /// </summary>
        public static string AttachmentFileName(ContentTypeHeader contentType) {
            StringBuilder name = new StringBuilder();
            name.AppendFormat("att{00000}", AttachmentCounter++);
            name.Append(ExtensionForSubType(contentType.SubType));
            return name.ToString();
        }

        /// <summary>
        /// Binary, Base64, Uue and Xxe return the enum member's own name. QuotedPrintable, Other
        /// and any other value return an empty string.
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
        /// The lookup is case-sensitive, so subType must already be lowercase. Richtext and
        /// enriched both give .rtf, and a subtype not in the table, or null, is returned unchanged.
        /// </summary>
        public static string ExtensionForSubType(string subType) {
            if (LookupTables.SubTypeExtensions == null) {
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
                LookupTables.SubTypeExtensions = table;
            }
            object index = subType;
            if (((subType != null) && ((index = LookupTables.SubTypeExtensions[index]) != null))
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
        /// Matches case-insensitively, so "cst" gives "-0600". Any zone not listed gives "-0000",
        /// and a null zone throws on ToUpper.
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
        /// Copies in 4096-byte chunks until Read returns 0. Neither stream is rewound, flushed or
        /// closed.
        /// </summary>
        public static void CopyStream(Stream source, Stream target) {
            int count;
            byte[] buffer = new byte[0x1000];
            while ((count = source.Read(buffer, 0, 0x1000)) > 0) {
                target.Write(buffer, 0, count);
            }
        }

        /// <summary>
        /// Encodings with no decoder, such as 7bit, 8bit, binary and Other, return the same stream
        /// unwrapped. Otherwise mode decides whether decoding happens as the caller reads or as it
        /// writes.
        /// </summary>
        public static Stream WrapStream(Stream stream, TransferEncoding encoding, CryptoStreamMode mode) {
            ICryptoTransform transform = CreateTransform(encoding);
            if (transform != null) {
                return new CryptoStream(stream, transform, mode);
            }
            return stream;
        }

        /// <summary>
        /// Only the four encoded forms get a transform. Null tells WrapStream to leave the stream
        /// as it is.
        /// </summary>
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
        /// Returns the same string when nothing needs replacing. Otherwise each invalid path
        /// character becomes '_', so a tab in a name becomes an underscore.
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
        /// ImageFormat.Equals compares the format Guid, so formats not listed, such as Emf, give
        /// application/octet-stream.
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
        /// Maps a number to an ASCII code: 0 to '+', 1 to '-', 2 to 11 to '0' to '9', and 12 to 37
        /// to 'A' to 'Z'. Numbers from 38 upward are shifted by 59, so 38 gives 'a'. Values below 0
        /// or above 122 are returned unchanged.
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
        /// Reads byte by byte until CR LF CR LF, leaving the stream just after that blank line;
        /// state counts how much of the sequence has been seen. For "Subject: x\r\n\r\nBody", the
        /// next read returns 'B'. Lines ending in a bare LF never reach state 3, so such a block is
        /// read to the end of the stream.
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

        public static object NoArgument = null;
        /// <summary>
        /// One instance is shared by every caller.
        /// </summary>
        public readonly static PlainTextPartSelector PlainTextSelector = new PlainTextPartSelector();        
        public static string Separator = " ";
        public static Exception SharedException = new Exception();
        /// <summary>
        /// Starts at 1 and is shared by every AttachmentFileName call in the process, so attachment
        /// names keep counting up across messages.
        /// </summary>
        internal static int AttachmentCounter = 1;
    }

    /// <summary>
    /// HRESULT failure codes have the top bit set, so stored as signed 32-bit ints they are
    /// negative.
    /// </summary>
    internal class ComConstants {
        public const int AmbientDownloadControl = -5512;
        public const int ErrorNotImplemented = -2147467263;
        public const int ErrorFail = -2147467259;
        public const int ErrorPending = -2147483638;
        public const int ErrorNoInterface = -2147467262;
        public const int ErrorUseDefaultProtocolHandler = -2146697199;
        public const int ErrorObjectNotFound = -2146697210;
        public const int DefaultLevel = 1;
        public const int MarkerCode = 0x111;
        public const int CommandPrint = 0x1b;
        public const int CommandCopy = 15;
        public const int CommandSelectAll = 0x1f;
        public const int BaudRate = 0x960;
        public static Guid MshtmlCommandGroup = new Guid("de4ba900-59ca-11cf-9592-444553540000");

        private ComConstants() {
        }
    }
}
