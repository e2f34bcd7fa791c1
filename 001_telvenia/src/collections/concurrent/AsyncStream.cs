/*
 * Provides a fixed-capacity byte buffer shared between threads, where appends go to the end and
 * reads, removals and searches work from the front. Valid data always occupies
 * m_buff[0..m_buffCount), and every member that touches it takes m_syncObj. Popup and RemoveBytes
 * shift the remaining bytes down to index 0, which ReadBytes and FindBytes rely on. The array
 * grows only when Capacity is set, and AppendBytes refuses data that does not fit. After Dispose,
 * m_buffSize is 0, so appends return false and reads return null.
 */
using System;

namespace telvenia.collections.concurrent
{
    public class AsyncStream : IDisposable
    {
        private byte[] m_buff;
        /// <summary>
        /// Length of m_buff, kept in step with it by the constructor, ResizeBuff and Dispose.
        /// </summary>
        private int m_buffSize;
        /// <summary>
        /// Count of valid bytes, counted from index 0.
        /// </summary>
        private int m_buffCount;

        private Object m_syncObj = new Object();

        /// <summary>
        /// Default capacity is 8192 bytes.
        /// </summary>
        public AsyncStream() : this(1024 * 8)
        {
        }

        public void Dispose()
        {
            lock (m_syncObj)
            {
                m_buff = null;
                m_buffSize = 0;
                m_buffCount = 0;
            }
        }

        /// <summary>
        /// Capacities below 128 are raised to 128.
        /// </summary>
        public AsyncStream(int _capacity)
        {
            if (_capacity < 128)
            {
                _capacity = 128;
            }
            m_buffSize = _capacity;
            m_buff = new byte[m_buffSize];
        }

        public int Capacity
        {
            get
            {
                lock (m_syncObj)
                {
                    return m_buffSize;
                }
            }
            // Requests the constructor or ResizeBuff turn down are silently ignored.
            set
            {
                ResizeBuff(value);
            }
        }

        public int Length { get { lock (m_syncObj) { return m_buffCount; } } }

        /// <summary>
        /// Ignores sizes below 32, below the current count (which would drop data) or equal to the
        /// current size. Shrinking is allowed: with 100 bytes stored, 64 is ignored but 200 is
        /// applied. Only the valid prefix is copied.
        /// </summary>
        private void ResizeBuff(int _size)
        {
            lock (m_syncObj)
            {
                if (_size < 32 || _size < m_buffCount || _size == m_buffSize)
                {
                    return;
                }

                var newBuff = new byte[_size];
                Buffer.BlockCopy(m_buff, 0, newBuff, 0, m_buffCount);
                m_buff = newBuff;
                m_buffSize = _size;
            }
        }

        /// <summary>
        /// Peek: copies without removing anything. Returns null for a non-positive count or an
        /// empty buffer, and clips the count to what is stored, so with 10 bytes, ReadBytes(50)
        /// returns 10.
        /// </summary>
        public byte[] ReadBytes(int _count)
        {
            if (_count <= 0)
            {
                return null;
            }
            lock (m_syncObj)
            {
                if (m_buffCount <= 0)
                {
                    return null;
                }
                if (_count > m_buffCount)
                {
                    _count = m_buffCount;
                }
                var bytes = new byte[_count];
                Buffer.BlockCopy(m_buff, 0, bytes, 0, _count);
                return bytes;
            }
        }
        public byte[] ReadAll()
        {
            return ReadBytes(m_buffCount);
        }

