using System;
using System.Text;
using System.IO;
using telvenia.util;

namespace telvenia.security
{
    /// <summary>
    /// 表示 CRC 对象
    /// </summary>
    public static class Crc
    {
        /// <summary>
        /// 计算字符串的 CRC16 值. 使用 GB2312 字符编码
        /// </summary>
        /// <param name="_str">要计算的字符串</param>
        public static byte[] CalcCrc(string _str)
        {
            // Defaults to GB2312, so the same text gives a different CRC under UNICODE or UTF8.
            return CalcCrc(_str, CodePage.GB2312);
        }

        /// <summary>
        /// 计算字符串的 CRC16 值. 支持 UNICODE 和 GB2312 字符编码.
        /// </summary>
        /// <param name="_str">要计算的字符串</param>
        /// <param name="_codePage">指定计算字节码的字符编码</param>
        public static byte[] CalcCrc(string _str, CodePage _codePage)
        {
            // An empty string gives an empty array. An empty byte array given to CalcCrc16Bytes
            // gives two zero bytes instead.
            if (string.IsNullOrEmpty(_str)) return new byte[0];

            if (_codePage == CodePage.UNICODE)
            {
                return CalcCrc16Bytes(Encoding.Unicode.GetBytes(_str));
            }
            else if (_codePage == CodePage.UTF8)
            {
                return CalcCrc16Bytes(Encoding.UTF8.GetBytes(_str));
            }

            // Every code page other than UNICODE and UTF8 falls back to GB2312.
            return CalcCrc16Bytes(StringHelper.GB2312.GetBytes(_str));
        }

        /// <summary>
        /// 计算字节数组的 CRC16 值.
        /// </summary>
        /// <param name="_data">所要计算的字节数据</param>
        /// <param name="_startIndex">所要计算的数据起始下标</param>
        /// <param name="_count">所要计算的字节个数</param>
        public static ushort CalcCrc16(byte[] _data, int _startIndex, int _count)
        {
            if (_data == null || _data.Length == 0) return 0;

            // A negative start is clamped to 0 and a start past the end returns 0. A start exactly
            // at the end hashes nothing and returns the initial 0xFFFF.
            if (_startIndex < 0) _startIndex = 0;
            int _containCount = _data.Length - _startIndex;
            if (_containCount < 0) return 0;
            // A _count of zero or less means "to the end". A larger _count is clamped to the bytes
            // available.
            if (_count > 0 && _containCount > _count) _containCount = _count;

            // Initial value 0xFFFF with reflected polynomial 0xA001 (40961) and no final XOR are
            // the CRC-16/MODBUS parameters. "123456789" in ASCII gives 0x4B37.
            ushort crc = 0xffff;

            int _end = _startIndex + _containCount;
            for (int _i = _startIndex; _i < _end; _i++)
            {
                crc ^= _data[_i];
                for (int _j = 0; _j < 8; _j++)
                {
                    if ((crc & 1) == 1)
                    {
                        crc >>= 1;
                        crc ^= 40961;
                    }
                    else crc >>= 1;
                }
            }

            return crc;
        }

        /// <summary>
        /// 计算字节数组的 CRC16 值.
        /// </summary>
        /// <param name="_data">所要计算的字节数据</param>
        public static ushort CalcCrc16(byte[] _data)
        {
            if (_data == null || _data.Length == 0) return 0;

            return CalcCrc16(_data, 0, _data.Length);
        }

        /// <summary>
        /// 计算字符串的 CRC16 值, 并返回其字节数组.
        /// </summary>
        /// <param name="_data">所要计算的字节数据</param>
        public static byte[] CalcCrc16Bytes(byte[] _data)
        {
            ushort crc = CalcCrc16(_data);

            // Two bytes in the platform's byte order, low byte first on little-endian machines.
            return System.BitConverter.GetBytes(crc);
        }

