/*
 * Provides static string helpers: it converts between full-width and half-width characters by
 * fixed code offsets, chunks and wraps text by width, pads or truncates text to a byte width under
 * the GB2312 encoding, percent-escapes and unescapes chosen characters, validates formats with
 * regular expressions and numeric parsing, and converts between encodings. The class keeps no
 * mutable state, and each encoding property looks its encoding up again on every access. Several
 * helpers build on others: the string conversions apply the per-character ones, IsMatch relies on
 * Contains, padding relies on the GB2312 property, and GetUnescapeString reads back what
 * GetEscapeString writes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace telvenia.util
{
    /// <summary> 系统提供的内置联合代码页可以通过以下静态属性返回:
    /// UTF8
    /// UTF7
    /// UTF16
    /// UTF16FFFE
    /// UTF32
    /// UTF32BE
    /// GB2312
    /// GB18030
    /// Unicode
    /// </summary>
    public static class StringHelper
    {

        /// <summary> IP地址正则模式 </summary>
        public const string REG_PATTERN_IP = @"^((25[0-5]|2[0-4]\d|[01]?\d\d?)($|(?!\.$)\.)){4}$";

        /// <summary> 手机正则模式 </summary>
        public const string REG_PATTERN_MOBILE = "^1\\d{10}$";

        /// <summary> 电话正则模式 </summary>
        public const string REG_PATTERN_PHONE = @"((\d{11})|^((\d{7,8})|(\d{4}|\d{3})-(\d{7,8})|(\d{4}|\d{3})-(\d{7,8})-(\d{4}|\d{3}|\d{2}|\d{1})|(\d{7,8})-(\d{4}|\d{3}|\d{2}|\d{1}))$)";


        /// <summary> 获取全角形式字符 </summary>
        public static char GetDBChar(char _c)
        {
            // The space (32) maps to 12288, and codes 33 to 127 move up by 65248, so 'A' (65)
            // becomes 65313. Every other character is returned unchanged.
            int code = (int)_c;
            if (code == 32)
            {
                code = 12288;
            }
            else
            {
                if (code >= 33 && code <= 127)
                    code += 65248;
            }
            return (char)code;
        }


        /// <summary> 获取半角形式字符 </summary>
        public static char GetSBChar(char _c)
        {
            // This reverses GetDBChar over a narrower range: 12288 becomes 32, and 65281 to 65374
            // move down by 65248, so 65313 becomes 'A' (65). All other characters pass through.
            int code = (int)_c;
            if (code == 12288)
            {
                code = 32;
            }
            else
            {
                if (code >= 65281 && code <= 65374)
                    code -= 65248;
            }
            return (char)code;
        }


        /// <summary> 获取全角形式字符串 </summary>
        public static string GetDBString(string _s)
        {
            // A null or empty input is returned as it is, so null stays null. Otherwise each
            // character of a copied array is mapped with GetDBChar.
            if (string.IsNullOrEmpty(_s))
                return _s;
            char[] cc = _s.ToCharArray();
            for (int i = 0; i < cc.Length; i++)
            {
                cc[i] = GetDBChar(cc[i]);
            }
            return new string(cc);
        }


        /// <summary> 获取半角形式字符串 </summary>
        public static string GetSBString(string _s)
        {
            // This mirrors GetDBString: null or empty is returned unchanged, and each character is
            // mapped with GetSBChar.
            if (string.IsNullOrEmpty(_s))
                return _s;
            char[] cc = _s.ToCharArray();
            for (int i = 0; i < cc.Length; i++)
            {
                cc[i] = GetSBChar(cc[i]);
            }
            return new string(cc);
        }


        /// <summary> 分割字符串 </summary>
        public static string[] Split(string _s, int _length)
        {
            // Null or empty yields an empty array, and a non-positive length yields the whole
            // string as one piece. Pieces are counted in UTF-16 characters, so "abcde" with length
            // 2 gives "ab", "cd", "e".
            if (string.IsNullOrEmpty(_s))
                return new string[0];
            if (_length <= 0)
                return new string[] { _s };

            List<string> ss = new List<string>();
            int len = _s.Length;
            // 起始位
            int startIndex = 0;
            while (len > 0)
            {
                // Once fewer characters remain than the chunk size, the parameter itself is shrunk
                // to the remainder, so the last piece takes exactly what is left and len reaches
                // 0.
                if (len < _length)
                    _length = len;
                ss.Add(_s.Substring(startIndex, _length));
                startIndex += _length;
                len -= _length;
            }

            return ss.ToArray();
        }


        /// <summary> 移除 </summary>
        public static string Remove(string _s, char[] _removechars)
        {
            // A null or empty removal set returns the input unchanged. Otherwise the array is
            // turned into a string and handled by the string overload.
            if (_removechars == null || _removechars.Length == 0)
                return _s;
            return Remove(_s, new string(_removechars));
        }


        /// <summary> 移除 </summary>
        public static string Remove(string _s, string _removechars)
        {
            if (string.IsNullOrEmpty(_s) || string.IsNullOrEmpty(_removechars))
                return _s;

            // The output can never be longer than the input, so a buffer of the input's length is
            // enough; index counts the characters kept.
            char[] cc = new char[_s.Length];
            int index = 0;
            foreach (char c in _s)
            {
                if (_removechars.IndexOf(c) < 0)
                {
                    cc[index] = c;
                    index++;
                }
            }
            // Returns an empty string when every character of the input appears in the removal
            // set.
            if (index == 0)
                return string.Empty;
            return new string(cc, 0, index);
        }


        /// <summary> 右侧以空格补齐 </summary>
        public static string PaddingRight(string _s, int _length)
        {
            // Pads with byte 0x20, the space.
            return PaddingRight(_s, _length, 0x20);
        }

        /// <summary> 右侧补齐 </summary>
        public static string PaddingRight(string _s, int _length, byte _paddingByte)
        {
            // Width here is measured in GB2312 bytes, not characters. A null or empty input yields
            // _length copies of the padding byte cast to a character.
            if (_length <= 0)
                return string.Empty;
            if (string.IsNullOrEmpty(_s))
                return new string((char)_paddingByte, _length);

            int len = GB2312.GetByteCount(_s);
            // A string that already encodes to exactly _length bytes is returned without being
            // re-encoded.
            if (len == _length)
            {
                return _s;
            }

            Encoding encoding = GB2312;
            byte[] bb = encoding.GetBytes(_s);
            len = bb.Length;
            if (len < _length)
            {
                // Short input: the bytes are copied to the front of a buffer of _length bytes, and
                // the tail is filled with the padding byte.
                byte[] padded = new byte[_length];
                System.Array.Copy(bb, 0, padded, 0, len);
                bb = padded;
                padded = null;

                for (int i = len; i < _length; i++)
                {
                    bb[i] = _paddingByte;
                }
            }
            else
            {
                // Long input: a byte above 127 is taken as the first of a two-byte pair, and i++
                // skips its partner. If such a first byte lands on the last kept position, it is
                // replaced by padding so no half character is decoded. Example "中A" is 3 bytes:
                // length 2 gives "中", and length 1 gives a single padding character.
                for (int i = 0; i < _length; i++)
                {
                    if (bb[i] > 127)
                    {
                        if (i == _length - 1)
                        {
                            bb[i] = _paddingByte;
                            break;
                        }
                        i++;
                    }
                }
            }
            // Decodes only the first _length bytes, which drops any excess bytes of a long input.
            return encoding.GetString(bb, 0, _length);
        }


        /// <summary> 左侧补齐 </summary>
        public static string PaddingLeft(string _s, int _length, byte _paddingByte)
        {
            // Same rules as PaddingRight, mirrored: padding goes on the left, and truncation keeps
            // the rightmost _length bytes.
            if (_length <= 0)
                return string.Empty;
            if (string.IsNullOrEmpty(_s))
                return new string((char)_paddingByte, _length);

            int len = GB2312.GetByteCount(_s);
            if (len == _length)
                return _s;

            Encoding encoding = GB2312;
            byte[] bb = encoding.GetBytes(_s);
            len = bb.Length;
            if (len < _length)
            {
                // 补全位数
                byte[] padded = new byte[_length];
                // The original bytes go to the right end of the new buffer; the first _length -
                // len positions are then filled with padding.
                System.Array.Copy(bb, 0, padded, _length - len, len);
                bb = padded;
                padded = null;

                int count = _length - len;
                for (int i = 0; i < count; i++)
                {
                    bb[i] = _paddingByte;
                }
            }
            else
            {
                // start is the first byte that is kept. The scan runs from the end and treats a
                // byte above 127 as the second of a pair, skipping its partner with i--. If that
                // byte sits at start, its partner would be cut, so it becomes padding. Example
                // "A中" is 3 bytes: length 2 gives "中", and length 1 gives one padding character.
                int start = bb.Length - _length;
                for (int i = bb.Length - 1; i > 0; i--)
                {
                    if (bb[i] > 127)
                    {
                        if (i == start)
                        {
                            bb[i] = _paddingByte;
                            break;
                        }
                        i--;
                    }
                }
            }
            // Decodes the last _length bytes of the buffer.
            return encoding.GetString(bb, bb.Length - _length, _length);
        }


        /// <summary> 字符串是否包含一些字符 </summary>
        public static bool Contains(string _s, char[] _values)
        {
            // Returns true as soon as any one character of _values occurs in _s. A null or empty
            // _s or set gives false.
            if (string.IsNullOrEmpty(_s) || _values == null || _values.Length == 0)
                return false;
            foreach (char c in _values)
            {
                if (_s.IndexOf(c) >= 0)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary> 字符串是否包含一些字符 </summary>
        public static bool Contains(string _s, string _values)
        {
            // Same as the array overload, taking the candidate characters from a string.
            if (string.IsNullOrEmpty(_s) || _values == null || _values.Length == 0)
                return false;
            foreach (char c in _values)
            {
                if (_s.IndexOf(c) >= 0)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary> GB2312编码 </summary>
        public static Encoding GB2312
        {
            // Each access calls Encoding.GetEncoding again. PaddingRight and PaddingLeft use this
            // encoding both to count bytes and to encode and decode.
            get { return Encoding.GetEncoding((int)CodePage.GB2312); }
        }


        /// <summary> GB18030编码 </summary>
        public static Encoding GB18030
        {
            // The code page number is passed directly and resolved anew on every access, like the
            // other encoding properties below.
            get { return Encoding.GetEncoding(54936); }
        }


        /// <summary> Unicode编码 = Encoding.Unicode </summary>
        public static Encoding Unicode
        {
            // Returns the framework's Encoding.Unicode. The EncodingConvert overloads that take no
            // source encoding use it as the source.
            get { return Encoding.Unicode; }
        }


        /// <summary> UTF-8编码 </summary>
        public static Encoding UTF8
        {
            get { return Encoding.GetEncoding((int)CodePage.UTF8); }
        }


        /// <summary> UTF-7编码 </summary>
        public static Encoding UTF7
        {
            get { return Encoding.GetEncoding(65000); }
        }


        /// <summary> UTF16编码 </summary>
        public static Encoding UTF16
        {
            get { return Encoding.GetEncoding((int)CodePage.UNICODE); }
        }


        /// <summary> UTF16FFFE编码 </summary>
        public static Encoding UTF16FFFE
        {
            get { return Encoding.GetEncoding(1201); }
        }


        /// <summary> UTF-32编码 </summary>
        public static Encoding UTF32
        {
            get { return Encoding.GetEncoding(12000); }
        }


        /// <summary> UTF-32 with Big-Endian byte order </summary>
        public static Encoding UTF32BE
        {
            get { return Encoding.GetEncoding(12001); }
        }


        /// <summary> 获取代码页字节数组 </summary>
        public static byte[] GetBytes(string _value, int _codePage)
        {
            // Null or empty input gives an empty array. An unknown code page, or any other
            // exception from the lookup or encoding, also gives an empty array, so callers cannot
            // tell that case from empty input.
            if (string.IsNullOrEmpty(_value))
                return new byte[0];
            try
            {
                return Encoding.GetEncoding(_codePage).GetBytes(_value);
            }
            catch
            {
                return new byte[0];
            }
        }


        /// <summary> 获取转义字符 </summary>
        public static string GetEscapeString(string _s)
        {
            // Default set of characters to escape; the three-argument overload adds '%' to it.
            if (string.IsNullOrEmpty(_s))
                return string.Empty;
            // 部分特殊符号
            return GetEscapeString(_s, "\t\n\r'\" #=");
        }


        /// <summary> 获取转义字符 </summary>
        public static string GetEscapeString(string _s, char[] _cc)
        {
            if (string.IsNullOrEmpty(_s) || _cc == null)
                return string.Empty;
            return GetEscapeString(_s, new string(_cc));
        }


        /// <summary> 获取转义字符 </summary>
        public static string GetEscapeString(string _s, string _cc)
        {
            // Null or empty input, or an empty escape set, returns an empty string rather than the
            // input. '%' is appended to the set so that a literal '%' is also escaped and
            // GetUnescapeString can tell it apart from an escape.
            if (string.IsNullOrEmpty(_s) || string.IsNullOrEmpty(_cc))
                return string.Empty;

            // % 符号
            if (!_cc.Contains("%")) _cc += "%";

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < _s.Length; i++)
            {
                if (_cc.IndexOf(_s[i]) >= 0)
                {
                    // Writes '%' plus the low 8 bits of the character code as two lowercase hex
                    // digits, for example '=' (61) becomes "%3d". Characters not in the set are
                    // copied as they are.
                    sb.Append("%" + ((byte)_s[i]).ToString("x2"));
                }
                else
                {
                    sb.Append(_s[i]);
                }
            }
            return sb.ToString();
        }


        /// <summary> 获取反转义字符 </summary>
        public static string GetUnescapeString(string _s)
        {
            // Null or empty input returns an empty string.
            if (string.IsNullOrEmpty(_s))
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            int count = _s.Length;
            int i = 0;
            string hexDigits;
            short char_code;
            while (i < count)
            {
                if (_s[i] == '%')
                {
                    // A '%' needs at least two more characters after it to start an escape. A '%'
                    // near the end, as in "ab%4", is copied literally.
                    if (count - i >= 3)
                    {
                        hexDigits = _s.Substring(i + 1, 2);
                        // Only two hex digits, in either case, form an escape, so "%zz" stays as
                        // it is, while "a%3Db" becomes "a=b".
                        if (Regex.IsMatch(hexDigits, @"^[\da-f]{2}$", RegexOptions.IgnoreCase)) // 测试是否为转义字符串
                        {
                            // The two hex digits give a value from 0 to 255, which becomes one
                            // character, and the three input characters are consumed.
                            char_code = System.Convert.ToInt16(hexDigits, 16);
                            sb.Append((char)char_code);
                            i += 3;
                            continue;
                        }
                    }
                }
                sb.Append(_s[i]);
                i++;
            }
            return sb.ToString();
        }


        /// <summary> 获取换行后的字符串数组 </summary>
        public static string[] GetLines(string _s, int _length)
        {
            // Null or empty input yields one empty line, and a non-positive width yields the whole
            // string as a single line.
            if (string.IsNullOrEmpty(_s))
                return new string[] { string.Empty };
            if (_length <= 0)
                return new string[] { _s };

            List<string> ll = new List<string>();
            // 临时保存一行数据
            List<char> ccs = new List<char>();

            int char_code;
            int chrw;
            // 单行宽度
            int width = 0;
            for (int i = 0; i < _s.Length; i++)
            {
                char_code = _s[i];
                // Carriage returns are dropped, so "\r\n" and "\n" both end a line.
                if (char_code == '\r')
                {
                    continue;
                }
                // A newline closes the current line. A blank line adds an empty entry, and the
                // width and buffer are reset for the next line.
                if (char_code == '\n')
                {
                    if (width == 0)
                    {
                        ll.Add(string.Empty);
                    }
                    else
                    {
                        ll.Add(new string(ccs.ToArray()));
                    }
                    width = 0;
                    ccs.Clear();
                    continue;
                }
                // 实际宽度
                if (char_code >= 0 && char_code < 128)
                {
                    // ASCII characters count 1 column, and every other character counts 2.
                    chrw = 1;
                }
                else
                {
                    chrw = 2;
                }
                // Wraps before a character that would overflow. With width 3, "ab中c" gives "ab",
                // then "中c", because 2 + 2 > 3.
                if (width + chrw > _length)
                {
                    ll.Add(new string(ccs.ToArray()));
                    width = 0;
                    ccs.Clear();
                }
                ccs.Add(_s[i]);
                width += chrw;
            }

            // Flushes the last unfinished line. Text ending in "\n" adds no extra empty entry,
            // because the width is already 0.
            if (width > 0)
            {
                ll.Add(new string(ccs.ToArray()));
                width -= ccs.Count;
                ccs.Clear();
            }
            ccs = null;
            return ll.ToArray();
        }


        /// <summary> 获取子字符串 </summary>
        public static string GetSubString(string _s, int _length)
        {
            // Null, empty or a non-positive length gives an empty string.
            if (string.IsNullOrEmpty(_s))
                return string.Empty;
            if (_length <= 0)
                return string.Empty;

            List<char> ccs = new List<char>();

            int char_code;
            int chrw;
            // 单行宽度
            int width = 0;
            for (int i = 0; i < _s.Length; i++)
            {
                char_code = _s[i];
                // Line breaks are skipped and take up no width.
                if (char_code == '\n' || char_code == '\r')
                {
                    continue;
                }
                // 实际宽度
                if (char_code >= 0 && char_code < 128)
                {
                    chrw = 1;
                }
                else
                {
                    chrw = 2;
                }
                // Stops at the first character that would exceed the width, using the same 1-or-2
                // column rule as GetLines, so "ab中" with width 3 gives "ab".
                if (width + chrw > _length)
                {
                    break;
                }
                ccs.Add(_s[i]);
                width += chrw;
            }

            string line;
            if (width > 0)
            {
                line = new string(ccs.ToArray());
            }
            else
            {
                line = string.Empty;
            }
            ccs.Clear();
            ccs = null;
            return line;
        }


        /// <summary> 是否匹配 </summary>
        public static bool IsMatch(string _s, int _minimumLength, int _maximumLength, char[] _excludeChars)
        {
            // An empty or null string passes only when the minimum length is 0 or less. Otherwise
            // the length in characters must fall inside both bounds, and no excluded character may
            // occur.
            if (string.IsNullOrEmpty(_s))
            {
                if (_minimumLength <= 0)
                    return true;
                else
                    return false;
            }
            if (_s.Length < _minimumLength || _s.Length > _maximumLength)
                return false;
            if (_excludeChars == null || _excludeChars.Length == 0)
                return true;
            if (Contains(_s, _excludeChars))
                return false;
            return true;
        }


        /// <summary> 是否匹配 </summary>
        public static bool IsMatch(string _s, int _minimumLength, int _maximumLength, string _excludeChars)
        {
            // Same rules as the array overload, with the excluded characters taken from a string.
            if (string.IsNullOrEmpty(_s))
            {
                if (_minimumLength <= 0)
                    return true;
                else
                    return false;
            }
            if (_s.Length < _minimumLength || _s.Length > _maximumLength)
                return false;
            if (_excludeChars == null || _excludeChars.Length == 0)
                return true;
            if (Contains(_s, _excludeChars))
                return false;
            return true;
        }


        /// <summary> 判断IP格式 </summary>
        public static bool IsIpv4(string _s)
        {
            // Empty input counts as valid in this overload.
            return IsIpv4(_s, true);
        }


        /// <summary> 判断IP格式 </summary>
        public static bool IsIpv4(string _s, bool _allowEmpty)
        {
            if (string.IsNullOrEmpty(_s))
                return _allowEmpty;
            if (_s.Length < 7)
                return false;
            // The pattern takes four groups of 0 to 255, each followed by a dot or by the end; the
            // lookahead rejects a dot at the very end, such as in "1.2.3.4.".
            if (Regex.IsMatch(_s, REG_PATTERN_IP))
            {
                return true;
            }
            return false;
        }


        /// <summary> 判断电话格式 </summary>
        public static bool IsPhone(string _s)
        {
            // Empty input counts as valid in this overload.
            return IsPhone(_s, true);
        }


        /// <summary> 判断电话格式 </summary>
        public static bool IsPhone(string _s, bool _allowEmpty)
        {
            if (string.IsNullOrEmpty(_s))
                return _allowEmpty;
            // Inputs under 6 characters are rejected early.
            if (_s.Length < 6)
                return false;
            // The first alternative, (\d{11}), has no anchors, so any string containing 11
            // consecutive digits matches. The anchored alternatives accept 7 or 8 digits,
            // optionally with a 3- or 4-digit prefix and a 1- to 4-digit suffix, joined by
            // hyphens.
            if (Regex.IsMatch(_s, REG_PATTERN_PHONE))
            {
                return true;
            }
            return false;
        }


        /// <summary> 判断手机格式 </summary>
        public static bool IsMobile(string _s)
        {
            // Empty input counts as valid in this overload.
            return IsMobile(_s, true);
        }


        /// <summary> 判断手机格式 </summary>
        public static bool IsMobile(string _s, bool _allowEmpty)
        {
            if (string.IsNullOrEmpty(_s))
                return _allowEmpty;
            // Only exactly 11 characters can pass: a '1' followed by ten digits.
            if (_s.Length != 11)
                return false;
            if (Regex.IsMatch(_s, REG_PATTERN_MOBILE))
            {
                return true;
            }
            return false;
        }


        /// <summary> 是否整型数字 </summary>
        public static bool IsInteger(string _str, bool _allowEmpty)
        {
            // Bounds 0 and 0 turn off the range check, so any value that parses as an int passes.
            return IsInteger(_str, _allowEmpty, 0, 0);
        }


        /// <summary> 是否整型数字</summary>
        public static bool IsInteger(string _str, bool _allowEmpty, int _minimum, int _maximum)
        {
            // Whitespace-only input is treated as empty here.
            if (string.IsNullOrWhiteSpace(_str))
                return _allowEmpty;

            int num;
            bool result = false;
            num = 0;
            if (int.TryParse(_str, out num))
            {
                // The range is enforced, inclusive, only when the minimum is below the maximum.
                // Equal or reversed bounds, for example 5 and 5, accept any parsed value.
                if (_minimum < _maximum)
                {
                    if (num >= _minimum && num <= _maximum)
                    {
                        result = true;
                    }
                }
                else
                {
                    return true;
                }
            }
            return result;
        }


        /// <summary> 是否双精度浮点数 </summary>
        public static bool IsDouble(string _str, bool _allowEmpty)
        {
            // Bounds 0.0 and 0.0 turn off the range check.
            return IsDouble(_str, _allowEmpty, 0.0, 0.0);
        }


        /// <summary> 是否双精度浮点数</summary>
        public static bool IsDouble(string _str, bool _allowEmpty, double _minimum, double _maximum)
        {
            // Whitespace-only input is treated as empty.
            if (string.IsNullOrWhiteSpace(_str))
                return _allowEmpty;

            double num;
            bool result = false;
            num = 0.0;
            if (double.TryParse(_str, out num))
            {
                // Same bound rule as IsInteger: the range is checked, inclusive, only when the
                // minimum is below the maximum.
                if (_minimum < _maximum)
                {
                    if (num >= _minimum && num <= _maximum)
                    {
                        result = true;
                    }
                }
                else
                {
                    return true;
                }
            }
            return result;
        }


        /// <summary>  编码转换 </summary>
        public static string EncodingConvert(string _srcStr, CodePage _destCodePage)
        {
            // Encodes the string as Unicode and converts the bytes to the target code page.
            return EncodingConvert(_srcStr, Unicode, Encoding.GetEncoding((int)_destCodePage));
        }


        /// <summary>  编码转换 </summary>
        public static string EncodingConvert(string _srcStr, CodePage _srcCodePage, CodePage _destCodePage)
        {
            return EncodingConvert(_srcStr, Encoding.GetEncoding((int)_srcCodePage), Encoding.GetEncoding((int)_destCodePage));
        }


        /// <summary>  编码转换 </summary>
        public static string EncodingConvert(string _srcStr, Encoding _destEncoding)
        {
            return EncodingConvert(_srcStr, Unicode, _destEncoding);
        }


        /// <summary>  编码转换 </summary>
        public static string EncodingConvert(string _srcStr, Encoding _srcEncoding, Encoding _destEncoding)
        {
            // Null or empty input returns an empty string.
            if (string.IsNullOrEmpty(_srcStr))
                return "";

            byte[] bb = _srcEncoding.GetBytes(_srcStr);

            // Bytes in the source encoding are re-encoded into the target encoding and decoded
            // with it. The result shows how the text survives a round trip through the target;
            // characters the target cannot hold come back as whatever its fallback produces.
            bb = Encoding.Convert(_srcEncoding, _destEncoding, bb);

            return _destEncoding.GetString(bb);
        }


        /// <summary> 检查密码格式 </summary>
        public static bool IsPassword(string _pwd, int _minLength, int _maxLength, bool _allowEmpty,
            bool _allowWhiteSpace, bool _mustSymbol, bool _mustDigit, bool _mustLetter, bool _mustLowLetter, bool _mustUpperLetter)
        {
            // An empty password returns _allowEmpty. Otherwise the length in characters must lie
            // within the bounds before any character classes are counted.
            if (string.IsNullOrEmpty(_pwd))
                return _allowEmpty;
            int length;
            length = _pwd.Length;
            if (length < _minLength || length > _maxLength)
                return false;

            int symbolCount = 0;  // 符号
            int lowerCount = 0;  // 小写字母
            int upperCount = 0;  // 大写字母
            int digitCount = 0;  // 数字
            int whiteSpaceCount = 0;  // 空白

            char[] cc = _pwd.ToCharArray();
            foreach (char c in cc)
            {
                // The if-else chain puts each character in at most one class, with digits and
                // numbers tested first. Punctuation such as '!' counts as a symbol along with real
                // symbols such as '+'. A character that fits no class, such as an uncased letter,
                // counts toward nothing.
                if (char.IsDigit(c))
                    digitCount++;
                else if (char.IsNumber(c))
                    digitCount++;
                else if (char.IsSymbol(c))
                    symbolCount++;
                else if (char.IsLower(c))
                    lowerCount++;
                else if (char.IsUpper(c))
                    upperCount++;
                else if (char.IsWhiteSpace(c))
                    whiteSpaceCount++;
                else if (char.IsPunctuation(c))
                    symbolCount++;
            }

            // 不接受空白字符
            bool result = true;
            // Every rule is checked on its own, and any failed rule clears result, so "Ab1!"
            // passes when digits, symbols and both cases are all required.
            if (!_allowWhiteSpace)
            {
                if (whiteSpaceCount > 0)
                    result = false;
            }
            if (_mustDigit && digitCount == 0)
                result = false;
            if (_mustSymbol && symbolCount == 0)
                result = false;
            if (_mustLowLetter && lowerCount == 0)
                result = false;
            if (_mustUpperLetter && upperCount == 0)
                result = false;
            // _mustLetter is met by either case, so it is weaker than the lowercase and uppercase
            // rules.
            if (_mustLetter && (lowerCount + upperCount) == 0)
                result = false;

            return result;
        }
    }
}
