/*
 * Parses sample messages from the Data folder and checks their headers, the typed MIME tree,
 * decoding, backing stores, attachments, security plugins and error handling. Load parses a file
 * into a memory store unless another store is given. Bytes and Text read a part's decoded stream
 * for comparison with known content. Some tests build messages that read their parts back from the
 * original stream, or that decode them from a stored copy. Those tests must keep the source stream
 * alive while the parts are read.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using ixletor.MessageView.Headers;
using ixletor.MessageView.Headers.Params;
using ixletor.MessageView.MimeParts;
using ixletor.MessageView.MimeParts.Message;
using ixletor.MessageView.MimeParts.Multipart;
using ixletor.MessageView.Security;
using ixletor.MessageView.Storage;
using Xunit;

namespace ixletor.MessageView.Tests
{
    public class ParsingTests
    {
        internal static MimeMessageRFC822 Load(string name, IBackingStore store = null)
        {
            // The file is closed on return, so the given store must already hold every part.
            using (Stream stream = File.OpenRead(Path.Combine("Data", name)))
            {
                return new MimeMessageRFC822(stream, store ?? new MemoryBackingStore());
            }
        }

        internal static byte[] Bytes(MimePart part)
        {
            // Each call opens a new stream and disposes it, so a part can be read again and again.
            using (Stream stream = part.GetStream())
            {
                MemoryStream copy = new MemoryStream();
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        internal static string Text(MimePart part)
        {
            // ASCII turns every byte above 127 into "?", so Text suits only 7-bit content; the
            // 8-bit test uses Bytes instead.
            return Encoding.ASCII.GetString(Bytes(part));
        }

        [Fact]
        public void TwoPartMessageGivesHeadersPartsAndDecodedText()
        {
            MimeMessageRFC822 message = Load("two-part.eml");

            Assert.Equal("Alice Example", message.From.ToString());
            Assert.Equal("alice@example.org", ((Mailbox)message.From[0]).Address);
            Assert.Equal("bob@example.org", message.To.ToString());
            Assert.Equal("Two parts", message.Subject);
            Assert.Equal(new DateTime(2005, 3, 1, 8, 0, 0), message.Date);
            MimeMultipartMixed body = Assert.IsType<MimeMultipartMixed>(message.Body);
            Assert.Equal(2, body.Count);
            // The text part keeps its ending CRLF, while the base64 attachment decodes to its
            // exact bytes with no line ending.
            Assert.Equal("Hello Bob,\r\nthis is the text.\r\n", Text(body[0]));
            Assert.Equal("Hello World!", Text(body[1]));
            // The attachment list holds the same part object, not a copy.
            Assert.Same(body[1], Assert.Single(message.Attachments));
            using (Stream stream = body[1].GetStream())
            {
                // Seeking to the end returns the new position, which must equal the length.
                Assert.Equal(stream.Length, stream.Seek(0, SeekOrigin.End));
            }
        }

        [Fact]
        public void AddressSubjectAndDateHeadersAreDecoded()
        {
            MimeMessageRFC822 message = Load("headers.eml");

            Mailbox from = (Mailbox)message.From[0];
            Assert.Equal("J\u00f6rg Meyer", from.Display);
            Assert.Equal("joerg@example.org", from.Address);
            Assert.Equal(2, message.To.Count);
            // The first recipient is shown by its display name and the second by its address.
            Assert.Equal("Bob,carol@example.org", message.To.ToString());
            Group group = Assert.IsType<Group>(message.Cc[0]);
            Assert.Equal("undisclosed-recipients", group.Display);
            // A group with no members still has its display name.
            Assert.Empty(group.Mailboxes);
            Assert.Equal("Dave, Jr.", message.Bcc[0].Display);
            Assert.Equal("replies@example.org", ((Mailbox)message.ReplyTo[0]).Address);
            // A quoted pair stands for the character it quotes.
            Assert.Equal("Dave q. Jr", HeaderParser.ParseAddresses("\"Dave \\q. Jr\" <d@example.org>")[0].Display);
            // A route cut off after its comma ends the list.
            Thread parse = new Thread(() => HeaderParser.ParseAddresses("<@relay.example.org,")) { IsBackground = true };
            parse.Start();
            Assert.True(parse.Join(5000));
            // B and Q words; the folded line is unfolded first.
            Assert.Equal("Hello World and caf\u00e9", message.Subject);
            // EST is five hours behind UTC.
            Assert.Equal(new DateTime(2005, 3, 1, 14, 30, 0), message.Date);
            // The repeated Received field keeps its first value.
            Assert.StartsWith("from a.example.org", message.Body.Headers["received"]);
        }

        [Fact]
        public void AbsentHeadersGiveEmptyValues()
        {
            MimeMessageRFC822 message = Load("minimal.eml");

            // Each address list is empty, not null, so it can be enumerated directly.
            Assert.Empty(message.From);
            Assert.Empty(message.To);
            Assert.Empty(message.Cc);
            Assert.Empty(message.Bcc);
            Assert.Empty(message.ReplyTo);
            Assert.Equal(string.Empty, message.Subject);
            Assert.Equal(DateTime.MinValue, message.Date);
            Assert.Equal("No addresses here.\r\n", Text(message.Body));
        }

        [Fact]
        public void BodyIsTheTypedTreeWithItsHeaders()
        {
            MimeMessageRFC822 message = Load("structure.eml");

            MimeMultipartMixed mixed = Assert.IsType<MimeMultipartMixed>(message.Body);
            Assert.Equal("outer", ((MultipartParams)mixed.ContentType.Params).Boundary);
            // The preamble and epilogue are no parts.
            Assert.Equal(7, mixed.Count);
            MimeMultipartAlternative alternative = Assert.IsType<MimeMultipartAlternative>(mixed[0]);
            Assert.Equal("us-ascii", ((ContentTypeParams)alternative[0].ContentType.Params).Charset);
            Assert.Equal(TransferEncoding.QuotedPrintable, alternative[0].ContentTransferEncoding);
            MimeMultipartRelated related = Assert.IsType<MimeMultipartRelated>(alternative[1]);
            // Start keeps its angle brackets, while ContentID below has them removed.
            Assert.Equal("<root@x>", ((MultipartRelatedParams)related.ContentType.Params).Start);
            MimeImage image = Assert.IsType<MimeImage>(related[0]);
            Assert.Equal("img1", image.ContentID);
            Assert.Equal("image/png", image.ContentType.Value);
            string[] values = new string[3];
            image.Headers.CopyTo(values, 0);
            // CopyTo yields the header values in file order, with the Content-ID still in
            // brackets.
            Assert.Equal(new[] { "image/png", "<img1>", "base64" }, values);
            // The indexer and ContainsMimePart both match content IDs without brackets, at any
            // depth in the tree.
            Assert.Same(image, message["img1"]);
            Assert.True(message.ContainsMimePart("root@x"));
            Assert.False(message.ContainsMimePart("nothing"));

            MimeApplication pdf = Assert.IsType<MimeApplication>(mixed[1]);
            // RFC 2231 sections, percent-decoded and joined.
            Assert.Equal("long file name.pdf", ((ContentTypeParams)pdf.ContentType.Params).Name);
            // In name*, the charset and the empty language come before the percent escapes, and
            // %27 and %20 become an apostrophe and a space.
            Assert.Equal("it's here.pdf", ((ContentTypeParams)new ContentTypeHeader("application/pdf; name*=iso-8859-1''it%27s%20here.pdf").Params).Name);
            Assert.Equal(ContentDispositionType.Inline, pdf.ContentDisposition.ContentDispositionType);
            Assert.Equal(ContentDispositionType.Attachment, mixed[2].ContentDisposition.ContentDispositionType);
            Assert.IsType<MimeMessageRFC822>(mixed[3]);
            // A part that starts with a line that is no header has only a body.
            Assert.Empty(mixed[4].Headers);
            Assert.Equal("No headers in this part.\r\n", Text(mixed[4]));

            // Enumeration must yield the same objects as the indexer, in the same order.
            int count = 0;
            foreach (MimePart part in mixed)
            {
                Assert.Same(mixed[count++], part);
            }
            Assert.Equal(mixed.Count, count);
        }

        [Fact]
        public void DigestAndParallelParts()
        {
            MimeMessageRFC822 message = Load("collections.eml");

            MimeMultipart top = (MimeMultipart)message.Body;
            MimeMultipartDigest digest = Assert.IsType<MimeMultipartDigest>(top[0]);
            // A digest's parts are messages unless they say otherwise.
            MimeMessageRFC822 first = Assert.IsType<MimeMessageRFC822>(digest[0]);
            Assert.Equal("message/rfc822", first.ContentType.Value);
            Assert.Equal("First item", first.Subject);
            Assert.Equal("Second.\r\n", Text(((MimeMessageRFC822)digest[1]).Body));
            MimeMultipartParallel parallel = Assert.IsType<MimeMultipartParallel>(top[1]);
            Assert.Equal("Right.\r\n", Text(parallel[1]));
            // The digest's messages and every part of the parallel are attachments.
            Assert.Equal(4, message.Attachments.Count);
        }

        [Fact]
        public void MissingCloseDelimiterEndsThePartAtTheOuterBoundary()
        {
            MimeMessageRFC822 message = Load("missing-close.eml");

            MimeMultipart outer = (MimeMultipart)message.Body;
            // The inner multipart lacks its close delimiter; the outer boundary ends it and still
            // begins the outer multipart's second part.
            Assert.Equal(2, outer.Count);
            Assert.Equal("Inner text.\r\n", Text(((MimeMultipart)outer[0])[0]));
            Assert.Equal("Outer text.\r\n", Text(outer[1]));
        }

        [Fact]
        public void PartsAreDecoded()
        {
            MimeMessageRFC822 message = Load("structure.eml");

            MimeMultipart mixed = (MimeMultipart)message.Body;
            MimeMultipart alternative = (MimeMultipart)mixed[0];
            // Quoted-printable with a soft line break.
            Assert.Equal("A soft break, an = sign.\r\n", Text(alternative[0]));
            // Base64 with '=' and with '==' padding.
            byte[] image = new byte[20];
            // The expected bytes run from 0 to 19, the same 20-byte image the handler test
            // downloads.
            for (int i = 0; i < image.Length; i++) image[i] = (byte)i;
            Assert.Equal(image, Bytes(((MimeMultipart)alternative[1])[0]));
            Assert.Equal("xxxxxxx", Text(mixed[2]));
            // uuencoded and xxencoded blocks inside text parts become attachments.
            // The blank line after the embedded file is text.
            Assert.Equal("See the file:\r\n\r\n", Text(mixed[5]));
            // Embedded files come after the MIME attachments, so indexes 3 and 4 follow the three
            // found in the tree.
            Assert.Equal("Hello, uuencoded world!", Text(message.Attachments[3]));
            Assert.Equal("hello.txt", message.Attachments[3].Filename);
            Assert.Equal("Hello, xxencoded!!", Text(message.Attachments[4]));
            Assert.Equal("notes.txt", message.Attachments[4].Filename);

            // The text goes on after an embedded file, and a second one is found.
            message = Load("embedded.eml");
            // The begin, end and encoded lines are cut out of the text, leaving only the lines
            // around them.
            Assert.Equal("First file:\r\nSecond file:\r\nThe end.\r\n", Text(message.Body));
            Assert.Equal(2, message.Attachments.Count);
            Assert.Equal("The first file.", Text(message.Attachments[0]));
            Assert.Equal("two.txt", message.Attachments[1].Filename);
            Assert.Equal("The second file.", Text(message.Attachments[1]));
        }

        [Fact]
        public void UuencodedLinesSplitBetweenWritesAreDecoded()
        {
            MimeMessageRFC822 message = Load("big-uu.eml");

            byte[] expected = new byte[2000];
            // There are 2000 bytes, each i*7 cut to one byte; for example, index 40 gives 280 -
            // 256 = 24.
            for (int i = 0; i < expected.Length; i++) expected[i] = (byte)(i * 7);
            Assert.Equal("big.bin", message.Attachments[0].Filename);
            Assert.Equal(expected, Bytes(message.Attachments[0]));

            // Read a byte at a time from the original stream, each decoded line is handed on
            // three bytes a call, and what does not fit waits for the next call.
            message = new MimeMessageRFC822(new MemoryStream(File.ReadAllBytes("Data/big-uu.eml")), true);
            // ReadByte below forces one-byte reads from the decoding stream.
            using (Stream stream = message.Attachments[0].GetStream())
            {
                MemoryStream copy = new MemoryStream();
                int value;
                while ((value = stream.ReadByte()) != -1) copy.WriteByte((byte)value);
                Assert.Equal(expected, copy.ToArray());
            }
        }

        [Theory]
        [InlineData("memory")]
        [InlineData("tempfile")]
        [InlineData("hybrid")]
        [InlineData("original")]
        [InlineData("encoded copy")]
        public void EachStoreGivesTheDecodedContent(string store)
        {
            MimeMessageRFC822 message;
            using (Stream stream = new MemoryStream(File.ReadAllBytes("Data/structure.eml")))
            {
                switch (store)
                {
                    case "memory": message = new MimeMessageRFC822(stream, new MemoryBackingStore()); break;
                    case "tempfile": message = new MimeMessageRFC822(stream, new TempFileBackingStore()); break;
                    // 16 bytes: the PDF's base64 text moves to a temporary file.
                    case "hybrid": message = new MimeMessageRFC822(stream, new HybridBackingStore(16)); break;
                    // true reads the parts from the original stream, so the asserts must run
                    // inside this using block, while the stream is still open.
                    case "original": message = new MimeMessageRFC822(stream, true); break;
                    // No decoded store: the parts are decoded from the stored copy of the message.
                    default: message = new MimeMessageRFC822(stream, new MemoryBackingStore(), (IBackingStore)null); break;
                }
                MimeMultipart mixed = (MimeMultipart)message.Body;
                // Every store must yield the same decoded PDF and the same quoted-printable text.
                Assert.Equal("%PDF-1.4 test", Text(mixed[1]));
                Assert.StartsWith("A soft break, an = sign.", Text(((MimeMultipart)mixed[0])[0]));
            }
        }

        [Fact]
        public void TempFileStoreDeletesItsFilesWhenDisposed()
        {
            MimeMessageRFC822 message = Load("two-part.eml");
            TempFileBackingStore store = new TempFileBackingStore();
            // One stream read back and left open, one never closed after writing.
            Stream reopened = store.Create(message.Body);
            reopened.WriteByte(1);
            reopened.Close();
            Stream open = store.Open(message.Body);
            Stream written = store.Create(((MimeMultipart)message.Body)[0]);
            written.WriteByte(2);
            // The file names come from DelegatingStream's private inner field, which wraps the
            // streams the store returns.
            FieldInfo inner = typeof(DelegatingStream).GetField("inner", BindingFlags.NonPublic | BindingFlags.Instance);
            string[] names = { ((FileStream)inner.GetValue(open)).Name, ((FileStream)inner.GetValue(written)).Name };

            // Dispose must delete the files even while streams on them are still open.
            store.Dispose();

            Assert.False(File.Exists(names[0]));
            Assert.False(File.Exists(names[1]));
        }

        [Fact]
        public void EightBitPartsKeepTheirBytes()
        {
            byte[] text = Encoding.UTF8.GetBytes("cr\u00e8me br\u00fbl\u00e9e");
            // These Latin-1 bytes are not valid UTF-8 and must come through unchanged.
            byte[] latin = { 0x63, 0x61, 0x66, 0xE9 };
            byte[] attachment = { 0, 1, 2, 3, 4, 5, 6, 7 };
            byte[] crlf = { 13, 10 };
            foreach (bool original in new[] { false, true })
            {
                Stream stream = new MemoryStream(File.ReadAllBytes("Data/8bit.eml"));
                MimeMessageRFC822 message = original ? new MimeMessageRFC822(stream, true) : new MimeMessageRFC822(stream, new MemoryBackingStore());

                MimeMultipart body = (MimeMultipart)message.Body;
                // Decoded into a memory store, the 8-bit text parts gain a trailing CRLF; read
                // from the original stream, they do not. The binary attachment is the same either
                // way.
                Assert.Equal(original ? text : text.Concat(crlf).ToArray(), Bytes(body[0]));
                Assert.Equal(original ? latin : latin.Concat(crlf).ToArray(), Bytes(body[1]));
                Assert.Equal(attachment, Bytes(message.Attachments[0]));
            }
        }

        private class FailingStore : IBackingStore
        {
            public bool ReadOnly;

            public Stream Create(MimePart mimePart)
            {
                // A read-only stream lets Create succeed, so writes fail later instead.
                if (ReadOnly) return new MemoryStream(new byte[0], false);
                // Throwing on Create is the other way for the store to fail.
                throw new IOException("disk full");
            }

            public Stream Open(MimePart mimePart)
            {
                throw new IOException("disk full");
            }
        }

        [Fact]
        public void CallersStoreThatFailsMeansNoStoredCopy()
        {
            foreach (bool readOnly in new[] { false, true })
            {
                MimeMessageRFC822 message = Load("two-part.eml", new FailingStore { ReadOnly = readOnly });

                MimeMultipart body = (MimeMultipart)message.Body;
                Assert.Equal(2, body.Count);
                // Either way the tree is still built, but the part has no stream.
                Assert.Null(body[1].GetStream());
            }
        }

        [Fact]
        public void AttachmentsAndTheirFileNames()
        {
            // The original stream stays open: the parts are read from it.
            MimeMessageRFC822 message = new MimeMessageRFC822(new MemoryStream(File.ReadAllBytes("Data/structure.eml")), true);

            AttachmentCollection attachments = message.Attachments;
            // There are five: three from the MIME tree, then two embedded files.
            Assert.Equal(5, attachments.Count);
            // The name comes from the type's name parameter ...
            Assert.Equal("long file name.pdf", attachments[0].Filename);
            // ... else it is generated from the subtype.
            Assert.Matches("^att[0-9]+\\.txt$", attachments[1].Filename);
            // A nested message is one attachment, its stream the enclosed text.
            MimeMessageRFC822 nested = Assert.IsType<MimeMessageRFC822>(attachments[2]);
            Assert.Matches("^att[0-9]+\\.eml$", nested.Filename);
            // The nested message's stream is its raw enclosed text, headers included, with no
            // trailing line break.
            Assert.Equal("From: inner@example.org\r\nSubject: Inner\r\n\r\nInner body.", Text(nested));
            // A second stream while the first is open is the enclosed text too.
            using (Stream first = nested.GetOriginalStream())
            using (Stream second = nested.GetOriginalStream())
            {
                // Each call returns a separate stream, so reading one leaves the other at its
                // start.
                Assert.Equal(new StreamReader(first).ReadToEnd(), new StreamReader(second).ReadToEnd());
            }
            Assert.Equal("Inner", nested.Subject);
            // The disposition's filename comes first.
            Assert.Equal("data.bin", Load("two-part.eml").Attachments[0].Filename);
        }

        [Fact]
        public void MultipartStreamRunsFromPreambleToEpilogue()
        {
            MimeMessageRFC822 message = new MimeMessageRFC822(new MemoryStream(File.ReadAllBytes("Data/two-part.eml")), true);

            string body = Text(message.Body);
            // Read from the original stream, a multipart's stream is its raw body, including the
            // preamble, delimiters and epilogue.
            Assert.StartsWith("This is the preamble.\r\n--b1\r\n", body);
            Assert.EndsWith("--b1--\r\nThe epilogue.", body);

            // From the stored copy: a stream closed twice gives back one reference, and another
            // one open still reads.
            message = new MimeMessageRFC822(new MemoryStream(File.ReadAllBytes("Data/two-part.eml")), new MemoryBackingStore(), (IBackingStore)null);
            Stream first = message.GetOriginalStream();
            Stream second = message.GetOriginalStream();
            // If the reference were given back twice, the shared copy would be closed while the
            // second stream still uses it.
            first.Dispose();
            first.Close();
            // The second stream still reads the first byte of the stored copy.
            Assert.Equal('F', second.ReadByte());
        }

        [Fact]
        public void ContentMD5IsCheckedAgainstTheDecodedContent()
        {
            MimeMultipart mixed = (MimeMultipart)Load("structure.eml").Body;

            // The checksum is computed over the decoded bytes, so the PDF matches and the part at
            // index 2 does not.
            Assert.True(mixed[1].ContentMD5.IsValid());
            Assert.False(mixed[2].ContentMD5.IsValid());
        }

        private class TestPlugin : MimeSecurityPlugin
        {
            public override ICryptoTransform CreateDecryptor(MimeMultipartEncrypted multipartEncrypted)
            {
                // Only the test protocol is handled; returning null leaves the part undecrypted.
                // The encrypted content here is plain base64.
                return ((MultipartEncryptedParams)multipartEncrypted.ContentType.Params).Protocol == "application/test-encrypted" ? new FromBase64Transform() : null;
            }

            public override VerificationState Verify(MimeMultipartSigned multipartSigned)
            {
                // The result is Verified when the control part starts with SIGNATURE, and Invalid
                // otherwise.
                return Encoding.ASCII.GetString(ParsingTests.Bytes(multipartSigned.ControlPart)).StartsWith("SIGNATURE") ? VerificationState.Verified : VerificationState.Invalid;
            }

            public override Stream GetExternalBodyStream(MimeMessageExternalBody messageExternalBody)
            {
                // Returns the access-type text, so the external body's stream reads "URL" below.
                return new MemoryStream(Encoding.ASCII.GetBytes(((MessageExternalBodyParams)messageExternalBody.ContentType.Params).AccessType));
            }
        }

        [Fact]
        public void SecurityPartsGoThroughThePlugin()
        {
            MimeMessageRFC822 message;
            using (Stream stream = File.OpenRead("Data/security.eml"))
            {
                // The plugin is used during parsing, and its results are read back after the
                // source file has been closed.
                message = new MimeMessageRFC822(stream, new MemoryBackingStore(), new TestPlugin());
            }

            MimeMultipart top = (MimeMultipart)message.Body;
            MimeMultipartSigned signed = Assert.IsType<MimeMultipartSigned>(top[0]);
            Assert.Equal(VerificationState.Verified, signed.VerificationState);
            Assert.Equal("Signed text.\r\n", Text(signed.SignedPart.EnclosedMimePart));
            Assert.Equal("application/test-signature", signed.ControlPart.ContentType.Value);
            // The enclosed part hangs below the signed part, whose stream it is read from.
            Assert.Same(signed.SignedPart, signed.SignedPart.EnclosedMimePart.parentPart);
            MimeMultipartEncrypted encrypted = Assert.IsType<MimeMultipartEncrypted>(top[1]);
            Assert.Equal("Version: 1\r\n", Text(encrypted.ControlPart));
            Assert.Equal("Secret text.\r\n", Text(encrypted.EncryptedPart.EnclosedMimePart));
            // The encrypted part gets a generated attachment name, like any text part without a
            // name.
            Assert.Matches("^att[0-9]+\\.txt$", encrypted.EncryptedPart.Filename);
            MimeMessageExternalBody external = Assert.IsType<MimeMessageExternalBody>(top[2]);
            // The size, part number and total are all parsed as numbers.
            Assert.Equal(42, ((MessageExternalBodyParams)external.ContentType.Params).Size);
            Assert.Equal("URL", Text(external));
            MimeMessagePartial partial = Assert.IsType<MimeMessagePartial>(top[3]);
            MessagePartialParams pieces = (MessagePartialParams)partial.ContentType.Params;
            Assert.Equal("part-7@example.org", pieces.ID);
            Assert.Equal(2, pieces.Number);
            Assert.Equal(3, pieces.Total);
        }

        [Fact]
        public void StandardPluginVerifiesAndDecryptsNothing()
        {
            MimeMultipart top = (MimeMultipart)Load("security.eml").Body;

            Assert.Equal(VerificationState.NotVerified, ((MimeMultipartSigned)top[0]).VerificationState);
            Assert.Equal("Signed text.\r\n", Text(((MimeMultipartSigned)top[0]).SignedPart.EnclosedMimePart));
            // Without a decryptor there is no enclosed part, yet the signed part still shows,
            // marked as not verified.
            Assert.Null(((MimeMultipartEncrypted)top[1]).EncryptedPart.EnclosedMimePart);
            // A signed body with no delimiter has no part to display.
            MimeMessageRFC822 empty = new MimeMessageRFC822(new MemoryStream(Encoding.ASCII.GetBytes("Content-Type: multipart/signed; boundary=\"s\"\r\n\r\nNo parts.\r\n")), new MemoryBackingStore());
            Assert.Null(empty.GetDisplayPart(MimeUtil.CreateHtmlOrPlainSelector()));
            // The standard plugin gives an external body no stream.
            Assert.Null(top[2].GetStream());
        }

        private class FailingStream : MemoryStream
        {
            public FailingStream(byte[] data) : base(data) {}

            public override int Read(byte[] buffer, int offset, int count)
            {
                // Each call reads at most 50 bytes and fails once past byte 100, so the error
                // comes partway through parsing.
                if (Position > 100) throw new IOException("connection lost");
                return base.Read(buffer, offset, Math.Min(count, 50));
            }
        }

        [Fact]
        public void StreamErrors()
        {
            // A null stream is refused at once. Read errors during parsing are wrapped in a
            // MessageViewException that holds the IOException.
            Assert.Throws<ArgumentNullException>(() => new MimeMessageRFC822(null, new MemoryBackingStore()));
            MessageViewException error = Assert.Throws<MessageViewException>(() => new MimeMessageRFC822(new FailingStream(File.ReadAllBytes("Data/structure.eml")), new MemoryBackingStore()));
            Assert.IsType<IOException>(error.InnerException);
        }
    }
}
