/*
 * Scrambles a password into uppercase hex keyed by a 16-bit factor, which is stored in the first
 * two bytes of the output. Checking a password reads that factor back and scrambles again. Without
 * an explicit factor the tick count is used, so repeated calls give different strings that all
 * compare equal. CheckPwdStr separately tests a candidate's length and mix of characters.
 */
using System;
using System.Text;
using telvenia.util;

namespace telvenia.security
{
    /// <summary>
    /// 本人之加密相关类. 基本定位是将字符串进行加密，即原来可以自由读取的字符串变成一行让人无法辨认、无法读懂的文字. 此功能主要用于加密密码和而作用. 加密所产生的字符串同样具有字符的随机性，及对原字符进行加密后得到的字符串每次均是不同(当然，只加密后的字符个数是相同的，但是加密的字符却是不同的，每次均不相同)的字符串，但是对所有加密字符串进行解密后的结果均相同.
    /// </summary>
    public static class EncipherPwd
    {
        /// <summary>
        /// 加密字符密码. 原密码只能加密，不能解密，解密后的密码将是另一个密码. 
        /// </summary>
        /// <param name="_pwd">要加密的原密码. </param>
        public static string Encipher(string _pwd)
        {
            return Encipher(_pwd, Environment.TickCount);
        }

        /// <summary>
        /// 加密字符密码，对于相同的加密字符和加密因子，产生的加密字符是相同的. 
        /// </summary>
        /// <param name="_pwd">要加密的原密码. </param>
        /// <param name="_factor">加密因子. </param>
        public static string Encipher(string _pwd, int _factor)
        {
            if (string.IsNullOrEmpty(_pwd)) return _pwd;

            byte[] bs = StringHelper.GB2312.GetBytes(_pwd);
            byte[] newBytes = new byte[bs.Length + 2];

            // Keeps only the low 16 bits of the factor, low byte first.
            newBytes[0] = (byte)((_factor & 0xff));
            newBytes[1] = (byte)((_factor >> 8));

            for (int _i = 0; _i < bs.Length; _i++)
            {
                // + binds tighter than ^, so each byte becomes (byte + position + low) XOR (high +
                // low), truncated to 8 bits.
                bs[_i] = (byte)(bs[_i] + _i + newBytes[0] ^ newBytes[1] + newBytes[0]);
            }
            Array.Copy(bs, 0, newBytes, 2, bs.Length);

            // BitConverter gives uppercase pairs separated by dashes. With the dashes removed the
            // string has 2 × (byte count + 2) characters.
            string enStr = BitConverter.ToString(newBytes);
            enStr = enStr.Replace("-", "");
            return enStr;
        }

        public static bool ComparePwd(string _pwd, string _hexStr)
        {
            if (string.IsNullOrEmpty(_pwd) || string.IsNullOrEmpty(_hexStr))
                return false;
            if (_hexStr.Length <= 4) return false;

            try
            {
                _hexStr = _hexStr.Replace(" ", "");
                _hexStr = _hexStr.Replace("-", "");
                // Characters 2–3 hold the high factor byte and 0–1 the low one, in the order
                // Encipher wrote them. The final comparison is exact, so lowercase hex never
                // matches.
                int _factor = Convert.ToInt32(_hexStr.Substring(2, 2), 16);
                _factor <<= 8;
                _factor += Convert.ToInt32(_hexStr.Substring(0, 2), 16);
                return Encipher(_pwd, _factor) == _hexStr;
            }
            catch
            {
                return false;
            }
        }

        public static bool CheckPwdStr(string _str)
        {
            return CheckPwdStr(_str, 8, 32);
        }
        public static bool CheckPwdStr(string _str, int _minLength, int _maxLength)
        {
            if (string.IsNullOrEmpty(_str)) return false;
            // A minimum or maximum below 1 turns that bound off. A maximum of 1 or more that is
            // below the minimum rejects every string.
            if (_minLength >= 1 && _str.Length < _minLength) return false ;
            if (_maxLength >= 1 && (_maxLength < _minLength || _str.Length > _maxLength)) return false;

            int _whiteSpaceCount = 0, _upperCount = 0, _lowerCount = 0, _symbolCount = 0, _digitCount = 0;
            // Order matters. IsSymbol catches characters such as '+' or '$', and anything not
            // caught earlier, such as '!' or letters without case, also counts as a symbol.
            foreach (char _item in _str)
            {
                if (char.IsWhiteSpace(_item)) _whiteSpaceCount++;
                else if (char.IsSymbol(_item)) _symbolCount++;
                else if (char.IsLower(_item)) _lowerCount++;
                else if (char.IsUpper(_item)) _upperCount++;
                else if (char.IsDigit(_item)) _digitCount++;
                else _symbolCount++;
            }
            if (_whiteSpaceCount > 0) return false; // 空白字符不允许
            if (_upperCount == 0 || _lowerCount == 0 || _digitCount == 0 || _symbolCount == 0) return false; // 至少各有一个大小写字母、符号和数字

            return true;
        }
    }
}
