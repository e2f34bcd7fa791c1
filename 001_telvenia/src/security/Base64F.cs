/*
 * Encodes a string as text over a 64-character alphabet, Base64-style, and decodes it back. Each
 * call rotates the alphabet by a random offset and appends a one-byte checksum. EncryptStr writes
 * the offset as the first character, taken from the unrotated alphabet, so DecryptStr can rebuild
 * the same rotation. Both methods build the shared alphabet and bit masks through Init before
 * using them. The same input gives different output on each call, yet every output decodes to the
 * same string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


using telvenia.util;

namespace telvenia.security
{
    public static class Base64F
    {
        /// <summary>
        /// Init fills this with '0','A','a','1','B','b' and so on up to 'J','j', then 'K','k'
        /// through 'Z','z', then '$' and '%': 64 characters in all.
        /// </summary>
        private static List<char> m_chars = null;
        /// <summary>
        /// m_mask[k-1] equals 2^k - 1 and keeps the low k bits that are still waiting to be
        /// emitted.
        /// </summary>
        private static int[] m_mask = null;

        #region -- 加密算法 --
        /// <summary>
        /// 加密. 加密后将返回一个由64个可见字符组成的字符串. 加密字符会发生改变, 但并不会不可读, 只是可读性发生变化. 信息体积会发生变化, 可能略微增大. 加密后的字符串以 "==" 号结尾. 此加密与解密方法都经过了严密的测试.
        /// </summary>
        /// <param name="_str">待加密的字符串.</param>
        public static string EncryptStr(string _str)
        {
            return EncryptStr(_str, true);
        }

        /// <summary>
        /// 加密. 加密后将返回一个由64个可见字符组成的字符串. 加密字符会发生改变, 但并不会不可读, 只是可读性发生变化. 信息体积会发生变化, 可能略微增大. 加密后的字符串是否以 "==" 号结尾取决于 _appendSuffix 参数. 此加密与解密方法都经过了严密的测试.
        /// </summary>
        /// <param name="_str">待加密的字符串.</param>
        /// <param name="_appendSuffix">指定加密后的结果是否已 "==" 结尾.</param>
        public static string EncryptStr(string _str, bool _appendSuffix)
        {
            // Empty input returns "==" even when no suffix is asked for.
            if (string.IsNullOrEmpty(_str)) return "==";

            Init();

            int index = RandomAssist.GetInt32(5, 60);
            char[] chars = GetRotatedChars(index);
            byte[] inBytes = Encoding.UTF8.GetBytes(_str);

            #region -- 校验位的计算 --
            // The checksum is the offset XORed with every UTF-8 byte. It is appended as one more
            // data byte, so it is encoded along with the text.
            int checksum = 0;
            checksum = index;
            foreach (byte _b in inBytes)
            {
                checksum ^= _b;
            }
            byte[] temp = new byte[inBytes.Length + 1];
            Buffer.BlockCopy(inBytes, 0, temp, 0, inBytes.Length);
            temp[temp.Length - 1] = (byte)checksum;
            inBytes = temp; temp = null;
            #endregion

            List<char> outList = new List<char>();
            
            int val = 0;
            int valb = 0;
            int outc = 0;

            // This first character is looked up in the unrotated alphabet, not the rotated one, so
            // the decoder can find the offset before it knows the rotation.
            outList.Add(m_chars[index]);	//把随机种子计算器的潜藏的那个头添加到第一个加密字符

            for (int i = 0; i < inBytes.Length; i++)
            {
                if (valb > 0)
                {
                    val <<= 8;
                }
                val += inBytes[i];
                valb += 8;
                // Emits 6 bits per character from the top of the pending bits. For example, byte
                // 0x41 leaves valb at 2, emits chars[16], and keeps 1 as the pending value.
                while (valb >= 6)
                {
                    valb -= 6;
                    outc = val >> valb;
                    outList.Add(chars[outc]);
                    if (valb > 0)
                    {
                        val &= m_mask[valb - 1];
                    }
                    else
                    {
                        val = 0;
                        valb = 0;
                    }
                }
            }
            // Leftover bits are shifted up to fill a final 6-bit group with zeros below, like
            // Base64 without '=' padding.
            if (valb > 0)
            {
                val <<= (6 - valb);
                outList.Add(chars[val]);
            }

            if (_appendSuffix)
            {
                outList.Add('=');
                outList.Add('=');
            }

            chars = null;

            return new string(outList.ToArray());
        }
        #endregion

        #region -- 解密 --
        /// <summary>
        /// 解密. 参数是由加密后生成的字符. 此加密与解密方法都经过了严密的测试.
        /// </summary>
        /// <param name="_str">加密后生成的字符.</param>
        public static string DecryptStr(string _str)
        {
            if (string.IsNullOrEmpty(_str) || _str.Length < 2) return "";

            Init();

            // The first character gives back the offset. If it is not in the alphabet, FindIndex
            // returns -1 and the unrotated alphabet is used. The checksum then starts negative and
            // can never match a byte, so the result is empty.
            int index = m_chars.FindIndex(value => value == _str[0]);
            List<char> rotatedChars = new List<char>();
            rotatedChars.AddRange(GetRotatedChars(index));
            
            char[] chars = _str.Substring(1).ToCharArray();
            List<byte> outList = new List<byte>();

            int val = 0;
            int offset;
            int valb = 0;
            int decodedByte;

            foreach (char _char in chars)
            {
                offset = rotatedChars.FindIndex(value => value == _char);
                // Skips characters outside the alphabet, such as the "==" suffix.
                if (offset < 0) continue;

                if (valb > 0) val <<= 6;
                val += offset;
                valb += 6;

                // Every full 8 bits make one byte. Padding bits left over at the end, fewer than
                // 8, are dropped.
                if (valb >= 8)
                {
                    valb -= 8;
                    if (valb > 0)
                    {
                        decodedByte = val >> valb;
                        val &= m_mask[valb - 1];
                    }
                    else
                    {
                        decodedByte = val;
                        val = 0;
                    }

                    outList.Add((byte)decodedByte);
                }
            }

            rotatedChars.Clear();
            rotatedChars = null;

            if (outList.Count == 0) return string.Empty;

            int checksum = 0;
            checksum = index;
            for (int _i = 0; _i < outList.Count - 1; _i++)
            {
                checksum ^= outList[_i];
            }
            // The last decoded byte must equal the offset XORed with every byte before it. Any
            // mismatch gives an empty string instead of damaged text.
            if (checksum != outList[outList.Count - 1]) return string.Empty;

            outList.RemoveAt(outList.Count - 1);
            return Encoding.UTF8.GetString(outList.ToArray());
        }
        #endregion

        #region -- 私有方法 --
        private static void Init()
        {
            if (m_chars != null) return;

            List<char> chs = new List<char>();
            for (int _i = 0; _i < 26; _i++)
            {
                if (_i < 10)
                {
                    chs.Add((char)(48 + _i));
                }

                chs.Add((char)(65 + _i));
                chs.Add((char)(97 + _i));
            }

            chs.Add('$');
            chs.Add('%');

            m_chars = chs;

            m_mask = new int[] { 1, 3, 7, 15, 31, 63, 127, 255 };
        }

        private static char[] GetRotatedChars(int _index)
        {
            if (m_chars == null || m_chars.Count == 0) Init();

            // Offsets of 64 or more wrap around, and zero or negative offsets return the unrotated
            // alphabet.
            if (_index >= m_chars.Count) _index %= m_chars.Count;
            if (_index <= 0) return m_chars.ToArray();

            char[] rotatedChars = new char[m_chars.Count];
            // Rotates left, so rotated[k] = m_chars[(k + index) % count]. With index 5, 'b' comes
            // first.
            m_chars.CopyTo(_index, rotatedChars, 0, m_chars.Count - _index);
            m_chars.CopyTo(0, rotatedChars, m_chars.Count - _index, _index);

            return rotatedChars;
        }
        #endregion
    }
}
