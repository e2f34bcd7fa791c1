using System.Text;
using System.Security.Cryptography;
using System.IO;
using telvenia.util;

namespace telvenia.security
{
    public static class Sha1
    {
        /// <summary>
        /// 计算字符串的 Sha1 值. 使用 GB2312 字符编码.
        /// </summary>
        /// <param name="_str">要计算的字符串</param>
        public static byte[] CalcSha1(string _str)
        {
            // Defaults to GB2312. UTF8 and UNICODE give different digests for the same non-ASCII
            // text.
            return CalcSha1(_str, CodePage.GB2312);
        }

        /// <summary>
        /// 计算字符串的 Sha1 值. 支持 UNICODE 和 GB2312 字符编码.
        /// </summary>
        /// <param name="_str">要计算的字符串</param>
        /// <param name="_codePage">指定计算字符串字节码使用的字符编码</param>
        public static byte[] CalcSha1(string _str, CodePage _codePage)
        {
            // The byte and hex overloads return null for empty input, while the file and stream
            // overloads return string.Empty.
            if (string.IsNullOrEmpty(_str)) return null;

            if (_codePage == CodePage.UNICODE)
            {
                return CalcSha1(Encoding.Unicode.GetBytes(_str));
            }

            // Every code page other than UNICODE and UTF8 falls back to GB2312.
            return CalcSha1((_codePage == CodePage.UTF8 ? Encoding.UTF8 : StringHelper.GB2312).GetBytes(_str));
        }

        /// <summary>
        /// 计算字节数组的 Sha1 值.
        /// </summary>
        /// <param name="_data">所要计算的字节数组</param>
        public static byte[] CalcSha1(byte[] _data)
        {
            if (_data == null || _data.Length == 0) return null;

            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();

            return sha1.ComputeHash(_data);
        }

        /// <summary>
        /// 计算字符串的 Sha1 值, 并转换为十六进制字符串. 使用 GB2312 字符编码.
        /// </summary>
        /// <param name="_str">要计算的字符串</param>
        public static string CalcSha1HexString(string _str)
        {
            return CalcSha1HexString(_str, CodePage.GB2312);
        }
        /// <summary>
        /// 计算字符串的 Sha1 值, 并转换为十六进制字符串. 支持 UNICODE 和 GB2312 字符编码.
        /// </summary>
        /// <param name="_str">要计算的字符串</param>
        /// <param name="_codePage">指定计算字节码的字符编码</param>
        public static string CalcSha1HexString(string _str, CodePage _codePage)
        {
            if (string.IsNullOrEmpty(_str)) return null;

            if (_codePage == CodePage.UNICODE)
            {
                return CalcSha1HexString(Encoding.Unicode.GetBytes(_str));
            }

            return CalcSha1HexString((_codePage == CodePage.UTF8 ? Encoding.UTF8 : StringHelper.GB2312).GetBytes(_str));
        }

        /// <summary>
        /// 计算字节数组的 Sha1 值, 并转换为十六进制字符串.
        /// </summary>
        /// <param name="_data">所要计算的字节数组</param>
        public static string CalcSha1HexString(byte[] _data)
        {
            if (_data == null || _data.Length == 0) return null;

            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
            byte[] newBytes = sha1.ComputeHash(_data);
            sha1.Dispose(); sha1 = null;

            // A 20-byte digest, rendered by Bits.GetHexString.
            return Bits.GetHexString(newBytes);
        }

        /// <summary>
        /// 计算文件的 Sha1 值, 并转换为十六进制字符串.
        /// </summary>
        /// <param name="_file">要计算的文件对象</param>
        public static string CalcSha1HexStringFromFile(string _file)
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
                outStr = CalcSha1HexStringFromStream(fs);
                fs.Close();
                fs = null;
            }
            catch
            {
            }

            return outStr;
        }
        /// <summary>
        /// 计算 Stream 的 Sha1 值, 并转换为十六进制字符串.
        /// </summary>
        /// <param name="_stream">要计算的流对象</param>
        public static string CalcSha1HexStringFromStream(Stream _stream)
        {
            // The stream must report Length. An empty stream returns string.Empty rather than the
            // digest of zero bytes.
            if (_stream == null || _stream.Length == 0) return string.Empty;

            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
            // Hashes from the current position to the end. Position is not reset, so a partly read
            // stream gives the digest of its remainder.
            byte[] newBytes = sha1.ComputeHash(_stream);
            sha1.Dispose(); sha1 = null;

            return Bits.GetHexString(newBytes);
        }
    }
}
