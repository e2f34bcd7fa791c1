/*
 * Console demo that prints one line per helper, with byte results shown as space-separated hex. It
 * covers a CRC-16 of a test string, an MD5 hex digest, a date-time as BCD, the bytes BitCompiler
 * makes from a hex text ending in a %crc16% token, and a full-width string.
 */
using System;
using System.Text;
using telvenia.compiler;
using telvenia.security;
using telvenia.util;

namespace TelveniaExample
{
    internal static class Program
    {
        private static void Main()
        {
            byte[] data = Encoding.ASCII.GetBytes("123456789");
            Console.WriteLine("CRC-16/MODBUS of \"123456789\": " + Bits.GetHexString(Crc.CalcCrc16Bytes(data), ' '));
            Console.WriteLine("MD5 of \"abc\": " + Md5.CalcMd5HexString("abc"));
            Console.WriteLine("BCD of 2024-03-15 10:45:30: " + Bits.GetHexString(BcdConverter.GetBCD(new DateTime(2024, 3, 15, 10, 45, 30), true, false), ' '));
            Console.WriteLine("Frame \"01 03 00 00 00 01 %crc16%\": " + Bits.GetHexString(new BitCompiler().GetBytes("01 03 00 00 00 01 %crc16%"), ' '));
            Console.WriteLine("Full width of \"A1 !\": " + StringHelper.GetDBString("A1 !"));
        }
    }
}