        /// <summary>
        /// 计算字符串的 CRC16 值, 并返回其字节数组.
        /// </summary>
        /// <param name="_data">所要计算的字节数据</param>
        /// <param name="_startIndex">所要计算的数据起始下标</param>
        /// <param name="_count">所要计算的字节个数</param>
        public static byte[] CalcCrc16Bytes(byte[] _data, int _startIndex, int _count)
        {
            ushort crc = CalcCrc16(_data, _startIndex, _count);

            return System.BitConverter.GetBytes(crc);
        }

        /// <summary>
        /// 计算字符串的 CRC16 值, 并转换为十六进制字符串. 使用 GB2312 字符编码.
        /// </summary>
        /// <param name="_str">要计算的字符串</param>
        public static string CalcCrcHexString(string _str)
        {
            return CalcCrcHexString(_str, CodePage.GB2312);
        }

        /// <summary>
        /// 计算字符串的 CRC16 值, 并转换为十六进制字符串. 支持 UNICODE 和 GB2312 字符编码.
        /// </summary>
        /// <param name="_str">要计算的字符串</param>
        /// <param name="_codePage">指定计算字节码的字符编码</param>
        public static string CalcCrcHexString(string _str, CodePage _codePage)
        {
            if (string.IsNullOrEmpty(_str)) return null;

            if (_codePage == CodePage.UNICODE)
            {
                return CalcCrcHexString(Encoding.Unicode.GetBytes(_str));
            }

            return CalcCrcHexString((_codePage == CodePage.UTF8 ? Encoding.UTF8 : StringHelper.GB2312).GetBytes(_str));
        }

        /// <summary>
        /// 计算字符串的 CRC16 值, 并转换为十六进制字符串.
        /// </summary>
        /// <param name="_data">所要计算的字节数据</param>
        public static string CalcCrcHexString(byte[] _data)
        {
            if (_data == null || _data.Length == 0) return null;

            // Widened to uint, so GetBytes yields four bytes whose upper two are zero. On
            // little-endian machines 0x4B37 becomes 37 4B 00 00, and a space (0x20) is passed as
            // the second argument.
            uint crc = CalcCrc16(_data);
            return Bits.GetHexString(System.BitConverter.GetBytes(crc), (char)0x20);
        }


        /// <summary>
        /// 计算指定文件的 CRC16 值, 并转换为字节数组.
        /// </summary>
        /// <param name="_file">要计算的文件对象</param>
        public static byte[] CalcCrcHexStringFromFile(string _file)
        {
            if (string.IsNullOrEmpty(_file))
                return new byte[0];

            if (!System.IO.File.Exists(_file))
                return new byte[0];

            // Opened read-only with FileShare.Read, so other readers can keep the file open.
            FileStream fs = new FileStream(_file, FileMode.Open, FileAccess.Read, FileShare.Read);
            var crc = CalcCrcHexStringFromStream(fs);
            fs.Close(); fs = null;

            return crc;
        }
        /// <summary>
        /// 计算 Stream 的 CRC16 值, 并转换为字节数组. 
        /// </summary>
        /// <param name="_stream">要计算的文件对象</param>
        public static byte[] CalcCrcHexStringFromStream(Stream _stream)
        {
            // The stream must report Length and allow setting Position. Position is reset to 0, so
            // the CRC always covers the whole stream whatever its current position.
            if (_stream == null || _stream.Length == 0)
                return new byte[0];

            uint crc;

            int iLen = (int)_stream.Length;

            try
            {
                // Same algorithm as CalcCrc16, but the result is four bytes from a uint, not the
                // two from CalcCrc16Bytes.
                crc = (uint)0xffff;
                _stream.Position = 0;
                byte currentByte;
                for (int _i = 0; _i < iLen; _i++)
                {
                    currentByte = (byte)_stream.ReadByte();
                    crc ^= currentByte;

                    for (int _j = 0; _j < 8; _j++)
                    {
                        if ((crc & 1) == 1)
                        {
                            crc >>= 1;
                            crc ^= 40961;
                        }
                        else crc >>= 1;
                    }
                }
            }
            catch
            {
                // Any read error yields four zero bytes.
                crc = 0;
            }

            return System.BitConverter.GetBytes(crc);
        }
    }
}
