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

            Assert.Equal(0, decoder.TransformBlock(Encoding.ASCII.GetBytes("QUJ"), 0, 3, output, 0));
            Assert.Equal("ABC", Encoding.ASCII.GetString(decoder.TransformFinalBlock(Encoding.ASCII.GetBytes("D"), 0, 1)));
        }

        [Fact]
        public void DatesAreTurnedIntoUtc()
        {
            Assert.Equal(new DateTime(2005, 3, 1, 15, 0, 0), HeaderParser.ParseDate("Tue, 1 Mar 2005 09:30:00 -0530"));
            Assert.Equal(new DateTime(2005, 3, 1, 16, 30, 0), HeaderParser.ParseDate("1 Mar 2005 09:30:00 PDT (comment)"));
            Assert.Equal(DateTime.MinValue, HeaderParser.ParseDate("yesterday"));
        }
    }
}
