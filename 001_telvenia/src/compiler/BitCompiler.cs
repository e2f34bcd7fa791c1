/*
 * Compiles a text expression of whitespace-separated tokens into bytes. GetBytes clamps a
 * scratch-buffer size and calls CompileTokens. CompileTokens splits the text with SplitString,
 * classifies each token with GetFormat and passes it to one Compile handler. Each handler writes
 * at the running index of the shared buffer and returns the bytes used, 0 to add nothing or -1 to
 * stop. Checksum placeholders read the bytes already in that buffer, so token order matters.
 * Integer-like values follow the Endian property through the cached m_reverse flag, while float
 * and double literals follow UseIEEE instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using telvenia.security;
using telvenia.util;

namespace telvenia.compiler {
    public class BitCompiler {
        /// <summary>
        /// Default scratch-buffer size for the one-argument GetBytes; the two-argument overload
        /// still clamps whatever it is given to 512..32768.
        /// </summary>
        private const int BUFFER_SIZE = 4096;

        private Endian m_endian;
        /// <summary>
        /// Cached result of IsReverse; it stays correct only because the constructor and the Endian
        /// setter are the places that change m_endian and both update it.
        /// </summary>
        private bool m_reverse;

        /// <summary>
        /// Setting the order recomputes m_reverse at once, so every token compiled afterwards uses
        /// the new order.
        /// </summary>
        public Endian Endian {
            get { return m_endian; }
            set {
                m_endian = value;
                m_reverse = this.IsReverse();
            }
        }

        /// <summary>
        /// Only the float and double literal paths read this: when false, their BitConverter bytes
        /// are reversed. Decimal literals, random floats and all integer paths ignore it.
        /// </summary>
        public bool UseIEEE { get; set; }

        /// <summary>
        /// Little-endian with no reversal, which is what IsReverse would compute for Little on a
        /// little-endian host.
        /// </summary>
        public BitCompiler() {
            m_endian = Endian.Little;
            this.UseIEEE = true;
            m_reverse = false;
        }

        public byte[] GetBytes(string _expression) {
            return this.GetBytes(_expression, BUFFER_SIZE);
        }

        /// <summary>
        /// Empty input gives an empty array, but the result can be null: "zz" compiles to nothing
        /// and is too short for the hex fallback.
        /// </summary>
        public byte[] GetBytes(string _expression, int _bufferSize) {
            if(string.IsNullOrEmpty(_expression))
                return new byte[0];

            // Out-of-range sizes are clamped rather than rejected: 100 becomes 512 and 100000
            // becomes 32768.
            if(_bufferSize < 512)
                _bufferSize = 512;
            else if(_bufferSize > 32768)
                _bufferSize = 32768;

            byte[] _bs = this.CompileTokens(_expression, _bufferSize);
            // When no token produced bytes, text longer than two characters is handed to
            // Bits.SpliteHex as a second attempt.
            if(_bs == null || _bs.Length == 0) {
                if(_expression.Length > 2)
                    _bs = Bits.SpliteHex(_expression);
            }
            return _bs;
        }

        /// <summary>
        /// Each handler returns 0 for a token that adds nothing, which includes any token whose
        /// format code is 0, and -1 when it does not fit; -1 stops compilation but keeps the bytes
        /// already written.
        /// </summary>
        internal byte[] CompileTokens(string _expression, int _bufferSize) {
            if(string.IsNullOrEmpty(_expression))
                return null;

            List<string> _items = this.SplitString(_expression);
            if(_items == null || _items.Count == 0)
                return null;

            // Allocated per call and shared by all handlers; checksum placeholders read its first
            // _index bytes, so they cover only tokens before them.
            byte[] _buffer = new byte[_bufferSize];
            int _index = 0;

            foreach(string _item in _items) {
                int _len = 0;
                switch(this.GetFormat(_item)) {
                    case 1:
                        _len = this.CompileHexByte(_item, _buffer, _index);
                        break;
                    case 2:
                        _len = this.CompileHexValue(_item, _buffer, _index);
                        break;
                    case 5:
                        _len = this.CompileDecimalLiteral(_item, _buffer, _index);
                        break;
                    case 20:
                        _len = this.CompileDecimalInteger(_item, _buffer, _index);
                        break;
                    case 30:
                        _len = this.CompileText(_item, _buffer, _index);
                        break;
                    case 32:
                        _len = this.CompileBcd(_item, _buffer, _index);
                        break;
                    case 40:
                        _len = this.CompilePlaceholder(_item, _buffer, _index);
                        break;
                }
                // Later tokens are not compiled after a -1, even ones that would still fit.
                if(_len < 0)
                    break;
                _index += _len;
            }

            byte[] _result = null;
            // Nothing written gives null rather than an empty array; otherwise the result is
            // trimmed to exactly _index bytes.
            if(_index >= 1) {
                _result = new byte[_index];
                Array.Copy(_buffer, 0, _result, 0, _index);
                Array.Clear(_buffer, 0, _index);
            }

            _items.Clear();
            return _result;
        }

        #region pattern splitter...

        /// <summary>
        /// Splits text into tokens on whitespace, line by line. Whitespace inside a {..} or (..)
        /// group is kept; a backslash is dropped and makes the next character literal, so an
        /// escaped space stays in the token. Group state is a flag, not a depth, so any closing
        /// bracket ends the group.
        /// </summary>
        private List<string> SplitString(string _str) {
            List<string> _list = new List<string>();
            if(string.IsNullOrEmpty(_str))
                return _list;

            // Each input character adds at most one character to a token, so the input length is
            // always enough.
            char[] _chars = new char[_str.Length];
            int _count = 0;
            bool _inGroup = false;
            bool _escape = false;
            // Counts slashes seen outside groups on the current line; at 2 the rest of the line is
            // ignored. They need not be adjacent: "a/b/c" yields the single token "ab".
            int _comment = 0;

            for(int i = 0; i < _str.Length; i++) {
                char _c = _str[i];

                // A line break ends the token and resets comment, group and escape state, so
                // neither a comment nor an unclosed group spans lines.
                if(_c == '\r' || _c == '\n') {
                    _comment = 0;
                    _inGroup = false;
                    _escape = false;
                    if(_count > 0) {
                        _list.Add(new string(_chars, 0, _count));
                        _count = 0;
                    }
                    continue;
                }

                if(_comment >= 2)
                    continue;

                // Runs of spaces produce no empty tokens, because a token is flushed only when it
                // has characters.
                if(char.IsWhiteSpace(_c) && !_inGroup && !_escape) {
                    if(_count > 0) {
                        _list.Add(new string(_chars, 0, _count));
                        _count = 0;
                    }
                    continue;
                }

                if(_escape) {
                    _escape = false;
                    _chars[_count++] = _c;
                } else if(_c == '\\') {
                    _escape = true;
                } else if(_c == '{' || _c == '(') {
                    _inGroup = true;
                    _chars[_count++] = _c;
                } else if(_c == '}' || _c == ')') {
                    _inGroup = false;
                    _chars[_count++] = _c;
                } else if(_c == ';' && !_inGroup) {
                    _comment = 2;
                    if(_count > 0) {
                        _list.Add(new string(_chars, 0, _count));
                        _count = 0;
                    }
                } else if(_c == '/') {
                    if(!_inGroup) {
                        _comment++;
                        if(_comment == 2 && _count > 0) {
                            _list.Add(new string(_chars, 0, _count));
                            _count = 0;
                        }
                    } else {
                        _chars[_count++] = _c;
                    }
                } else {
                    _chars[_count++] = _c;
                }
            }

            if(_count > 0)
                _list.Add(new string(_chars, 0, _count));

            return _list;
        }

        private List<string> GetSubStr(string _s) {
            if(string.IsNullOrEmpty(_s))
                return null;

            List<string> _list = new List<string>();
            int _start = 0;
            int _len = 0;
            bool _inGroup = false;

            foreach(char _c in _s) {
                if(char.IsWhiteSpace(_c) && !_inGroup) {
                    if(_len > 0) {
                        _list.Add(_s.Substring(_start, _len));
                        _start += _len;
                        _len = 0;
                    }
                    _start++;
                    continue;
                }

                if(_c == '{' || _c == '(')
                    _inGroup = true;
                if(_c == '}' || _c == ')')
                    _inGroup = false;
                _len++;
            }

            if(_len > 0)
                _list.Add(_s.Substring(_start, _len));

            return _list;
        }

        #endregion //...pattern splitter

        /// <summary>
        /// True when the requested order differs from the host's: on a little-endian host Little
        /// gives false and Big gives true. Reversing BitConverter output then puts the bytes in the
        /// requested order.
        /// </summary>
        private bool IsReverse() {
            bool _reverse = BitConverter.IsLittleEndian;
            if(m_endian == Endian.Little)
                _reverse = !_reverse;
            return _reverse;
        }

        /// <summary>
        /// Ordered regex tests, first match wins. 1 bare hex byte, 2 hex with "(n)" byte count, 5
        /// decimal literal with optional m or r, 20 decimal integer ending in r with optional
        /// "(n)", 30 {text}, 32 [BCD digits], 40 %placeholder%, 0 anything else.
        /// </summary>
        private int GetFormat(string _s) {
            if(Regex.IsMatch(_s, "^\\d+\\.\\d*[mMrR]?$"))
                return 5;

            // Bare one- or two-digit tokens are hex, so "12" is 0x12; twelve must be written
            // "12r".
            if(Regex.IsMatch(_s, "^[a-fA-F\\d]{1,2}$"))
                return 1;

            if(Regex.IsMatch(_s, "^[a-fA-F\\d]{1,2}(\\(\\d{1,2}\\))?$"))
                return 2;

            if(Regex.IsMatch(_s, "^[\\d]{1,18}r(\\(\\d{1,2}\\))?$"))
                return 20;

            if(Regex.IsMatch(_s, "^\\{.+\\}"))
                return 30;

            if(Regex.IsMatch(_s, "^\\[\\d+\\]"))
                return 32;

            if(_s.StartsWith("%") && _s.EndsWith("%"))
                return 40;

            return 0;
        }

        /// <summary>
        /// Writes one byte from 1-2 hex digits, e.g. "FF" gives 0xFF.
        /// </summary>
        private int CompileHexByte(string s, byte[] _buffer, int _index) {
            if(_index >= _buffer.Length)
                return -1;

            _buffer[_index] = (byte)Convert.ToInt32(s, 16);
            return 1;
        }

        /// <summary>
        /// Parses the hex digits as a long and writes _len bytes in the configured order; _len is
        /// the "(n)" count read as decimal, or GetByteLength when absent or 0. Example on a
        /// little-endian host: "1A(2)" writes 1A 00 for Little; for Big the 8 bytes flip to 00..00
        /// 1A and the last two, 00 1A, are copied.
        /// </summary>
        private int CompileHexValue(string s, byte[] _buffer, int _index) {
            if(_index >= _buffer.Length)
                return -1;

            MatchCollection _ms = Regex.Matches(s, "[a-fA-F\\d]+");
            long _value = Convert.ToInt64(_ms[0].Value, 16);
            byte[] _bs = BitConverter.GetBytes(_value);
            int _len = 0;
            if(_ms.Count == 2)
                _len = Convert.ToInt32(_ms[1].Value);
            if(_len == 0)
                _len = this.GetByteLength(_value);

            // Counts above 8 add zero bytes on the high-order side: "1(10)" gives 01 followed by
            // nine zeros for Little.
            if(_len > _bs.Length) {
                int _offset = 0;
                if(!BitConverter.IsLittleEndian)
                    _offset = _len - _bs.Length;
                byte[] _padded = new byte[_len];
                Array.Copy(_bs, 0, _padded, _offset, _bs.Length);
                _bs = _padded;
            }

            // A count larger than the remaining space is cut to fit rather than failing; for Big
            // the cut keeps the low-order bytes.
            if(_len > _buffer.Length - _index)
                _len = _buffer.Length - _index;

            if(m_reverse)
                Array.Reverse(_bs);

            if(m_endian == Endian.Little)
                Array.Copy(_bs, 0, _buffer, _index, _len);
            else
                Array.Copy(_bs, _bs.Length - _len, _buffer, _index, _len);

            return _len;
        }

        /// <summary>
        /// No suffix gives a 4-byte float, r an 8-byte double, m whatever Bits.GetBytes returns for
        /// a decimal. Parsing uses the invariant culture, so '.' is always the separator. Bytes
        /// come in host order, reversed when UseIEEE is false; Endian is not applied. Example:
        /// "1.5" on a little-endian host gives 00 00 C0 3F.
        /// </summary>
        private int CompileDecimalLiteral(string s, byte[] _buffer, int _index) {
            int _mode = 0;
            Match _m = Regex.Match(s, "\\d+(\\.\\d*)*");
            if(_m.Value.Length < s.Length) {
                string _suffix = s.Substring(_m.Value.Length).ToLower();
                if(_suffix == "r")
                    _mode = 1;
                if(_suffix == "m")
                    _mode = 2;
            }

            byte[] _bs;
            if(_mode == 2) {
                _bs = Bits.GetBytes(Convert.ToDecimal(_m.Value, CultureInfo.InvariantCulture));
            } else if(_mode == 1) {
                _bs = BitConverter.GetBytes(Convert.ToDouble(_m.Value, CultureInfo.InvariantCulture));
                if(!this.UseIEEE)
                    Array.Reverse(_bs);
            } else {
                _bs = BitConverter.GetBytes(Convert.ToSingle(_m.Value, CultureInfo.InvariantCulture));
                if(!this.UseIEEE)
                    Array.Reverse(_bs);
            }

            // Returns -1 unless the value ends before the last buffer byte.
            if(_index + _bs.Length >= _buffer.Length)
                return -1;

            Array.Copy(_bs, 0, _buffer, _index, _bs.Length);
            return _bs.Length;
        }

        /// <summary>
        /// Same layout as CompileHexValue with decimal digits; at most 18 digits keeps
        /// Convert.ToInt64 from overflowing. On a little-endian host "1000r(4)" writes E8 03 00 00
        /// for Little and 00 00 03 E8 for Big; "1000r" alone takes 2 bytes.
        /// </summary>
        private int CompileDecimalInteger(string s, byte[] _buffer, int _index) {
            MatchCollection _ms = Regex.Matches(s, "\\d+");
            long _value = Convert.ToInt64(_ms[0].Value);
            byte[] _bs = BitConverter.GetBytes(_value);
            int _len = 0;
            if(_ms.Count == 2)
                _len = Convert.ToInt32(_ms[1].Value);
            if(_len == 0)
                _len = this.GetByteLength(_value);

            if(_len > _bs.Length) {
                int _offset = 0;
                if(!BitConverter.IsLittleEndian)
                    _offset = _len - _bs.Length;
                byte[] _padded = new byte[_len];
                Array.Copy(_bs, 0, _padded, _offset, _bs.Length);
                _bs = _padded;
            }

            // The room check counts the whole converted array, 8 bytes or the padded length, not
            // _len.
            if(_index + _bs.Length >= _buffer.Length)
                return -1;

            if(_len > _buffer.Length - _index)
                _len = _buffer.Length - _index;

            if(m_reverse)
                Array.Reverse(_bs);

            if(m_endian == Endian.Little)
                Array.Copy(_bs, 0, _buffer, _index, _len);
            else
                Array.Copy(_bs, _bs.Length - _len, _buffer, _index, _len);

            return _len;
        }

        /// <summary>
        /// Options follow the braces in parentheses: a u or g right after '(' (u selects code page
        /// 1200, otherwise 936 stays), then a decimal byte count, then a hex fill byte. Each option
        /// is removed once read so the next regex sees the rest. Example: "{AB}(u8,20)" encodes to
        /// 41 00 42 00, padded with 0x20 to 8 bytes.
        /// </summary>
        private int CompileText(string s, byte[] _buffer, int _index) {
            Match _m = Regex.Match(s, "^\\{.+\\}");
            string _text = _m.Value.Substring(1, _m.Length - 2);
            s = s.Remove(0, _text.Length + 2);

            int _len = 0;
            int _codePage = 936;
            byte _fill = 0;

            _m = Regex.Match(s, "^\\([g|u]", RegexOptions.IgnoreCase);
            if(_m.Success) {
                string _v = _m.Value;
                if(_v[1] == 'u' || _v[1] == 'U')
                    _codePage = 1200;
                s = s.Remove(1, 1);
            }

            _m = Regex.Match(s, "\\([\\d]+");
            if(_m.Success) {
                string _digits = _m.Value.Substring(1);
                // Counts of four or more digits become 32.
                if(_digits.Length < 4)
                    _len = Convert.ToInt32(_digits);
                else
                    _len = 32;
                s = s.Remove(1, _digits.Length);
            }

            // A hex run longer than two digits, or none at all, leaves the fill at 0.
            _m = Regex.Match(s, "[A-Fa-f\\d]+");
            if(_m.Success && _m.Value.Length <= 2)
                _fill = (byte)Convert.ToInt32(_m.Value, 16);

            byte[] _bs = Encoding.GetEncoding(_codePage).GetBytes(_text);
            // With no count the encoded length is used; a smaller count truncates the text, since
            // only _len bytes are copied.
            if(_len == 0)
                _len = _bs.Length;

            if(_index + _bs.Length >= _buffer.Length)
                return -1;

            if(_len > _bs.Length) {
                byte[] _padded = new byte[_len];
                Array.Copy(_bs, 0, _padded, 0, _bs.Length);
                for(int i = _bs.Length; i < _len; i++)
                    _padded[i] = _fill;
                _bs = _padded;
            }

            if(_len > _buffer.Length - _index)
                _len = _buffer.Length - _index;

            Array.Copy(_bs, 0, _buffer, _index, _len);
            return _len;
        }

        /// <summary>
        /// Packs the bracketed digits with BcdConverter.GetBCD. The byte count is a 1-3 digit
        /// number after the bracket, or else half the digit count rounded up: "[1234]" takes 2
        /// bytes, "[12345]" 3.
        /// </summary>
        private int CompileBcd(string s, byte[] _buffer, int _index) {
            Match _m = Regex.Match(s, "^\\[\\d+\\]");
            string _digits = _m.Value.Substring(1, _m.Length - 2);
            s = s.Remove(0, _digits.Length + 2);

            int _len = 0;
            _m = Regex.Match(s, "\\d+");
            if(_m.Value.Length > 0 && _m.Value.Length < 4)
                _len = Convert.ToInt32(_m.Value);

            if(_len <= 0) {
                _len = _digits.Length;
                if(_len % 2 == 0)
                    _len /= 2;
                else
                    _len = _len / 2 + 1;
            }

            byte[] _bs = BcdConverter.GetBCD(_digits, _len);
            if(_index + _bs.Length >= _buffer.Length)
                return -1;

            Array.Copy(_bs, 0, _buffer, _index, _len);
            return _len;
        }

        /// <summary>
        /// Checksum names compute over buffer bytes 0.._index, so they must follow the data they
        /// protect. Cases that fill _bs are copied as built; the others set _value and _len and are
        /// written below. An unknown name leaves _len at 0 and adds nothing.
        /// </summary>
        private int CompilePlaceholder(string s, byte[] _buffer, int _index) {
            // CompileRandom compiles only %rnd, so %incr and %decr add no bytes.
            if(s.StartsWith("%rnd") || s.StartsWith("%incr") || s.StartsWith("%decr"))
                return this.CompileRandom(s, _buffer, _index);

            uint _value = 0;
            byte[] _bs = null;
            int _len = 0;
            bool _bcd = false;

            switch(s) {
                case "%bcc%":
                case "%xor%":
                    _value = Bits.GetBcc(_buffer, 0, _index, Bits.BccMode.Xor);
                    _len = 1;
                    break;
                case "%add%":
                    _value = Bits.GetBcc(_buffer, 0, _index, Bits.BccMode.Add);
                    _len = 1;
                    break;
                case "%add16%":
                    _value = Bits.GetBcc(_buffer, 0, _index, Bits.BccMode.Add16);
                    _len = 2;
                    break;
                case "%add32%":
                    _value = Bits.GetBcc(_buffer, 0, _index, Bits.BccMode.Add32);
                    _len = 4;
                    break;
                case "%hadd%":
                    _value = Bits.GetBcc(_buffer, 0, _index, Bits.BccMode.HAdd32);
                    _len = 1;
                    break;
                case "%hadd16%":
                    _value = Bits.GetBcc(_buffer, 0, _index, Bits.BccMode.HAdd32);
                    _len = 2;
                    break;
                case "%hadd32%":
                    _value = Bits.GetBcc(_buffer, 0, _index, Bits.BccMode.HAdd32);
                    _len = 4;
                    break;
                case "%ladd%":
                    _value = Bits.GetBcc(_buffer, 0, _index, Bits.BccMode.LAdd32);
                    _len = 1;
                    break;
                case "%ladd16%":
                    _value = Bits.GetBcc(_buffer, 0, _index, Bits.BccMode.LAdd32);
                    _len = 2;
                    break;
                case "%ladd32%":
                    _value = Bits.GetBcc(_buffer, 0, _index, Bits.BccMode.LAdd32);
                    _len = 4;
                    break;
                case "%hladd%":
                    // Upper byte from the high-mode sum, lower byte from the low byte of the
                    // low-mode sum: 0x12 and 0x345 give 0x1245.
                    uint _high = Bits.GetBcc(_buffer, 0, _index, Bits.BccMode.HAdd32);
                    uint _low = Bits.GetBcc(_buffer, 0, _index, Bits.BccMode.LAdd32);
                    _value = _high << 8;
                    _value += (byte)_low;
                    _len = 2;
                    break;
                // Writes the 8-bit sum as two characters, '0' plus each nibble: 0x3C gives "3<",
                // so nibbles above 9 become ':' to '?', not letters.
                case "%sum1%":
                    _value = Bits.GetAdd32(_buffer, 0, _index);
                    _value %= 256u;
                    _bs = new byte[2];
                    _bs[0] = (byte)(48u + _value / 16u);
                    _bs[1] = (byte)(48u + _value % 16u);
                    _len = 2;
                    break;
                case "%crc8%":
                    _value = Crc.CalcCrc16(_buffer, 0, _index);
                    _value &= 255u;
                    _len = 1;
                    break;
                case "%crc16%":
                    _value = Crc.CalcCrc16(_buffer, 0, _index);
                    _bs = new byte[2];
                    // Low byte first, whatever Endian is set to.
                    _bs[0] = (byte)(_value % 256u);
                    _bs[1] = (byte)(_value / 256u);
                    _len = 2;
                    break;
                case "%crc16r%":
                    _value = Crc.CalcCrc16(_buffer, 0, _index);
                    // High byte first when no reversal is needed; otherwise _bs stays null and the
                    // integer path below runs, which for Big on a little-endian host also puts the
                    // high byte first.
                    if(!this.IsReverse()) {
                        _bs = new byte[2];
                        _bs[0] = (byte)(_value / 256u);
                        _bs[1] = (byte)(_value % 256u);
                    }
                    _len = 2;
                    break;
                case "%crc16u%":
                    _value = Crc.CalcCrc16(_buffer, 0, _index);
                    _bs = new byte[2];
                    // Opposite to the Endian setting: low byte first for Big, high byte first for
                    // Little.
                    if(this.Endian == Endian.Big) {
                        _bs[0] = (byte)(_value % 256u);
                        _bs[1] = (byte)(_value / 256u);
                    } else {
                        _bs[1] = (byte)(_value % 256u);
                        _bs[0] = (byte)(_value / 256u);
                    }
                    _len = 2;
                    break;
                case "%bcd日期%":
                    _bs = new byte[4];
                    // Parsing the decimal text as hex yields packed BCD: hour 23 becomes 0x23,
                    // month 7 becomes 0x07.
                    _bs[0] = byte.Parse((DateTime.Now.Year / 100).ToString(), NumberStyles.HexNumber);
                    _bs[1] = byte.Parse((DateTime.Now.Year % 100).ToString(), NumberStyles.HexNumber);
                    _bs[2] = byte.Parse(DateTime.Now.Month.ToString(), NumberStyles.HexNumber);
                    _bs[3] = byte.Parse(DateTime.Now.Day.ToString(), NumberStyles.HexNumber);
                    _len = 4;
                    break;
                case "%bcd短日期%":
                    _bs = new byte[3];
                    _bs[0] = byte.Parse((DateTime.Now.Year % 100).ToString(), NumberStyles.HexNumber);
                    _bs[1] = byte.Parse(DateTime.Now.Month.ToString(), NumberStyles.HexNumber);
                    _bs[2] = byte.Parse(DateTime.Now.Day.ToString(), NumberStyles.HexNumber);
                    _len = 3;
                    break;
                case "%bcd时间%":
                    _bs = new byte[3];
                    _bs[0] = byte.Parse((DateTime.Now.Hour % 100).ToString(), NumberStyles.HexNumber);
                    _bs[1] = byte.Parse(DateTime.Now.Minute.ToString(), NumberStyles.HexNumber);
                    _bs[2] = byte.Parse(DateTime.Now.Second.ToString(), NumberStyles.HexNumber);
                    _len = 3;
                    break;
                case "%longyear%":
                    _value = (uint)DateTime.Now.Year;
                    _len = 2;
                    break;
                case "%yy%":
                case "%year%":
                case "%年%":
                    _value = (uint)DateTime.Now.Year;
                    _value %= 100u;
                    _len = 1;
                    break;
                case "%bcd年%":
                case "%bcdyy%":
                    _value = (uint)DateTime.Now.Year;
                    _value %= 100u;
                    _len = 1;
                    _bcd = true;
                    break;
                case "%mm%":
                case "%month%":
                case "%月%":
                    _value = (uint)DateTime.Now.Month;
                    _len = 1;
                    break;
                case "%bcd月%":
                case "%bcdmm%":
                case "%bcdmonth%":
                    _value = (uint)DateTime.Now.Month;
                    _len = 1;
                    _bcd = true;
                    break;
                case "%dd%":
                case "%day%":
                case "%日%":
                    _value = (uint)DateTime.Now.Day;
                    _len = 1;
                    break;
                case "%bcd日%":
                case "%bcddd%":
                case "%bcdday%":
                    _value = (uint)DateTime.Now.Day;
                    _len = 1;
                    _bcd = true;
                    break;
                case "%w%":
                case "%week%":
                case "%周%":
                    // DayOfWeek numbering puts Sunday at 0.
                    _value = (uint)DateTime.Now.DayOfWeek;
                    _len = 1;
                    break;
                case "%bcd周%":
                case "%bcdweek%":
                case "%bcdw%":
                    _value = (uint)DateTime.Now.DayOfWeek;
                    _len = 1;
                    _bcd = true;
                    break;
                case "%h%":
                case "%hh%":
                case "%hour%":
                case "%时%":
                    _value = (uint)DateTime.Now.Hour;
                    _len = 1;
                    break;
                case "%bcd时%":
                case "%bcdhh%":
                case "%bcdh%":
                case "%bcdhour%":
                    _value = (uint)DateTime.Now.Hour;
                    _len = 1;
                    _bcd = true;
                    break;
                case "%mi%":
                case "%minute%":
                case "%分%":
                    _value = (uint)DateTime.Now.Minute;
                    _len = 1;
                    break;
                case "%bcd分%":
                case "%bcdmi%":
                case "%bcdminute%":
                    _value = (uint)DateTime.Now.Minute;
                    _len = 1;
                    _bcd = true;
                    break;
                case "%bcd秒%":
                case "%bcdss%":
                case "%bcds%":
                    _value = (uint)DateTime.Now.Second;
                    _len = 1;
                    _bcd = true;
                    break;
                case "%s%":
                case "%ss%":
                case "%second%":
                case "%秒%":
                    _value = (uint)DateTime.Now.Second;
                    _len = 1;
                    break;
                case "%fff%":
                case "%毫秒%":
                case "%ms%":
                    _value = (uint)DateTime.Now.Millisecond;
                    _len = 2;
                    break;
                case "%bcdfff%":
                case "%bcd毫秒%":
                case "%bcdms%":
                    _value = (uint)DateTime.Now.Millisecond;
                    _len = 2;
                    _bcd = true;
                    break;
            }

            if(_len == 0)
                return 0;

            if(_index + _len >= _buffer.Length)
                return -1;

            if(_bs != null) {
                Array.Copy(_bs, 0, _buffer, _index, _len);
                return _len;
            }

            // BCD values pass their decimal text to BcdConverter. Others take the 4-byte uint,
            // reversed if needed, and keep the first _len bytes for Little or the last _len for
            // Big, i.e. the low-order bytes.
            if(_bcd) {
                _bs = BcdConverter.GetBCD(_value.ToString(), _len);
                Array.Copy(_bs, 0, _buffer, _index, _len);
            } else {
                _bs = BitConverter.GetBytes(_value);
                if(m_reverse)
                    Array.Reverse(_bs);
                if(m_endian == Endian.Little)
                    Array.Copy(_bs, 0, _buffer, _index, _len);
                else
                    Array.Copy(_bs, _bs.Length - _len, _buffer, _index, _len);
            }
            return _len;
        }

        /// <summary>
        /// Splits on runs of '(', ')', '|' and ',': "%rnd(1,100,2)%" gives "%rnd", "1", "100", "2",
        /// "%". Anything not ending as five parts headed by "%rnd" yields 0 bytes. Kind f, d or t
        /// picks a float, double or two-byte form; anything else is an integer byte count.
        /// </summary>
        private int CompileRandom(string s, byte[] _buffer, int _index) {
            string[] _parts = Regex.Split(s, "[\\(|\\)\\(|\\)|,]+");
            // Separators merge, so "%rnd(1,5,)%" and "%rnd(1,5)%" both split into four parts; the
            // missing kind is the empty one.
            if(_parts != null && _parts.Length == 4 && _parts[3] == "%")
                _parts = new string[] { _parts[0], _parts[1], _parts[2], "", _parts[3] };
            if(_parts == null || _parts.Length != 5)
                return 0;

            if(_parts[0] != "%rnd")
                return 0;

            if(_parts[3] == "f")
                return this.CompileRandomFloat(_parts, _buffer, _index);
            if(_parts[3] == "d")
                return this.CompileRandomDouble(_parts, _buffer, _index);
            if(_parts[3] == "t")
                return this.CompileRandomTinyDec(_parts, _buffer, _index);
            return this.CompileRandomInt(_parts, _buffer, _index);
        }

        /// <summary>
        /// Writes _len of the random Int32's 4 bytes in the configured order; an empty, '*' or '?'
        /// kind sizes it from the maximum, so max 300 gives 2 bytes. Unparsable numbers, a count
        /// above 4 or a write past the buffer throw and yield 0, so the token is skipped, not
        /// fatal.
        /// </summary>
        private int CompileRandomInt(string[] _parts, byte[] _buffer, int _index) {
            try {
                int _min = Convert.ToInt32(_parts[1]);
                int _max = Convert.ToInt32(_parts[2]);
                byte[] _bs = BitConverter.GetBytes(RandomAssist.GetInt32(_min, _max));
                int _len;
                if(string.IsNullOrEmpty(_parts[3]) || _parts[3] == "*" || _parts[3] == "?")
                    _len = this.GetByteLength(_max);
                else
                    _len = Convert.ToInt32(_parts[3]);

                if(m_reverse)
                    Array.Reverse(_bs);

                if(this.Endian == Endian.Little)
                    Buffer.BlockCopy(_bs, 0, _buffer, _index, _len);
                else
                    Buffer.BlockCopy(_bs, 4 - _len, _buffer, _index, _len);

                return _len;
            } catch {
                return 0;
            }
        }

        /// <summary>
        /// Bounds parse as integers, so "1.5" fails and yields 0. The 4-byte single is written in
        /// host order, without Endian or UseIEEE handling.
        /// </summary>
        private int CompileRandomFloat(string[] _parts, byte[] _buffer, int _index) {
            try {
                float _min = Convert.ToInt32(_parts[1]);
                float _max = Convert.ToInt32(_parts[2]);
                byte[] _bs = BitConverter.GetBytes(Convert.ToSingle(RandomAssist.GetDouble(_min, _max)));
                Buffer.BlockCopy(_bs, 0, _buffer, _index, 4);
                return 4;
            } catch {
                return 0;
            }
        }

        private int CompileRandomDouble(string[] _parts, byte[] _buffer, int _index) {
            try {
                double _min = Convert.ToInt32(_parts[1]);
                double _max = Convert.ToInt32(_parts[2]);
                byte[] _bs = BitConverter.GetBytes(RandomAssist.GetDouble(_min, _max));
                Buffer.BlockCopy(_bs, 0, _buffer, _index, 8);
                return 8;
            } catch {
                return 0;
            }
        }

        /// <summary>
        /// Writes two bytes: a whole part from the bounds, each cut to its low 8 bits (300 becomes
        /// 44), then a fraction from GetInt32(0, 99).
        /// </summary>
        private int CompileRandomTinyDec(string[] _parts, byte[] _buffer, int _index) {
            try {
                int _min = Convert.ToInt32(_parts[1]) & 255;
                int _max = Convert.ToInt32(_parts[2]) & 255;
                int _whole = RandomAssist.GetInt32(_min, _max);
                int _fraction = RandomAssist.GetInt32(0, 99);
                _buffer[_index] = (byte)_whole;
                _buffer[_index + 1] = (byte)_fraction;
                return 2;
            } catch {
                return 0;
            }
        }

        /// <summary>
        /// 0..255 take 1 byte, so a negative value never gets 1; -1 and 300 take 2, 70000 takes 4,
        /// values beyond the uint range or below Int32.MinValue take 8.
        /// </summary>
        private int GetByteLength(long _value) {
            if(_value >= 0L && _value <= 255L)
                return 1;

            if(_value < 0L) {
                if(_value >= -32768L)
                    return 2;
                if(_value >= -2147483648L)
                    return 4;
                return 8;
            }

            if(_value <= 65535L)
                return 2;
            if(_value <= 4294967295L)
                return 4;
            return 8;
        }
    }
}
