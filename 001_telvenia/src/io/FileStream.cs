/*
 * Wraps a System.IO.FileStream so typed binary values can be written and read at the current
 * position. Strings are stored as an Int32 byte count followed by the bytes in a configurable
 * encoding, UTF-16 by default. Open decides the access: a writable open takes the file exclusively
 * and creates it if it is missing, while a read-only open fails on a missing file and lets other
 * readers share it. Open sets the readable and writable flags and Close clears them, and most
 * public Read and Write methods return a default or do nothing when the matching flag is false.
 * Numbers go through BitConverter, so their byte order is the running machine's, and a file reads
 * back correctly only when each value is read with the Read method that matches the Write overload
 * used for it.
 */
using System;
using System.Text;
using System.IO;
using System.ComponentModel;

namespace telvenia.io
{
    /// <summary>
    /// 提供对二进制文件的读写操作;
    /// </summary>
    public class FileStream
    {
        /// <summary>
        /// Encoding used by Write(String) and ReadString. Both sides must use the same encoding, or
        /// the byte count still lines up but the decoded text differs.
        /// </summary>
        private System.Text.Encoding m_encoding;
        /// <summary>
        /// Underlying OS file stream. It is null before a successful Open and after Close or
        /// Dispose, and Length, Position, BaseStream and Flush all check for that.
        /// </summary>
        private System.IO.FileStream m_fstream;
        /// <summary>
        /// Gate for the public Write overloads. Open sets it true for writable opens and for newly
        /// created files; Close and a failed open reset it.
        /// </summary>
        private bool m_writable = false;
        /// <summary>
        /// Gate for the public Read methods. It is true only after Open has obtained a stream.
        /// </summary>
        private bool m_readable = false;
        /// <summary>
        /// Backs IsOpen. It becomes true only after a successful Open and returns to false in
        /// Close.
        /// </summary>
        private bool m_opened = false;

        /// <summary>
        /// 构造对象;
        /// </summary>
        public FileStream()
        {
            // A new object has no file and no access until Open is called. Only the encoding gets
            // a usable default here, UTF-16 little-endian.
            m_encoding = System.Text.Encoding.Unicode;
            m_fstream = null;
            m_writable = false;
            m_readable = false;
            m_opened = false;
        }
        /// <summary>
        /// 释放对象资源;
        /// </summary>
        public void Dispose()
        {
            // Releases the underlying stream directly rather than through Close, and then also
            // drops the encoding reference.
            if (m_fstream != null)
            {
                m_fstream.Dispose();
                m_fstream = null;
            }
            m_encoding = null;
        }

        /// <summary>
        /// 获取基础流;
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
        public Stream BaseStream
        {
            // Returns null when no file is open. Moving this stream's position also moves the
            // position used by every Read and Write here, because they share the same stream
            // object.
            get{ return m_fstream; }
        }

        #region Config

