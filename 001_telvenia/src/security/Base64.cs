/*
 * Converts text to and from standard Base64 and lets the caller choose how characters become
 * bytes. The one-argument forms use Encoding.Unicode, and any code page other than UNICODE goes
 * through GB2312. Both directions return an empty string for null or empty input, and also
 * whenever encoding or decoding throws.
 */
using System;
using System.Text;
using telvenia.util;

namespace telvenia.security
{
    /// <summary>
    /// Base64 加密与解密. 加密与解密字符均为 Unicode 编码.
    /// </summary>
    public static class Base64
    {
        /// <summary>
        /// 加密，使用 Unicode 编码. 加密后与原字符均为字符串
        /// </summary>
        public static string EncryptString(string _str)
        {
            return EncryptString(_str, CodePage.UNICODE);
        }
        /// <summary>
        /// 加密，支持 Unicode 和 GB2312 编码. 加密后与原字符均为字符串
        /// </summary>
        public static string EncryptString(string _str, CodePage _codePage)
        {
            if (string.IsNullOrEmpty(_str)) return "";

            byte[] bs;
            string outStr;
            try
            {
                if (_codePage == CodePage.UNICODE)
                    bs = System.Text.Encoding.Unicode.GetBytes(_str);
                else // GB2312
                    bs = StringHelper.GB2312.GetBytes(_str);
                // Uses the standard alphabet with '=' padding: "A" as Unicode is bytes 41 00,
                // which gives "QQA=".
                outStr = System.Convert.ToBase64String(bs);
            }
            catch
            {
                outStr = "";
            }

            return outStr;

        }

        /// <summary>
        /// 解密，支持 Unicode 编码. 解密后与原字符为字符串
        /// </summary>
        public static string DecryptString(string _str)
        {
            return DecryptString(_str, CodePage.UNICODE);
        }

        public static string DecryptString(string _str, CodePage _codePage)
        {
            if (string.IsNullOrEmpty(_str)) return "";

            byte[] bs;
            string outStr;
            try
            {
                // Text that is not valid Base64 throws FormatException here and the catch turns it
                // into an empty string, so an empty result can mean bad input as well as empty
                // input.
                bs = System.Convert.FromBase64String(_str);
                if (_codePage == CodePage.UNICODE)
                    outStr = System.Text.Encoding.Unicode.GetString(bs);
                else
                    outStr = StringHelper.GB2312.GetString(bs);
            }
            catch
            {
                outStr = "";
            }

            return outStr;

        }
    }
}
