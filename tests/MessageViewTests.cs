/*
 * Tests the message view's protocol handler, which answers cid: URLs with message parts, error
 * pages, background images and built-in resources. It also tests the style sheet builder, the
 * download-control flags and the licence check. Download drives the handler as the browser would:
 * it calls Start with a sink that records the reported MIME type, then reads 64-byte chunks until
 * Read stops returning 0. Messages, exceptions and images are added to the view's static caches
 * before their URLs are fetched, so the handler can find them by key.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using ixletor.MessageView.MimeParts;
using ixletor.MessageView.MimeParts.Multipart;
using ixletor.MessageView.Security;
using Microsoft.Win32;
using Xunit;

namespace ixletor.MessageView.Tests
{
    public class MessageViewTests
    {
        /// <summary>
        /// The browser's side of a download: records the MIME type the handler reports.
        /// </summary>
        private class TestSink : IInternetProtocolSink
        {
            public string MimeType;

            public void Switch(ref int protocolData) {}

            public void ReportProgress(BINDSTATUS status, string statusText)
            {
                // Only ReportProgress is recorded; its status text carries the MIME type.
                MimeType = statusText;
            }

            public void ReportData(BSCF flags, uint progress, uint progressMax) {}

            public void ReportResult(int result, uint error, string resultText) {}
        }

        private static byte[] Download(string url, out string mimeType)
        {
            IInternetProtocol handler = new MessageProtocolHandler();
            TestSink sink = new TestSink();
            handler.Start(url, sink, IntPtr.Zero, 0, IntPtr.Zero);
            MemoryStream data = new MemoryStream();
            // Read writes through a raw pointer, so the buffer is unmanaged memory, and the
            // finally block frees it even if a call throws.
            IntPtr buffer = Marshal.AllocHGlobal(64);
            try
            {
                int read;
                // 0 is S_OK; any other result stops the loop.
                while (handler.Read(buffer, 64, out read) == 0)
                {
                    byte[] chunk = new byte[read];
                    Marshal.Copy(buffer, chunk, 0, read);
                    data.Write(chunk, 0, read);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            mimeType = sink.MimeType;
            return data.ToArray();
        }

        private static string DownloadText(string url, out string mimeType)
        {
            return Encoding.UTF8.GetString(Download(url, out mimeType));
        }

        [Fact]
        public void NewMessageViewRefusesWithTheBetaLicence()
        {
            // Creating the control is refused with a LicenseException. The test then checks that
            // no licence key has been left in the local machine registry.
            LicenseException refusal = Assert.Throws<LicenseException>(() => new MessageView());

            Assert.StartsWith("The beta period has expired.", refusal.Message);
            Assert.Null(Registry.LocalMachine.OpenSubKey("SOFTWARE\\talvolio solutions\\MessageView\\License"));
        }

        [Fact]
        public void HandlerServesTheDisplayPartAndItsInlineImage()
        {
            MimeMessageRFC822 message = ParsingTests.Load("structure.eml");
            // Adding the message lets the handler find its parts by content ID.
            MessageView.MessageTracker.Add(message);
            string mimeType;

            // Html mode shows the related part's start, text/html.
            MimePart html = message.GetDisplayPart(MimeUtil.CreateHtmlOrPlainSelector());
            // The HTML part is returned as it is, with its cid: image link unchanged.
            Assert.Equal("<html><body><img src=\"cid:img1\"></body></html>\r\n", DownloadText("cid:" + html.ContentID, out mimeType));
            Assert.Equal("text/html", mimeType);
            // A short content ID.
            byte[] image = Download("cid:img1", out mimeType);
            Assert.Equal("image/png", mimeType);
            // The image part decodes to 20 bytes.
            Assert.Equal(20, image.Length);
            // Text mode shows the plain alternative.
            MimePart plain = message.GetDisplayPart(MimeUtil.PlainTextSelector);
            Assert.Equal("A soft break, an = sign.\r\n", DownloadText("cid:" + plain.ContentID, out mimeType));
            Assert.Equal("text/plain", mimeType);

            // A related part whose start is its multipart/alternative child.
            message = ParsingTests.Load("related-start.eml");
            // Item 0 of the related body is the alternative; its item 1 is chosen in HTML mode and
            // its item 0 in text mode.
            MimeMultipart alternative = (MimeMultipart)((MimeMultipart)message.Body)[0];
            Assert.True(message.ContainsMimePart("body@store"));
            Assert.Same(alternative[1], message.GetDisplayPart(MimeUtil.CreateHtmlOrPlainSelector()));
            Assert.Same(alternative[0], message.GetDisplayPart(MimeUtil.PlainTextSelector));
        }

        [Fact]
        public void HandlerServesErrorPagesImagesAndResources()
        {
            MessageViewException error = new MessageViewException(new IOException("disk full"));
            // The handler finds exceptions by their reference string.
            MessageView.ErrorLogger.Add(error);
            string mimeType;

            // show-exception: renders the error as an HTML page that links to send-exception: for
            // the same reference.
            string page = DownloadText("cid:show-exception:" + error.ReferenceString, out mimeType);
            Assert.Equal("text/html", mimeType);
            Assert.Contains("<h3>MessageViewException</h3>", page);
            Assert.Contains("System.IO.IOException: disk full", page);
            Assert.Contains("href=\"cid:send-exception:" + error.ReferenceString + "\"", page);

            // This is the key used in the default style sheet's background URL; the image served
            // for it is one pixel wide.
            byte[] background = Download("cid:load-mviewimag:320C067B957A428C95671F646CCF87D9", out mimeType);
            Assert.Equal("image/png", mimeType);
            using (Image image = Image.FromStream(new MemoryStream(background)))
            {
                Assert.Equal(1, image.Width);
                // A view's own background is served until it is removed.
                string key = MessageView.ImageTracker.Add(new ImageStream(image));
                Download("cid:load-mviewimag:" + key, out mimeType);
                Assert.Equal("image/png", mimeType);
                // Remove takes the stored object, not the key; after it, the key finds nothing.
                MessageView.ImageTracker.Remove(MessageView.ImageTracker[key]);
                Assert.Null(MessageView.ImageTracker[key]);
            }

            // A load-mresource: URL gives the MIME type followed by a resource name.
            Assert.Contains("could not be sent", DownloadText("cid:load-mresource:text/html:SendError.html", out mimeType));
            Assert.Equal("text/html", mimeType);
        }

        [Fact]
        public void UnknownPartIsRefused()
        {
            // An unknown content ID surfaces as a COMException.
            Assert.Throws<COMException>(() => Download("cid:no-such-part", out _));
        }

        [Fact]
        public void StyleSheetFollowsTheSettings()
        {
            MessageStyle style = new MessageStyle();
            Font font = new Font(FontFamily.GenericSansSerif, 9.75F, FontStyle.Bold | FontStyle.Italic | FontStyle.Underline);
            style.SetFont(font);
            style.SetTextColor(Color.FromArgb(255, 0, 128));
            style.SetBackColor(Color.White);
            style.SetRepeatMode(RepeatMode.RepeatX);

            // Colours become hex triplets and the font size keeps its points. Bold, italic and
            // underline each add a rule, and the family name is quoted with monospace as the
            // fallback.
            Assert.Equal("body{word-wrap:break-word;color:#FF0080;background:#FFFFFF repeat-x url(\"cid:load-mviewimag:320C067B957A428C95671F646CCF87D9\");}"
                + "body {font-size:9.75pt;font-weight:bold;font-style:italic;text-decoration:underline;font-family:'" + font.FontFamily.Name + "',monospace}", style.GetCss());

            // Black text has no colour rule; a background source replaces the default image.
            style.SetTextColor(Color.Black);
            style.SetBackgroundSource("K1");
            style.SetRepeatMode(RepeatMode.NoRepeat);

            Assert.StartsWith("body{word-wrap:break-word;background:#FFFFFF no-repeat url(\"cid:load-mviewimag:K1\");}", style.GetCss());
        }

        [Fact]
        public void DownloadControlFlags()
        {
            // The view's default: images, videos and sounds, nothing executed, frames allowed.
            Assert.Equal((SecurityFlags)2032, DownloadControlSet.MediumTemplate.GetFlags());

            // The copy constructor gives a set that can be changed, while the shared template
            // throws on any change.
            DownloadControlSet copy = new DownloadControlSet(DownloadControlSet.MediumTemplate);
            copy.DownloadFrames = false;
            copy.DownloadSounds = false;

            // The copy's flags differ from the template's only where the two properties changed:
            // Encrypted is set and AllowSounds is cleared.
            Assert.Equal(SecurityFlags.Encrypted | (SecurityFlags)2032 & ~SecurityFlags.AllowSounds, copy.GetFlags());
            // The shared template itself cannot be changed.
            Assert.Throws<NotSupportedException>(() => DownloadControlSet.MediumTemplate.ExecuteScripts = true);
            Assert.Equal((SecurityFlags)2032, DownloadControlSet.MediumTemplate.GetFlags());
        }

        /// <summary>
        /// Runs the report server stand-in from stubs/ on a free port.
        /// </summary>
        private class ReportServer : IDisposable
        {
            private readonly Process process;
            public readonly int Port;

            public ReportServer()
            {
                // The path climbs from the test output folder to the repository's stubs folder,
                // and the script is given the argument 0.
                string script = Path.GetFullPath("../../../../stubs/report_server.py");
                process = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" 0") { UseShellExecute = false, RedirectStandardOutput = true });
                // The first output line ends with a colon and the port number; each later line is
                // one report the server received.
                Port = int.Parse(process.StandardOutput.ReadLine().Split(':')[1]);
            }

            public string NextReport()
            {
                return process.StandardOutput.ReadLine();
            }

            public void Dispose()
            {
                // The process is killed and waited for, so nothing is listening when the last
                // assertion runs.
                process.Kill();
                process.WaitForExit();
            }
        }

        [Fact]
        public void SendPostsTheReportAndTheSendLinkAnswers()
        {
            // The default proxy is shared by the whole process, so it is saved here and restored
            // in finally.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            MessageViewException error = new MessageViewException(new IOException("disk full"));
            MessageView.ErrorLogger.Add(error);
            string mimeType;
            try
            {
                int port;
                using (ReportServer server = new ReportServer())
                {
                    port = server.Port;
                    // With the proxy pointed at the local server, the report goes there whatever
                    // host it is addressed to.
                    WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);

                    error.Send();
                    // The report is JSON holding the product name and the exception's text.
                    Assert.Equal("{\"Product\": \"MessageView\", \"Exception\": \"System.IO.IOException: disk full\"}", server.NextReport());

                    Assert.Contains("was sent", DownloadText("cid:send-exception:" + error.ReferenceString, out mimeType));
                    // Following the send link posts a second report.
                    Assert.NotNull(server.NextReport());
                }

                // Nothing listens any more.
                Assert.Contains("could not be sent", DownloadText("cid:send-exception:" + error.ReferenceString, out mimeType));
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
        }
    }
}
