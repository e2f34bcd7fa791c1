/*
 * Pins the CRC-16 helpers in Crc to the CRC-16/MODBUS check value of the ASCII string "123456789",
 * which is 0x4B37. The byte, string, code page, file and stream forms must all agree with it. The
 * byte forms give the value low byte first. The hex string, file and stream forms give four bytes,
 * the CRC followed by two zero bytes.
 */
using System.IO;
using System.Text;
using telvenia.security;
using telvenia.util;
using Xunit;

namespace telvenia.Tests
{
    public class CrcTests
    {
        [Fact]
        public void Crc16ModbusOfCheckString()
        {
            byte[] data = Encoding.ASCII.GetBytes("123456789");
            Assert.Equal(0x4B37, Crc.CalcCrc16(data));
            Assert.Equal(new byte[] { 0x37, 0x4B }, Crc.CalcCrc16Bytes(data));
            Assert.Equal(new byte[] { 0x37, 0x4B }, Crc.CalcCrc("123456789"));
            Assert.Equal("37 4B 00 00", Crc.CalcCrcHexString("123456789"));
        }

        [Fact]
        public void RangeIsClippedToTheData()
        {
            byte[] data = Encoding.ASCII.GetBytes("xx123456789");
            // Trace: from offset 2 the nine digits remain, so a count of 0 and a count of 100 both
            // cover exactly "123456789".
            Assert.Equal(0x4B37, Crc.CalcCrc16(data, 2, 0));   // count 0: to the end
            Assert.Equal(0x4B37, Crc.CalcCrc16(data, 2, 100));
            Assert.Equal(new byte[] { 0x37, 0x4B }, Crc.CalcCrc16Bytes(Encoding.ASCII.GetBytes("123456789yy"), 0, 9));
            // A start past the end gives 0; an empty string gives an empty array, and its hex form
            // is null.
            Assert.Equal(0, Crc.CalcCrc16(data, 20, 1));
            Assert.Empty(Crc.CalcCrc(""));
            Assert.Null(Crc.CalcCrcHexString(""));
        }

        [Theory]
        [InlineData(CodePage.GB2312)]
        [InlineData(CodePage.UNICODE)]
        [InlineData(CodePage.UTF8)]
        public void StringFormsHashTheBytesOfTheirCodePage(CodePage page)
        {
            // The string is encoded with the same code page the overload is given, so both forms
            // must hash the same bytes.
            byte[] b = Encoding.GetEncoding((int)page).GetBytes("中文abc");
            Assert.Equal(Crc.CalcCrc16Bytes(b), Crc.CalcCrc("中文abc", page));
            Assert.Equal(Crc.CalcCrcHexString(b), Crc.CalcCrcHexString("中文abc", page));
        }

        [Fact]
        public void FileAndStreamFormsGiveFourBytes()
        {
            byte[] data = Encoding.ASCII.GetBytes("123456789"), expected = { 0x37, 0x4B, 0, 0 };
            string file = Path.Combine(Path.GetTempPath(), "crc-" + System.Guid.NewGuid().ToString("N"));
            File.WriteAllBytes(file, data);
            try { Assert.Equal(expected, Crc.CalcCrcHexStringFromFile(file)); }
            finally { File.Delete(file); }
            // Once the file is deleted, the file form returns an empty array instead of throwing.
            Assert.Empty(Crc.CalcCrcHexStringFromFile(file));
            var ms = new MemoryStream();
            ms.Write(data, 0, data.Length);   // left at the end: the whole stream is still read
            Assert.Equal(expected, Crc.CalcCrcHexStringFromStream(ms));
            Assert.Empty(Crc.CalcCrcHexStringFromStream(new MemoryStream()));
        }
    }
}
