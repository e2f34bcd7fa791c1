/*
 * Converts between decimal digits and packed BCD, where each byte holds two decimal digits, one
 * per four-bit nibble. On the way in, strings and DateTime values become digit strings, and
 * InsertTo pads or cuts them to the byte length and packs them. On the way out, FromBCD yields a
 * digit string that the readers parse into an integer or slice into fixed-width date and time
 * fields. All methods are static and keep no state. Most bad arguments give an empty string, zero
 * or an empty array, but the Parse and Substring steps can still throw.
 */
using System;

namespace telvenia.util
{
    public static class BcdConverter
    {
        /// <summary>
        /// True when every character is '0' through '9'; an empty string passes, and a null one
        /// throws when the loop enumerates it.
        /// </summary>
        public static bool IsBCD(string _value)
        {
            foreach (char ch in _value)
            {
                if (ch < '0' || ch > '9')
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Drops leading zeros and any non-digit that comes before the first nonzero digit. After
        /// that, a non-digit becomes '0' when _handleErrorChar is set and is dropped otherwise:
        /// "00a12b3" gives "1203" or "123". An all-zero input gives an empty string.
        /// </summary>
        public static string TrimBCD(string _value,bool _handleErrorChar)
        {
            if (string.IsNullOrEmpty(_value))
            {
                return string.Empty;
            }
            // The output is never longer than the input, so a same-length buffer is enough, and
            // index counts the characters kept.
            char[] chs = new char[_value.Length];
            int index = 0;
            bool first = true;
            foreach(char ch in _value)
            {
                if(ch == '0')
                {
                    if (first)
                    {
                        continue;
                    }
                }
                if(ch>='0'&&ch <= '9')
                {
                    chs[index] = ch;
                    first = false;
                    index++;
                }
                else
                {
                    if (_handleErrorChar && !first)
                    {
                        chs[index] = '0';
                        index++;
                    }
                }
            }
            if (index > 0)
            {
                return new string(chs, 0, index);
            }
            return string.Empty;
        }
        /// <summary>
        /// Packs 0–99 into one byte, with tens in the high nibble and units in the low one: 45
        /// gives 0x45. Only this range yields two decimal nibbles.
        /// </summary>
        public static byte GetBCD(byte _value)
        {
            byte bcd = (byte)(_value / 10);
            bcd *= 16;
            bcd += (byte)(_value % 10);
            return bcd;
        }
        /// <summary>
        /// Inverse of GetBCD(byte): 0x45 gives 4 * 10 + 5 = 45. The nibbles are not checked, so a
        /// non-decimal nibble still produces a number.
        /// </summary>
        public static byte ToByte(byte _bcdvalue)
        {
            byte val = (byte)(_bcdvalue >> 4);
            val *= 10;
            val += (byte)(_bcdvalue % 16);
            return val;
        }
        public static byte[] GetBCD(string _value,int _bcdLength)
        {
            return GetBCD(_value, _bcdLength, false);
        }
        /// <summary>
        /// A length of zero or less is derived as half the digit count, rounded up: "12345" gives 3
        /// bytes, padded on the left to 0x01 0x23 0x45. A null or empty value with a positive
        /// length gives that many zero bytes.
        /// </summary>
        public static byte[] GetBCD(string _value, int _bcdLength,bool _rightPadding)
        {
            if (string.IsNullOrEmpty(_value)&&_bcdLength<= 0)
            {
                return new byte[0];
            }
            if(_bcdLength <= 0)
            {
                _bcdLength = _value.Length;
                if(_bcdLength % 2 == 1)
                {
                    _bcdLength = (_bcdLength / 2) + 1;
                }
                else
                {
                    _bcdLength /= 2;
                }
            }
            byte[] bcdvalue = new byte[_bcdLength];
            InsertTo(_value, bcdvalue, 0, _bcdLength,_rightPadding);
            return bcdvalue;
        }
        public static string FromBCD(byte[] _data)
        {
            if (_data == null || _data.Length == 0)
            {
                return string.Empty;
            }
            return FromBCD(_data,0,_data.Length,false);
        }
        public static string FromBCD(byte[] _data,bool _trimLeft)
        {
            if (_data == null || _data.Length == 0)
            {
                return string.Empty;
            }
            return FromBCD(_data, 0, _data.Length, _trimLeft);
        }
        public static string FromBCD(byte[] _data,int _index,int _count)
        {
            return FromBCD(_data, _index, _count, false);
        }
        /// <summary>
        /// A byte whose two nibbles are both decimal adds its two digits, and any other byte adds
        /// "00". Without _trimLeft the result therefore has two characters per byte. With it, zero
        /// bytes and invalid bytes before the first valid nonzero byte are dropped: {0x00, 0x12,
        /// 0x3A, 0x45} gives "120045", or "00120045" untrimmed. A negative _count runs no loop and
        /// gives an empty string.
        /// </summary>
        public static string FromBCD(byte[] _data, int _index, int _count,bool _trimLeft)
        {
            if (_data == null)
            {
                return string.Empty;
            }
            // A bad range returns an empty string instead of throwing; the numeric readers turn
            // that into 0.
            if (_index < 0 || _index > _data.Length)
            {
                return string.Empty;
            }
            if (_index + _count > _data.Length)
            {
                return string.Empty;
            }
            bool first = _trimLeft;
            byte bcdByte;
            string value = string.Empty;
            for(int i = _index; i < _index + _count; i++)
            {
                bcdByte = _data[i];
                if (bcdByte == 0 && _trimLeft)
                {
                    if (first)
                    {
                        continue;
                    }
                }
                if (bcdByte >> 4 <= 9 && (bcdByte %16) <= 9)
                {
                    // X2 prints the byte in hex, which for two decimal nibbles reads as the
                    // decimal digits: 0x45 becomes "45".
                    value += bcdByte.ToString("X2");
                    first = false;
                }
                else
                {
                    if (!first)
                    {
                        value += "00";
                    }
                }
            }
            return value;
        }
        public static void InsertTo(string _value,byte[] _buffer,int _index,int _length)
        {
            InsertTo(_value, _buffer, _index, _length, false);
        }
        /// <summary>
        /// Writes exactly _length bytes at _index after bringing the digits to 2 * _length
        /// characters. Left padding keeps the rightmost digits and right padding keeps the
        /// leftmost: "12345" into 2 bytes gives 0x23 0x45, or 0x12 0x34 with _rightPadding. "123"
        /// gives 0x01 0x23, or 0x12 0x30. Null or empty input fills the range with zeros. A null
        /// buffer or an out-of-range index or length writes nothing.
        /// </summary>
        public static void InsertTo(string _value, byte[] _buffer, int _index, int _length,bool _rightPadding)
        {
            if (_buffer == null)
            {
                return;
            }
            if (_index < 0 || _length <= 0 || _index + _length > _buffer.Length)
            {
                return;
            }
            int strlength = _length * 2;
            if (string.IsNullOrEmpty(_value))
            {
                _value = new string('0', strlength);
            }
            else
            {
                if(_value.Length < strlength)
                {
                    if (_rightPadding)
                    {
                        _value += new string('0', strlength - _value.Length);
                    }
                    else
                    {
                        _value = new string('0', strlength - _value.Length) + _value;
                    }
                }
                else if(_value.Length > strlength)
                {
                    if (_rightPadding)
                    {
                        _value = _value.Substring(0, strlength);
                    }
                    else
                    {
                        _value = _value.Substring(_value.Length - strlength, strlength);
                    }
                }
            }
            for(int i = 0; i < _length; i++)
            {
                // Each pair is parsed as hex, so each digit lands unchanged in its nibble; the
                // letters A–F pass as they are, and other characters make Convert.ToByte throw.
                _buffer[i + _index] = Convert.ToByte(_value.Substring(i * 2, 2),16);
            }
        }
        /// <summary>
        /// Substitutes date fields into _format, then packs the digits. The inserted digits contain
        /// no letters, so later passes skip them. MM/M and mm/m are replaced before lowercasing, so
        /// case tells month from minute. Upper-case Y tokens give the unpadded year and lower-case
        /// y gives two digits. Because hh, h, ss, s, dd, d and w are matched after lowercasing, HH
        /// works too. The w token gives the DayOfWeek number as two digits, with Sunday as 00.
        /// </summary>
        public static byte[] GetBCD(DateTime _value, string _format)
        {
            string format = _format;
            format = format.Replace("MM", _value.Month.ToString("00"));
            format = format.Replace("M", _value.Month.ToString("00"));
            format = format.Replace("mm", _value.Minute.ToString("00"));
            format = format.Replace("m", _value.Minute.ToString("00"));
            format = format.Replace("YYYY", _value.Year.ToString());
            format = format.Replace("YY", _value.Year.ToString());
            format = format.Replace("Y", _value.Year.ToString());
            format = format.ToLower();
            format = format.Replace("yyyy", _value.Year.ToString("0000"));
            format = format.Replace("yy", (_value.Year % 100).ToString("00"));
            format = format.Replace("y", (_value.Year % 100).ToString("00"));
            format = format.Replace("dd", _value.Day.ToString("00"));
            format = format.Replace("d", _value.Day.ToString("00"));
            format = format.Replace("w", ((int)_value.DayOfWeek).ToString("00"));
            format = format.Replace("hh", _value.Hour.ToString("00"));
            format = format.Replace("h", _value.Hour.ToString("00"));
            format = format.Replace("ss", _value.Second.ToString("00"));
            format = format.Replace("s", _value.Second.ToString("00"));
            
            // The byte count is half the length rounded down, so an odd-length result loses its
            // first digit when InsertTo keeps the rightmost ones.
            return GetBCD(format, format.Length / 2);
        }
        /// <summary>
        /// Fields run in the order year, month, day, optional weekday, hour, minute, second.
        /// 2024-03-05 14:07:09 with a long year gives "20240305140709". With a short year and the
        /// weekday it gives "24030502140709". Both are seven bytes, matching what ToDateTime reads.
        /// </summary>
        public static byte[] GetBCD(DateTime _value,bool _longyear,bool _containsDaysOfWeek)
        {
            string str;
            if (_longyear)
            {
                str = "Y";
            }
            else
            {
                str = "y";
            }
            str += "MM";
            str += "dd";
            if (_containsDaysOfWeek)
            {
                str += "w";
            }
            str += "HHmmss";
            return GetBCD(_value, str);
        }
        /// <summary>
        /// Each reader here and below converts the range to a digit string with FromBCD and parses
        /// it as decimal. An empty string returns 0. A value too large for the type makes Parse
        /// throw: the bytes 0x03 0x00 read as a byte give "0300", which is 300.
        /// </summary>
        public static byte ToByte(byte[] _buffer,int _index,int _length)
        {
            string str = FromBCD(_buffer, _index, _length);
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            return byte.Parse(str);
        }
        public static Int16 ToInt16(byte[] _buffer, int _index, int _length)
        {
            string str = FromBCD(_buffer, _index, _length);
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            return Int16.Parse(str);
        }
        public static UInt16 ToUInt16(byte[] _buffer, int _index, int _length)
        {
            string str = FromBCD(_buffer, _index, _length);
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            return UInt16.Parse(str);
        }
        public static Int32 ToInt32(byte[] _buffer, int _index, int _length)
        {
            string str = FromBCD(_buffer, _index, _length);
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            return Int32.Parse(str);
        }
        public static UInt32 ToUInt32(byte[] _buffer, int _index, int _length)
        {
            string str = FromBCD(_buffer, _index, _length);
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            return UInt32.Parse(str);
        }
        public static Int64 ToInt64(byte[] _buffer, int _index, int _length)
        {
            string str = FromBCD(_buffer, _index, _length);
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            return Int64.Parse(str);
        }
        public static UInt64 ToUInt64(byte[] _buffer, int _index, int _length)
        {
            string str = FromBCD(_buffer, _index, _length);
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            return UInt64.Parse(str);
        }
        /// <summary>
        /// Reads six bytes yymmddhhmmss, one more for a four-digit year and one more for a weekday
        /// byte, which is skipped. A two-digit year is taken as 20yy. Out-of-range fields fall back
        /// instead of throwing: a year outside 2000–2999 becomes 2000, a bad month becomes 1, a day
        /// past the month's end becomes 1, and a bad hour, minute or second becomes 0. A range that
        /// FromBCD rejects gives an empty string, and Substring then throws.
        /// </summary>
        public static DateTime ToDateTime(byte[] _buffer, int _index, bool _longYear,bool _containsDaysOfWeek)
        {
            int length = 6;
            if (_longYear) length++;
            if (_containsDaysOfWeek) length++;
            string str = FromBCD(_buffer, _index, length);
            int y, m, d;
            int index = 0 ;
            if (_longYear)
            {
                y = int.Parse(str.Substring(index, 4));
                index += 4;
            }
            else
            {
                y = int.Parse(str.Substring(index, 2));
                y += 2000;
                index += 2;
            }
            m = int.Parse(str.Substring(index, 2));
            index += 2;
            d = int.Parse(str.Substring(index, 2));
            index += 2;
            if (y < 2000 || y > 2999) y = 2000;
            if (m <= 0 || m > 12) m = 1;
            // The first day of the next month minus one day gives the month's last day: February
            // 2023 gives 28, so a day of 30 becomes 1.
            DateTime date = new DateTime(y, m, 1);
            date = date.AddMonths(1).AddDays(-1);
            if (d <= 0 || d > date.Day) d = 1;
            date = new DateTime(y, m, d);
            if (_containsDaysOfWeek)
            {
                index += 2;
            }
            int h, mi, s;
            h = int.Parse(str.Substring(index, 2));
            index += 2;
            mi = int.Parse(str.Substring(index, 2));
            index += 2;
            s = int.Parse(str.Substring(index, 2));
            if (h < 0 || h > 23) h = 0;
            if (mi < 0 || mi > 59) mi = 0;
            if (s < 0 || s > 59) s = 0;
            return new DateTime(y, m, d, h, mi, s);
        }
        /// <summary>
        /// Uses the same field rules as ToDateTime on three or four bytes, with no time part.
        /// </summary>
        public static DateTime ToDate(byte[] _buffer, int _index, bool _longYear)
        {
            int length = 3;
            if (_longYear) length++;
            string str = FromBCD(_buffer, _index, length);
            int y, m, d;
            int index = 0;
            if (_longYear)
            {
                y = int.Parse(str.Substring(index, 4));
                index += 4;
            }
            else
            {
                y = int.Parse(str.Substring(index, 2));
                y += 2000;
                index += 2;
            }
            m = int.Parse(str.Substring(index, 2));
            index += 2;
            d = int.Parse(str.Substring(index, 2));
            if (y < 2000 || y > 2999) y = 2000;
            if (m <= 0 || m > 12) m = 1;
            DateTime date = new DateTime(y, m, 1);
            date = date.AddMonths(1).AddDays(-1);
            if (d <= 0 || d > date.Day) d = 1;
            date = new DateTime(y, m, d);
            return date;
        }
        /// <summary>
        /// Reads three bytes hhmmss; an invalid field becomes 0, and the date is fixed at
        /// 2000-01-01.
        /// </summary>
        public static DateTime ToTime(byte[] _buffer, int _index)
        {
            string str = FromBCD(_buffer, _index, 3);
            int h, m, s;
            h = int.Parse(str.Substring(0, 2));
            m = int.Parse(str.Substring(2, 2));
            s = int.Parse(str.Substring(4, 2));
            if (h < 0 || h > 23) h = 0;
            if (m < 0 || m > 59) m = 0;
            if (s < 0 || s > 59) s = 0;
            return new DateTime(2000, 1, 1, h, m, s);
        }
    }
}
