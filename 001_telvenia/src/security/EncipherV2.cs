using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using telvenia.util;

namespace telvenia.security
{
    /// <summary>
    /// Hides each GB2312 byte among random printable filler. Before each real byte sits a marker
    /// letter; its distance from 'a' or 'A' is the step to that byte.
    /// </summary>
    public static class EncipherV2
    {

        /// <summary>
        /// 对字符串进行加密. 若参数为空或空字符串将返回NULL.
        /// </summary>
        /// <param name="_str">要加密的字符串. 若参数为空或空字符串则方法返回NULL.</param>
        public static byte[] Encrypt(string _str)
        {
            return Encrypt(_str, 1, 8, true);
        }
        /// <summary>
        /// 对字符串进行加密. 若参数为空或空字符串将返回NULL.
        /// </summary>
        /// <param name="_str">要加密的字符串. 若参数为空或空字符串则方法返回NULL.</param>
        /// <param name="_min">每一个加密的最小间隔数，间隔越大加密后数据包越大. 最小值 1.</param>
        /// <param name="_max">每一个加密的最大间隔数，间隔越大加密后数据包越大. 值 4-24之间.</param>
        /// <param name="_shrink">加密的字节数组是否紧缩，不紧缩方便解密. true 为紧缩、 false 则相反</param>
        public static byte[] Encrypt(string _str, int _min, int _max, bool _shrink)
        {
            if (string.IsNullOrEmpty(_str)) return null;

            // After this block _min is at least 1 and _max is 4..23; for example, 24 becomes 8 and
            // 30 becomes 14.
            if (_min < 0) _min = Math.Abs(_min);
            if (_min < 1) _min = 1;
            if (_max < 0) _max = Math.Abs(_max);
            if (_max < 4)
            {
                _max = 4;
            }
            else if (_max >= 24)
            {
                _max = _max % 20 + 4;
            }

            // Each byte uses step + 1 slots with step at most _max - 1, and one terminator
            // follows. (_max + 1) * n covers that; for 3 bytes with _max 8 the worst case is 25 of
            // 27 slots.
            int bufLen = (_max + 1) * StringHelper.GB2312.GetByteCount(_str);
            byte[] bss = StringHelper.GB2312.GetBytes(_str);
            byte[] newBytes = new byte[bufLen];
            int sysVal = Environment.TickCount;
            // Seeded from the tick count, so two calls within the same tick produce identical
            // output.
            Random rnd = new Random(sysVal);
            for (int _i = 0; _i < bufLen; _i++)
            {
                newBytes[_i] = (byte)rnd.Next(32, 124);
            }

            int newOffset = 0;
            for (int _i = 0; _i < bss.Length; _i++)
            {
                // The upper bound is exclusive, so steps run from _min to _max - 1. _min equal to
                // _max always gives _min, and _min above _max throws.
                sysVal = rnd.Next(_min, _max);
                // 'A' + step never exceeds 'W' (87), so the decoder's >= 97 test tells the two
                // marker forms apart.
                if (rnd.Next() % 2 == 1) newBytes[newOffset] = (byte)(97 + sysVal);
                else newBytes[newOffset] = (byte)(65 + sysVal);
                newBytes[newOffset + sysVal] = bss[_i];
                newOffset += (sysVal + 1);
            }

            // 'A' means step 0, which makes Decrypt stop. Filler after it in unshrunk output is
            // ignored.
            newBytes[newOffset] = 65;

            // Shrinking drops the filler after the terminator. Without it the array stays bufLen
            // long.
            if (_shrink && newOffset + 1 < bufLen)
            {
                bss = new byte[newOffset + 1];
                Buffer.BlockCopy(newBytes, 0, bss, 0, newOffset + 1);
                newBytes = bss;
            }
            return newBytes;
        }


        /// <summary>
        /// 对字符串进行加密, 若参数为空或空字符串将返回空字符转串.
        /// </summary>
        /// <param name="_str">要加密的字符串. 若参数为空或空字符串则方法返回String.Empty.</param>
        public static string EncryptStr(string _str)
        {
            if (string.IsNullOrEmpty(_str)) return string.Empty;

            byte[] enBytes = Encrypt(_str, 1, 8, true);
            // One character per byte (Latin-1): as GB2312 text, a byte above 0x7F pairs with the
            // filler byte after it and is lost.
            return Encoding.GetEncoding(28591).GetString(enBytes);
        }

        /// <summary>
        /// 对字符串进行加密, 并返回加密结果的十六进制字符串.
        /// </summary>
        /// <param name="_str">要加密的字符串.</param>
        /// <param name="_min">每一个加密的最小间隔数，间隔越大加密后数据包越大. 最小值 1.</param>
        /// <param name="_max">每一个加密的最大间隔数，间隔越大加密后数据包越大. 值 4-24之间.</param>
        /// <param name="_shrink">加密的字节数组是否紧缩，不紧缩方便解密. true 为紧缩、 false 则相反</param>
        public static string EncryptStr(string _str, int _min, int _max, bool _shrink)
        {
            // The hex text must be turned back into bytes before calling Decrypt.
            return Bits.GetHexString(Encrypt(_str, _min, _max, _shrink));
        }

        /// <summary>
        /// 对 EncryptStr(string) 方法产生的加密字符串解密.
        /// </summary>
        /// <param name="_encryptStr">要解密的加密字符串.</param>
        public static string DecryptStr(string _encryptStr)
        {
            if (string.IsNullOrEmpty(_encryptStr)) return string.Empty;

            // Strings made as GB2312 text hold characters above U+00FF; pure ASCII reads the same
            // either way.
            byte[] encryptData = (_encryptStr.Any(c => c > '\u00FF') ? StringHelper.GB2312 : Encoding.GetEncoding(28591)).GetBytes(_encryptStr);
            return Decrypt(encryptData);
        }
        /// <summary>
        /// 解密字节型加密字符串. 若参数为空则返回空字符.
        /// </summary>
        /// <param name="_encryptData">要解密的加密字节数组.</param>
        public static string Decrypt(byte[] _encryptData)
        {
            if (_encryptData == null || _encryptData.Length == 0) return "";

            List<byte> outputBytes = new List<byte>();

            int offset = 0;
            int val, step;
            while (offset < _encryptData.Length)
            {
                val = _encryptData[offset];
                if (val >= 97) val -= 97;
                else val -= 65;

                step = val;
                // A step outside 1..26 ends decoding. This is how the 'A' terminator and stray
                // filler stop the loop.
                if (step < 1 || step > 26) break;
                offset += step;
                if (offset >= _encryptData.Length) break;

                outputBytes.Add(_encryptData[offset]);
                offset++;
            }

            return StringHelper.GB2312.GetString(outputBytes.ToArray());
        }
    }
}
