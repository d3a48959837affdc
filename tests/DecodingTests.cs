/*
 * Tests the stream decoders and header helpers on their own: base64 and quoted-printable input
 * split across TransformBlock calls, hex formatting, and date parsing with zone offsets.
 */
using System;
using System.Text;
using ixletor.MessageView.Headers;
using Xunit;

namespace ixletor.MessageView.Tests
{
    public class DecodingTests
    {
        [Fact]
        public void Base64GroupSplitBetweenCallsIsFinishedByTheFinalBlock()
        {
            Base64Decoder decoder = new Base64Decoder();
            byte[] output = new byte[3];

            // Three characters are not a full base64 group, so nothing is written until the fourth
            // character arrives in the final block.
            Assert.Equal(0, decoder.TransformBlock(Encoding.ASCII.GetBytes("QUJ"), 0, 3, output, 0));
            Assert.Equal("ABC", Encoding.ASCII.GetString(decoder.TransformFinalBlock(Encoding.ASCII.GetBytes("D"), 0, 1)));
        }

        [Fact]
        public void QuotedPrintableEscapesSplitBetweenBlocksAreKept()
        {
            QuotedPrintableDecoder decoder = new QuotedPrintableDecoder();
            byte[] output = new byte[8];

            // "a" is written at once; "=4" waits for its second hex digit.
            Assert.Equal(1, decoder.TransformBlock(Encoding.ASCII.GetBytes("a=4"), 0, 3, output, 0));
            // This block finishes one escape and ends in the middle of the next.
            Assert.Equal(2, decoder.TransformBlock(Encoding.ASCII.GetBytes("1b="), 0, 3, output, 1));
            Assert.Equal("aAb", Encoding.ASCII.GetString(output, 0, 3));
            // The "=" held over from the last block, together with "42", decodes to "B".
            Assert.Equal("B", Encoding.ASCII.GetString(decoder.TransformFinalBlock(Encoding.ASCII.GetBytes("42"), 0, 2)));
        }

        [Fact]
        public void HexDigitsOfEachByte()
        {
            // Each byte gives two uppercase hex digits, with leading zeros kept.
            Assert.Equal("00A13F", MimeUtil.ToHex(new byte[] { 0x00, 0xA1, 0x3F }));
        }

        [Fact]
        public void DatesAreTurnedIntoUtc()
        {
            // 09:30 at -0530 becomes 15:00 UTC. PDT is seven hours behind UTC, so 09:30 becomes
            // 16:30, and the trailing comment is ignored. Text that cannot be parsed gives
            // MinValue.
            Assert.Equal(new DateTime(2005, 3, 1, 15, 0, 0), HeaderParser.ParseDate("Tue, 1 Mar 2005 09:30:00 -0530"));
            Assert.Equal(new DateTime(2005, 3, 1, 16, 30, 0), HeaderParser.ParseDate("1 Mar 2005 09:30:00 PDT (comment)"));
            Assert.Equal(DateTime.MinValue, HeaderParser.ParseDate("yesterday"));
        }
    }
}
