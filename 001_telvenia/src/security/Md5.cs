using System.Text;
using System.Security.Cryptography;
using System.IO;
using telvenia.util;

namespace telvenia.security
{
    /// <summary>
    /// 本人之公用 MD5 类, 支持字符串与文件流计算 MD5 码, 字符可以指定字符编码.
    /// </summary>
    public static class Md5
    {
        /// <summary>
        /// 计算字符串的 MD5 值. 使用 GB2312 字符编码.
        /// </summary>
        /// <param name="_str">要计算的字符串</param>
        public static byte[] CalcMd5(string _str)
        {
            return CalcMd5(_str, CodePage.GB2312);
        }

        /// <summary>
        /// 计算字符串的 MD5 值. 支持 UNICODE 和 GB2312 字符编码.
        /// </summary>
        /// <param name="_str">要计算的字符串</param>
        /// <param name="_codePage">指定计算字符串字节码使用的字符编码</param>
        public static byte[] CalcMd5(string _str, CodePage _codePage)
        {
            // The byte and hex overloads return null for empty input, while the file and stream
            // overloads return string.Empty.
            if (string.IsNullOrEmpty(_str)) return null;

            if (_codePage == CodePage.UNICODE)
            {
                return CalcMd5(Encoding.Unicode.GetBytes(_str));
            }
            else if (_codePage == CodePage.UTF8)
            {
                return CalcMd5(Encoding.UTF8.GetBytes(_str));
            }

            // Every code page other than UNICODE and UTF8 falls back to GB2312. "a" is one byte in
            // GB2312 and UTF-8 but two in UTF-16, so the digests differ.
            return CalcMd5(StringHelper.GB2312.GetBytes(_str));
        }

        /// <summary>
        /// 计算字节数组的 MD5 值.
        /// </summary>
        /// <param name="_data">所要计算的字节数组</param>
        public static byte[] CalcMd5(byte[] _data)
        {
            if (_data == null || _data.Length == 0) return null;

            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            return md5.ComputeHash(_data);
        }

        /// <summary>
        /// 计算字符串的 MD5 值, 并转换为十六进制字符串. 使用 GB2312 字符编码.
        /// </summary>
        /// <param name="_str">要计算的字符串</param>
        public static string CalcMd5HexString(string _str)
        {
            return CalcMd5HexString(_str, CodePage.GB2312);
        }

        /// <summary>
        /// 计算字符串的 MD5 值, 并转换为十六进制字符串. 支持 UNICODE 和 GB2312 字符编码.
        /// </summary>
        /// <param name="_str">要计算的字符串</param>
        /// <param name="_codePage">指定计算字节码的字符编码</param>
        public static string CalcMd5HexString(string _str, CodePage _codePage)
        {
            if (string.IsNullOrEmpty(_str)) return null;

            if (_codePage == CodePage.UNICODE)
            {
                return CalcMd5HexString(Encoding.Unicode.GetBytes(_str));
            }
            else if (_codePage == CodePage.UTF8)
            {
                return CalcMd5HexString(Encoding.UTF8.GetBytes(_str));
            }

            return CalcMd5HexString(StringHelper.GB2312.GetBytes(_str));
        }

        /// <summary>
        /// 计算字节数组的 MD5 值, 并转换为十六进制字符串.
        /// </summary>
        /// <param name="_data">所要计算的字节数组</param>
        public static string CalcMd5HexString(byte[] _data)
        {
            if (_data == null || _data.Length == 0) return null;

            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] newBytes = md5.ComputeHash(_data);
            md5.Dispose(); md5 = null;

            // A 16-byte digest, rendered by Bits.GetHexString.
            return Bits.GetHexString(newBytes);
        }

        /// <summary>
        /// 计算文件的 MD5 值, 并转换为十六进制字符串.
        /// </summary>
        /// <param name="_file">要计算的文件对象</param>
        public static string CalcMd5HexStringFromFile(string _file)
        {
            // A missing file and a failed read both give string.Empty, because the catch below
            // swallows every exception.
            if (string.IsNullOrEmpty(_file)) return string.Empty;
            if (!System.IO.File.Exists(_file)) return string.Empty;

            string outStr = string.Empty;
            try
            {
                // Opened read-only with FileShare.Read, so other readers can keep the file open.
                FileStream fs = new FileStream(_file, FileMode.Open, FileAccess.Read, FileShare.Read);
                outStr = CalcMd5HexStringFromStream(fs);
                fs.Close();
                fs = null;
            }
            catch
            {
            }

            return outStr;
        }
        /// <summary>
        /// 计算 Stream 的 MD5 值, 并转换为十六进制字符串.
        /// </summary>
        /// <param name="_stream">要计算的流对象</param>
        public static string CalcMd5HexStringFromStream(Stream _stream)
        {
            // The stream must report Length. An empty stream returns string.Empty rather than the
            // digest of zero bytes.
            if (_stream == null || _stream.Length == 0) return string.Empty;

            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // Hashes from the current position to the end. Unlike Crc, Position is not reset
            // first.
            byte[] newBytes = md5.ComputeHash(_stream);
            md5.Dispose(); md5 = null;

            return Bits.GetHexString(newBytes);
        }
    }
}