        /// <summary>
        /// Like ReadBytes, but also removes the returned bytes. With 10 bytes, Popup(4) returns
        /// bytes 0 to 3, moves the other 6 to the front and leaves a count of 6.
        /// </summary>
        public byte[] Popup(int _count)
        {
            if (_count <= 0)
            {
                return null;
            }
            lock (m_syncObj)
            {
                if (m_buffCount <= 0)
                {
                    return null;
                }
                if (_count > m_buffCount)
                {
                    _count = m_buffCount;
                }
                var bytes = new byte[_count];
                Buffer.BlockCopy(m_buff, 0, bytes, 0, _count);
                // When everything was taken, resetting the count is enough and no bytes need
                // moving.
                if (_count == m_buffCount)
                {
                    m_buffCount = 0;
                }
                else
                {
                    var remaining = m_buffCount - _count;
                    Buffer.BlockCopy(m_buff, _count, m_buff, 0, remaining);
                    m_buffCount = remaining;
                }
                return bytes;
            }
        }
        public byte[] PopupAll()
        {
            return Popup(m_buffCount);
        }

        public bool AppendBytes(byte[] _data)
        {
            // A count of -1 means everything from _index to the end of _data.
            return AppendBytes(_data, 0, -1);
        }
        /// <summary>
        /// A negative _count takes the rest of the array from _index, and a larger positive count
        /// is clipped. With a 10-byte array and index 3, count 4 gives 4 bytes and count 20 gives
        /// 7. All or nothing: if the bytes do not fit, it returns false and appends nothing.
        /// </summary>
        public bool AppendBytes(byte[] _data, int _index, int _count)
        {
            if (_data == null || _data.Length == 0 || _count == 0)
            {
                return false;
            }
            if (_index < 0 || _index >= _data.Length)
            {
                return false;
            }
            int len = _data.Length - _index;
            if (_count > 0 && len > _count)
            {
                len = _count;
            }
            lock (m_syncObj)
            {
                if (m_buffSize <= 0 || (m_buffCount + len > m_buffSize))
                {
                    return false;
                }
                Buffer.BlockCopy(_data, _index, m_buff, m_buffCount, len);
                m_buffCount += len;
            }
            return true;
        }

        /// <summary>
        /// Returns how many bytes were actually removed, so with 10 bytes, RemoveBytes(15) returns
        /// 10 and empties the buffer.
        /// </summary>
        public int RemoveBytes(int _count)
        {
            if (_count <= 0)
            {
                return 0;
            }
            lock (m_syncObj)
            {
                if (_count >= m_buffCount)
                {
                    _count = m_buffCount;
                    m_buffCount = 0;
                }
                else
                {
                    var remaining = m_buffCount - _count;
                    Buffer.BlockCopy(m_buff, _count, m_buff, 0, remaining);
                    m_buffCount = remaining;
                }
                return _count;
            }
        }
        /// <summary>
        /// Only resets the count; the old bytes stay in the array beyond the valid region.
        /// </summary>
        public int RemoveAll()
        {
            lock(m_syncObj)
            {
                int removed = m_buffCount;
                m_buffCount = 0;
                return removed;
            }
        }

        /// <summary>
        /// Searches for a one-byte pattern.
        /// </summary>
        public int Find(byte _value)
        {
            return FindBytes(new byte[] { _value });
        }
        /// <summary>
        /// Returns the index of the first occurrence of the pattern within the valid data, or -1 if
        /// it is absent.
        /// </summary>
        public int FindBytes(byte[] _values)
        {
            if (_values == null || _values.Length == 0)
            {
                return -1;
            }
            lock (m_syncObj)
            {
                int pos = -1;
                var patternLength = _values.Length;
                // Number of start positions where the pattern still fits: 10 bytes and a 3-byte
                // pattern give 8 (0 to 7), so pos+j never passes the last valid byte. A pattern
                // longer than the data gives 0 or less.
                var startCount = m_buffCount - patternLength + 1;
                bool matched = false;
                if (startCount <= 0)
                {
                    return -1;
                }

                for (var i =0;i<startCount;i++)
                {
                    if (m_buff[i] == _values[0])
                    {
                        matched = true;
                        pos = i;
                        for (var j=1; j< patternLength; j++)
                        {
                            if (m_buff[pos+j] != _values[j])
                            {
                                matched = false;
                                pos = -1;
                                break;
                            }
                        }
                        if (matched)
                        {
                            break;
                        }
                    }
                }

                return pos;
            }
        }
    }
}
