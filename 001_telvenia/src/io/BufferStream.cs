/*
 * Typed binary reading and writing over the fixed-capacity byte buffer held by BaseStream, used to
 * build and parse framed messages. Writers check room with IsWritable and append through
 * WriteProtected or WriteByte. Readers check IsReadable, decode from BaseBuffer at Position and
 * then advance Position. Integer values follow the Endian setting; floats, decimals, BCD fields
 * and CRC bytes each have their own fixed layout. Checksum writers cover every byte from 0 to
 * Count, so they must run after the frame body is complete, and Check recomputes the same values
 * over a chosen range. Failures are silent: nothing is written, or a default value comes back.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.ComponentModel;
using System.Security.Cryptography;

using telvenia.util;
using telvenia.security;

namespace telvenia.io
{
    /// <summary>
    /// 使用预 Buffer，利于发送和接收用的。
    /// 
    /// WriteRandom
    /// 
    /// 
    ///
    /// ReadBCD
    /// ReadBCDDate
    /// ReadBCDTime
    /// ReadBCDDateTime
    ///
    /// **发送输出
    /// WriteBCD
    ///
    /// WriteBcdDateTime
    /// WriteBcdDate
    /// WriteBcdTime
    /// 
    /// </summary>
    [Serializable()]
    public class BufferStream : BaseStream
    {
        /// <summary>
        /// 4K 大小的 buffer，大部分缓冲区应该够用。
        /// </summary>
        public BufferStream()
            : base(4096)
        { }

        public BufferStream(int _capacity)
            : base(_capacity)
        { }

        public BufferStream(byte[] _data)
            : base(_data, -1, true)
        { }

        public BufferStream(byte[] _data, int _count)
            : base(_data, _count, true)
        { }

        public BufferStream(byte[] _data, int _count, bool _writable)
            : base(_data, _count, _writable)
        { }

        #region 加载

        /// <summary>
        /// 从流中读取出内容，填充到 buffer，读完为止
        /// </summary>
        /// <param name="_stream"></param>
        public void Load(Stream _stream)
        {
            // A null or unreadable stream leaves the buffer untouched, and nothing is reported
            // back to the caller.
            if (_stream == null)
                return;
            if (!_stream.CanRead)
                return;

            // The copy size is the smaller of the room left after Position and the whole stream
            // length. With capacity 4096, Position 100 and a 500-byte stream, 500 bytes are
            // copied; with a 5000-byte stream, 3996 are copied.
            int bufferfree = this.Capacity - this.Position;
            if (bufferfree > _stream.Length)
                bufferfree = (int)_stream.Length;
            // The source is rewound to its start, so the load always begins at byte 0 whatever its
            // current position. Reading Length and setting Position both need a seekable stream.
            _stream.Position = 0;
            _stream.Read(this.BaseBuffer, this.Position, bufferfree);
            // The newly held bytes are recorded with AddVirtualBytes, using the size worked out
            // above.
            this.AddVirtualBytes(bufferfree);
        }

        public void Load(Stream _stream, int _position)
        {
            if (_stream == null)
                return;
            if (!_stream.CanRead)
                return;
            // An offset outside 0..Length-1 loads nothing. This also covers an empty stream, where
            // no offset is valid.
            if (_position < 0 || _position >= _stream.Length)
                return;

            // This is the same clamp as the whole-stream form, but measured from the offset.
            // Position 0, capacity 4096, a 1000-byte stream and offset 800 give 200 bytes.
            int bufferfree = this.Capacity - this.Position;
            if (bufferfree > _stream.Length - _position)
                bufferfree = (int)(_stream.Length - _position);
            _stream.Position = _position;
            _stream.Read(this.BaseBuffer, this.Position, bufferfree);
            this.AddVirtualBytes(bufferfree);
        }

        public void Load(Stream _stream, int _position, int _count)
        {
            if (_stream == null)
                return;
            // A zero or negative count loads nothing. Otherwise _count becomes a third upper bound
            // on the copy.
            if (_count <= 0)
                return;
            if (!_stream.CanRead)
                return;
            if (_position < 0 || _position >= _stream.Length)
                return;

            int bufferfree = this.Capacity - this.Position;
            if (bufferfree > _stream.Length - _position)
                bufferfree = (int)(_stream.Length - _position);
            // For example, 4096 bytes free, a 1000-byte stream, offset 800 and count 50 give
            // min(4096, 200, 50) = 50 bytes.
            if (bufferfree > _count)
                bufferfree = _count;
            _stream.Position = _position;
            _stream.Read(this.BaseBuffer, this.Position, bufferfree);
            this.AddVirtualBytes(bufferfree);
        }

        #endregion //加载

        #region 写入

        /// <summary>
        /// 用随即数据填充内容，仅用于发送输出
        /// </summary>
        /// <param name="_count"></param>
        public void WriteRandom(int _count)
        {
            // A zero or negative count writes nothing, and so does too little room for all _count
            // bytes.
            if (_count <= 0)
                return;
            if (!IsWritable(_count))
                return;

            byte[] buff = new byte[_count];
            // A cryptographic generator is created and disposed on each call. Its bytes are then
            // appended with one WriteProtected call.
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(buff);
            }
            WriteProtected(buff);
            buff = null;
        }

        /// <summary>
        /// 写入 True 或 False，占用1个字节
        /// </summary>
        /// <param name="_value"></param>
        public void Write(bool _value)
        {
            // True is stored as 1 and false as 0. ReadBoolean accepts any nonzero byte as true.
            if (_value)
                this.WriteByte(1);
            else
                this.WriteByte(0);
        }

        /// <summary>
        /// 写入1个字节的数据。
        /// </summary>
        /// <param name="_value"></param>
        public void Write(byte _value)
        {
            // This goes straight to WriteByte, without the IsWritable check that the wider writers
            // make first.
            this.WriteByte(_value);
        }

        /// <summary>
        /// 写入有符号的2个字节整数
        /// </summary>
        /// <param name="_value"></param>
        public void Write(Int16 _value)
        {
            // Each fixed-width integer writer follows the same shape: check room, take
            // BitConverter's bytes, reverse them when needed, then copy them in. Too little room
            // means the method returns with nothing written.
            if (!IsWritable(2))
                return;
            // BitConverter gives the bytes in the machine's order. For example, 0x1234 on a
            // little-endian machine is 34 12.
            byte[] buff = BitConverter.GetBytes(_value);
            // Reversing only when Endian and SystemEndian differ makes the stored order follow
            // Endian. So 0x1234 becomes 12 34 under a big-endian Endian, and the readers undo this
            // the same way.
            if (this.Endian != SystemEndian)
                Array.Reverse(buff);
            WriteProtected(buff, 0, 2);
            buff = null;
        }

        /// <summary>
        /// 写入无符号的2个字节整数
        /// </summary>
        /// <param name="_value"></param>
        public void Write(UInt16 _value)
        {
            // This has the same layout as the Int16 writer. WriteAdd16, WriteHAdd16, WriteLAdd16,
            // WriteHLAdd16 and WriteSmallString's length prefix all pass through here, so their
            // bytes follow Endian too.
            if (!IsWritable(2))
                return;
            byte[] buff = BitConverter.GetBytes(_value);
            if (this.Endian != SystemEndian)
                Array.Reverse(buff);
            WriteProtected(buff, 0, 2);
            buff = null;
        }

        /// <summary>
        /// 写入4个字节的有符号整数
        /// </summary>
        /// <param name="_value"></param>
        public void Write(Int32 _value)
        {
            // Four bytes, same order rule. For example, 1 under a big-endian Endian is stored as
            // 00 00 00 01, and under the machine's little-endian order as 01 00 00 00.
            if (!IsWritable(4))
                return;
            byte[] buff = BitConverter.GetBytes(_value);
            if (this.Endian != SystemEndian)
                Array.Reverse(buff);
            WriteProtected(buff, 0, 4);
            buff = null;
        }

        /// <summary>
        /// 写入4个字节的无符号整数
        /// </summary>
        /// <param name="_value"></param>
        public void Write(UInt32 _value)
        {
            // This is the unsigned four-byte form. WriteHLAdd32 writes both of its halves through
            // this method, so the checksum bytes follow Endian as well.
            if (!IsWritable(4))
                return;
            byte[] buff = BitConverter.GetBytes(_value);
            if (this.Endian != SystemEndian)
                Array.Reverse(buff);
            WriteProtected(buff, 0, 4);
            buff = null;
        }

        /// <summary>
        /// 写入8个字节的有符号整数
        /// </summary>
        /// <param name="_value"></param>
        public void Write(Int64 _value)
        {
            // Eight bytes, same order rule. Write(DateTime) stores its binary form through this
            // writer.
            if (!IsWritable(8))
                return;
            byte[] buff = BitConverter.GetBytes(_value);
            if (this.Endian != SystemEndian)
                Array.Reverse(buff);
            WriteProtected(buff, 0, 8);
            buff = null;
        }

        /// <summary>
        /// 写入8个字节的无符号整数
        /// </summary>
        /// <param name="_value"></param>
        public void Write(UInt64 _value)
        {
            // This is the unsigned eight-byte form. Values above Int64.MaxValue keep their full
            // bit pattern, and ReadUInt64 returns them unchanged.
            if (!IsWritable(8))
                return;
            byte[] buff = BitConverter.GetBytes(_value);
            if (this.Endian != SystemEndian)
                Array.Reverse(buff);
            WriteProtected(buff, 0, 8);
            buff = null;
        }

        /// <summary>
        /// 写入4个字节的浮点数，采用 IEEE 格式
        /// </summary>
        /// <param name="_value"></param>
        public void Write(Single _value)
        {
            // This delegates with _isIEEE set to true, so the float's bytes go out in machine
            // order.
            Write(_value, true);
        }

        /// <summary>
        /// 写入4个字节的浮点数，采用 IEEE 格式
        /// </summary>
        /// <param name="_value"></param>
        public void Write(Single _value, bool _isIEEE)
        {
            if (!IsWritable(4))
                return;
            byte[] buff = BitConverter.GetBytes(_value);
            // Unlike the integer writers, the float writers ignore Endian. The bytes stay in
            // machine order when _isIEEE is true and are fully reversed when it is false, which
            // matches ReadSingle(bool).
            if (!_isIEEE)
                Array.Reverse(buff);
            WriteProtected(buff, 0, 4);
            buff = null;
        }

        /// <summary>
        /// 写入8个字节的浮点数，采用 IEEE 格式
        /// </summary>
        /// <param name="_value"></param>
        public void Write(Double _value, bool _isIEEE)
        {
            // Same rule as the Single writer, over eight bytes. ReadDouble(bool) reverses on the
            // same flag, so writer and reader must be given the same value.
            if (!IsWritable(8))
                return;
            byte[] buff = BitConverter.GetBytes(_value);
            if (!_isIEEE)
                Array.Reverse(buff);
            WriteProtected(buff, 0, 8);
            buff = null;
        }

        /// <summary>
        /// 写入16个字节
        /// </summary>
        /// <param name="_value"></param>
        public void Write(decimal _value)
        {
            // The sixteen bytes from Bits.GetBytes are written as given, with no Endian handling.
            // ReadDecimal turns them back through Bits.GetDecimal.
            if (!IsWritable(16))
                return;
            byte[] buff = Bits.GetBytes(_value);
            WriteProtected(buff, 0, 16);
            buff = null;
        }

        /// <summary>
        /// 写入2个字节
        /// </summary>
        /// <param name="_value"></param>
        public void WriteTinyDecimal(decimal _value)
        {
            // Room for both bytes is checked up front, and then each byte goes through WriteByte.
            if (!IsWritable(2))
                return;

            // The integer part goes into one byte and the first two fractional digits into a
            // second, both truncated. For 12.345 this gives 12, then 0.345 × 100 = 34.5 truncated
            // to 34, and ReadTinyDecimal returns 12.34.
            int intPart = (int)(decimal.Truncate(_value));   //整数部分
            // A value round-trips only when its integer part lies within 0..255 and it is not
            // negative. Outside that range the byte cast does not preserve it.
            this.WriteByte((byte)intPart);

            _value -= decimal.Truncate(_value);         //小数部分
            _value *= (decimal)100;
            intPart = (int)(decimal.Truncate(_value));
            this.WriteByte((byte)intPart);
        }

        /// <summary>
        /// 写入3个字节
        /// </summary>
        /// <param name="_value"></param>
        public void WriteSmallDecimal(decimal _value)
        {
            // Room for all three bytes is checked before the two-byte integer part and the
            // one-byte fraction are written.
            if (!IsWritable(3))
                return;

            int intPart = (int)(decimal.Truncate(_value));   //整数部分
            // The integer part goes through Write(UInt16), so its order follows Endian. Under
            // big-endian, 1234.56 gives 04 D2 followed by 0.56 × 100 = 56.
            this.Write((UInt16)intPart);

            _value -= decimal.Truncate(_value);         //小数部分
            _value *= (decimal)100;
            intPart = (int)(decimal.Truncate(_value));
            this.WriteByte((byte)intPart);
        }

        /// <summary>
        /// 写入8个字节的时间值
        /// </summary>
        /// <param name="_value"></param>
        public void Write(DateTime _value)
        {
            // ToBinary packs the ticks and the DateTimeKind into one Int64, so ReadDateTime
            // restores the Kind as well as the instant. The Int64 writer repeats this room check.
            if (!IsWritable(8))
                return;
            this.Write(_value.ToBinary());
        }

        /// <summary>
        /// 写入一个为 Unicode 编码的字符
        /// </summary>
        /// <param name="_value"></param>
        public void Write(char _value)
        {
            // The char's UTF-16 code unit goes out as two bytes in stream order, and ReadChar
            // reads it back in the same order.
            this.Write((Int16)_value);
        }

        /// <summary>
        /// 写入一个最大长度为255的字符串，以 GB18030 方式编码。
        /// 先写入1个字节的字符串长度，后面再加字符串内容。
        /// 空字符串，仅占用1个字节的 0，如果不足255字符，则不补充0，基本上不推荐使用。
        /// </summary>
        /// <param name="_value"></param>
        public void WriteTinyString(String _value)
        {
            int strlen;
            byte[] buff;
            // Null and empty text are treated alike: only a single zero length byte is written.
            if (!string.IsNullOrEmpty(_value))
            {
                // GB18030 bytes are counted, not characters. A text longer than 255 bytes is cut
                // to its first 255 bytes, and the prefix then says 255.
                buff = StringHelper.GB18030.GetBytes(_value);
                strlen = buff != null ? buff.Length : 0;
                if (strlen > 255)
                    strlen = 255;
            }
            else
            {
                buff = null;
                strlen = 0;
            }
            // Room is checked for the prefix and body together, so either both are written or
            // nothing is.
            if (!IsWritable(strlen + 1))
                return;
            /*写入字符串的长度*/
            this.Write((byte)strlen);
            // A zero length writes only the prefix, so buff, which is null in that case, is never
            // touched.
            if (strlen > 0)
            {
                WriteProtected(buff, 0, strlen);
            }
            buff = null;
        }

        /// <summary>
        /// 写入一个最大长度为65535的字符串，以 GB18030 方式编码。
        /// 先写入2个字节的字符串长度，后面再加字符串内容。
        /// 如果不足65535个字符长度，则不补充0，基本上不推荐使用。
        /// </summary>
        /// <param name="_value"></param>
        public void WriteSmallString(String _value)
        {
            int strlen;
            byte[] buff;
            // This uses the same scheme as WriteTinyString, with a two-byte prefix. A 70000-byte
            // encoded text is cut to 65535 bytes.
            if (!string.IsNullOrEmpty(_value))
            {
                buff = StringHelper.GB18030.GetBytes(_value);
                strlen = buff != null ? buff.Length : 0;
                if (strlen > 65535)
                    strlen = 65535;
            }
            else
            {
                buff = null;
                strlen = 0;
            }
            // Prefix and body must fit together. For example, a 10-byte text needs 12 free bytes,
            // or nothing is written.
            if (!IsWritable(strlen + 2))
                return;
            /*写入字符串的长度*/
            this.Write((UInt16)strlen);
            if (strlen > 0)
            {
                WriteProtected(buff, 0, strlen);
            }
            buff = null;
        }

        /// <summary>
        /// 写入一个长度不定的字符串，最大长度为 2147483647，以 GB18030 方式编码。
        /// 先写入4个字节的字符串长度，后面再加字符串内容
        /// </summary>
        /// <param name="_value"></param>
        public void WriteBigString(String _value)
        {
            int strlen;
            // Unlike the tiny and small forms, this uses the inherited Encoding member for both
            // the byte count and the bytes. ReadBigString and ReadString decode with that same
            // member.
            if (string.IsNullOrEmpty(_value))
            {
                strlen = 0;
            }
            else
            {
                strlen = Encoding.GetByteCount(_value);
            }
            // The four-byte prefix goes through Write(Int32), so it follows Endian. An empty text
            // needs exactly 4 bytes of room.
            if (!IsWritable(strlen + 4))
                return;
            /*写入字符串的长度*/
            this.Write(strlen);
            /*写入实际的字符串*/
            byte[] buff = Encoding.GetBytes(_value ?? string.Empty);
            // For null or empty text the array is empty and zero bytes are copied, leaving just
            // the 00 00 00 00 prefix.
            WriteProtected(buff, 0, strlen);
            buff = null;
        }

        /// <summary>
        /// 写入一个长度不定的字符串，最大长度为 2147483647
        /// 先写入4个字节的字符串长度，后面再加字符串内容
        /// </summary>
        /// <param name="_value"></param>
        public void Write(String _value)
        {
            int strlen;
            // The layout is the same as WriteBigString: an Endian-ordered Int32 byte count, then
            // the bytes from the inherited Encoding. ReadString is the matching reader.
            if (string.IsNullOrEmpty(_value))
            {
                strlen = 0;
            }
            else
            {
                strlen = Encoding.GetByteCount(_value);
            }
            if (!IsWritable(strlen + 4))
                return;

            /*写入字符串的长度*/
            this.Write(strlen);
            /*写入实际的字符串*/
            byte[] buff = Encoding.GetBytes(_value ?? string.Empty);
            WriteProtected(buff, 0, strlen);
            buff = null;
        }

        /// <summary>
        /// 写入一个定长的字符串，写入定长的字节，末尾补0
        /// </summary>
        /// <param name="_s"></param>
        /// <param name="_codepage"></param>
        /// <param name="_length"></param>
        public void WriteFixedString(String _s, CodePage _codepage, int _length)
        {
            // The field is padded with zero bytes, which ReadFixedString later treats as the end
            // of the text.
            WriteFixedString(_s, _codepage, _length, 0x00);
        }
        public void WriteFixedString(String _s, CodePage _codepage, int _length, byte _paddvalue)
        {
            // The CodePage enum value is used directly as the code page number for
            // Encoding.GetEncoding.
            WriteFixedString(_s, System.Text.Encoding.GetEncoding((Int32)_codepage), _length, _paddvalue);
        }
        public void WriteFixedString(String _s, Encoding _charEncoding, int _length, byte _paddvalue)
        {
            // Nothing is written only when the text is empty and the length is zero or less.
            if (string.IsNullOrEmpty(_s) && _length <= 0)
                return;

            byte[] buff;
            if (!string.IsNullOrEmpty(_s))
            {
                byte[] source = _charEncoding.GetBytes(_s);
                // When the encoded bytes already fill exactly _length, they are written as they
                // are.
                if (_length > 0 && source.Length == _length)
                {
                    buff = source;
                }
                else
                {
                    // Otherwise a _length array is built. A longer text is cut to _length bytes,
                    // and a shorter one is copied in front of padding. For example, "AB" in a
                    // single-byte code page with length 5 and pad 0x20 gives 41 42 20 20 20.
                    buff = new byte[_length];
                    int copylength = buff.Length;
                    if (copylength > source.Length)
                    {
                        copylength = source.Length;
                        // A new array starts as zeros, so a fill is needed only for a nonzero pad.
                        // Bits.Fill is given source.Length as its start index, which is just past
                        // the copied text.
                        if (_paddvalue != 0x00)
                        {
                            Bits.Fill(buff, source.Length, _paddvalue);
                        }
                    }
                    Array.Copy(source, 0, buff, 0, copylength);
                }
                source = null;
            }
            else
            {
                // Empty text gives a block of pad bytes that is the full _length long.
                buff = new byte[_length];
                if (_paddvalue != 0x00)
                {
                    Bits.Fill(buff, 0, _paddvalue);
                }
            }
            // The finished block of exactly _length bytes, or the encoded text when it already had
            // that size, is written in one call.
            this.Write(buff);
            buff = null;
        }

        /// <summary>
        /// WriteBCD 作为发送的数据输出使用，对输入的字符串进行截取或追加，并转换为二进制存储.
        /// </summary>
        /// <param name="_value"></param>
        /// <param name="_length"></param>
        public void WriteBCD(String _value, int _length)
        {
            // Any shaping of the text to _length takes place inside BcdConverter.GetBCD. The
            // resulting bytes are written as they come.
            this.Write(BcdConverter.GetBCD(_value, _length));
        }

        /// <summary>
        /// 写入日期时间值（支持短格式 YYMMDDhhmmss 和 长格式 YYYYMMDDhhmmss）
        /// </summary>
        /// <param name="_value"></param>
        /// <param name="_longYear"></param>
        /// <param name="_containsDayOfWeek"></param>
        public void WriteBcdDateTime(DateTime _value, bool _longYear, bool _containsDayOfWeek)
        {
            // The two flags must match the ones later passed to ReadBCDDateTime, which works out
            // its byte count from them.
            this.Write(BcdConverter.GetBCD(_value, _longYear, _containsDayOfWeek));
        }

        /// <summary>
        /// 写入日期值（支持短格式 YYMMDD 和 长格式 YYYYMMDD）
        /// </summary>
        /// <param name="_value"></param>
        /// <param name="_longYear"></param>
        public void WriteBcdDate(DateTime _value, bool _longYear)
        {
            // BCD holds two digits per byte. So yyMMdd is six digits in three bytes, and yyyyMMdd
            // is eight digits in four, the sizes ReadBCDDate expects.
            string fmt = "yyMMdd";
            if (_longYear)
            {
                fmt = "yyyyMMdd";
            }
            this.Write(BcdConverter.GetBCD(_value, fmt));
        }

        /// <summary>
        /// 写入时间值（支持 hhmmss）
        /// </summary>
        /// <param name="_value"></param>
        public void WriteBcdTime(DateTime _value)
        {
            // HHmmss uses the 24-hour hour and gives three bytes, which ReadBCDTime reads back.
            this.Write(BcdConverter.GetBCD(_value, "HHmmss"));
        }
        #endregion //写入

        #region 读取

        /// <summary>
        /// ReadBCD 作为接受数据使用，根据条件对指定的数据截取、并转换为字符串。
        /// ReadBCD 与 WriteBCD 要相对应，否则可能会出现不想要的结果。
        /// </summary>
        /// <param name="_length"></param>
        public string ReadBCD(int _length)
        {
            // ReadBytes returns null for a zero or negative length, or when too few bytes remain.
            // That comes back as an empty string with Position unchanged.
            byte[] bcd = this.ReadBytes(_length);
            if (bcd == null)
                return string.Empty;

            return BcdConverter.FromBCD(bcd, 0, bcd.Length, false);
        }

        public String ReadBCD(int _length, bool _trimLeft)
        {
            // This is the same as the one-argument form, but passes _trimLeft on to
            // BcdConverter.FromBCD.
            byte[] bcd = this.ReadBytes(_length);
            if (bcd == null)
                return string.Empty;

            return BcdConverter.FromBCD(bcd, 0, bcd.Length, _trimLeft);
        }

        /// <summary>
        /// 读取长度为3或4字节的日期值（支持短格式 YYMMDD 和 长格式 YYYYMMDD）
        /// </summary>
        /// <param name="_longYear"></param>
        public DateTime ReadBCDDate(bool _longYear)
        {
            // Three bytes are read for yyMMdd, and four when the year has four digits. On a short
            // buffer, DateTime.MinValue is returned and nothing is consumed.
            int len = 3;
            if (_longYear)
                len += 1;
            byte[] bcd = this.ReadBytes(len);
            if (bcd == null)
                return DateTime.MinValue;

            return BcdConverter.ToDate(bcd, 0, _longYear);
        }

        /// <summary>
        /// 读取长度为3字节的时间值（支持 hhmmss）
        /// </summary>
        public DateTime ReadBCDTime()
        {
            // Three bytes are read for HHmmss. A short buffer gives DateTime.MinValue with
            // Position unchanged.
            int len = 3;
            byte[] bcd = this.ReadBytes(len);
            if (bcd == null)
                return DateTime.MinValue;

            return BcdConverter.ToTime(bcd, 0);
        }
        
        /// <summary>
        /// 读取长度为6至8字节的日期时间值（支持短格式 YYMMDDhhmmss 或 YYMMDDhhmmssww 和 长格式 YYYYMMDDhhmmss 或 YYYYMMDDhhmmssww）
        /// </summary>
        /// <param name="_longYear"></param>
        /// <param name="_containsDayOfWeek"></param>
        public DateTime ReadBCDDateTime(bool _longYear, bool _containsDayOfWeek)
        {
            // Six bytes hold the twelve digits of yyMMddHHmmss, plus one byte for the century
            // digits and one for the weekday. So a long year with a weekday reads 8 bytes.
            int len = 6;
            if (_longYear)
                len += 1;
            if (_containsDayOfWeek)
                len += 1;
            byte[] bcd = this.ReadBytes(len);
            if (bcd == null)
                return DateTime.MinValue;

            return BcdConverter.ToDateTime(bcd, 0, _longYear, _containsDayOfWeek);
        }
        #endregion //读取

        #region 数据校验、运算以及读写方法
        #region 写入运算的方法
        /// <summary>
        /// 写入数据校验信息，目前可支持如下几种方式：
        /// Xor, Add, Add16, Add32, HAdd, HAdd16, HAdd32, LAdd, LAdd16, LAdd32,
        /// HLAdd, HLAdd16, HLAdd32, SUM1, CRC8, CRC16, CRC16R 共17种方式。
        /// </summary>
        /// <param name="_mode"></param>
        public virtual void WriteBCC(Bits.BccMode _mode)
        {
            // This appends the checksum of every byte in BaseBuffer from 0 to Count, so call it
            // only after the frame body is complete; bytes written afterwards are not covered. A
            // mode with no case here writes nothing.
            switch (_mode)
            {
                case Bits.BccMode.Xor:
                    this.WriteXor();
                    break;
                case Bits.BccMode.Add:
                    this.WriteAdd();
                    break;
                case Bits.BccMode.Add16:
                    this.WriteAdd16();
                    break;
                case Bits.BccMode.Add32:
                    this.WriteAdd32();
                    break;
                case Bits.BccMode.HAdd:
                    this.WriteHAdd();
                    break;
                case Bits.BccMode.HAdd16:
                    this.WriteHAdd16();
                    break;
                case Bits.BccMode.HAdd32:
                    this.WriteHAdd32();
                    break;
                case Bits.BccMode.LAdd:
                    this.WriteLAdd();
                    break;
                case Bits.BccMode.LAdd16:
                    this.WriteLAdd16();
                    break;
                case Bits.BccMode.LAdd32:
                    this.WriteLAdd32();
                    break;
                case Bits.BccMode.HLAdd:
                    this.WriteHLAdd();
                    break;
                case Bits.BccMode.HLAdd16:
                    this.WriteHLAdd16();
                    break;
                case Bits.BccMode.HLAdd32:
                    this.WriteHLAdd32();
                    break;
                case Bits.BccMode.SUM1:
                    this.WriteSum1();
                    break;
                case Bits.BccMode.CRC8:
                    this.WriteCrc8();
                    break;
                case Bits.BccMode.CRC16:
                    this.WriteCrc16(false);
                    break;
                case Bits.BccMode.CRC16R:
                    this.WriteCrc16(true);
                    break;
            }
        }
        /// <summary>
        /// 1byte
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
        protected void WriteXor()
        {
            // The Bits.GetXor result over bytes 0..Count is cut to its low byte and written
            // through WriteByte.
            this.Write((byte)Bits.GetXor(this.BaseBuffer, 0, this.Count));
        }

        /// <summary>
        /// 1byte
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
        protected void WriteAdd()
        {
            // The Bits.GetAdd32 result over the whole buffer is written, keeping only its low
            // byte.
            this.Write((byte)Bits.GetAdd32(this.BaseBuffer, 0, this.Count));
        }

        /// <summary>
        /// 2byte
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
        protected void WriteAdd16()
        {
            // This keeps the low 16 bits of the same sum and writes them through Write(UInt16), so
            // the byte order follows Endian.
            this.Write((UInt16)Bits.GetAdd32(this.BaseBuffer, 0, this.Count));
        }

        /// <summary>
        /// 4byte
        /// </summary>
        protected void WriteAdd32()
        {
            // The full GetAdd32 result is written, with no narrowing.
            this.Write(Bits.GetAdd32(this.BaseBuffer, 0, this.Count));
        }

        /// <summary>
        /// 2byte
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
        protected void WriteHLAdd()
        {
            // Two one-byte values are written, the GetHAdd32 result first and the GetLAdd32 result
            // second. CheckHLAdd compares them at _bccIndex and _bccIndex+1 in that order.
            byte HAdd = (byte)Bits.GetHAdd32(this.BaseBuffer, 0, this.Count);
            byte LAdd = (byte)Bits.GetLAdd32(this.BaseBuffer, 0, this.Count);
            this.Write(HAdd);
            this.Write(LAdd);
        }

        /// <summary>
        /// 4byte
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
        protected void WriteHLAdd16()
        {
            // Two 16-bit values are written, each in Endian order, four bytes in all. CheckHLAdd16
            // orders each half on its own in the same way.
            UInt16 HAdd = (UInt16)Bits.GetHAdd32(this.BaseBuffer, 0, this.Count);
            UInt16 LAdd = (UInt16)Bits.GetLAdd32(this.BaseBuffer, 0, this.Count);
            this.Write(HAdd);
            this.Write(LAdd);
        }

        /// <summary>
        /// 8byte
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
        protected void WriteHLAdd32()
        {
            // Eight bytes are written: the two UInt32 values in H then L order, each in Endian
            // order.
            UInt32 HAdd = Bits.GetHAdd32(this.BaseBuffer, 0, this.Count);
            UInt32 LAdd = Bits.GetLAdd32(this.BaseBuffer, 0, this.Count);
            this.Write(HAdd);
            this.Write(LAdd);
        }
        /// <summary>
        /// 1byte
        /// </summary>
        protected void WriteHAdd()
        {
            // The low byte of GetHAdd32 over bytes 0..Count is written.
            this.Write((byte)Bits.GetHAdd32(this.BaseBuffer, 0, this.Count));
        }

        /// <summary>
        /// 2byte
        /// </summary>
        protected void WriteHAdd16()
        {
            // The low 16 bits of GetHAdd32 are written in Endian order.
            this.Write((UInt16)Bits.GetHAdd32(this.BaseBuffer, 0, this.Count));
        }

        /// <summary>
        /// 4byte
        /// </summary>
        protected void WriteHAdd32()
        {
            // The full GetHAdd32 result is written as the checksum.
            this.Write(Bits.GetHAdd32(this.BaseBuffer, 0, this.Count));
        }

        /// <summary>
        /// 1byte
        /// </summary>
        protected void WriteLAdd()
        {
            // The low byte of GetLAdd32 over bytes 0..Count is written.
            this.Write((byte)Bits.GetLAdd32(this.BaseBuffer, 0, this.Count));
        }

        /// <summary>
        /// 2byte
        /// </summary>
        protected void WriteLAdd16()
        {
            // The low 16 bits of GetLAdd32 are written in Endian order.
            this.Write((UInt16)Bits.GetLAdd32(this.BaseBuffer, 0, this.Count));
        }

        /// <summary>
        /// 4byte
        /// </summary>
        protected void WriteLAdd32()
        {
            // The full GetLAdd32 result is written as the checksum.
            this.Write(Bits.GetLAdd32(this.BaseBuffer, 0, this.Count));
        }

        /// <summary>
        /// 2byte
        /// </summary>
        protected void WriteSum1()
        {
            UInt32 sum = Bits.GetAdd32(this.BaseBuffer, 0, this.Count);
            // The sum's low byte is split into two nibbles, and 0x30 is added to each. A sum of
            // 0x1A3 keeps 0xA3 = 163, which gives 0x30 + 10 = 0x3A and 0x30 + 3 = 0x33. Nibbles
            // above 9 therefore land on 0x3A..0x3F.
            sum %= 256;
            byte[] checksum = new byte[2];
            checksum[0] = (byte)(0x30 + (sum / 16));    //BCC1,商
            checksum[1] = (byte)(0x30 + (sum % 16));    //BCC2,余数
            this.Write(checksum);
        }

        protected void WriteCrc16(bool _reverse)
        {
            // The low byte goes first, whatever Endian is. A CRC of 0x1234 becomes 34 12, or 12 34
            // when _reverse is set.
            UInt16 crc = Crc.CalcCrc16(this.BaseBuffer, 0, this.Count);
            byte[] crcBytes = new byte[2];
            crcBytes[0] = (byte)(crc % 256);
            crcBytes[1] = (byte)(crc / 256);
            if (_reverse)
            {
                Array.Reverse(crcBytes);
            }
            this.Write(crcBytes);
        }

        protected void WriteCrc8()
        {
            // This writes the low byte of the 16-bit value from Crc.CalcCrc16 over bytes 0..Count.
            // CheckCrc8 compares against the same low byte.
            this.Write((byte)(Crc.CalcCrc16(this.BaseBuffer, 0, this.Count) & 0xFF));
        }
        #endregion // 写入运算的方法

        #region 读取数据的方法
        /// <summary>
        /// 读取指定长度的内容
        /// </summary>
        /// <param name="_count"></param>
        public byte[] ReadBytes(int _count)
        {
            // For a zero or negative count, or a short buffer, this returns null rather than an
            // empty array and leaves Position where it was. The BCD readers test for that null.
            if (_count <= 0)
                return null;
            if (!IsReadable(_count))
                return null;

            byte[] result = new byte[_count];
            this.ReadProtect(result, 0, _count);
            return result;
        }

        /// <summary>
        /// 读取一个 Boolean 值，采用1字节存储
        /// </summary>
        /// <returns></returns>
        public bool ReadBoolean()
        {
            // Any nonzero byte counts as true.
            if (this.ReadByte() == 0)
                return false;

            return true;
        }

        /// <summary>
        /// 读取2个字节的有符号整数
        /// </summary>
        /// <returns></returns>
        public Int16 ReadInt16()
        {
            // A short buffer yields 0 and leaves Position alone, so a stored 0 cannot be told
            // apart from a failed read.
            if (!IsReadable(2))
                return 0;
            Int16 result;
            // When the orders differ, the two bytes are copied out and reversed before conversion.
            // Otherwise they are converted in place at Position. Position advances only after a
            // successful read.
            if (this.Endian != SystemEndian)
            {
                byte[] buff = new byte[2];
                Array.Copy(base.BaseBuffer, base.Position, buff, 0, 2);
                Array.Reverse(buff);
                result = BitConverter.ToInt16(buff, 0);
            }
            else
            {
                result = BitConverter.ToInt16(base.BaseBuffer, base.Position);
            }
            base.Position += 2;
            return result;
        }

        /// <summary>
        /// 读取2个字节的无符号整数
        /// </summary>
        /// <returns></returns>
        public UInt16 ReadUInt16()
        {
            // This mirrors Write(UInt16). For example, stored bytes 12 34 under a big-endian
            // Endian on a little-endian machine give 0x1234.
            if (!IsReadable(2))
                return 0;

            UInt16 result;
            if (this.Endian != SystemEndian)
            {
                byte[] buff = new byte[2];
                Array.Copy(base.BaseBuffer, base.Position, buff, 0, 2);
                Array.Reverse(buff);
                result = BitConverter.ToUInt16(buff, 0);
            }
            else
            {
                result = BitConverter.ToUInt16(base.BaseBuffer, base.Position);
            }
            base.Position += 2;
            return result;
        }

        /// <summary>
        /// 读取4个字节的有符号整数
        /// </summary>
        /// <returns></returns>
        public Int32 ReadInt32()
        {
            // This has the same shape over four bytes. A short buffer returns 0 without consuming
            // anything.
            if (!IsReadable(4))
                return 0;

            Int32 result;
            if (this.Endian != SystemEndian)
            {
                byte[] buff = new byte[4];
                Array.Copy(base.BaseBuffer, base.Position, buff, 0, 4);
                Array.Reverse(buff);
                result = BitConverter.ToInt32(buff, 0);
            }
            else
            {
                result = BitConverter.ToInt32(base.BaseBuffer, base.Position);
            }
            base.Position += 4;
            return result;
        }

        /// <summary>
        /// 读取4个字节的无符号整数
        /// </summary>
        /// <returns></returns>
        public UInt32 ReadUInt32()
        {
            // This is the unsigned four-byte reader. WriteSmallString's Int32 length and similar
            // prefixes are decoded with the matching signed form.
            if (!IsReadable(4))
                return 0;

            UInt32 result;
            if (this.Endian != SystemEndian)
            {
                byte[] buff = new byte[4];
                Array.Copy(base.BaseBuffer, base.Position, buff, 0, 4);
                Array.Reverse(buff);
                result = BitConverter.ToUInt32(buff, 0);
            }
            else
            {
                result = BitConverter.ToUInt32(base.BaseBuffer, base.Position);
            }
            base.Position += 4;
            return result;
        }

        /// <summary>
        /// 读取8个字节的有符整数
        /// </summary>
        /// <returns></returns>
        public Int64 ReadInt64()
        {
            // Eight bytes are read in Endian order. ReadDateTime takes its binary value through
            // this reader.
            if (!IsReadable(8))
                return 0;

            Int64 result;
            if (this.Endian != SystemEndian)
            {
                byte[] buff = new byte[8];
                Array.Copy(base.BaseBuffer, base.Position, buff, 0, 8);
                Array.Reverse(buff);
                result = BitConverter.ToInt64(buff, 0);
            }
            else
            {
                result = BitConverter.ToInt64(base.BaseBuffer, base.Position);
            }
            base.Position += 8;
            return result;
        }

        /// <summary>
        /// 读取8个字节的无符号整数
        /// </summary>
        /// <returns></returns>
        public UInt64 ReadUInt64()
        {
            // Unsigned eight-byte reader; the full 64-bit pattern written by Write(UInt64) is
            // restored.
            if (!IsReadable(8))
                return 0;

            UInt64 result;
            if (this.Endian != SystemEndian)
            {
                byte[] buff = new byte[8];
                Array.Copy(base.BaseBuffer, base.Position, buff, 0, 8);
                Array.Reverse(buff);
                result = BitConverter.ToUInt64(buff, 0);
            }
            else
            {
                result = BitConverter.ToUInt64(base.BaseBuffer, base.Position);
            }
            base.Position += 8;
            return result;
        }

        /// <summary>
        /// 读式4个字节的浮点数，采用 IEEE 标准
        /// </summary>
        /// <returns></returns>
        public float ReadSingle()
        {
            // This defaults to machine order, matching Write(Single).
            return ReadSingle(true);
        }

        /// <summary>
        /// 读式4个字节的浮点数，采用 IEEE 标准
        /// </summary>
        /// <returns></returns>
        public Single ReadSingle(bool _isIEEE)
        {
            if (!IsReadable(4))
                return 0;

            Single result;
            // Like the float writers, this ignores Endian: the bytes are reversed only when
            // _isIEEE is false.
            if (!_isIEEE)
            {
                byte[] buff = new byte[4];
                Array.Copy(base.BaseBuffer, base.Position, buff, 0, 4);
                Array.Reverse(buff);
                result = BitConverter.ToSingle(buff, 0);
            }
            else
            {
                result = BitConverter.ToSingle(base.BaseBuffer, base.Position);
            }
            base.Position += 4;
            return result;
        }

        /// <summary>
        /// 读取8个字节的浮点数，采用 IEEE 标准
        /// </summary>
        /// <returns></returns>
        public double ReadDouble()
        {
            // This defaults to machine order, the same as ReadSingle().
            return ReadDouble(true);
        }

        /// <summary>
        /// 读取8个字节的浮点数，采用 IEEE 标准
        /// </summary>
        /// <returns></returns>
        public double ReadDouble(bool _isIEEE)
        {
            if (!IsReadable(8))
                return 0;

            double result;
            // The eight bytes are reversed when _isIEEE is false; otherwise they are converted
            // directly at Position.
            if (!_isIEEE)
            {
                byte[] buff = new byte[8];
                Array.Copy(base.BaseBuffer, base.Position, buff, 0, 8);
                Array.Reverse(buff);
                result = BitConverter.ToDouble(buff, 0);
            }
            else
            {
                result = BitConverter.ToDouble(base.BaseBuffer, base.Position);
            }
            base.Position += 8;
            return result;
        }

        /// <summary>
        /// 读取16个字节，转为decimal
        /// </summary>
        /// <returns></returns>
        public decimal ReadDecimal()
        {
            // Sixteen bytes are handed to Bits.GetDecimal with no Endian handling, as the
            // counterpart of Write(decimal).
            if (!IsReadable(16))
                return decimal.Zero;

            decimal result = Bits.GetDecimal(this.BaseBuffer, base.Position);
            base.Position += 16;
            return result;
        }

        /// <summary>
        /// 读2个字节
        /// </summary>
        /// <returns></returns>
        public decimal ReadTinyDecimal()
        {
            if (!IsReadable(2))
                return decimal.Zero;

            decimal result;
            // The first byte is the integer part and the second is hundredths. Bytes 0C 22 give 12
            // + 34/100 = 12.34.
            int intPart = this.BaseBuffer[base.Position];
            result = (decimal)this.BaseBuffer[base.Position + 1];
            result /= (decimal)100;
            result += intPart;
            base.Position += 2;

            return result;
        }

        /// <summary>
        /// 读3个字节
        /// </summary>
        /// <returns></returns>
        public decimal ReadSmallDecimal()
        {
            // This reads an Endian-ordered Int16 and then a hundredths byte. Under big-endian, 04
            // D2 38 gives 1234 + 56/100 = 1234.56.
            if (!IsReadable(3))
                return decimal.Zero;

            decimal result;
            Int16 intPart = this.ReadInt16();
            byte decPart = this.ReadByte();
            result = (decimal)decPart;
            result /= (decimal)100;
            result += intPart;
            return result;
        }

        /// <summary>
        /// 读取8个字节，转为日期
        /// </summary>
        /// <returns></returns>
        public DateTime ReadDateTime()
        {
            // A short buffer yields new DateTime(), which is zero ticks, without consuming bytes.
            // Otherwise FromBinary undoes the ToBinary used by Write(DateTime).
            if (!IsReadable(8))
                return new DateTime();

            return DateTime.FromBinary(this.ReadInt64());
        }

        /// <summary>
        /// 读取一个为 Unicode 编码的字符
        /// </summary>
        /// <returns></returns>
        public char ReadChar()
        {
            // The char is read in stream order as an Int16, as Write(char) writes it; past the
            // end this gives '\0'.
            return (char)this.ReadInt16();
        }

        /// <summary>
        /// 读取一个最大长度为 2147483647 的字符串，以 GB18030 方式编码。
        /// 先读4个字节的字符串长度，后面再读实际的字符串内容。
        /// </summary>
        /// <returns></returns>
        public string ReadString()
        {
            // This reads a four-byte Endian-ordered length, then decodes that many bytes with the
            // inherited Encoding. A zero or negative length gives an empty string once the four
            // length bytes are consumed.
            if (!IsReadable(4))
                return string.Empty;

            int len = this.ReadInt32();
            if (len <= 0)
                return string.Empty;

            // A length larger than what remains also gives an empty string. In that case the
            // prefix has been consumed but the body is left in place.
            if (!IsReadable(len))
                return string.Empty;

            string result = string.Empty;
            if (IsReadable(len))
            {
                result = Encoding.GetString(this.BaseBuffer, base.Position, len);
                base.Position += len;
            }
            return result;
        }

        /// <summary>
        /// 读取最大长度为255的字符串，以 GB18030 方式编码。
        /// 先读1个字节的字符串长度，后面再读实际的字符串。
        /// 空字符串会占用 1个字节的 0
        /// </summary>
        /// <returns></returns>
        public string ReadTinyString()
        {
            // This reads a one-byte length and decodes that many GB18030 bytes. For example, 03
            // followed by three bytes returns those three and moves Position by 4.
            if (!IsReadable(1))
                return string.Empty;

            int len = this.ReadByte();
            if (len <= 0)
                return string.Empty;

            if (len > 255)
                return string.Empty;

            // The prefix is already consumed, so a too-short body returns an empty string with
            // Position one past the prefix.
            if (!IsReadable(len))
                return string.Empty;

            string result = string.Empty;
            if (IsReadable(len))
            {
                result = StringHelper.GB18030.GetString(this.BaseBuffer, base.Position, len);
                base.Position += len;
            }
            return result;
        }

        /// <summary>
        /// 读取最大长度为65535的字符串，以 GB18030 方式编码。
        /// 先读2个字节的字符串长度，读实际的字符串。
        /// </summary>
        /// <returns></returns>
        public string ReadSmallString()
        {
            // The two-byte prefix is read through ReadUInt16, so it follows Endian, which matches
            // WriteSmallString.
            if (!IsReadable(2))
                return string.Empty;

            int len = this.ReadUInt16();
            if (len <= 0)
                return string.Empty;

            // When the body is short, the two prefix bytes stay consumed and an empty string is
            // returned.
            if (!IsReadable(len))
                return string.Empty;

            string result = string.Empty;
            if (IsReadable(len))
            {
                result = StringHelper.GB18030.GetString(this.BaseBuffer, base.Position, len);
                base.Position += len;
            }
            return result;
        }

        /// <summary>
        /// 读取最大长度为 2147483647 的字符串，以 GB18030 方式编码。
        /// 先读4个字节的字符串长度，后面再读实际的字符串内容。
        /// </summary>
        /// <returns></returns>
        public string ReadBigString()
        {
            // This has the same layout and failure behaviour as ReadString, and decodes with the
            // inherited Encoding.
            if (!IsReadable(4))
                return string.Empty;

            int len = this.ReadInt32();
            if (len <= 0)
                return string.Empty;

            if (!IsReadable(len))
                return string.Empty;

            string result = string.Empty;
            if (IsReadable(len))
            {
                result = Encoding.GetString(this.BaseBuffer, base.Position, len);
                base.Position += len;
            }
            return result;
        }

        /// <summary>
        /// 读取定长的字符串，遇到第一个 0 字符时截断。
        /// </summary>
        /// <param name="_length"></param>
        /// <param name="_codepage"></param>
        /// <returns></returns>
        public string ReadFixedString(int _length, CodePage _codepage)
        {
            // An integer cast to CodePage that names no member returns an empty string before any
            // bytes are read.
            if (!Enum.IsDefined(typeof(CodePage), _codepage))
                return string.Empty;
            return this.ReadFixedString(_length, System.Text.Encoding.GetEncoding((Int32)_codepage));
        }

        public string ReadFixedString(int _length, Encoding _charEncoding)
        {
            // Only lengths 1..65535 are accepted. Outside that range, or on a short buffer,
            // nothing is consumed.
            if (_length <= 0 || _length >= 65536)
                return string.Empty;
            if (!IsReadable(_length))
                return string.Empty;

            String str = _charEncoding.GetString(this.BaseBuffer, base.Position, _length);
            base.Position += _length;
            // The full _length is consumed, and only after that is the decoded text cut at its
            // first '\0'. So a five-byte field 41 42 00 00 00 returns "AB" and moves Position by
            // 5.
            int pos = str.IndexOf('\0');
            if (pos >= 0)
            {
                str = str.Remove(pos);
            }
            return str;
        }

        /// <summary>
        /// 以指定的长度来读取，并转为 Int32。
        /// _length 最大值为 4 个字节
        /// </summary>
        /// <param name="_length"></param>
        /// <returns></returns>
        public Int32 ReadInt32(int _length)
        {
            if (_length <= 0)
                return 0;
            if (!IsReadable(_length))
                return 0;

            // This reads _length bytes but folds only the first four, taking each next byte as
            // less significant. With _length 6, all six bytes are consumed.
            int readcount = _length;
            byte[] buff = this.ReadBytes(_length);
            if (readcount > 4)
                readcount = 4;

            // When Endian equals SystemEndian the bytes are reversed before folding. So stored
            // bytes 12 34 give 0x3412; otherwise they give 0x1234.
            if (this.Endian == SystemEndian)
                Array.Reverse(buff);

            Int32 result = 0;
            for (int i = 0; i < readcount; i++)
            {
                // Each step shifts the total left by eight bits and adds the next byte.
                result = result << 8;
                result += buff[i];
            }
            return result;
        }

        /// <summary>
        /// 以指定的长度来读取，并转为 UInt32。
        /// _length 最大值为 4 个字节
        /// </summary>
        /// <param name="_length"></param>
        /// <returns></returns>
        public UInt32 ReadUInt32(int _length)
        {
            if (_length <= 0)
                return 0;
            if (!IsReadable(_length))
                return 0;

            // This is the unsigned version of ReadInt32(int), with the same reversal rule and the
            // same four-byte limit on the folded bytes.
            int readcount = _length;
            byte[] buff = this.ReadBytes(_length);
            if (readcount > 4)
                readcount = 4;

            if (this.Endian == SystemEndian)
                Array.Reverse(buff);

            UInt32 result = 0;
            for (int i = 0; i < readcount; i++)
            {
                // This shift-and-add fold builds the value one byte at a time: 12 then 34 gives
                // 0x12, then 0x1234.
                result = result << 8;
                result += buff[i];
            }
            return result;
        }

        /// <summary>
        /// 以指定的长度来读取，并转为 Int64。
        /// _length 最大值为 8 个字节
        /// </summary>
        /// <param name="_length"></param>
        /// <returns></returns>
        public Int64 ReadInt64(int _length)
        {
            if (_length <= 0)
                return 0;
            if (!IsReadable(_length))
                return 0;

            // Up to eight bytes are folded here, and every _length byte is consumed even beyond
            // eight.
            int readcount = _length;
            byte[] buff = this.ReadBytes(_length);
            if (readcount > 8)
                readcount = 8;

            if (this.Endian == SystemEndian)
                Array.Reverse(buff);

            Int64 result = 0;
            for (int i = 0; i < readcount; i++)
            {
                // Each byte enters as the new least significant byte after an eight-bit shift.
                result = result << 8;
                result += buff[i];
            }
            return result;
        }

        /// <summary>
        /// 以指定的长度来读取，并转为 UInt64。
        /// _length 最大值为 8 个字节
        /// </summary>
        /// <param name="_length"></param>
        /// <returns></returns>
        public UInt64 ReadUInt64(int _length)
        {
            if (_length <= 0)
                return 0;
            if (!IsReadable(_length))
                return 0;

            // This is the unsigned eight-byte form, with the same reversal rule when Endian equals
            // SystemEndian.
            int readcount = _length;
            byte[] buff = this.ReadBytes(_length);
            if (readcount > 8)
                readcount = 8;

            if (this.Endian == SystemEndian)
                Array.Reverse(buff);

            UInt64 result = 0;
            for (int i = 0; i < readcount; i++)
            {
                // The fold is the same as the other length-based readers, over at most eight
                // bytes.
                result = result << 8;
                result += buff[i];
            }
            return result;
        }

        #endregion // 读取数据的方法

        #region 数据校验和运算的方法
        /// <summary>
        /// 验证接收到的 buffer 是否正确
        /// </summary>
        /// <param name="_index">数据开始索引</param>
        /// <param name="_length">数据长度，从 _index 起始</param>
        /// <param name="_bccmode">校验模式</param>
        /// <returns></returns>
        public bool Check(int _index, int _length, Bits.BccMode _bccmode)
        {
            // Passing -1 lets the full Check place the checksum right after the data, at _index +
            // _length.
            return Check(_index, _length, _bccmode, -1);
        }

        /// <summary>
        /// 验证接收到的 buffer 是否正确
        /// </summary>
        /// <param name="_index">数据开始索引</param>
        /// <param name="_length">数据长度，从 _index 起始</param>
        /// <param name="_bccmode">校验模式</param>
        /// <param name="_bccIndex">校验码所在位置，默认为 _index + _length</param>
        /// <returns></returns>
        public bool Check(int _index, int _length, Bits.BccMode _bccmode, int _bccIndex)
        {
            //校验的开始索引
            if (_length <= 0 || _index < 0 || _index >= this.Count)
                return false;

            //检验正访的数据段不得超越 this.Buffer 的尾部，且要留出检验码
            if ((_index + _length) > this.Count)
                return false;

            //检验码的索引号
            if (_bccIndex < 0)
                _bccIndex = _index + _length;

            //确保 检验码索引 小于 缓冲长度
            if (_bccIndex >= this.Count)
                return false;

            // By this point the data range lies within Count and _bccIndex is below Count, which
            // is all the one-byte checks need; the wider checks add their own bound. For example,
            // Count 10, _index 2 and _length 5 give _bccIndex 7, and Add16 then needs 7 + 2 <= 10.
            // A mode not listed returns false.
            if (_bccmode == Bits.BccMode.Xor)
                return CheckXor(_index, _length, _bccIndex);
            if (_bccmode == Bits.BccMode.Add)
                return CheckAdd(_index, _length, _bccIndex);
            if (_bccmode == Bits.BccMode.Add16)
                return CheckAdd16(_index, _length, _bccIndex);
            if (_bccmode == Bits.BccMode.Add32)
                return CheckAdd32(_index, _length, _bccIndex);
            if (_bccmode == Bits.BccMode.HAdd)
                return CheckHAdd(_index, _length, _bccIndex);
            if (_bccmode == Bits.BccMode.HAdd16)
                return CheckHAdd16(_index, _length, _bccIndex);
            if (_bccmode == Bits.BccMode.HAdd32)
                return CheckHAdd32(_index, _length, _bccIndex);
            if (_bccmode == Bits.BccMode.LAdd)
                return CheckLAdd(_index, _length, _bccIndex);
            if (_bccmode == Bits.BccMode.LAdd16)
                return CheckLAdd16(_index, _length, _bccIndex);
            if (_bccmode == Bits.BccMode.LAdd32)
                return CheckLAdd32(_index, _length, _bccIndex);
            if (_bccmode == Bits.BccMode.HLAdd)
                return CheckHLAdd(_index, _length, _bccIndex);
            if (_bccmode == Bits.BccMode.HLAdd16)
                return CheckHLAdd16(_index, _length, _bccIndex);
            if (_bccmode == Bits.BccMode.HLAdd32)
                return CheckHLAdd32(_index, _length, _bccIndex);
            if (_bccmode == Bits.BccMode.SUM1)
                return CheckSum1(_index, _length, _bccIndex);
            if (_bccmode == Bits.BccMode.CRC8)
                return CheckCrc8(_index, _length, _bccIndex);
            if (_bccmode == Bits.BccMode.CRC16)
                return CheckCrc16(_index, _length, _bccIndex, false);
            if (_bccmode == Bits.BccMode.CRC16R)
                return CheckCrc16(_index, _length, _bccIndex, true);
            return false;
        }

        /// <summary>
        /// The range checked is _index.._index+_length-1, whereas WriteXor covers bytes 0..Count.
        /// Both match only when the range starts at 0 and ends where the checksum was appended.
        /// </summary>
        internal bool CheckXor(int _index, int _length, int _bccIndex)
        {
            if ((byte)Bits.GetXor(this.BaseBuffer, _index, _length) == this.BaseBuffer[_bccIndex])
                return true;

            return false;
        }

        internal bool CheckAdd(int _index, int _length, int _bccIndex)
        {
            // This compares the low byte of the sum with the single stored byte at _bccIndex.
            if ((byte)Bits.GetAdd32(this.BaseBuffer, _index, _length) == this.BaseBuffer[_bccIndex])
                return true;

            return false;
        }

        internal bool CheckHLAdd(int _index, int _length, int _bccIndex)
        {
            // Both stored bytes must lie before Count. The H value is compared first and the L
            // value second, the order WriteHLAdd uses.
            if ((_bccIndex + 2) > this.Count)  //2 表示检验码的长度
                return false;

            byte HAdd = (byte)Bits.GetHAdd32(this.BaseBuffer, _index, _length);
            byte LAdd = (byte)Bits.GetLAdd32(this.BaseBuffer, _index, _length);
            if (HAdd == this.BaseBuffer[_bccIndex] && LAdd == this.BaseBuffer[_bccIndex + 1])
                return true;

            return false;
        }

        internal bool CheckAdd16(int _index, int _length, int _bccIndex)
        {
            if ((_bccIndex + 2) > this.Count)  //2 表示检验码的长度
                return false;

            // This builds the expected two bytes the same way Write(UInt16) does, then lets
            // IsMatch compare them at _bccIndex.
            byte[] buffer = BitConverter.GetBytes((UInt16)Bits.GetAdd32(this.BaseBuffer, _index, _length));
            if (this.Endian != SystemEndian)
            {
                Array.Reverse(buffer);
            }
            return IsMatch(buffer, _bccIndex);
        }

        internal bool CheckAdd32(int _index, int _length, int _bccIndex)
        {
            if ((_bccIndex + 4) > this.Count)  //4 表示检验码的长度
                return false;

            // The four expected bytes are ordered by Endian, the same as the four-byte writer.
            byte[] buffer = BitConverter.GetBytes(Bits.GetAdd32(this.BaseBuffer, _index, _length));
            if (this.Endian != SystemEndian)
            {
                Array.Reverse(buffer);
            }
            return IsMatch(buffer, _bccIndex);
        }

        internal bool CheckHLAdd16(int _index, int _length, int _bccIndex)
        {
            if ((_bccIndex + 4) > this.Count)
                return false;

            // Each 16-bit half is ordered on its own. The H pair must match before the L pair is
            // looked at.
            UInt16 HAdd = (UInt16)Bits.GetHAdd32(this.BaseBuffer, _index, _length);
            UInt16 LAdd = (UInt16)Bits.GetLAdd32(this.BaseBuffer, _index, _length);
            byte[] buffer = BitConverter.GetBytes(HAdd);
            if (this.Endian != SystemEndian)
            {
                Array.Reverse(buffer);
            }
            if (!IsMatch(buffer, _bccIndex))
                return false;

            // This steps past the two H bytes to compare the L half.
            _bccIndex += 2;
            buffer = BitConverter.GetBytes(LAdd);
            if (this.Endian != SystemEndian)
            {
                Array.Reverse(buffer);
            }
            return IsMatch(buffer, _bccIndex);
        }

        internal bool CheckHLAdd32(int _index, int _length, int _bccIndex)
        {
            if ((_bccIndex + 8) > this.Count)
                return false;

            // The same check applies with 32-bit halves, eight stored bytes in all.
            UInt32 HAdd = Bits.GetHAdd32(this.BaseBuffer, _index, _length);
            UInt32 LAdd = Bits.GetLAdd32(this.BaseBuffer, _index, _length);
            byte[] buffer = BitConverter.GetBytes(HAdd);
            if (this.Endian != SystemEndian)
            {
                Array.Reverse(buffer);
            }
            if (!IsMatch(buffer, _bccIndex))
                return false;

            // This steps past the four H bytes to compare the L half.
            _bccIndex += 4;
            buffer = BitConverter.GetBytes(LAdd);
            if (this.Endian != SystemEndian)
            {
                Array.Reverse(buffer);
            }
            return IsMatch(buffer, _bccIndex);
        }

        internal bool CheckHAdd(int _index, int _length, int _bccIndex)
        {
            if (_bccIndex >= this.Count)
                return false;

            // This compares the low byte of the GetHAdd32 result with the stored byte.
            if ((byte)Bits.GetHAdd32(this.BaseBuffer, _index, _length) == this.BaseBuffer[_bccIndex])
                return true;

            return false;
        }

        internal bool CheckHAdd16(int _index, int _length, int _bccIndex)
        {
            if ((_bccIndex + 2) > this.Count)  //2 表示检验码的长度
                return false;

            // The low 16 bits of GetHAdd32 are ordered by Endian and then compared.
            byte[] buffer = BitConverter.GetBytes((UInt16)Bits.GetHAdd32(this.BaseBuffer, _index, _length));
            if (this.Endian != SystemEndian)
            {
                Array.Reverse(buffer);
            }
            return IsMatch(buffer, _bccIndex);
        }

        internal bool CheckHAdd32(int _index, int _length, int _bccIndex)
        {
            if ((_bccIndex + 4) > this.Count)  //4 表示检验码的长度
                return false;

            // The full GetHAdd32 result is ordered by Endian and compared over four bytes.
            byte[] buffer = BitConverter.GetBytes(Bits.GetHAdd32(this.BaseBuffer, _index, _length));
            if (this.Endian != SystemEndian)
            {
                Array.Reverse(buffer);
            }
            return IsMatch(buffer, _bccIndex);
        }

        internal bool CheckLAdd(int _index, int _length, int _bccIndex)
        {
            if (_bccIndex >= this.Count)
                return false;

            // This compares the low byte of the GetLAdd32 result with the stored byte.
            if ((byte)Bits.GetLAdd32(this.BaseBuffer, _index, _length) == this.BaseBuffer[_bccIndex])
                return true;

            return false;
        }

        internal bool CheckLAdd16(int _index, int _length, int _bccIndex)
        {
            if ((_bccIndex + 2) > this.Count)  //2 表示检验码的长度
                return false;

            // The low 16 bits of GetLAdd32 are ordered by Endian and then compared.
            byte[] buffer = BitConverter.GetBytes((UInt16)Bits.GetLAdd32(this.BaseBuffer, _index, _length));
            if (this.Endian != SystemEndian)
            {
                Array.Reverse(buffer);
            }
            return IsMatch(buffer, _bccIndex);
        }

        internal bool CheckLAdd32(int _index, int _length, int _bccIndex)
        {
            if ((_bccIndex + 4) > this.Count)  //4 表示检验码的长度
                return false;

            // The full GetLAdd32 result is ordered by Endian and compared over four bytes.
            byte[] buffer = BitConverter.GetBytes(Bits.GetLAdd32(this.BaseBuffer, _index, _length));
            if (this.Endian != SystemEndian)
            {
                Array.Reverse(buffer);
            }
            return IsMatch(buffer, _bccIndex);
        }

        internal bool CheckSum1(int _index, int _length, int _bccIndex)
        {
            if ((_bccIndex + 2) > this.Count)
                return false;

            // This recomputes the SUM1 pair over the given range in the same way as WriteSum1, and
            // both bytes must match.
            UInt32 sum = Bits.GetAdd32(this.BaseBuffer, _index, _length);
            sum %= 256;
            byte[] checksum = new byte[2];
            checksum[0] = (byte)(0x30 + (sum / 16));    //BCC1,商
            checksum[1] = (byte)(0x30 + (sum % 16));    //BCC2,余数

            return IsMatch(checksum, _bccIndex);
        }

        internal bool CheckCrc16(int _index, int _length, int _bccIndex, bool _reverse)
        {
            if ((_bccIndex + 2) > this.Count)
                return false;

            UInt16 crc = Crc.CalcCrc16(this.BaseBuffer, _index, _length);
            byte[] crcBytes = new byte[2];
            crcBytes[0] = (byte)(crc % 256);
            crcBytes[1] = (byte)(crc / 256);
            // The compared bytes are BitConverter's machine-order bytes of the CRC, swapped when
            // _reverse is set.
            crcBytes = BitConverter.GetBytes(crc);
            if (_reverse)
            {
                Array.Reverse(crcBytes);
            }

            return IsMatch(crcBytes, _bccIndex);
        }

        internal bool CheckCrc8(int _index, int _length, int _bccIndex)
        {
            if ((_bccIndex + 1) > this.Count)
                return false;

            // Only the low byte of the 16-bit CRC is compared, as WriteCrc8 stores it.
            UInt16 crc = Crc.CalcCrc16(this.BaseBuffer, _index, _length);
            crc &= 0x00ff;

            return IsMatch(new byte[] { (byte)crc }, _bccIndex);
        }

        internal bool CheckCrc16PLC(int _index, int _length, int _bccIndex)
        {
            if ((_bccIndex + 2) > this.Count)
                return false;

            // The expected bytes are the CRC's low byte followed by its high byte, whatever the
            // machine order. This is the layout WriteCrc16(false) produces.
            UInt16 crc = Crc.CalcCrc16(this.BaseBuffer, _index, _length);
            byte[] crcBytes = new byte[2];
            crcBytes[0] = (byte)(crc % 256);
            crcBytes[1] = (byte)(crc / 256);

            return IsMatch(crcBytes, _bccIndex);
        }
        #endregion
        #endregion // 数据校验、运算以及读写方法
    }
}