        /// <summary>
        /// 获取或设置字符串编码格式;
        /// 默认值为Encoding.Unicode;
        /// </summary>
        public Encoding Encoding
        {
            get { return m_encoding; }
            set { m_encoding = value; }
        }
        /// <summary>
        /// 获取或设置字符串编码格式;
        /// 默认值为Encoding.Unicode;
        /// </summary>
        public int EncodingCodePage
        {
            // Reports the code page of the current encoding object.
            get { return m_encoding.CodePage; }
            set
            {
                // Encoding.GetEncoding throws for a code page it does not know, and the catch then
                // falls back to UTF-16 instead of keeping the previous encoding.
                try { m_encoding = System.Text.Encoding.GetEncoding(value); }
                catch{ m_encoding = System.Text.Encoding.Unicode; }
            }
        }
        /// <summary>
        /// 获取基础流的长度;
        /// 文件打开失败时返回0;
        /// </summary>
        public long Length
        {
            get
            {
                // Without an open file, the length reads as 0 instead of throwing.
                if( m_fstream != null )
                {
                    return m_fstream.Length;
                }
                return 0;
            }
        }
        /// <summary>
        /// 获取基础流的当前位置值(字节);
        /// 文件打开失败时返回0;
        /// </summary>
        public long Position
        {
            get
            {
                // Without an open file, the position reads as 0.
                if( m_fstream != null )
                {
                    return m_fstream.Position;
                }
                return 0;
            }
            set
            {
                // Without an open file, the assignment is silently ignored. No clamping happens
                // here, so callers that need the range 0..Length should use SeekTo.
                if( m_fstream != null )
                {
                    m_fstream.Position = value;
                }
            }
        }
        /// <summary>
        /// 获取基础流是否能够读取数据;
        /// </summary>
        public Boolean CanRead
        {
            // Mirrors the flag set by Open, not the underlying stream's own CanRead.
            get { return m_readable; }
        }
        /// <summary>
        /// 获取基础流是否能够写入数据;
        /// </summary>
        public Boolean CanWrite
        {
            // False for read-only opens even if the OS stream would allow writing.
            get { return m_writable; }
        }
        #endregion


        #region Write

        /// <summary>
        /// 向基础流中写入文件版本;
        /// </summary>
        /// <param name="_applicationCode">应用程序标识; ( >=0 )</param>
        /// <param name="_version">文件版本号; ( >=0 )</param>
        public void WriteFileVersion( int _applicationCode, int _version )
        {
            // Delegates to FileHelper and passes this object as the stream to operate on.
            FileHelper.WriteFileVersion(this, _applicationCode, _version);
        }
        /// <summary>
        /// 从基础流中读取文件版本;
        /// </summary>
        public int ReadFileVersion( int _applicationCode )
        {
            // Delegates to FileHelper, passing this object and the expected application code.
            return FileHelper.ReadFileVersion(this, _applicationCode);
        }
        /// <summary>
        /// 从的基础流指定长度起跳转;
        /// </summary>
        /// <param name="_dataLength">要跳转的基础流中的数据长度;</param>
        public void Skip( Int32 _dataLength)
        {
            // A zero offset returns at once without touching the stream.
            if (_dataLength == 0)
            {
                return;
            }

            // The offset is relative and may be negative. Example: at position 10 with a length of
            // 20, Skip(-15) gives -5, which is clamped to 0, and Skip(15) gives 25, which is
            // clamped to 20.
            Int64 newPosition = Position;
            newPosition += _dataLength ;

            //确保跳转的位置，没有超出字节流的范围;
            if (newPosition < 0)
            {
                newPosition = 0;
            }
            if (newPosition > m_fstream.Length)
            {
                newPosition = m_fstream.Length;
            }
            // Leaves the position untouched when clamping brings it back to where it already is,
            // for example when skipping forward at end of file.
            if (newPosition == m_fstream.Position)
            {
                return;
            }

            this.Position = newPosition;
        }
        /// <summary>
        /// 跳转到指定位置;
        /// </summary>
        /// <param name="_position">指定位置; [0~Length] </param>
        public void SeekTo( long _position )
        {
            // Clamps into 0..Length. Example: with a length of 50, SeekTo(-3) lands at 0 and
            // SeekTo(80) lands at 50.
            if (_position < 0)
            {
                _position = 0;
            }
            else if (_position > m_fstream.Length)
            {
                _position = m_fstream.Length;
            }

            this.Position = _position;
        }
        /// <summary>
        /// 跳转到开始;
        /// </summary>
        public void SeekToFirst()
        {
            // Goes through the Position setter, so it does nothing when no file is open.
            this.Position = 0;
        }
        /// <summary>
        /// 跳转到结束;
        /// </summary>
        public void SeekToEnd()
        {
            // Places the cursor just past the last byte, so the next Write appends.
            this.Position = m_fstream.Length;
        }
        /// <summary>
        /// 从指定的流中写入指定长度的数据;
        /// 指定的流和本对象的流，一般应为同一类对象;
        /// </summary>
        /// <param name="_stream">要写入的数据的流对象; </param>
        /// <param name="_index">开始位置; ( >=0 )</param>
        /// <param name="_count">数据长度; ( 大于0 )</param>
        public void WriteForm( Stream _stream, Int32 _index, Int32 _count )
        {
            // Any invalid argument returns quietly; nothing is written and no error is reported.
            if (_stream == null || _index < 0 || _count <= 0)
                return;
            // The requested range must lie inside the source stream. Example: with a source length
            // of 100, index 90 and count 20 leave only 10 bytes, so the call returns.
            if (_stream.Length - _index < _count)
                return;

            if (!m_writable)
                return;

            // The slice is copied with a single Read call into a temporary array.
            Byte[] arrayBytes = new Byte[_count];
            Int64 sourcePosition = _stream.Position;
            _stream.Position = _index;
            _stream.Read(arrayBytes, 0, _count);
            // Restores the source stream's position, so the caller's cursor in that stream is
            // unchanged after the copy.
            _stream.Position = sourcePosition;

            this.WriteCore(arrayBytes, 0, arrayBytes.Length);
        }
        /// <summary>
        /// 写入指定长度的随机数据; 一般用于混淆数据;
        /// </summary>
        /// <param name="_count">数据长度; </param>
        public void WriteRandom( int _count )
        {
            // Zero or negative counts write nothing.
            if( _count <= 0 )
            {
                return;
            }
            // A cryptographic random generator fills the bytes. It is created for each call and
            // disposed once the buffer is filled.
            System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create();
            byte[] randomBytes = new byte[_count];
            random.GetBytes(randomBytes);
            random.Dispose();
            WriteCore(randomBytes, 0, randomBytes.Length);
            randomBytes = null;
        }

