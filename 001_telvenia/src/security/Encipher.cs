/*
 * Turns a string into a shifted copy and back. EncryptString picks a factor from 1 to 7, moves
 * each character by the square of that factor, wrapping within the range the core methods handle,
 * and appends one trailing character that records the factor. DecryptString reads the factor back
 * from that character and applies the opposite shift.
 */
using System;

namespace telvenia.security {
    /// <summary>
    /// 表示用于加密字符串的类；无法被继承；
    /// </summary>
    public static class Encipher {

        /// <summary>
        /// 加密字符串；
        /// </summary>
        public static string EncryptString(string _value) {

            if (string.IsNullOrEmpty(_value)) {
                return string.Empty;
            }

            System.Random random = new System.Random(Environment.TickCount);
            int factor = random.Next(1, 8);

            var charArray = _value.ToCharArray();
            for (int i = 0; i < charArray.Length; i++) {
                charArray[i] = EncryptCharCore(charArray[i], factor);
            }

            string str = new string(charArray);

            // Trailer = (length mod 16) × 4 + factor + 32. Example: "A" with factor 2 becomes 'E'
            // (65 + 4), and the trailer is 1 × 4 + 2 + 32 = 38, '&', giving "E&".
            long lcode = charArray.Length;
            lcode %= 16;
            lcode = (lcode * 4) + factor + 32;

            str += ((char)lcode);

            return str;
        }

        /// <summary>
        /// 解密字符串；
        /// </summary>
        public static string DecryptString(string _value) {
            if (string.IsNullOrEmpty(_value) || _value.Length <= 1) {
                return _value;
            }

            long lcode;
            var charArray = _value.ToCharArray();

            int len = charArray.Length - 1;
            lcode = charArray[len];
            len %= 16;
            // Recovers the factor by undoing the trailer formula with the payload length; for
            // "E&", 38 - (32 + 4) = 2. Strings of length 0 or 1 are returned unchanged.
            lcode -= (32 + (len * 4));

            len = charArray.Length - 1;
            for (int i = 0; i < len; i++) {
                charArray[i] = DecryptCharCore(charArray[i], (int)lcode);
            }

            return new string(charArray, 0, len);
        }

        private static char DecryptCharCore(char _value, int _factor) {
            // Only characters 32..125 are shifted; the others are kept as they are.
            if (_value < 32 || _value > 125) return _value;

            // Factors above 8, which EncryptString does not produce, are folded by mod 8, with 0
            // turned into 3.
            if (_factor > 8) {
                _factor %= 8;
                if (_factor == 0) _factor = 3;
            }

            _factor *= _factor;
            int charCode = (int)_value;

            if (_factor % 2 == 0) {
                charCode -= _factor;
                if (charCode < 32) charCode += (126 - 32);
            } else {
                charCode += _factor;
                if (charCode >= 126) charCode -= (126 - 32);
            }

            return (char)charCode;
        }

        private static char EncryptCharCore(char _value, int _factor) {
            // Only characters 32..125 are shifted; the others are kept as they are.
            if (_value < 32 || _value > 125) return _value;

            if (_factor > 8) {
                _factor %= 8;
                if (_factor == 0) _factor = 3;
            }

            _factor *= _factor;
            int charCode = (int)_value;

            // The parity of the squared factor sets the direction: even squares (factors 2, 4, 6)
            // are added when encrypting and odd ones subtracted, with a wrap of 94 that keeps
            // codes inside 32..125, and decryption mirrors this.
            if (_factor % 2 == 0) {
                charCode += _factor;
                if (charCode >= 126) charCode -= (126 - 32);
            } else {
                charCode -= _factor;
                if (charCode < 32) charCode += (126 - 32);
            }

            return (char)charCode;
        }

    }
}
