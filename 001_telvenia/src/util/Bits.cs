/*
 * Static helpers for byte work: converting between byte arrays and hex text, text encodings and
 * the raw 16-byte form of decimal; computing simple check values (XOR, byte sums and nibble sums),
 * with CRC values handed to Crc.CalcCrc16; and filling, comparing, printing and joining bits. Most
 * public methods are thin overloads that supply defaults ('\0' for no separator, index 0 with the
 * full length, base 0) and forward to one full overload that does the range checks. Null, empty or
 * out-of-range input mostly gives a neutral result (null, an empty string, 0 or false) instead of
 * an exception, while the ToXxx parsers let Convert's exceptions through. The class keeps no state
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;

using telvenia.security;

namespace telvenia.util
{
    /// <summary>
	/// 二进制提供全面的支持，是最基本最常用的工具集。
	/// </summary>
	public static class Bits
    {
        #region Hex Operations

        /// <summary>
        /// Passing '\0' tells the two-argument form that there is no separator, so the digit-pair
        /// parser is used.
        /// </summary>
        public static byte[] SpliteHex(string _hex)
        {
            return SpliteHex(_hex, '\0');
        }

        public static byte[] SpliteHex(string _hex, char _separatorChar)
        {
            // Null or empty input gives null, while non-empty input with nothing parsable gives an
            // empty array from either parser.
            if (string.IsNullOrEmpty(_hex) || _hex.Length == 0)
                return null;

            if (_separatorChar == '\0')
                return SplitHexByDigitPairs(_hex);

            return SplitHexBySeparator(_hex, _separatorChar);
        }

        /// <summary>
        /// Each piece between separators is parsed on its own as one hex byte. Pieces that fail to
        /// parse are dropped silently by the empty catch: empty pieces from doubled separators,
        /// values above FF, or non-hex text. For example, "0A,,1FF,1B" with ',' gives 0x0A, 0x1B.
        /// </summary>
        private static byte[] SplitHexBySeparator(string _hex, char _separatorChar)
        {
            string[] strs = _hex.Split(_separatorChar);
            List<byte> list = new List<byte>();
            foreach (string s in strs)
            {
                try
                {
                    list.Add(byte.Parse(s, System.Globalization.NumberStyles.HexNumber));
                }
                catch { }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Hex digits are gathered two at a time into one byte, and any other character closes a
        /// pending single digit as its own byte. A single digit still pending at the end is never
        /// emitted, so "1B3" gives only 0x1B, while "A 1B" gives 0x0A, 0x1B.
        /// </summary>
        private static byte[] SplitHexByDigitPairs(string _hex)
        {
            List<byte> list = new List<byte>();
            int HexLen;
            string HexValue = "";
            HexLen = 0;
            foreach (char c in _hex)
            {
                if ((c >= '0' && c <= '9') ||
                    (c >= 'a' && c <= 'f') ||
                    (c >= 'A' && c <= 'F'))
                {
                    HexValue += c;
                    HexLen += 1;
                }
                else
                {
                    // Setting HexLen to 999 only makes the check below fire early for one pending
                    // digit. A non-hex character that arrives with nothing pending, or right after
                    // a full pair, leaves HexValue empty and changes nothing.
                    if (HexValue.Length == 1)
                        HexLen = 999;
                }

                if (HexLen >= 2)
                {
                    list.Add(byte.Parse(HexValue, System.Globalization.NumberStyles.HexNumber));

                    HexLen = 0;
                    HexValue = "";
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// An invalid or unsupported code page makes Encoding.GetEncoding throw, and the catch then
        /// falls back to UTF-16 little-endian (Encoding.Unicode). The result then has two bytes per
        /// char instead of failing.
        /// </summary>
        public static byte[] GetBytes(char[] _value, int _codepage)
        {
            if (_value == null || _value.Length == 0)
                return null;

            Encoding encode;
            try
            {
                encode = Encoding.GetEncoding(_codepage);
            }
            catch
            {
                encode = Encoding.Unicode;
            }

            return encode.GetBytes(_value);
        }

        /// <summary>
        /// Unlike the code-page overloads, there is no fallback here: the given encoding is used as
        /// it is.
        /// </summary>
        public static byte[] GetBytes(char[] _value, Encoding _encode)
        {
            if (_value == null || _value.Length == 0)
                return null;

            return _encode.GetBytes(_value);
        }

        public static byte[] GetBytes(string _value, int _codepage)
        {
            if (_value == null || _value.Length == 0)
                return null;

            Encoding encode;
            try
            {
                encode = Encoding.GetEncoding(_codepage);
            }
            catch
            {
                encode = Encoding.Unicode;
            }
            return encode.GetBytes(_value);
        }

        public static byte[] GetBytes(string _value, Encoding _encode)
        {
            if (_value == null || _value.Length == 0)
                return null;

            return _encode.GetBytes(_value);
        }

        /// <summary>
        /// The 16 bytes of the decimal are copied as they lie in memory, so their order follows the
        /// runtime's internal layout and the machine's byte order. The only matching reader is
        /// GetDecimal on the same layout.
        /// </summary>
        public static unsafe byte[] GetBytes(decimal _value)
        {
            byte[] bytes = new byte[16];
            fixed (byte* pbyte = bytes)
            {
                decimal* pdecimal = &_value;
                *(decimal*)pbyte = *pdecimal;
            }
            return bytes;
        }

        /// <summary>
        /// Returns zero if the data is null, the index is negative, or fewer than 16 bytes remain
        /// from the index. For example, a 20-byte array read at index 5 leaves only 15 bytes and
        /// gives zero.
        /// </summary>
        public static unsafe decimal GetDecimal(byte[] _data, int _index)
        {
            if (_data == null || _index < 0)
                return decimal.Zero;
            if (_data.Length - _index < sizeof(decimal))
                return decimal.Zero;
            decimal retVal;
            retVal = default(decimal);

            fixed (byte* pdata = _data)
            {
                decimal* pretVal = &retVal;
                *pretVal = *(decimal*)(pdata + _index);
            }

            return retVal;
        }
        #endregion Hex Operations

        #region String Operations

        /// <summary>
        /// Renders every byte as two uppercase hex digits with no separator, for example {0x1F,
        /// 0xA0} gives "1FA0".
        /// </summary>
        public static string GetHexString(byte[] _data)
        {
            if (_data == null || _data.Length == 0)
                return string.Empty;

            return GetHexString(_data, 0, _data.Length, '\0');
        }

        /// <summary>
        /// 
        /// 获取16进制字符串信息，并且自动分隔。
        /// </summary>
        public static string GetHexString(byte[] _data, char _separator)
        {
            if (_data == null || _data.Length == 0)
                return string.Empty;

            return GetHexString(_data, 0, _data.Length, _separator);
        }

        public static string GetHexString(byte[] _data, int _index, int _count)
        {
            return GetHexString(_data, _index, _count, '\0');
        }

        /// <summary>
        /// The full form: any separator other than '\0' is placed between bytes, never before the
        /// first or after the last.
        /// </summary>
        public static string GetHexString(byte[] _data, int _index, int _count, char _separator)
        {
            if (_data == null || _data.Length == 0 || _count == 0)
                return string.Empty;

            // A negative index is moved to 0, an index past the end gives an empty string, and a
            // count larger than what remains is cut down. For example, 4 bytes, index 2 and count
            // 10 print 2 bytes.
            if (_index < 0)
                _index = 0;
            else if (_index >= _data.Length)
                return string.Empty;

            int count = _data.Length - _index;
            if (count < _count)
                _count = count;

            count = 0;
            char[] buff;
            char empty = '\0';
            // Each byte takes 2 chars, plus one separator between neighbours, so n bytes need 3n-1
            // chars. For example, {0x1F, 0xA0} with '-' gives "1F-A0", 5 chars.
            if (_separator > empty)
                count = _count * 3 - 1;
            else
                count = _count * 2;

            buff = new char[count];
            count = 0;
            for (int i = 0; i < _count; i++)
            {
                if (i >= 1 && _separator > empty)
                {
                    buff[count] = _separator;
                    count++;
                }

                // Division and remainder by 16 split the byte into its high and low nibble, each
                // 0..15, which is the range GetHexChar handles.
                buff[count] = GetHexChar(_data[i + _index] / 16);
                buff[count + 1] = GetHexChar(_data[i + _index] % 16);

                count += 2;
            }
            return new string(buff);
        }

        /// <summary>
        /// Digits are paired like SplitHexByDigitPairs, and a non-hex character closes a pending single
        /// digit. For example, "A 1B" gives 0x0A, 0x1B. Unlike SplitHexByDigitPairs, a lone trailing digit is
        /// kept, so "1B3" gives 0x1B, 0x03.
        /// </summary>
        public static byte[] GetHex(string _hexstring)
        {
            if (string.IsNullOrEmpty(_hexstring))
                return null;

            byte[] buffer;
            // No input char can yield more than one byte, so the string length is a safe upper
            // bound for the buffer. The array is trimmed to the real count afterwards.
            int buffcount = _hexstring.Length;
            buffer = new byte[buffcount];
            buffcount = 0;

            int digitCount = 0;
            int byteValue = 0;
            int digit = 0;
            foreach (char ch in _hexstring)
            {
                digit = GetHexByte(ch);
                // Non-hex characters met while no digit is pending are skipped entirely, so
                // repeated or leading separators such as "  A  B" still give 0x0A, 0x0B.
                if (digit >= 0)
                {
                    byteValue = byteValue << 4;
                    byteValue = byteValue + digit;
                    digitCount += 1;
                }
                else
                {
                    // Counting a separator as a second digit lets the check below emit the single
                    // digit already gathered. The separator itself adds no value to byteValue.
                    if (digitCount > 0)
                        digitCount++;
                }
                if (digitCount == 2)
                {
                    buffer[buffcount] = (byte)byteValue;
                    byteValue = 0;
                    buffcount++;
                    digitCount = 0;
                }
            }

            if (digitCount > 0)
            {
                buffer[buffcount] = (byte)byteValue;
                byteValue = 0;
                buffcount++;
                digitCount = 0;
            }
            if (buffcount < buffer.Length)
                Array.Resize(ref buffer, buffcount);
            return buffer;
        }

        /// <summary>
        /// Maps 0..9 to '0'..'9' and 10..15 to 'A'..'F'. For example, 11 gives 'A' + 1 = 'B'.
        /// </summary>
        internal static char GetHexChar(int _value)
        {
            if (_value >= 10)
                _value = _value + ('A' - 10);
            else
                _value += (int)'0';
            return (char)_value;
        }

        /// <summary>
        /// Returns the digit value 0..15 for 0-9, A-F and a-f, and -1 for any other char. GetHex
        /// uses that -1 to mark a separator.
        /// </summary>
        internal static int GetHexByte(char _value)
        {
            int value = (int)_value;

            if (value >= (int)'0' && value <= (int)'9')
                return (byte)(value - (int)'0');
            else if (value >= (int)'A' && value <= (int)'F')
                return (byte)(value - (int)'A' + 10);
            else if (value >= (int)'a' && value <= (int)'f')
                return (byte)(value - (int)'a' + 10);

            return -1;
        }

        #endregion

        /// <summary>
        /// 效验码算法。
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public enum BccMode
        {
            /// <summary>
            /// 采用异或算出。
            /// </summary>
            Xor = 0,
            /// <summary>
            /// 32位累加求和后取低8位。
            /// </summary>
            Add = 1,
            /// <summary>
            /// 32位累加求和后取低16位。
            /// </summary>
            Add16,
            /// <summary>
            /// Members after Add are numbered implicitly (Add16 = 2, Add32 = 3 and so on up to CRC8
            /// = 16), so inserting a member shifts every later numeric value. GetBcc returns the
            /// full 32-bit byte sum for Add, Add16 and Add32 alike and does not narrow it itself.
            /// </summary>
            Add32,
            /// <summary>
            /// 4位累加求和后取低8位。
            /// </summary>
            HAdd,
            /// <summary>
            /// 4位累加求和后取低16位。
            /// </summary>
            HAdd16,
            /// <summary>
            /// GetBcc maps HAdd, HAdd16 and HAdd32 to the same unnarrowed sum of high nibbles.
            /// </summary>
            HAdd32,
            /// <summary>
            /// 低4位累加求和后取低8位。
            /// </summary>
            LAdd,
            /// <summary>
            /// 低4位累加求和后取低16位。
            /// </summary>
            LAdd16,
            /// <summary>
            /// GetBcc maps LAdd, LAdd16 and LAdd32 to the same unnarrowed sum of low nibbles.
            /// </summary>
            LAdd32,
            /// <summary>
            /// 低4位累加求和+高4位累加求和（高8位00+低8位累加求和+高8位求和）。
            /// </summary>
            HLAdd,
            /// <summary>
            /// 低4位累加求和+高4位累加求和（高16位00+低16位累加求和+高16位求和）。
            /// </summary>
            HLAdd16,
            /// <summary>
            /// 低4位累加求和+高4位累加求和（高32位00+低32位累加求和+高32位求和）。
            /// </summary>
            HLAdd32,
            /// <summary>
            /// 校验和 = 数据总和（按字节相加，超过256则折返），结果不取反。
            /// </summary>
            SUM1,
            /// <summary>
            /// 取反的计算方式：
            /// 低位在前，CRC初始值==0xFFFF。CRC=CRC^data。
            /// polynomial=0x1021，
            /// x16+x12+x5+1。
            /// </summary>
            CRC16,
            /// <summary>
            /// GetBcc gives the same value for CRC16R as for CRC16.
            /// </summary>
            CRC16R,
            /// <summary>
            /// GetBcc gives the low byte of the Crc.CalcCrc16 result for this mode.
            /// </summary>
            CRC8
        }

        /// <summary>
        /// With no mode given, the check value is the XOR of the whole array.
        /// </summary>
        public static uint GetBcc(byte[] _data)
        {
            if (_data == null)
                return 0;

            return GetBcc(_data, 0, _data.Length, BccMode.Xor);
        }

        public static uint GetBcc(byte[] _data, BccMode _bcc)
        {
            if (_data == null)
                return 0;

            return GetBcc(_data, 0, _data.Length, _bcc);
        }

        public static uint GetBcc(byte[] _data, int _index, int _count, BccMode _bcc)
        {
            // A null or empty array, a negative index or a zero count gives 0. That is also a real
            // result for some inputs (the XOR of {0x12, 0x12} is 0), so 0 alone does not signal
            // bad input.
            if (_data == null || _data.Length == 0 || _index < 0 || _count == 0)
                return 0;
            // Rejects a range that runs past the end instead of reading part of it. For example,
            // length 10, index 8 and count 3 leaves 2 < 3 and gives 0; an index past the end makes
            // the difference negative and also gives 0.
            if (_data.Length - _index < _count)
                return 0;

            uint retVal = 0;
            switch (_bcc)
            {
                case BccMode.Xor:
                    retVal = Bits.GetXor(_data, _index, _count);
                    break;

                case BccMode.Add:
                case BccMode.Add16:
                case BccMode.Add32:
                    retVal = Bits.GetAdd32(_data, _index, _count);
                    break;

                case BccMode.HAdd:
                case BccMode.HAdd16:
                case BccMode.HAdd32:
                    retVal = Bits.GetHAdd32(_data, _index, _count);
                    break;

                case BccMode.LAdd:
                case BccMode.LAdd16:
                case BccMode.LAdd32:
                    retVal = Bits.GetLAdd32(_data, _index, _count);
                    break;

                case BccMode.HLAdd:
                    retVal = Bits.GetHLAdd(_data, _index, _count);
                    break;

                case BccMode.HLAdd16:
                    retVal = Bits.GetHLAdd16(_data, _index, _count);
                    break;

                case BccMode.HLAdd32:
                    retVal = Bits.GetHLAdd32(_data, _index, _count);
                    break;

                // SUM1 gives the same unnarrowed 32-bit byte sum as Add.
                case BccMode.SUM1:
                    retVal = Bits.GetAdd32(_data, _index, _count);
                    break;

                // The CRC is computed entirely by Crc.CalcCrc16 over the same range. As with the
                // sums, byte order (CRC16R) is left to the caller. CRC8 is the low byte of that
                // CRC, as BufferStream and BitCompiler write it.
                case BccMode.CRC16:
                case BccMode.CRC16R:
                    retVal = Crc.CalcCrc16(_data, _index, _count);
                    break;
                case BccMode.CRC8:
                    retVal = Crc.CalcCrc16(_data, _index, _count) & 0xFFu;
                    break;
                default:
                    retVal = 0;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// XOR of every byte in the range, so the result stays within 0..255. For example, {0x01,
        /// 0x02, 0x04} gives 0x07.
        /// </summary>
        internal static uint GetXor(byte[] _data, int _index, int _count)
        {
            uint retVal = 0;

            for (int i = 0; i < _count; i++)
            {
                retVal ^= _data[i + _index];
            }

            return retVal;
        }

        /// <summary>
        /// Plain sum of the byte values, with no narrowing. For example, {0xFF, 0x02} gives 0x101.
        /// In C#'s default unchecked context it wraps modulo 2^32.
        /// </summary>
        internal static uint GetAdd32(byte[] _data, int _index, int _count)
        {
            uint retVal = 0;

            for (int i = 0; i < _count; i++)
            {
                retVal += _data[i + _index];
            }

            return retVal;
        }

        /// <summary>
        /// Floor of value / 16.0 is the high nibble, so this sums the high nibbles. For example,
        /// {0xAB, 0x12} gives 10 + 1 = 11.
        /// </summary>
        internal static uint GetHAdd32(byte[] _data, int _index, int _count)
        {
            uint retVal = 0;
            uint byteValue;
            for (int i = 0; i < _count; i++)
            {
                byteValue = (uint)_data[i + _index];
                retVal += (uint)Math.Floor(byteValue / 16.00);
            }

            return retVal;
        }

        /// <summary>
        /// Sums the low nibbles (value % 16). For example, {0xAB, 0x12} gives 11 + 2 = 13.
        /// </summary>
        internal static uint GetLAdd32(byte[] _data, int _index, int _count)
        {
            uint retVal = 0;
            uint byteValue;
            for (int i = 0; i < _count; i++)
            {
                byteValue = _data[i + _index];
                retVal += byteValue % 16;
            }

            return retVal;
        }

        /// <summary>
        /// Sums high and low nibbles separately, then packs each sum modulo 16 into one byte, high
        /// sum above low sum. For example, {0x12, 0x34} gives a high sum of 4 and a low sum of 6,
        /// so 0x46.
        /// </summary>
        internal static uint GetHLAdd(byte[] _data, int _index, int _count)
        {
            uint high, low, byteValue;
            uint retVal = 0;

            high = 0; low = 0;
            for (int i = 0; i < _count; i++)
            {
                byteValue = _data[i + _index];
                high += (uint)(Math.Floor(byteValue / 16.00));
                low += byteValue % 16;
            }

            retVal = high % 16;
            retVal = retVal << 4;
            retVal += low % 16;
            return retVal;
        }

        /// <summary>
        /// Same two nibble sums as GetHLAdd, but each is kept modulo 256 and packed as high byte
        /// and low byte. For example, {0xFF, 0xFF} gives sums of 30 each, so 0x1E1E.
        /// </summary>
        internal static uint GetHLAdd16(byte[] _data, int _index, int _count)
        {
            uint high, low, byteValue;
            uint retVal = 0;

            high = 0; low = 0;
            for (int i = 0; i < _count; i++)
            {
                byteValue = _data[i + _index];
                high += (uint)(Math.Floor(byteValue / 16.00));
                low += byteValue % 16;
            }

            retVal = high % 256;
            retVal = retVal << 8;
            retVal += low % 256;

            return retVal;
        }

        /// <summary>
        /// Same two nibble sums, each kept modulo 65536 and packed into the upper and lower 16 bits
        /// of the result.
        /// </summary>
        internal static uint GetHLAdd32(byte[] _data, int _index, int _count)
        {
            uint high, low, byteValue;
            uint retVal = 0;

            high = 0; low = 0;
            for (int i = 0; i < _count; i++)
            {
                byteValue = _data[i + _index];
                high += (uint)(Math.Floor(byteValue / 16.00));
                low += byteValue % 16;
            }

            retVal = high % 65536;
            retVal = retVal << 16;
            retVal += low % 65536;
            return retVal;
        }

        #region Endian Operations

        /// <summary>
        /// 判断是否是指定的字节序类型。
        /// </summary>
        public static bool IsEndian(Endian _value)
        {
            // BitConverter writes the int 0xAABB in machine order, so a first byte of 0xBB means
            // least significant byte first. Only Little and Big are ever compared, so any other
            // Endian value gives false.
            byte[] bytes = BitConverter.GetBytes(0xAABB);
            Endian machineEndian;
            if (bytes[0] == 0xBB)
                machineEndian = Endian.Little;
            else
                machineEndian = Endian.Big;
            bytes = null;

            return _value == machineEndian;
        }

        #endregion

        #region Fill Operations

        /// <summary>
        /// 以指定的字符填充字符串中的所有字符。
        /// </summary>
        public static void Fill(byte[] _data, byte _value)
        {
            // int.MaxValue as the count means "up to the end"; the full overload cuts it to the
            // bytes that remain.
            Fill(_data, 0, int.MaxValue, _value);
        }

        /// <summary>
        /// 以指定的字符填充从指定位置开始的字符串的所有字符。
        /// </summary>
        public static void Fill(byte[] _data, int _index, byte _value)
        {
            Fill(_data, _index, int.MaxValue, _value);
        }

        /// <summary>
        /// 以指定的字符填充从指定位置开始的字符串的_count个字符。
        /// </summary>
        public static void Fill(byte[] _data, int _index, int _count, byte _value)
        {
            // A null or empty array, or an index outside the array, leaves the data untouched
            // without an error.
            if (_data == null || _data.Length == 0)
                return;

            if (_index < 0 || _index >= _data.Length)
                return;

            // The count is cut to the bytes left after the index, and a zero or negative count
            // writes nothing. For example, length 10, index 7 and count 5 fill 3 bytes.
            int count = _data.Length - _index;
            if (count > _count)
                count = _count;

            for (int i = 0; i < count; i++)
            {
                _data[i + _index] = _value;
            }
        }

        #endregion

        #region Compare Operations

        /// <summary>
        /// 比较二进制字符串对象_srcBytes是否以指定的二进制字符串对象_destBytes开头。
        /// </summary>
        public static bool Compare(byte[] _srcBytes, byte[] _destBytes)
        {
            // An empty or null pattern is never a match. Otherwise this tests whether the source
            // starts with the whole of _destBytes.
            if (_destBytes == null || _destBytes.Length == 0)
                return false;

            return Compare(_srcBytes, 0, _destBytes, 0, _destBytes.Length);
        }

        /// <summary>
        /// 比较二进制字符串对象_srcBytes是否以指定的二进制字符串对象_destBytes开头。
        /// </summary>
        public static bool Compare(byte[] _srcBytes, int _srcIndex, byte[] _destBytes)
        {
            if (_destBytes == null || _destBytes.Length == 0)
                return false;

            return Compare(_srcBytes, _srcIndex, _destBytes, 0, _destBytes.Length);
        }

        public static bool Compare(byte[] _srcBytes, int _srcIndex, byte[] _destBytes, int _destIndex)
        {
            if (_destBytes == null || _destBytes.Length == 0)
                return false;

            // -1 asks the full overload to compare everything in _destBytes from _destIndex to its
            // end.
            return Compare(_srcBytes, _srcIndex, _destBytes, _destIndex, -1);
        }

        /// <summary>
        /// Compares _length bytes of the source from _srcIndex with the destination from
        /// _destIndex. Negative indexes are moved to 0. For example, src {1,2,3,4}, srcIndex 1 and
        /// dest {2,3} gives true.
        /// </summary>
        public static bool Compare(byte[] _srcBytes, int _srcIndex, byte[] _destBytes, int _destIndex, int _length)
        {
            if (_srcBytes == null || _srcBytes.Length == 0)
                return false;

            if (_destBytes == null || _destBytes.Length == 0)
                return false;

            if (_srcIndex < 0)
                _srcIndex = 0;

            if (_destIndex < 0)
                _destIndex = 0;

            // A length of zero or less, or one longer than the whole destination, becomes the rest
            // of the destination after _destIndex. For example, length 5 and _destIndex 1 then
            // give 4.
            if (_length <= 0 || _length > _destBytes.Length)
                _length = _destBytes.Length - _destIndex;

            if (_srcIndex >= _srcBytes.Length || _destIndex >= _destBytes.Length)
                return false;

            // A source too short to hold the compared range gives false instead of a partial
            // match.
            if (_srcIndex + _length > _srcBytes.Length)
                return false;

            bool retVal = true;
            for (int i = 0; i < _length; i++)
            {
                if (_srcBytes[i + _srcIndex] != _destBytes[_destIndex + i])
                {
                    retVal = false;
                    break;
                }
            }
            return retVal;
        }

        #endregion

        #region Bit Operations

        /// <summary>
        /// The narrower overloads forward to the long or ulong form with their own width, so only
        /// that many low bits print. For example, (short)-1 is sign-extended, but only its 16 bits
        /// print, as sixteen '1' chars.
        /// </summary>
        public static string GetBits(byte _value)
        {
            return GetBits(_value, 8, 0);
        }

        public static string GetBits(short _value)
        {
            return GetBits(_value, 16, 0);
        }

        public static string GetBits(ushort _value)
        {
            return GetBits(_value, 16, 0);
        }

        public static string GetBits(int _value)
        {
            return GetBits(_value, 32, 0);
        }

        public static string GetBits(uint _value)
        {
            return GetBits(_value, 32, 0);
        }

        public static string GetBits(long _value)
        {
            return GetBits(_value, 64, 0);
        }

        public static string GetBits(ulong _value)
        {
            return GetBits(_value, 64, 0);
        }

        /// <summary>
        /// Bits are collected from the least significant end and reversed at the end, so the text
        /// reads most significant bit first. _length is clamped to 1..64, with 0 or less meaning
        /// 64.
        /// </summary>
        public static string GetBits(long _value, int _length, int _splitLength)
        {
            if (_length <= 0)
                _length = 64;
            else
            {
                if (_length > 64)
                    _length = 64;
            }

            int count = 0;
            List<char> retList = new List<char>();
            for (int i = 0; i < _length; i++)
            {
                retList.Add((char)('0' + (int)(_value & 0x01)));
                _value = _value >> 1;

                count++;
                // Groups are counted from the low end, and a space follows every full group before
                // the reverse. So when _length is a multiple of _splitLength the text starts with
                // a space: 5 with length 8 and split 4 gives " 0000 0101".
                if (_splitLength > 0 && count == _splitLength)
                {
                    retList.Add(' ');
                    count = 0;
                }
            }
            retList.Reverse();
            return new string(retList.ToArray());
        }

        /// <summary>
        /// Same as the long form, but on an unsigned value, so each shift brings in zero bits.
        /// </summary>
        public static string GetBits(ulong _value, int _length, int _splitLength)
        {
            if (_length <= 0)
                _length = 64;
            else
            {
                if (_length > 64)
                    _length = 64;
            }

            int count = 0;
            List<char> retList = new List<char>();
            for (int i = 0; i < _length; i++)
            {
                retList.Add((char)('0' + (int)(_value & 0x01)));
                _value = _value >> 1;

                count++;
                if (_splitLength > 0 && count == _splitLength)
                {
                    retList.Add(' ');
                    count = 0;
                }
            }
            retList.Reverse();
            return new string(retList.ToArray());
        }

        /// <summary>
        /// One 8-char string per byte, in array order; null or empty input gives null.
        /// </summary>
        public static string[] GetBits(byte[] _values)
        {
            if (_values == null || _values.Length == 0)
                return null;

            List<string> retList = new List<string>();
            foreach (byte value in _values)
            {
                retList.Add(GetBits(value));
            }
            return retList.ToArray();
        }

        /// <summary>
        /// 检查指定位是否为设置1。
        /// </summary>
        /// <param name="_value">当前值，检查的原文。</param>
        /// <param name="_bitIndex">需要检查的位索引，从右到左依次是0、1、2...。</param>
        /// <returns>指定位是否为设置1。</returns>
        public static bool CheckBits(int _value, int _bitIndex)
        {
            // An index outside 0..31 gives false. The value is shifted so the tested bit lands at
            // bit 0. For example, 5 with index 2 gives 5 >> 2 = 1, so true.
            if (_bitIndex < 0 || _bitIndex >= 32)
                return false;

            if (_bitIndex >= 1)
                _value >>= _bitIndex;
            return ((_value & 0x01) == 0x01);
        }

        /// <summary>
        /// 检查指定位是否为设置1。
        /// </summary>
        /// <param name="_value">当前值，检查的原文。</param>
        /// <param name="_bitIndex">需要检查的位索引，从右到左依次是0、1、2...。</param>
        /// <returns>指定位是否为设置1。</returns>
        public static bool CheckBits(uint _value, int _bitIndex)
        {
            // Same test on an unsigned 32-bit value, with the same 0..31 index range.
            if (_bitIndex < 0 || _bitIndex >= 32)
                return false;

            if (_bitIndex >= 1)
                _value >>= _bitIndex;
            return ((_value & 0x01) == 0x01);
        }

        /// <summary>
        /// 检查指定位是否为设置1。
        /// </summary>
        /// <param name="_value">当前值，检查的原文。</param>
        /// <param name="_bitIndex">需要检查的位索引，从右到左依次是0、1、2...。</param>
        /// <returns>指定位是否为设置1。</returns>
        public static bool CheckBits(long _value, int _bitIndex)
        {
            // Same test on 64 bits, with the index range widened to 0..63.
            if (_bitIndex < 0 || _bitIndex >= 64)
                return false;

            if (_bitIndex >= 1)
                _value >>= _bitIndex;
            return ((_value & 0x01) == 0x01);
        }

        /// <summary>
        /// 检查指定位是否为设置1。
        /// </summary>
        /// <param name="_value">当前值，检查的原文。</param>
        /// <param name="_bitIndex">需要检查的位索引，从右到左依次是0、1、2...。</param>
        /// <returns>指定位是否为设置1。</returns>
        public static bool CheckBits(ulong _value, int _bitIndex)
        {
            // Unsigned 64-bit form; an index outside 0..63 gives false.
            if (_bitIndex < 0 || _bitIndex >= 64)
                return false;

            if (_bitIndex >= 1)
                _value >>= _bitIndex;
            return ((_value & 0x01) == 0x01);
        }

        /// <summary>
        /// 拼接成32位整数。
        /// </summary>
        public static int JoinInt32(params bool[] _bits)
        {
            // Element 0 becomes the least significant bit. Only the first 32 elements are used,
            // and a true at element 31 makes the result negative.
            if (_bits == null || _bits.Length == 0)
                return 0;

            int size = _bits.Length;
            if (size > 32)
                size = 32;

            // Starts from the highest element used and shifts it up once per lower element. For
            // example, (true, false, true, true) gives binary 1101, which is 13.
            int value = _bits[size - 1] ? 1 : 0;
            for (int i = size - 2; i >= 0; i--)
            {
                value <<= 1;
                value |= _bits[i] ? 1 : 0;
            }
            return value;
        }

        /// <summary>
        /// 拼接成32位整数。
        /// </summary>
        public static uint JoinUInt32(params bool[] _bits)
        {
            // Same bit order as JoinInt32. Adding 0 or 1 after the shift equals OR-ing, because
            // the shift leaves bit 0 clear.
            if (_bits == null || _bits.Length == 0)
                return 0;

            int size = _bits.Length;
            if (size > 32)
                size = 32;

            uint value = (uint)(_bits[size - 1] ? 1 : 0);
            for (int i = size - 2; i >= 0; i--)
            {
                value <<= 1;
                value += (uint)(_bits[i] ? 1 : 0);
            }
            return value;
        }

        /// <summary>
        /// 拼接成64位整数。
        /// </summary>
        public static long JoinInt64(params bool[] _bits)
        {
            // 64-bit form: only the first 64 elements are used, with element 0 as the lowest bit.
            if (_bits == null || _bits.Length == 0)
                return 0;

            int size = _bits.Length;
            if (size > 64)
                size = 64;

            long value = _bits[size - 1] ? 1 : 0;
            for (int i = size - 2; i >= 0; i--)
            {
                value <<= 1;
                value += _bits[i] ? 1 : 0;
            }
            return value;
        }

        /// <summary>
        /// 拼接成64位整数。
        /// </summary>
        public static ulong JoinUInt64(params bool[] _bits)
        {
            // Unsigned 64-bit form with the same bit order. Each 0 or 1 is widened from uint
            // before being added.
            if (_bits == null || _bits.Length == 0)
                return 0;

            int size = _bits.Length;
            if (size > 64)
                size = 64;

            ulong value = (uint)(_bits[size - 1] ? 1 : 0);
            for (int i = size - 2; i >= 0; i--)
            {
                value <<= 1;
                value += (uint)(_bits[i] ? 1 : 0);
            }
            return value;
        }

        #endregion

        /// <summary>
        /// 将参数转换为8位无符号整数；如果出现0x或0X开头的字符串，转换将使用16进制。
        /// </summary>
        /// <param name="_value">需要转换的参数，字符串或整数。</param>
        public static byte ToByte(object _value)
        {
            // Base 0 means decimal parsing unless the text starts with a hex prefix.
            return ToByte(_value, 0);
        }

        /// <summary>
        /// 将参数转换为8位无符号整数，并且指定基数，常用10进制、16进制
        /// </summary>
        public static byte ToByte(object _value, int _fromBase)
        {
            // Only null maps to 0. Any other object is turned to text with ToString, so an int 200
            // is parsed as "200", and bad text throws from Convert.
            if (_value == null)
                return 0;

            string Value = _value.ToString();
            // A leading "0x" or "0X" is removed and forces base 16, overriding any base the caller
            // passed. For example, "0x1F" with base 10 still gives 31.
            if (Value.StartsWith("0x", StringComparison.CurrentCultureIgnoreCase))
            {
                Value = Value.Substring(2);
                _fromBase = 16;
            }

            // Base 0 or less uses culture-aware decimal parsing. Otherwise Convert accepts only
            // bases 2, 8, 10 and 16 and throws for any other.
            if (_fromBase <= 0)
                return Convert.ToByte(Value);
            else
                return Convert.ToByte(Value, _fromBase);
        }

        #region ToInt16 Operations

        /// <summary>
        /// 将参数转换为16位有符号整数。
        /// </summary>
        public static Int16 ToInt16(object _value)
        {
            return ToInt16(_value, 0);
        }

        /// <summary>
        /// 将参数转换为16位有符号整数，并且指定基数，常用10进制、16进制
        /// </summary>
        public static Int16 ToInt16(object _value, int _fromBase)
        {
            if (_value == null)
                return 0;

            string Value = _value.ToString();
            // With base 16, Convert reads the digits as two's complement, so "0xFFFF" gives -1
            // instead of an overflow.
            if (Value.StartsWith("0x", StringComparison.CurrentCultureIgnoreCase))
            {
                Value = Value.Substring(2);
                _fromBase = 16;
            }

            if (_fromBase <= 0)
                return Convert.ToInt16(Value);
            else
                return Convert.ToInt16(Value, _fromBase);
        }
        #endregion ToInt16 Operations

        #region ToUInt16 Operations

        /// <summary>
        /// 将参数转换为16位无符号整数。
        /// </summary>
        public static UInt16 ToUInt16(object _value)
        {
            return ToUInt16(_value, 0);
        }

        /// <summary>
        /// 将参数转换为16位无符号整数，并且指定基数，常用10进制、16进制
        /// </summary>
        public static UInt16 ToUInt16(object _value, int _fromBase)
        {
            if (_value == null)
                return 0;

            string Value = _value.ToString();
            // Same prefix rule; "0xFFFF" gives 65535 here.
            if (Value.StartsWith("0x", StringComparison.CurrentCultureIgnoreCase))
            {
                Value = Value.Substring(2);
                _fromBase = 16;
            }

            if (_fromBase <= 0)
                return Convert.ToUInt16(Value);
            else
                return Convert.ToUInt16(Value, _fromBase);
        }
        #endregion ToUInt16 Operations

        #region ToInt32 Operations

        /// <summary>
        /// 将参数转换为32位有符号整数。
        /// </summary>
        public static Int32 ToInt32(object _value)
        {
            return ToInt32(_value, 0);
        }

        /// <summary>
        /// 将参数转换为32位有符号整数，并且指定基数，常用10进制、16进制
        /// </summary>
        public static Int32 ToInt32(object _value, int _fromBase)
        {
            if (_value == null)
                return 0;

            string Value = _value.ToString();
            // Same prefix rule; "0xFFFFFFFF" gives -1, since Convert reads base-16 text as two's
            // complement.
            if (Value.StartsWith("0x", StringComparison.CurrentCultureIgnoreCase))
            {
                Value = Value.Substring(2);
                _fromBase = 16;
            }

            if (_fromBase <= 0)
                return Convert.ToInt32(Value);
            else
                return Convert.ToInt32(Value, _fromBase);
        }
        #endregion ToInt32 Operations

        #region ToUInt32 Operations

        /// <summary>
        /// 将参数转换为32位无符号整数。
        /// </summary>
        public static UInt32 ToUInt32(object _value)
        {
            return ToUInt32(_value, 0);
        }

        /// <summary>
        /// 将参数转换为32位无符号整数，并且指定基数，常用10进制、16进制
        /// </summary>
        public static UInt32 ToUInt32(object _value, int _fromBase)
        {
            if (_value == null)
                return 0;

            string Value = _value.ToString();
            // Same prefix rule as the signed form; "0xFFFFFFFF" gives 4294967295.
            if (Value.StartsWith("0x", StringComparison.CurrentCultureIgnoreCase))
            {
                Value = Value.Substring(2);
                _fromBase = 16;
            }

            if (_fromBase <= 0)
                return Convert.ToUInt32(Value);
            else
                return Convert.ToUInt32(Value, _fromBase);
        }
        #endregion ToUInt32 Operations

        #region ToInt64 Operations

        /// <summary>
        /// 将参数转换为64位有符号整数。
        /// </summary>
        public static Int64 ToInt64(object _value)
        {
            return ToInt64(_value, 0);
        }

        /// <summary>
        /// 将参数转换为64位有符号整数，并且指定基数，常用10进制、16进制
        /// </summary>
        public static Int64 ToInt64(object _value, int _fromBase)
        {
            if (_value == null)
                return 0;

            string Value = _value.ToString();
            // Same prefix rule; base-16 input of 16 digits whose top digit is 8 or higher reads as
            // a negative value.
            if (Value.StartsWith("0x", StringComparison.CurrentCultureIgnoreCase))
            {
                Value = Value.Substring(2);
                _fromBase = 16;
            }

            if (_fromBase <= 0)
                return Convert.ToInt64(Value);
            else
                return Convert.ToInt64(Value, _fromBase);
        }
        #endregion ToInt64 Operations

        #region ToUInt64 Operations

        /// <summary>
        /// 将参数转换为64位无符号整数。
        /// </summary>
        public static UInt64 ToUInt64(object _value)
        {
            return ToUInt64(_value, 0);
        }

        /// <summary>
        /// 将参数转换为64位无符号整数，并且指定基数，常用10进制、16进制
        /// </summary>
        public static UInt64 ToUInt64(object _value, int _fromBase)
        {
            if (_value == null)
                return 0;

            string Value = _value.ToString();
            // Same prefix rule and parsing as the other ToXxx methods, on the full unsigned 64-bit
            // range.
            if (Value.StartsWith("0x", StringComparison.CurrentCultureIgnoreCase))
            {
                Value = Value.Substring(2);
                _fromBase = 16;
            }

            if (_fromBase <= 0)
                return Convert.ToUInt64(Value);
            else
                return Convert.ToUInt64(Value, _fromBase);
        }
        #endregion ToUInt64 Operations
    }
}