        /// <summary>
        /// 将指定字节数组的字节写入基础流;
        /// </summary>
        /// <param name="_value">字节数组; </param>
        /// <param name="_index">字节数组中开始写入的数据的索引; </param>
        /// <param name="_count">要写入的字节数; </param>
        protected void WriteCore(Byte[] _value, Int32 _index, Int32 _count)
        {
            // Shared by all the Write overloads. The start position is recorded so that, after the
            // write, the cursor is set explicitly to start plus count, just past the written
            // bytes.
            long position = m_fstream.Position;
            m_fstream.Write(_value, _index, _count);
            m_fstream.Position = position + _count;
        }
        /// <summary>
        /// 将指定字节的字节写入基础流;
        /// </summary>
        /// <param name="_value">字节; </param>
        protected void WriteCore(byte _value)
        {
            // Single-byte form of the same pattern: the cursor ends exactly one byte after where
            // it started.
            long position = m_fstream.Position;
            m_fstream.WriteByte(_value);
            m_fstream.Position = position + 1;
        }
        /// <summary>
        /// 将指定字节数组的字节写入流;
        /// </summary>
        /// <param name="_data">字节数组; </param>
        public void Write(Byte[] _data)
        {
            // Null or empty arrays are ignored before the writable check.
            if( _data == null || _data.Length == 0 ) 
            {
                return;
            }
            if( !m_writable )
            {
                return;
            }
            this.WriteCore(_data, 0, _data.Length);
        }
        /// <summary>
        /// 将指定字节数组的字节写入流;
        /// </summary>
        /// <param name="_data">字节数组; </param>
        /// <param name="_index">字节数组中开始写入的数据的索引; </param>
        /// <param name="_count">要写入的字节数; </param>
        public void Write(Byte[] _data, Int32 _index, Int32 _count)
        {
            // Only the array itself is checked here; _index and _count are passed on as they are
            // to the underlying stream's Write.
            if (_data == null || _data.Length == 0)
            {
                return;
            }
            if (!m_writable)
            {
                return;
            }
            this.WriteCore(_data, _index, _count);
        }

