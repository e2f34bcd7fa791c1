/*
 * Appends text to a single file through a FileStream wrapped in a StreamWriter, using an encoding
 * chosen at construction or per Open call. Open closes any previous file, optionally deletes the
 * target, opens or creates it for exclusive write, and moves to its end. The Write methods do
 * nothing until a file is open. m_flushableCount tracks what was written since the last flush, and
 * Flush and Close flush the writer only when it is above zero.
 */
using System.IO;
using System.Text;

namespace telvenia.io
{
    /// <summary>
    /// 日志写入。
    /// </summary>
    public class TextWriter
    {
        private Encoding m_encode;
        private System.IO.FileStream m_fs;
        private StreamWriter m_writer;
        private bool m_opened;
        /// <summary>
        /// 和m_writer配合写入。
        /// </summary>
        private int m_flushableCount;

        public TextWriter()
        {
            // Encoding.Unicode is UTF-16 little-endian; it becomes the fallback whenever Open gets
            // no encoding.
            m_encode = Encoding.Unicode;
            m_opened = false;
        }
        public TextWriter(int _pageCode)
        {
            m_encode = Encoding.GetEncoding(_pageCode);
            if (m_encode == null)
            {
                m_encode = Encoding.Unicode;
            }
            m_opened = false;
        }

        public TextWriter(telvenia.util.CodePage _pageCode)
        {
            m_encode = Encoding.GetEncoding((int)_pageCode);
            if (m_encode == null)
            {
                m_encode = Encoding.Unicode;
            }
            m_opened = false;
        }
        public TextWriter(Encoding _encode)
        {
            m_encode = _encode;
            m_opened = false;
        }
        /// <summary>
        /// 资源释放。
        /// </summary>
        public void Dispose()
        {
            Close();
            m_encode = null;
        }
        /// <summary>
        /// 打开指定的日志文件。如果文件存在，则追加。
        /// </summary>
        /// <param name="_file">带路径和文件名的指定日志文件。</param>
        /// <returns>成功打开或创建返回true，否则返回false。</returns>
        public bool Open(string _file)
        {
            return Open(_file, false, null);
        }
        public bool Open(string _file, int _pageCode)
        {
            Encoding encode = null;
            try
            {
                encode = Encoding.GetEncoding(_pageCode);
            }
            catch
            {
                encode = null;
            }
            // An unknown code page makes GetEncoding throw, which leaves encode null, so Open
            // falls back to m_encode.
            return Open(_file, false, encode);
        }
        public bool Open(string _file, bool _replace, Encoding _encode)
        {
            // Reopening first closes the current file, flushing any pending text.
            Close();
            if (string.IsNullOrEmpty(_file))
            {
                return false;
            }
            if (_encode == null)
            {
                // The encoding chosen here is used only for this file; m_encode and the Encoding
                // property keep the constructor's value.
                _encode = m_encode;
            }
            if (_replace)
            {
                if (File.Exists(_file))
                {
                    try
                    {
                        File.Delete(_file);
                    }
                    catch
                    {
                        // If the delete fails, Open returns false with no file open.
                        return false;
                    }
                }
            }
            m_fs = FileHelper.OpenFile(_file, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
            if (m_fs == null)
            {
                return false;
            }
            // OpenOrCreate starts at byte 0, so without moving to the end, new text would
            // overwrite the existing content.
            if (m_fs.Length >= 1)
            {
                m_fs.Position = m_fs.Length;
            }
            m_writer = new StreamWriter(m_fs, _encode);
            m_opened = true;
            m_flushableCount = 0;
            return true;
        }
        /// <summary>
        /// 关闭。
        /// </summary>
        public void Close()
        {
            if (m_fs != null)
            {
                if (m_flushableCount >= 1)
                {
                    m_writer.Flush();
                }
                m_writer.Close();
                m_writer.Dispose();
                m_writer = null;

                m_fs.Close();
                m_fs.Dispose();
                m_fs = null;

                m_opened = false;
                m_flushableCount = 0;
            }
        }
        /// <summary>
        /// 打开了日志文件。
        /// </summary>
        public bool IsOpen
        {
            get { return m_opened; }
        }
        /// <summary>
        /// 当前文件大小，单位为Byte。
        /// </summary>
        public long Length
        {
            // m_fs is null when no file is open, so read this only between a successful Open and
            // Close.
            get { return m_fs.Length; }
        }

        public Encoding Encoding
        {
            get { return m_encode; }
        }
        /// <summary>
        /// 输出一行空行。
        /// </summary>
        public void WriteLine()
        {
            if (m_opened == false)
            {
                return;
            }
            m_writer.WriteLine();
            m_flushableCount += 2;
        }
        /// <summary>
        /// 输出一行文本。
        /// </summary>
        /// <param name="_value"></param>
        public void WriteLine(string _value)
        {
            if (m_opened == false)
            {
                return;
            }
            m_writer.WriteLine(_value);
            m_flushableCount += _value.Length;
        }
        /// <summary>
        /// 写一段文本。
        /// </summary>
        /// <param name="_value"></param>
        public void Write(string _value)
        {
            if (m_opened == false)
            {
                return;
            }
            m_writer.Write(_value);
            m_flushableCount += _value.Length;
        }
        /// <summary>
        /// 输出缓冲区内的数据。
        /// </summary>
        public void Flush()
        {
            // There is nothing to do when the file is closed or when nothing was written since the
            // last flush.
            if (m_opened == false || m_flushableCount < 1)
            {
                return;
            }
            m_writer.Flush();
            m_flushableCount = 0;
        }
    }
}
