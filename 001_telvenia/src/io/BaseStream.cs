/*
 * Keeps an in-memory byte buffer with a capacity, a valid length (Count) and a read/write
 * position, all shared by every member. Write and WriteByte place bytes at the position and raise
 * Count when they pass the old end; AppendBytes adds bytes at Count without moving the position;
 * Read and ReadByte take bytes from the position up to Count. Only the WriteByte overloads grow
 * the array, going through IsWritable and then ResizeIncrease and ResizeCore; the protected
 * WriteProtected and ReadProtect do no checks, so callers must confirm space first. Search,
 * removal, hex dump and save helpers work only on the first Count bytes, and the Find* integer
 * helpers build their byte patterns in the configured Endian order.
 */
using System;

using System.IO;
using System.Text;

using telvenia.util;

namespace telvenia.io
{
    /// <summary>
    /// 流基类
    /// </summary>
    public class BaseStream
    {
        /// <summary>
        /// 字符编码
        /// </summary>
        private Encoding m_encoding;
        /// <summary>
        /// 流数据缓冲
        /// </summary>
        private byte[] m_buffer;
        /// <summary>
        /// 缓冲中有效的数据长度，如果为0则为空
        /// </summary>
        private int m_bufferCount;
        /// <summary>
        /// 缓冲的总大小
        /// </summary>
        private int m_bufferSize;
        /// <summary>
        /// 当前数据访问位置索引
        /// </summary>
        private int m_index;
        /// <summary>
        /// 数据大小头尾顺序
        /// </summary>
        private Endian m_endian;
        /// <summary>
        /// 系统大小头尾顺序
        /// </summary>
        private Endian m_endianSys;
        /// <summary>
        /// 是否可以读取
        /// </summary>
        private bool m_readable;
        /// <summary>
        /// 是否可以写入
        /// </summary>
        private bool m_writable;
        /// <summary>
        /// 是否已经释放，如果是，不再支持任何操作
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// 构造函数，使用默认的缓冲大小
        /// </summary>
        public BaseStream() : this(4096) { }
        /// <summary>
        /// 构造函数，初始化缓冲大小
        /// </summary>
        /// <param name="_capacity">初始缓冲大小</param>
        public BaseStream(int _capacity)
        {
            m_bufferSize = _capacity;
            // The requested capacity is kept only when it lies between CAPACITY_MINIMUMSIZE and
            // CAPACITY_MAXIMUMSIZE (512 bytes to 100 MB); a value outside that range, such as 100
            // or 200 MB, falls back to 64 KB rather than being clamped to the nearer bound as
            // ResizeCore does. The default of 4096 is in range and is used as given.
            if (m_bufferSize < CAPACITY_MINIMUMSIZE || m_bufferSize > CAPACITY_MAXIMUMSIZE)
            {
                m_bufferSize = KBYTE * 64;
            }

            // A new stream starts empty with the position at 0, so Count measures the valid bytes
            // while the array length is the capacity.
            m_bufferCount = 0;
            m_index = 0;
            m_buffer = new byte[m_bufferSize];

            m_readable = true;
            m_writable = true;
            m_disposed = false;
            // The data byte order starts out equal to the machine's, so the Find* integer helpers
            // search for native layout until Endian is changed.
            m_endianSys = GetSysEndian();
            m_endian = m_endianSys;
            // Encoding.Unicode is UTF-16 little-endian; no member shown here reads the encoding
            // except the two encoding properties.
            m_encoding = Encoding.Unicode;
        }
        /// <summary>
        /// 构造函数，初始化全部数据
        /// </summary>
        /// <param name="_data">数据</param>
        public BaseStream(byte[] _data) : this(_data, -1, true) { }
        /// <summary>
        /// 构造函数，初始化全部数据
        /// </summary>
        /// <param name="_data">数据</param>
        /// <param name="_count">数据有效长度</param>
        public BaseStream(byte[] _data, int _count) : this(_data, _count, true) { }
        /// <summary>
        /// 构造函数，初始化全部数据，传入数据流类型
        /// </summary>
        /// <param name="_data">数据</param>
        /// <param name="_count">数据有效长度</param>
        /// <param name="_writable">是否支持写入</param>
        public BaseStream(byte[] _data, int _count, bool _writable)
        {
            // A null or empty array gives the same empty 64 KB buffer as the capacity constructor;
            // _writable still decides whether writes are allowed.
            if (_data == null || _data.Length == 0)
            {
                m_bufferSize = KBYTE * 64;
                m_bufferCount = 0;
                m_index = 0;
                m_buffer = new byte[m_bufferSize];
            }
            else
            {
                // A negative count, which the one-argument overload passes as -1, means the whole
                // array holds valid data.
                if (_count < 0)
                {
                    _count = _data.Length;
                }
                // The caller's array becomes the buffer itself, so writes through this stream
                // change that array and outside changes to it show here, until a growth replaces
                // the array with a new one.
                m_buffer = _data;
                m_bufferSize = m_buffer.Length;
                // Count is taken as given while the position starts at 0, so reads begin at the
                // first byte of the array.
                m_bufferCount = _count;
                m_index = 0;
            }

            m_readable = true;
            // Reading is always enabled; writability is the only flag a caller can choose.
            m_writable = _writable;
            m_disposed = false;
            m_endianSys = GetSysEndian();
            m_endian = m_endianSys;
            m_encoding = Encoding.Unicode;
        }
        /// <summary>
        /// 释放当前数据所有占用的资源
        /// </summary>
        public virtual void Dispose()
        {
            // The buffer and encoding references are dropped and the flag is set once; a second
            // call finds the flag set and does nothing.
            if (!IsDisposed)
            {
                m_buffer = null;
                m_encoding = null;
                m_disposed = true;
            }
        }
        /// <summary>
        /// 字符编码
        /// </summary>
        public Encoding Encoding
        {
            get { return m_encoding; }
            set { m_encoding = value; }
        }
        /// <summary>
        /// 字符编码表
        /// </summary>
        public int EncodingCodePage
        {
            get { return m_encoding.CodePage; }
            set
            {
                try
                {
                    // Encoding.GetEncoding throws for an unknown or unsupported code page; any
                    // such failure leaves the encoding set to UTF-16 instead of reaching the
                    // caller.
                    m_encoding = Encoding.GetEncoding(value);
                }
                catch
                {
                    m_encoding = Encoding.Unicode;
                }
            }
        }
        /// <summary>
        /// 获取原始数据段，第一个字节下标是0
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public byte[] BaseBuffer
        {
            // The internal array itself is returned. Its Length is the capacity, so only the first
            // Count bytes are valid, and because growth swaps in a new array, a reference taken
            // earlier stops seeing later writes.
            get { return m_buffer; }
        }
        /// <summary>
        /// 缓冲的实际容量，会根据情况自动扩充
        /// </summary>
        public int Capacity
        {
            get
            {
                return m_bufferSize;
            }
            set
            {
                // Setting a capacity can only grow the buffer: the value is clamped to 512 bytes
                // through 100 MB and is ignored when it is not larger than the current size.
                ResizeCore(value);
            }
        }
        /// <summary>
        /// 返回当前数据中一共有多少个有效的字节
        /// </summary>
        public int Count
        {
            // Count and Length read the same field and always agree.
            get { return m_bufferCount; }
        }
        /// <summary>
        /// 返回当前数据中一共有多少个有效的字节
        /// </summary>
        public int Length
        {
            get { return m_bufferCount; }
        }
        /// <summary>
        /// 返回后续可写空间的长度
        /// </summary>
        public int FreeLength
        {
            // Free space is measured from the end of the valid data, which is where AppendBytes
            // writes; Write and WriteByte instead measure room from Position.
            get { return m_bufferSize - m_bufferCount; }
        }
        /// <summary>
        /// 当前数据的访问位置，这个位置是数据内的索引
        /// </summary>
        public virtual int Position
        {
            get { return m_index; }
            set
            {
                // The position is clamped into 0..Count; e.g. with 10 valid bytes, setting 15
                // gives 10 and setting -3 gives 0, so this setter never places the position past
                // the valid data.
                m_index = value;
                if (m_index < 0)
                {
                    m_index = 0;
                }
                else if (m_index > m_bufferCount)
                {
                    m_index = m_bufferCount;
                }
            }
        }
        /// <summary>
        /// 当前数据是否可读
        /// </summary>
        public bool CanRead
        {
            get { return m_readable; }
        }
        /// <summary>
        /// 当前数据是否可以写入数据
        /// </summary>
        public bool CanWrite
        {
            get { return m_writable; }
        }
        /// <summary>
        /// 标记当前流是否已经释放，一旦释放标记，则不能再进行所有操作
        /// </summary>
        public bool IsDisposed
        {
            get { return m_disposed; }
        }
        /// <summary>
        /// 实际调整缓冲总大小
        /// </summary>
        /// <param name="_newSize">预期的新的大小</param>
        private void ResizeCore(int _newSize)
        {
            // Clamping runs before the size comparison, so a request above 100 MB grows the buffer
            // only to 100 MB, and a request at or below the current size returns without change;
            // the buffer is never shrunk here.
            if (_newSize < CAPACITY_MINIMUMSIZE)
            {
                _newSize = CAPACITY_MINIMUMSIZE;
            }
            if (_newSize > CAPACITY_MAXIMUMSIZE)
            {
                _newSize = CAPACITY_MAXIMUMSIZE;
            }
            if (_newSize <= m_bufferSize)
            {
                return;
            }

            // The whole old array is copied, including bytes past Count, and neither Count nor the
            // position is touched, so growth changes only the capacity.
            byte[] oldBuffer = m_buffer;
            m_bufferSize = _newSize;
            m_buffer = new byte[m_bufferSize];
            Buffer.BlockCopy(oldBuffer, 0, m_buffer, 0, oldBuffer.Length);
        }
        /// <summary>
        /// 增加缓冲区的大小
        /// </summary>
        /// <param name="_size">缓冲的大小的需要增量</param>
        private void ResizeIncrease(int _size)
        {
            // The new size is the current size plus the larger of 2% of it and the requested
            // increment, rounded up to a whole 4 KB block. E.g. a 4096-byte buffer needing 100
            // more bytes: 81.92 is below 100 so 100 is used, 4096 + 100 = 4196, 4196 / 4096 rounds
            // up to 2 blocks, giving 8192.
            double value = m_bufferSize;
            value *= CAPACITY_GROWFACTOR;
            if (value < _size)
            {
                value = _size;
            }
            value += m_bufferSize;
            value /= BLOCK_BYTE;
            value = Math.Ceiling(value);
            // A second example: a 65536-byte buffer needing 10 bytes takes the 2% figure of
            // 1310.72, totals 66846.72, which is 16.32 blocks rounded up to 17, so the new size is
            // 69632.
            _size = (int)(value * BLOCK_BYTE);
            ResizeCore(_size);
        }
        /// <summary>
        /// 数据大小头尾顺序，Little（小的优先）或Big（大的优先）
        /// </summary>
        public Endian Endian
        {
            get { return m_endian; }
            set { m_endian = value; }
        }
        /// <summary>
        /// 当前系统的头尾顺序
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Endian SystemEndian
        {
            get { return m_endianSys; }
        }
        /// <summary>
        /// 查看系统大小头尾顺序，是小的优先还是大的优先
        /// </summary>
        private Endian GetSysEndian()
        {
            byte[] b;
            short testNum = 10;
            b = BitConverter.GetBytes(testNum);
            // BitConverter lays out the value 10 in machine order; the low byte first means the
            // machine is little-endian, anything else is treated as big-endian.
            if (b[0] == (byte)10 && b[1] == (byte)0)
            {
                return Endian.Little;
            }
            else
            {
                return Endian.Big;
            }
        }
        /// <summary>
        /// 是否可以写入指定大小的数据
        /// </summary>
        /// <param name="_count">预计要写入的大小</param>
        /// <returns>是否支持</returns>
        protected bool IsWritable(int _count)
        {
            // Every WriteByte overload calls this first; a read-only stream refuses at once
            // without growing the buffer.
            if (!m_writable)
            {
                return false;
            }
            // Growth is requested only when the write would run past the capacity. Because
            // ResizeCore stops at 100 MB, the recheck can still fail, and then the whole write is
            // refused.
            if (m_index + _count > m_bufferSize)
            {
                ResizeIncrease(_count);
                if (m_index + _count > m_bufferSize)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 保护的写入数据操作，直接把数据复制到缓冲区对应的索引位置，并修改索引位置和数据长度
        /// </summary>
        /// <param name="_data">数据</param>
        protected void WriteProtected(byte[] _data)
        {
            // No checks are made here: the caller must already know the bytes fit, e.g. through
            // IsWritable, or BlockCopy throws.
            Buffer.BlockCopy(_data, 0, m_buffer, m_index, _data.Length);

            m_index += _data.Length;
            // Count rises only when the write runs past the old end; overwriting bytes in the
            // middle of the valid data leaves it unchanged.
            if (m_index > m_bufferCount)
            {
                m_bufferCount = m_index;
            }
        }
        /// <summary>
        /// 保护的写入数据操作，直接把数据复制到缓冲区对应的索引位置，并修改索引位置和数据长度
        /// </summary>
        /// <param name="_data">数据</param>
        /// <param name="_index">复制源数组的起始下标</param>
        /// <param name="_count">要写入的数据总量</param>
        protected void WriteProtected(byte[] _data, int _index, int _count)
        {
            // As with the one-argument form, the caller must make sure the source range lies
            // inside _data and that m_index + _count stays within the buffer.
            Buffer.BlockCopy(_data, _index, m_buffer, m_index, _count);

            m_index += _count;
            if (m_index > m_bufferCount)
            {
                m_bufferCount = m_index;
            }
        }
        /// <summary>
        /// 占位需要的数据长度，使数据向后延长，已有数据位置和长度都不受影响
        /// </summary>
        /// <param name="_length">要延长的数据长度</param>
        protected void AddVirtualBytes(int _length)
        {
            // The valid length is moved without writing anything: the added bytes are whatever the
            // buffer already holds there, and a negative length shortens the data. The buffer is
            // not grown, so callers must keep the new Count within Capacity.
            m_bufferCount += _length;
            if (m_bufferCount < 0)
            {
                m_bufferCount = 0;
                if (m_index >= m_bufferCount)
                {
                    m_index = m_bufferCount - 1;
                }
            }
        }
        /// <summary>
        /// 写入数据，直接把数据复制到缓冲区对应的索引位置，并修改索引位置和数据长度
        /// </summary>
        /// <param name="_data">数据</param>
        public void Write(byte[] _data)
        {
            // A read-only stream or a null array makes this a silent no-op; no result tells the
            // caller that nothing was written.
            if (!m_writable)
            {
                return;
            }
            if (_data == null)
            {
                return;
            }
            // Room is counted from the position to the end of the capacity, and the buffer is not
            // grown here, so only what fits is copied and the rest of _data is left out. E.g. with
            // capacity 4096, position 4090 and a 10-byte array, 6 bytes are written and the
            // position becomes 4096.
            int count = m_bufferSize - m_index;
            if (count > _data.Length)
            {
                count = _data.Length;
            }
            WriteProtected(_data, 0, count);
        }
        /// <summary>
        /// 写入数据，直接把数据复制到缓冲区对应的索引位置，并修改索引位置和数据长度
        /// </summary>
        /// <param name="_data">数据</param>
        /// <param name="_index">复制源数组的起始下标</param>
        /// <param name="_count">要写入的数据总量</param>
        public void Write(byte[] _data, int _index, int _count)
        {
            if (!m_writable)
            {
                return;
            }
            if (_data == null)
            {
                return;
            }
            // A start index outside the source array writes nothing.
            if (_index < 0 || _index >= _data.Length)
            {
                return;
            }
            // The bytes copied are the smallest of the room left in the capacity, the requested
            // _count and the bytes left in the source; e.g. 100 bytes of room, _count 50 and a
            // 40-byte array read from _index 10 copy 30 bytes.
            int count = m_bufferSize - m_index;
            if (count > _count)
            {
                count = _count;
            }
            if (count > _data.Length - _index)
            {
                count = _data.Length - _index;
            }
            WriteProtected(_data, _index, count);
        }
        /// <summary>
        /// 写入单字节数据，直接把数据复制到缓冲区对应的索引位置，并修改索引位置和数据长度
        /// </summary>
        /// <param name="_value">要写入的单字节数据</param>
        public void WriteByte(byte _value)
        {
            // IsWritable may grow the buffer first, so single-byte writes keep succeeding until
            // the 100 MB cap is reached.
            if (IsWritable(1))
            {
                m_buffer[m_index] = _value;
                m_index++;

                if (m_index > m_bufferCount)
                {
                    m_bufferCount = m_index;
                }
            }
        }
        /// <summary>
        /// 写入单字节数据，直接把数据复制到缓冲区对应的索引位置，并修改索引位置和数据长度
        /// </summary>
        /// <param name="_value">要写入的单字节数据</param>
        /// <param name="_count">需要重复的次数</param>
        public void WriteByte(byte _value, int _count)
        {
            // The whole run must fit, after growth if needed, or nothing is written; a count of
            // zero passes the check and writes nothing.
            if (!IsWritable(_count))
            {
                return;
            }
            // Count is updated once after the loop, because the position only moves forward during
            // it.
            for (int i = 0; i < _count; ++i)
            {
                m_buffer[m_index] = _value;
                m_index++;
            }

            if (m_index > m_bufferCount)
            {
                m_bufferCount = m_index;
            }
        }
        /// <summary>
        /// 写入单字节数据，直接把数据复制到缓冲区对应的索引位置，并修改索引位置和数据长度
        /// </summary>
        /// <param name="_value">要写入的单字节数据的int类型</param>
        public void WriteByte(int _value)
        {
            if (IsWritable(1))
            {
                // Only the low 8 bits of the int are stored; e.g. 300 is written as 44 and -1 as
                // 255.
                m_buffer[m_index] = (byte)_value;
                m_index++;

                if (m_index > m_bufferCount)
                {
                    m_bufferCount = m_index;
                }
            }
        }
        /// <summary>
        /// 写入单字节数据，直接把数据复制到缓冲区对应的索引位置，并修改索引位置和数据长度
        /// </summary>
        /// <param name="_value">要写入的单字节数据的int类型</param>
        /// <param name="_count">需要重复的次数</param>
        public void WriteByte(int _value, int _count)
        {
            if (!IsWritable(_count))
            {
                return;
            }
            // The int is cut to its low byte once, and that byte is repeated _count times.
            byte value = (byte)_value;
            for (int i = 0; i < _count; ++i)
            {
                m_buffer[m_index] = value;
                m_index++;
            }

            if (m_index > m_bufferCount)
            {
                m_bufferCount = m_index;
            }
        }
        /// <summary>
        /// 将一个指定的字节数组追加到当前尾部
        /// </summary>
        /// <param name="_data">要被追加的数组</param>
        /// <returns>是否成功追加</returns>
        public bool AppendBytes(byte[] _data)
        {
            // A count of 0 here means the whole array, and the true flag makes the call fail
            // unless all of it fits.
            return AppendBytes(_data, 0, 0, true);
        }
        /// <summary>
        /// 将一个指定的字节数组追加到当前尾部
        /// </summary>
        /// <param name="_data">要被追加的数组</param>
        /// <param name="_index">追加操作开始的数组中的位置</param>
        /// <param name="_count">要追加的字节数</param>
        /// <returns>是否成功追加</returns>
        public bool AppendBytes(byte[] _data, int _index, int _count)
        {
            return AppendBytes(_data, _index, _count, true);
        }
        /// <summary>
        /// 将一个指定的字节数组追加到当前尾部
        /// </summary>
        /// <param name="_data">要被追加的数组</param>
        /// <param name="_index">追加操作开始的数组中的位置</param>
        /// <param name="_count">要追加的字节数</param>
        /// <param name="_ignoreIncomplete">当追加的数据长度不够预期的长度时，是否进行追加数据</param>
        /// <returns>是否成功追加</returns>
        public bool AppendBytes(byte[] _data, int _index, int _count, bool _ignoreIncomplete)
        {
            if (_data == null || _data.Length == 0)
            {
                return false;
            }

            // A negative start index is treated as 0, while a start past the end of the array
            // appends nothing and returns false.
            if (_index < 0)
            {
                _index = 0;
            }
            if (_index >= _data.Length)
            {
                return false;
            }
            // 首先检查要追加的数据的大小
            int dataRight = _data.Length - _index;
            // A count of zero or less, or one that reaches past the source, takes every byte from
            // _index to the end of _data.
            if (_count <= 0 || _count >= dataRight)
            {
                _count = dataRight;
            }

            // 然后检查本地数据中余下的空间大小
            int left = m_bufferSize - m_bufferCount;
            // Space is the capacity beyond Count, and the buffer is never grown here; when
            // everything fits, left becomes the count to copy, otherwise it keeps the free-space
            // figure.
            if (left >= _count)
            {
                left = _count;
            }
            else
            {
                // With _ignoreIncomplete set, a short fit rejects the whole append; cleared, as
                // many bytes as fit are copied and true is still returned. E.g. with 10 bytes free
                // and 25 to append, true returns false, and false copies 10 bytes.
                if (_ignoreIncomplete)
                {
                    return false;
                }
            }

            // 复制数据
            Buffer.BlockCopy(_data, _index, m_buffer, Count, left);
            // The bytes land at Count rather than at Position, and the position is not moved;
            // Count grows by the number of bytes copied.
            m_bufferCount += left;
            return true;
        }
        /// <summary>
        /// 是否可以读取指定大小的数据
        /// </summary>
        /// <param name="_count">预计要读取的字节数</param>
        /// <returns>是否支持</returns>
        protected bool IsReadable(int _count)
        {
            // The public Read and ReadByte clamp instead of calling this; it is protected, so
            // derived classes can confirm a whole value is available before calling ReadProtect.
            if (!m_readable)
            {
                return false;
            }
            // True when at least _count bytes remain between the position and Count; e.g. with
            // Count 10 and position 7, a request for 3 passes and one for 4 fails.
            if (m_bufferCount - m_index >= _count)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 保护的读取操作，直接把数据复制到目标缓冲，并更改索引位置
        /// </summary>
        /// <param name="_data">目标对象</param>
        /// <param name="_index">读取的开始索引</param>
        /// <param name="_count">读取的数据个数</param>
        protected void ReadProtect(byte[] _data, int _index, int _count)
        {
            // No bounds are checked; callers must confirm the range first. Only the position
            // moves, and Count stays the same, so the bytes remain in the buffer after being read.
            Buffer.BlockCopy(m_buffer, m_index, _data, _index, _count);
            m_index += _count;
        }
        /// <summary>
        /// 读取数据
        /// </summary>
        /// <param name="_data">数组</param>
        /// <param name="_index">写入到数组中的开始索引</param>
        /// <param name="_count">读取数据的总量</param>
        /// <returns>实际读取的字节数</returns>
        public int Read(byte[] _data, int _index, int _count)
        {
            if (!m_readable)
            {
                return 0;
            }
            if (_data == null)
            {
                return 0;
            }
            // A destination start past the end of the array reads nothing; a negative start is
            // raised to 0 after this check.
            if (_index >= _data.Length)
            {
                return 0;
            }
            if (_index < 0)
            {
                _index = 0;
            }
            // The result is the smallest of the bytes left before Count, the requested _count and
            // the room in the destination; e.g. 20 valid bytes, position 15, _count 8 and 6 free
            // destination slots read 5 bytes. At the end of the data it returns 0.
            int count = m_bufferCount - m_index;
            if (count > _count)
            {
                count = _count;
            }
            if (count > (_data.Length - _index))
            {
                count = _data.Length - _index;
            }
            ReadProtect(_data, _index, count);
            return count;
        }
        /// <summary>
        /// 从流中读取下一字节，并把位置向后移1位
        /// </summary>
        /// <returns>返回流中的下一字节，如果已经到达流的末尾，则为 0。</returns>
        public byte ReadByte()
        {
            if (!m_readable)
            {
                return 0;
            }
            // At the end of the data 0 is returned and the position stays put, the same result as
            // reading a real zero byte; comparing Position with Count tells the two apart.
            if (m_index >= 0 && m_index < m_bufferCount)
            {
                return m_buffer[m_index++];
            }
            return 0;
        }
        /// <summary>
        /// 读取当前数据中所有有效的数据
        /// </summary>
        /// <returns>有效的数据</returns>
        public byte[] ReadAll()
        {
            // A copy of every valid byte from index 0 is returned regardless of the position, and
            // the position does not move.
            if (m_bufferCount == 0)
            {
                return new byte[0];
            }

            byte[] result = new byte[m_bufferCount];
            Buffer.BlockCopy(m_buffer, 0, result, 0, m_bufferCount);
            return result;
        }
        /// <summary>
        /// 查找单字节数据，开始搜索的索引是0
        /// </summary>
        /// <param name="_value">要查找的单字节数据</param>
        /// <returns>找到的索引下标</returns>
        public int Find(byte _value)
        {
            return Find(_value, 0);
        }
        /// <summary>
        /// 查找单字节数据，开始搜索的索引是0
        /// </summary>
        /// <param name="_value">要查找的单字节数据</param>
        /// <param name="_index">开始搜索的索引</param>
        /// <returns>找到的索引下标</returns>
        public int Find(byte _value, int _index)
        {
            // The valid bytes are scanned from _index upward; -1 means no match, which includes a
            // start at or past Count.
            for (int i = _index; i < m_bufferCount; ++i)
            {
                if (m_buffer[i] == _value)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// 查找双字节数据，开始搜索的索引是0，按默认的次序查找
        /// </summary>
        /// <param name="_value">要查找的双字节数据</param>
        /// <returns>找到的索引下标</returns>
        public int FindInt16(short _value)
        {
            // The pattern is the value's bytes in the stream's Endian order: native order,
            // reversed when Endian differs from the machine's. E.g. searching for 1 as big-endian
            // on a little-endian machine turns 01 00 into 00 01.
            byte[] pattern = BitConverter.GetBytes(_value);
            if (m_endian != m_endianSys)
            {
                Array.Reverse(pattern);
            }
            return FindBytes(pattern, 0);
        }
        /// <summary>
        /// 查找双字节数据，开始搜索的索引是0，按默认的次序查找
        /// </summary>
        /// <param name="_value">要查找的双字节数据</param>
        /// <param name="_index">开始搜索的索引</param>
        /// <returns>找到的索引下标</returns>
        public int FindInt16(short _value, int _index)
        {
            byte[] pattern = BitConverter.GetBytes(_value);
            if (m_endian != m_endianSys)
            {
                Array.Reverse(pattern);
            }
            return FindBytes(pattern, _index);
        }
        /// <summary>
        /// 查找无符号双字节数据，开始搜索的索引是0，按默认的次序查找
        /// </summary>
        /// <param name="_value">要查找的双字节数据</param>
        /// <returns>找到的索引下标</returns>
        public int FindUInt16(ushort _value)
        {
            // Unsigned values give the same byte pattern as signed values of equal size and bits,
            // so matching works the same way as FindInt16.
            byte[] pattern = BitConverter.GetBytes(_value);
            if (m_endian != m_endianSys)
            {
                Array.Reverse(pattern);
            }
            return FindBytes(pattern, 0);
        }
        /// <summary>
        /// 查找无符号双字节数据，开始搜索的索引是0，按默认的次序查找
        /// </summary>
        /// <param name="_value">要查找的双字节数据</param>
        /// <param name="_index">开始搜索的索引</param>
        /// <returns>找到的索引下标</returns>
        public int FindUInt16(ushort _value, int _index)
        {
            byte[] pattern = BitConverter.GetBytes(_value);
            if (m_endian != m_endianSys)
            {
                Array.Reverse(pattern);
            }
            return FindBytes(pattern, _index);
        }
        /// <summary>
        /// 查找4字节数据，开始搜索的索引是0，按默认的次序查找
        /// </summary>
        /// <param name="_value">要查找的4字节数据</param>
        /// <returns>找到的索引下标</returns>
        public int FindInt32(int _value)
        {
            // For 4 bytes, FindInt32(1) searches for 01 00 00 00 in little-endian order and 00 00
            // 00 01 in big-endian order.
            byte[] pattern = BitConverter.GetBytes(_value);
            if (m_endian != m_endianSys)
            {
                Array.Reverse(pattern);
            }
            return FindBytes(pattern, 0);
        }
        /// <summary>
        /// 查找4字节数据，开始搜索的索引是0，按默认的次序查找
        /// </summary>
        /// <param name="_value">要查找的4字节数据</param>
        /// <param name="_index">开始搜索的索引</param>
        /// <returns>找到的索引下标</returns>
        public int FindInt32(int _value, int _index)
        {
            byte[] pattern = BitConverter.GetBytes(_value);
            if (m_endian != m_endianSys)
            {
                Array.Reverse(pattern);
            }
            return FindBytes(pattern, _index);
        }
        /// <summary>
        /// 查找无符号4字节数据，开始搜索的索引是0，按默认的次序查找
        /// </summary>
        /// <param name="_value">要查找的无符号4字节数据</param>
        /// <returns>找到的索引下标</returns>
        public int FindUInt32(uint _value)
        {
            byte[] pattern = BitConverter.GetBytes(_value);
            if (m_endian != m_endianSys)
            {
                Array.Reverse(pattern);
            }
            return FindBytes(pattern, 0);
        }
        /// <summary>
        /// 查找无符号4字节数据，开始搜索的索引是0，按默认的次序查找
        /// </summary>
        /// <param name="_value">要查找的无符号4字节数据</param>
        /// <param name="_index">开始搜索的索引</param>
        /// <returns>找到的索引下标</returns>
        public int FindUInt32(uint _value, int _index)
        {
            byte[] pattern = BitConverter.GetBytes(_value);
            if (m_endian != m_endianSys)
            {
                Array.Reverse(pattern);
            }
            return FindBytes(pattern, _index);
        }
        /// <summary>
        /// 查找8字节数据，开始搜索的索引是0，按默认的次序查找
        /// </summary>
        /// <param name="_value">要查找的8字节数据</param>
        /// <returns>找到的索引下标</returns>
        public int FindInt64(long _value)
        {
            // The 8-byte forms follow the same rule; the whole pattern must lie within Count to
            // match.
            byte[] pattern = BitConverter.GetBytes(_value);
            if (m_endian != m_endianSys)
            {
                Array.Reverse(pattern);
            }
            return FindBytes(pattern, 0);
        }
        /// <summary>
        /// 查找8字节数据，开始搜索的索引是0，按默认的次序查找
        /// </summary>
        /// <param name="_value">要查找的8字节数据</param>
        /// <param name="_index">开始搜索的索引</param>
        /// <returns>找到的索引下标</returns>
        public int FindInt64(long _value, int _index)
        {
            byte[] pattern = BitConverter.GetBytes(_value);
            if (m_endian != m_endianSys)
            {
                Array.Reverse(pattern);
            }
            return FindBytes(pattern, _index);
        }
        /// <summary>
        /// 查找无符号8字节数据，开始搜索的索引是0，按默认的次序查找
        /// </summary>
        /// <param name="_value">要查找的无符号8字节数据</param>
        /// <returns>找到的索引下标</returns>
        public int FindUInt64(ulong _value)
        {
            byte[] pattern = BitConverter.GetBytes(_value);
            if (m_endian != m_endianSys)
            {
                Array.Reverse(pattern);
            }
            return FindBytes(pattern, 0);
        }
        /// <summary>
        /// 查找无符号8字节数据，开始搜索的索引是0，按默认的次序查找
        /// </summary>
        /// <param name="_value">要查找的无符号8字节数据</param>
        /// <param name="_index">开始搜索的索引</param>
        /// <returns>找到的索引下标</returns>
        public int FindUInt64(ulong _value, int _index)
        {
            byte[] pattern = BitConverter.GetBytes(_value);
            if (m_endian != m_endianSys)
            {
                Array.Reverse(pattern);
            }
            return FindBytes(pattern, _index);
        }
        /// <summary>
        /// 查找一组数据，开始搜索的索引是0
        /// </summary>
        /// <param name="_value">要查找的数据</param>
        /// <returns>找到的索引下标</returns>
        public int FindBytes(byte[] _value)
        {
            return FindBytes(_value, 0);
        }
        /// <summary>
        /// 查找一组数据，开始搜索的索引是0
        /// </summary>
        /// <param name="_value">要查找的数据</param>
        /// <param name="_index">开始搜索的索引</param>
        /// <returns>找到的索引下标</returns>
        public int FindBytes(byte[] _value, int _index)
        {
            // A null or empty pattern never matches.
            if (_value == null || _value.Length == 0)
            {
                return -1;
            }

            // The first byte filters candidates cheaply before the full compare, and IsMatch
            // rejects a pattern that would run past Count, so any index found lies wholly in valid
            // data.
            for (int i = _index; i < m_bufferCount; ++i)
            {
                if (m_buffer[i] == _value[0])
                {
                    if (IsMatch(_value, i))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// 从后向前查找第一个对象，开始搜索的索引是最后一位
        /// </summary>
        /// <param name="_value">要查找的数据</param>
        /// <returns>从后向前的第一个所在位置</returns>
        public int FindLast(byte _value)
        {
            // On an empty stream the start index is -1, the loop does not run, and -1 is returned.
            return FindLast(_value, m_bufferCount - 1);
        }
        /// <summary>
        /// 从后向前查找第一个对象，开始搜索的索引是最后一位
        /// </summary>
        /// <param name="_value">要查找的数据</param>
        /// <param name="_index">开始搜索的索引</param>
        /// <returns>从后向前的第一个所在位置</returns>
        public int FindLast(byte _value, int _index)
        {
            int end = _index;
            // A start beyond the valid data is pulled back to the last valid byte; the scan then
            // moves toward 0 and returns the highest matching index not above the start.
            if (end >= m_bufferCount)
            {
                end = m_bufferCount - 1;
            }
            while (end >= 0)
            {
                if (m_buffer[end] == _value)
                {
                    return end;
                }
                end--;
            }
            return -1;
        }
        /// <summary>
        /// 判断一个数组是否符合指定索引的数据，该操作不改变索引位置
        /// </summary>
        /// <param name="_value">要检查的数组</param>
        /// <param name="_index">数据的起始索引值</param>
        /// <returns>是否符合</returns>
        public bool IsMatch(byte[] _value, int _index)
        {
            // Passing -1 turns the wildcard off, so every byte must match exactly.
            return IsMatch(_value, _index, -1);
        }
        /// <summary>
        /// 判断一个数组是否符合指定索引的数据，该操作不改变索引位置
        /// </summary>
        /// <param name="_value">要检查的数组</param>
        /// <param name="_index">数据的起始索引值</param>
        /// <param name="_ignore">需要忽略比较的常量，可以不设置，如果不设置，那么就直接进行完全比较，说准一点就是数量需要完全相等，某些情况下需要忽略一些单字节，可以把该单字节设置到该参数，该单字节只能是0-255。</param>
        /// <returns>是否符合</returns>
        public bool IsMatch(byte[] _value, int _index, int _ignore)
        {
            if (_value == null || _value.Length == 0)
            {
                return false;
            }
            // The start must lie in the valid data, and the whole pattern must fit before Count,
            // or the result is false.
            if (_index < 0 || _index >= m_bufferCount)
            {
                return false;
            }
            if (_index + _value.Length > m_bufferCount)
            {
                return false;
            }

            bool ignoreEnabled = false;
            byte ignoreByte = 0;
            // Only values from 0 to 255 turn the wildcard on; any other value, such as -1,
            // compares every byte.
            if (_ignore >= 0 && _ignore <= 255)
            {
                ignoreEnabled = true;
                ignoreByte = (byte)_ignore;
            }

            // 逐一匹配指定的字符串
            bool ret = true;
            int bufferIndex = _index;
            for (int i = 0, j = _value.Length; i < j; ++i)
            {
                // A pattern byte equal to the wildcard matches any buffer byte; e.g. pattern {1,
                // 255, 3} with _ignore 255 matches buffer bytes 1, 7, 3 and 1, 0, 3 but not 2, 7,
                // 3. The wildcard is taken from the pattern side only.
                if (ignoreEnabled)
                {
                    if (_value[i] == ignoreByte)
                    {
                        ++bufferIndex;
                        continue;
                    }
                }

                // The first mismatch ends the compare; the position is never changed by matching.
                if (m_buffer[bufferIndex] != _value[i])
                {
                    ret = false;
                    break;
                }
                ++bufferIndex;
            }
            return ret;
        }
        /// <summary>
        /// 把有效数据截止到指定的位置
        /// </summary>
        /// <param name="_index">开始移除的数据的索引</param>
        public virtual void RemoveRange(int _index)
        {
            // Valid data is cut down to _index bytes, and _index 0 empties it; an index outside
            // the valid data does nothing, so this call can never lengthen the data.
            if (_index >= 0 && _index < m_bufferCount)
            {
                m_bufferCount = _index;

                // A position past the new end is pulled back to it, while one before it stays
                // where it was.
                if (m_index > m_bufferCount)
                {
                    m_index = m_bufferCount;
                    if (m_index < 0)
                    {
                        m_index = 0;
                    }
                }
            }
        }
        /// <summary>
        /// 移除指定位置开始的部分数据
        /// </summary>
        /// <param name="_index">开始移除的数据的索引</param>
        /// <param name="_count">要移除的停止位置</param>
        public virtual void RemoveRange(int _index, int _count)
        {
            // Nothing happens when the start lies outside the valid data or the count is not
            // positive.
            if (_index < 0 || _index >= m_bufferCount)
            {
                return;
            }
            if (_count <= 0)
            {
                return;
            }

            // 计算需要移动的数据粒度
            int left = m_bufferCount - _index;
            if (left <= _count)
            {
                // 如果剩余的数据粒度小于要移除的位置，则说明现在需要移除的数据已经全部是最后的数据了，所以让总数据长度等于目标索引就可以了
                m_bufferCount = _index;
            }
            else
            {
                // 不是最后的数据，那么就把部分的数据向前覆盖式拷贝，以清空指定的索引和粒度内的有效数据
                left -= _count;
                // E.g. with 10 valid bytes, removing 4 from index 3 leaves 3 trailing bytes; bytes
                // 7..9 move to 3..5 and Count becomes 6. A count of 7 or more would instead
                // truncate Count to 3.
                Buffer.BlockCopy(m_buffer, _index + _count, m_buffer, _index, left);
                m_bufferCount -= _count;
            }

            // The position changes only when it is at or beyond the new end; a position inside or
            // after the removed range keeps its number and now points at shifted bytes.
            if (m_index >= m_bufferCount)
            {
                m_index = m_bufferCount;
                if (m_index < 0)
                {
                    m_index = 0;
                }
            }
        }
        /// <summary>
        /// 移除数据
        /// </summary>
        /// <param name="_count">要移除的停止位置</param>
        public virtual void RemoveBytes(int _count)
        {
            // Bytes are removed from the front; a non-positive count does nothing and a count
            // larger than Count empties the stream.
            if (_count <= 0)
            {
                return;
            }
            if (_count > m_bufferCount)
            {
                Clear();
                return;
            }

            // The remaining bytes shift to the start; when _count equals Count, zero bytes are
            // copied and the stream ends up empty.
            Buffer.BlockCopy(m_buffer, _count, m_buffer, 0, m_bufferCount - _count);
            m_bufferCount -= _count;

            // The position is not reduced by the removed count; e.g. with 10 bytes, position 5,
            // removing 2 leaves Count 8 and position 5, which now holds the byte that was at index
            // 7.
            if (m_index >= m_bufferCount)
            {
                m_index = m_bufferCount;
                if (m_index < 0)
                {
                    m_index = 0;
                }
            }
        }
        /// <summary>
        /// 清空当前数据
        /// </summary>
        public virtual void Clear()
        {
            // Only the length and position are reset; the capacity and the old bytes remain, so
            // BaseBuffer still shows them.
            m_bufferCount = 0;
            m_index = 0;
        }
        /// <summary>
        /// 转换为16进制字符串，默认每个字节分隔一个空格，每行32个，结尾回车
        /// </summary>
        /// <returns>转换之后的字符串</returns>
        public string ToHexString()
        {
            // Only the valid bytes go to Bits.GetHexString with a space separator; the layout of
            // the text comes from that helper.
            return Bits.GetHexString(m_buffer, 0, m_bufferCount, ' ');
        }
        /// <summary>
        /// 转换为16进制字符串，默认每个字节分隔一个空格，每行32个，结尾回车
        /// </summary>
        /// <param name="_separator">分隔符</param>
        /// <returns>转换之后的字符串</returns>
        public string ToHexString(char _separator)
        {
            return Bits.GetHexString(m_buffer, 0, m_bufferCount, _separator);
        }
        /// <summary>
        /// 转换为16进制字符串，默认每个字节分隔一个空格，每行32个，结尾回车
        /// </summary>
        /// <param name="_index">IN-需要转换的起始下标</param>
        /// <param name="_count">IN-需要转换的数据长度</param> 
        /// <param name="_separator">分隔符</param>
        /// <returns>转换之后的字符串</returns>
        public string ToHexString(int _index, int _count, char _separator)
        {
            // A non-positive count means from _index to the end, and a range past Count is cut
            // short; e.g. with 20 valid bytes and _index 5, a count of 0 or of 30 both become 15.
            if (_index < 0)
            {
                _index = 0;
            }
            if (_count <= 0)
            {
                _count = m_bufferCount - _index;
            }
            if (_index + _count > m_bufferCount)
            {
                _count = m_bufferCount - _index;
            }

            return Bits.GetHexString(m_buffer, _index, _count, _separator);
        }
        /// <summary>
        /// 将数据保存到流
        /// </summary>
        /// <param name="_stream">目标流</param>
        public void Save(Stream _stream)
        {
            if (_stream == null)
            {
                return;
            }
            // The target is rewound to 0 and the valid bytes are written from there, so the write
            // overwrites from the start; setting Position requires a seekable stream. Stream.Write
            // does not truncate, so any longer tail already in the target stays after the written
            // bytes.
            _stream.Position = 0;
            _stream.Write(m_buffer, 0, m_bufferCount);
        }
        /// <summary>
        /// 将当前数据保存到文件
        /// </summary>
        /// <param name="_file">文件</param>
        public void Save(string _file)
        {
            // A null or empty file name makes this a silent no-op.
            if (string.IsNullOrEmpty(_file))
            {
                return;
            }
            // Append mode adds to the end of an existing file or creates it; FileShare.Read
            // lets others read while it is open. A failure reaches the caller.
            using (System.IO.FileStream fileStream = new System.IO.FileStream(_file, FileMode.Append, FileAccess.Write, FileShare.Read, KBYTE))
            {
                // 移动数据的访问索引，目的是保证添加的数据是追加到最后面的
                if (fileStream.Length > 0)
                {
                    fileStream.Position = fileStream.Length;
                }
                // Only the Count valid bytes are written, not the whole capacity; the using block
                // closes the file even if the write throws.
                fileStream.Write(m_buffer, 0, m_bufferCount);
            }
        }

        /// <summary>
        /// 最小的缓冲内存长度
        /// </summary>
        protected const int CAPACITY_MINIMUMSIZE = KBYTE / 2;
        /// <summary>
        /// 最大的缓冲内存长度
        /// </summary>
        protected const int CAPACITY_MAXIMUMSIZE = MBYTE * 100;

        /// <summary>
        /// 1KB
        /// </summary>
        private const int KBYTE = 1024;
        /// <summary>
        /// 1MB
        /// </summary>
        private const int MBYTE = KBYTE * 1024;
        /// <summary>
        /// 1GB
        /// </summary>
        private const int GBYTE = MBYTE * 1024;
        /// <summary>
        /// 一块
        /// </summary>
        private const int BLOCK_BYTE = KBYTE * 4;
        /// <summary>
        /// 内存自动增长的需要增加的内存倍数，在原先基础上的比例，0.1表示要增加10%
        /// </summary>
        private const double CAPACITY_GROWFACTOR = 0.02;

        /// <summary>
        /// KB
        /// </summary>
        public static int KB = KBYTE;
        /// <summary>
        /// MB
        /// </summary>
        public static int MB = MBYTE;
    }
}