        /// <summary>
        /// 将指定的布尔值写入此流; 写入一个字节;
        /// </summary>
        /// <param name="_value">布尔值; </param>
        public void Write(Boolean _value)
        {
            if (!m_writable)
            {
                return;
            }
            // A boolean is stored as one byte, 1 or 0. ReadBoolean treats any nonzero byte as
            // true.
            if (_value)
            {
                this.WriteCore((byte)1);
            }
            else
            {
                this.WriteCore((byte)0);
            }
        }
        /// <summary>
        /// 将指定的无符号字节写入此流;
        /// </summary>
        /// <param name="_value">字节; </param>
        public void Write(Byte _value)
        {
            if (!m_writable) 
            {
                return;
            }
            WriteCore(_value);
        }
        /// <summary>
        /// 将两个字节的带符号整数写入此流;
        /// </summary>
        /// <param name="_value">要写入的带符号整数; </param>
        public void Write(Int16 _value)
        {
            if (!m_writable)
            {
                return;
            }
            // BitConverter yields 2 bytes in machine byte order. ReadInt16 decodes them with the
            // same converter.
            Byte[] array = BitConverter.GetBytes(_value);
            WriteCore(array, 0, array.Length);
            array = null;
        }
        /// <summary>
        /// 将两个字节的无符号整数写入此流;
        /// </summary>
        /// <param name="_value">要写入的无符号整数; </param>
        public void Write(UInt16 _value)
        {
            if (!m_writable)
            {
                return;
            }
            // Two bytes, matching ReadUInt16.
            Byte[] array = BitConverter.GetBytes(_value);
            WriteCore(array, 0, array.Length);
            array = null;
        }
        /// <summary>
        /// 将四个字节的带符号整数写入此流;
        /// </summary>
        /// <param name="_value">要写入的带符号整数; </param>
        public void Write(Int32 _value)
        {
            if (!m_writable)
            {
                return;
            }
            // Four bytes. This is also the length prefix format used by Write(String).
            Byte[] array = BitConverter.GetBytes(_value);
            WriteCore(array, 0, array.Length);
            array = null;
        }
        /// <summary>
        /// 将四个字节的无符号整数写入此流; 
        /// </summary>
        /// <param name="_value">要写入的无符号整数; </param>
        public void Write(UInt32 _value)
        {
            if (!m_writable)
            {
                return;
            }
            // Four bytes, matching ReadUInt32.
            Byte[] array = BitConverter.GetBytes(_value);
            WriteCore(array, 0, array.Length);
            array = null;
        }
        /// <summary>
        /// 将八个字节的带符号整数写入流;
        /// </summary>
        /// <param name="_value">要写入的带符号整数; </param>
        public void Write(long _value)
        {
            if (!m_writable)
            {
                return;
            }
            // Eight bytes. Write(DateTime) also uses this overload.
            Byte[] array = BitConverter.GetBytes(_value);
            WriteCore(array, 0, array.Length);
            array = null;
        }
        /// <summary>
        /// 将八个字节的无符号整数写入流;
        /// </summary>
        /// <param name="_value">要写入的无符号整数; </param>
        public void Write(ulong _value)
        {
            if (!m_writable)
            {
                return;
            }
            // Eight bytes, matching ReadUInt64.
            Byte[] array = BitConverter.GetBytes(_value);
            WriteCore(array, 0, array.Length);
            array = null;
        }
        /// <summary>
        /// 将四个字节的带符号浮点数写入此流;
        /// </summary>
        /// <param name="_value">要写入的浮点数; </param>
        public void Write(float _value)
        {
            if (!m_writable)
            {
                return;
            }
            // Four-byte IEEE single, matching ReadSingle.
            Byte[] array = BitConverter.GetBytes(_value);
            WriteCore(array, 0, array.Length);
            array = null;
        }
        /// <summary>
        /// 将八个字节的带符号浮点数写入此流;
        /// </summary>
        /// <param name="_value">要写入的浮点数; </param>
        public void Write(double _value)
        {
            if (!m_writable)
            {
                return;
            }
            // Eight-byte IEEE double, matching ReadDouble.
            Byte[] array = BitConverter.GetBytes(_value);
            WriteCore(array, 0, array.Length);
            array = null;
        }
        /// <summary>
        /// 将十六个字节的带符号十进制数写入此流; 
        /// </summary>
        /// <param name="_value">要写入的带符号十进制数; </param>
        public void Write(decimal _value)
        {
            if (!m_writable)
            {
                return;
            }
            // ReadDecimal consumes exactly 16 bytes and decodes them with util.Bits.GetDecimal, so
            // the array produced here must be 16 bytes in that same layout for later values to
            // stay aligned.
            byte[] array = util.Bits.GetBytes(_value);
            WriteCore(array, 0, array.Length);
            array = null;
        }
        /// <summary>
        /// 将八个字节的时间日期值写入此流; 
        /// </summary>
        /// <param name="_value">日期时间类型的属性值; </param>
        public void Write(DateTime _value)
        {
            if (!m_writable)
            {
                return;
            }
            // DateTime.ToBinary packs the ticks and the Kind into one long, and ReadDateTime
            // reverses it with DateTime.FromBinary. That makes 8 bytes on disk.
            Write(_value.ToBinary());
        }
        /// <summary>
        /// 将 Unicode 字符写入此流;
        /// </summary>
        /// <param name="_value">一个 Unicode 字符;</param>
        public void Write(Char _value)
        {
            // The char is stored as its 16-bit code unit. The writable check is left to
            // Write(Int16), and ReadChar reads the 2 bytes back.
            Write((short)_value);
        }
        /// <summary>
        /// 将字符串写入此流;
        /// 首先写入一个整数值（指示字符串中的字节数）; 然后将以此类的编码格式编码的字符串作为数据写入此流;
        /// </summary>
        /// <param name="_value">要写入的值; </param>
        public void Write(String _value)
        {
            if (!m_writable)
            {
                return;
            }
            int byteCount;
            // Null and empty strings both get a prefix of 0, so ReadString returns string.Empty
            // for either; null does not survive a round trip.
            if( string.IsNullOrEmpty(_value) )
            {
                byteCount = 0;
            }
            else
            {
                // The prefix counts bytes, not characters. Example: "ab" in UTF-16 is 4 bytes, so
                // 4 is written and then 4 data bytes follow, 8 bytes in total.
                byteCount = m_encoding.GetByteCount(_value);
            }
            //写入字符占用的字节数;
            this.Write(byteCount);
            // An empty string ends after its 4-byte prefix.
            if( byteCount == 0 )
            {
                return;
            }
 
            //写入字符;
            byte[] bytes = m_encoding.GetBytes(_value);
            this.WriteCore(bytes, 0, bytes.Length);
            bytes = null;
        }

