using System;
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
        }

        [Fact]
        public void RangeIsClippedToTheData()
        {
            byte[] data = Encoding.ASCII.GetBytes("xx123456789");
            Assert.Equal(0x4B37, Crc.CalcCrc16(data, 2, 0));   // count 0: to the end
            Assert.Equal(0x4B37, Crc.CalcCrc16(data, 2, 100));
            Assert.Equal(new byte[] { 0x37, 0x4B }, Crc.CalcCrc16Bytes(Encoding.ASCII.GetBytes("123456789yy"), 0, 9));
            Assert.Equal(0, Crc.CalcCrc16(data, 20, 1));
            Assert.Equal(0, Crc.CalcCrc16(null));
        }

        [Fact]
        public void StringFormsHashTheBytesOfTheirCodePage()
        {
            const string s = "中文abc";
            Assert.Equal(new byte[] { 0x37, 0x4B }, Crc.CalcCrc("123456789"));
            Assert.Equal(Crc.CalcCrc16Bytes(StringHelper.GB2312.GetBytes(s)), Crc.CalcCrc(s));
            Assert.Equal(Crc.CalcCrc16Bytes(Encoding.Unicode.GetBytes(s)), Crc.CalcCrc(s, CodePage.UNICODE));
            Assert.Equal(Crc.CalcCrc16Bytes(Encoding.UTF8.GetBytes(s)), Crc.CalcCrc(s, CodePage.UTF8));
            Assert.Empty(Crc.CalcCrc(""));

            Assert.Equal("37 4B 00 00", Crc.CalcCrcHexString("123456789"));
            Assert.Equal(Crc.CalcCrcHexString(StringHelper.GB2312.GetBytes(s)), Crc.CalcCrcHexString(s));
            Assert.Equal(Crc.CalcCrcHexString(Encoding.Unicode.GetBytes(s)), Crc.CalcCrcHexString(s, CodePage.UNICODE));
            Assert.Equal(Crc.CalcCrcHexString(Encoding.UTF8.GetBytes(s)), Crc.CalcCrcHexString(s, CodePage.UTF8));
            Assert.NotEqual(Crc.CalcCrcHexString(s), Crc.CalcCrcHexString(s, CodePage.UTF8));
            Assert.Null(Crc.CalcCrcHexString(""));
            Assert.Null(Crc.CalcCrcHexString(new byte[0]));
        }

        [Fact]
        public void FileAndStreamFormsGiveFourBytes()
        {
            byte[] data = Encoding.ASCII.GetBytes("123456789");
            byte[] expected = { 0x37, 0x4B, 0, 0 };
            string dir = Path.Combine(Path.GetTempPath(), "crc-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string file = Path.Combine(dir, "data.bin");
                File.WriteAllBytes(file, data);
                Assert.Equal(expected, Crc.CalcCrcHexStringFromFile(file));
                Assert.Empty(Crc.CalcCrcHexStringFromFile(Path.Combine(dir, "missing.bin")));
                Assert.Empty(Crc.CalcCrcHexStringFromFile(""));
            }
            finally { Directory.Delete(dir, true); }

            using (var ms = new MemoryStream())
            {
                ms.Write(data, 0, data.Length);   // left at the end: the whole stream is still read
                Assert.Equal(expected, Crc.CalcCrcHexStringFromStream(ms));
                Assert.Empty(Crc.CalcCrcHexStringFromStream(new MemoryStream()));
            }
        }
    }
}
