using System.Text;
using telvenia.security;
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
    }
}