        #endregion

        #region Read

        /// <summary>
        /// 从基础流的当前位置读取指定长度的字节数组, 且基础流的当前位置加长;
        /// </summary>
        /// <param name="_count">要读取的字节数; ( 大于0 )</param>
        protected Byte[] ReadCore(Int32 _count)
        {
            // The array always has _count elements. If the file ends early, only the bytes
            // actually read are filled and the rest stay zero, so a fixed-size value read near the
            // end is decoded from those zeros.
            Byte[] array = new Byte[_count];
            ReadCore(array, 0, _count);

            return array;
        }
        /// <summary>
        /// 从基础流中读取指定长度的字节数组, 且基础流的当前位置加长;
        /// </summary>
        /// <param name="_data">字节数组; </param>
        /// <param name="_index">字节数组中开始存放读取的数据的索引; </param>
        /// <param name="_count">要读取的字节数; ( 大于0 )</param>
        /// <returns>读取的字节数量; </returns>
        protected Int32 ReadCore(Byte[] _data, Int32 _index, Int32 _count)
        {
            // Returns how many bytes were really read, which may be fewer than requested at end of
            // file. The position is then set to start plus that count.
            long lastPosition = m_fstream.Position;
            int readCount = m_fstream.Read(_data, _index, _count);
            //跳过已读取的数据;
            m_fstream.Position = lastPosition + readCount;
            return readCount;
        }
        /// <summary>
        /// 从流中读指定数量的字节; 读取成功后缓冲区的位置会加长;
        /// </summary>
        /// <param name="_count">要读取的字节的数目;</param>
        /// <returns>读取的数据;</returns>
        public byte[] Read( Int32 _count )
        {
            // Returns null both when reading is not allowed and when _count is not positive.
            if (!m_readable)
            {
                return null;
            }
            if (_count <= 0)
            {
                return null;
            }

            return ReadCore(_count);
        }
        /// <summary>
        /// 从流中读取指定数量的字节;
        /// </summary>
        /// <param name="_data">字节数组, 将向该字节数组写入读取的数据; </param>
        /// <param name="_index">字节数组中开始存放读取的数据的索引; </param>
        /// <param name="_count">要读取的字节数; </param>
        public Int32 Read(Byte[] _data, Int32 _index, Int32 _count)
        {
            // Each rejection returns 0, the same value as reading at end of file, so the two cases
            // cannot be told apart by the caller.
            if (_data == null)
            {
                return 0;
            }
            if (_count <= 0 || _index < 0)
            {
                return 0;
            }
            if (!m_readable)
            {
                return 0;
            }
            return ReadCore(_data, _index, _count);
        }
        /// <summary>
        /// 流中读取布尔值; - 读取 1 个字节;
        /// </summary>
        /// <returns>如果字节值为零，则为 false，否则为 true;</returns>
        public Boolean ReadBoolean()
        {
            if( !m_readable )
            {
                return false;
            }
            // Consumes one byte; any nonzero value means true.
            if( ReadCore( 1 )[0] == 0 )
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 从流中读取无符号字节; - 读取 1 个字节;
        /// </summary>
        public byte ReadByte()
        {
            if( !m_readable )
            {
                return 0;
            }
            // Returns 0 when reading is not allowed, which cannot be told apart from a stored 0
            // byte.
            return ReadCore(1)[0];
        }
        /// <summary>
        /// 从此流中读取两个字节并使流的当前位置提升两个字节;
        /// </summary>
        public short ReadInt16()
        {
            if( !m_readable )
            {
                return 0;
            }
            Byte[] array = ReadCore(2);
            // Reads exactly 2 bytes and decodes them in machine byte order, matching Write(Int16).
            Int16 returnValue = BitConverter.ToInt16(array, 0);
            array = null;
            return returnValue;
        }
        /// <summary>
        /// 从此流中读取两个字节（无符号）并使流的当前位置提升两个字节;  
        /// </summary>
        public ushort ReadUInt16()
        {
            if( !m_readable )
            {
                return 0;
            }
            Byte[] array = ReadCore(2);
            // Reads 2 bytes, matching Write(UInt16).
            UInt16 returnValue = BitConverter.ToUInt16(array, 0);
            array = null;
            return returnValue;
        }
        /// <summary>
        /// 从此流中读取四个字节并使流的当前位置前进四个字节;
        /// </summary>
        public int ReadInt32()
        {
            if( !m_readable )
            {
                return 0;
            }
            Byte[] array = ReadCore(4);
            // Reads 4 bytes. ReadString uses this for its length prefix.
            Int32 returnValue = BitConverter.ToInt32(array, 0);
            array = null;
            return returnValue;
        }
        /// <summary>
        /// 从此流中读取四个字节（无符号）并使此流的当前位置前进四个字节;
        /// </summary>
        public uint ReadUInt32()
        {
            if( !m_readable )
            {
                return 0;
            }
            Byte[] array = ReadCore(4);
            // Reads 4 bytes, matching Write(UInt32).
            UInt32 returnValue = BitConverter.ToUInt32(array, 0);
            array = null;
            return returnValue;
        }
        /// <summary>
        /// 从流中读取八个字节的带符号整数;
        /// 将使流的当前位置提升八个字节。
        /// </summary>
        public Int64 ReadInt64()
        {
            if( !m_readable )
            {
                return 0;
            }
            Byte[] array = ReadCore(8);
            // Reads 8 bytes. ReadDateTime reads through this method.
            Int64 returnValue = BitConverter.ToInt64(array, 0);
            array = null;
            return returnValue;
        }
        /// <summary>
        /// 从流中读取八个字节的无符号整数;
        /// 将使流的当前位置提升八个字节。
        /// </summary>
        public ulong ReadUInt64()
        {
            if( !m_readable )
            {
                return 0;
            }
            Byte[] array = ReadCore(8);
            // Reads 8 bytes, matching Write(UInt64).
            UInt64 returnValue = BitConverter.ToUInt64(array, 0);
            array = null;
            return returnValue;
        }
        /// <summary>
        /// 从流中读取 4 字节浮点值;
        /// 将使流的当前位置提升四个字节。
        /// </summary>
        public Single ReadSingle()
        {
            if( !m_readable )
            {
                return 0;
            }
            Byte[] array = ReadCore(4);
            // Reads 4 bytes, matching Write(Single).
            Single returnValue = BitConverter.ToSingle(array, 0);
            array = null;
            return returnValue;
        }
        /// <summary>
        /// 从流中读取 8 字节浮点值;
        /// 将使流的当前位置提升八个字节。
        /// </summary>
        public double ReadDouble()
        {
            if( !m_readable )
            {
                return 0;
            }
            Byte[] array = ReadCore(8);
            // Reads 8 bytes, matching Write(Double).
            Double returnValue = BitConverter.ToDouble(array, 0);
            array = null;
            return returnValue;
        }
        /// <summary>
        /// 从流中读取 16 字节十进制数;
        /// 将使流的当前位置提升十六个字节。
        /// </summary>
        public decimal ReadDecimal()
        {
            if( !m_readable )
            {
                return decimal.Zero;
            }
            Byte[] array = this.ReadCore(16);
            // Reads 16 bytes; the layout is whatever util.Bits defines for decimals.
            Decimal returnValue = util.Bits.GetDecimal(array, 0);
            array = null;
            return returnValue;
        }
        /// <summary>
        /// 从流中读取 8 字节时间日期值;
        /// </summary>
        public DateTime ReadDateTime()
        {
            if( !m_readable )
            {
                return new DateTime();
            }
            // Returns default(DateTime) when reading is not allowed. Otherwise it decodes the
            // 8-byte value written by Write(DateTime).
            return DateTime.FromBinary(this.ReadInt64());
        }
        /// <summary>
        /// 从流中读取 2 字节 Unicode 字符;
        /// 将使流的当前位置提升两个字节。
        /// </summary>
        public char ReadChar()
        {
            if( !m_readable )
            { 
                return '\0';
            }
            Byte[] array = ReadCore(2);
            // Reads 2 bytes, mirroring Write(Char), which stores the value as an Int16.
            char returnValue = BitConverter.ToChar(array, 0);
            array = null;
            return returnValue;
        }
        /// <summary>
        /// 从此流中读取字符串; 字符串有长度前缀, 按次序写入;
        /// 由编码器确定该字符串的布局的需要的字节数，将使流的当前位置提升该字符串的长度;
        /// </summary>
        public String ReadString()
        {
            if( !m_readable )
            {
                return string.Empty;
            }
            // Reads the 4-byte byte-count prefix written by Write(String).
            Int32 byteCount = this.ReadInt32();
            // A zero or negative prefix yields an empty string after only the 4 prefix bytes are
            // consumed.
            if( byteCount <= 0 )
            {
                return string.Empty;
            }
            Byte[] bytes = this.ReadCore(byteCount);
            // Decodes with the current Encoding. It must match the encoding used when writing, or
            // the text comes out garbled even though the length is right.
            String returnValue = m_encoding.GetString(bytes);
            bytes = null;
            return returnValue;
        }

        #endregion

        #region operate

        /// <summary>
        /// 清理内部缓冲区的数据到基础流;
        /// </summary>
        public void Flush()
        {
            if( m_fstream != null )
            {
                // Forwards to the underlying stream; does nothing when no file is open.
                m_fstream.Flush();
            }
        }
        /// <summary>
        /// 关闭文件;
        /// </summary>
        public void Close()
        {
            if( m_fstream != null )
            {
                // Resets all state together, so afterwards reads return defaults, writes are
                // ignored, and Length and Position report 0.
                m_opened = false;
                m_fstream.Close();
                m_fstream.Dispose();
                m_fstream = null;
                m_readable = false;
                m_writable = false;
            }
        }
        /// <summary>
        /// 打开文件; 文件存在则默认为读写方式打开，不存在则新建文件;
        /// </summary>
        public Boolean Open(String _file)
        {
            // Defaults to a writable open, which creates the file if it is missing.
            return Open(_file, true);
        }
        /// <summary>
        /// 打开文件; 文件存在则打开，不存在则新建文件;
        /// </summary>
        /// <param name="_file">文件名（路径）; </param>
        /// <param name="_writable">文件是否能够写入数据;</param>
        public Boolean Open( String _file, Boolean _writable )
        {
            // Any previously opened file is released first, even if the new open then fails.
            Close();
            if (string.IsNullOrEmpty(_file))
            {
                return false;
            }

            FileAccess access;
            FileShare share;
            // Writable access takes the file with FileShare.None, so no other handle can open it
            // while this one is open.
            if (_writable)
            {
                access = FileAccess.ReadWrite;
                share = FileShare.None;
                m_writable = true;
            }
            else
            {
                // A read-only open never creates a file; a missing path just returns false.
                if (!File.Exists(_file))
                {
                    return false;
                }
                access = FileAccess.Read;
                m_writable = false;
                // Read-only opens share read access, so other readers can open the file at the
                // same time.
                share = FileShare.Read; 
            }

            // For read-only opens the earlier existence check means this branch is the one
            // normally taken.
            if (File.Exists(_file))
            {
                try
                {
                    // FileMode.Open keeps the existing contents. The cursor is set to 0 so reading
                    // starts at the beginning of the file.
                    m_fstream = new System.IO.FileStream(_file, System.IO.FileMode.Open, access, share);
                    m_opened = true;
                    m_fstream.Position = 0;
                    m_readable = true;
                    return true;
                }
                catch
                {
                    // An open failure, such as the file being locked by another handle, clears the
                    // flags and returns false without rethrowing.
                    m_readable = false;
                    m_writable = false;
                    m_fstream = null;
                    return false;
                }
            }
            else
            {
                try
                {
                    // A missing file is created through FileHelper with read-write exclusive
                    // access. Both flags end up true regardless of _writable, although only the
                    // writable path reaches this branch.
                    m_fstream = FileHelper.OpenFile(_file, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
                    m_opened = true;
                    m_readable = true;
                    m_writable = true;
                    return true;
                }
                catch
                {
                    m_readable = false;
                    m_writable = false;
                    m_fstream = null;
                    return false;
                }
            }
        }
        /// <summary>
        /// 获取方法 Open 是否被调用过;
        /// </summary>
        public Boolean IsOpen
        {
            // Reflects the last Open or Close: true only after a successful Open and until Close.
            get { return m_opened; }
        }

        #endregion
    }
}
