/*
 * Opens a text file for reading line by line or as a whole, choosing an encoding when none is
 * given. Both shorter Open overloads end in Open(string, Encoding). Without an encoding, that
 * method calls GetEncodingPage, which opens m_fs itself and checks the first two bytes; Open then
 * rewinds and reuses that stream. Close releases the reader and stream and resets the state that
 * IsOpen, Length and Encoding report.
 */
using System;
using System.Text;
using System.IO;
using telvenia.util;



namespace telvenia.io
{
    public class TextReader
    {
        private Encoding m_encode;
        private System.IO.FileStream m_fs;
        private StreamReader m_reader;
        private long m_length;
        private Boolean m_opened;

        public TextReader()
        {
            m_length = 0L;
            m_opened = false;
        }

        public void Dispose()
        {
            this.Close();
        }

        public bool Open(string _file)
        {
            return this.Open(_file, (Encoding)null);
        }

        public bool Open(string _file, int _pageCode)
        {
            Encoding encoding = null;
            try
            {
                encoding = Encoding.GetEncoding(_pageCode);
            }
            catch
            {
                encoding = null;
            }
            return this.Open(_file, encoding);
        }

        public bool Open(string _file, Encoding _encode)
        {
            // Closing first means a second Open does not leave the earlier stream open.
            this.Close();
            if (String.IsNullOrEmpty(_file))
            {
                return false;
            }
            if (!File.Exists(_file))
            {
                return false;
            }
            if (_encode != null)
            {
                m_encode = _encode;
            }
            else
            {
                // Code page 0 means the file could not be opened to check its encoding.
                int cp = GetEncodingPage(_file);
                if (cp == 0)
                {
                    return false;
                }
                m_encode = Encoding.GetEncoding(cp);
            }
            // m_fs is set here only when GetEncodingPage has just opened it, so it is rewound
            // instead of opened again. When an encoding was given, a new stream is opened with
            // FileShare.ReadWrite so other processes can keep writing.
            if (m_fs != null)
            {
                m_fs.Position = 0L;
            }
            else
            {
                m_fs = new System.IO.FileStream(_file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            // StreamReader still honours a byte order mark it finds, so the decoding used can
            // differ from the encoding that the Encoding property reports.
            m_reader = new StreamReader(m_fs, m_encode);
            m_opened = true;
            // Length is in bytes, not characters.
            m_length = m_reader.BaseStream.Length;
            return true;
        }

        /// <summary>
        /// For files of at least two bytes, the first two are read as a UInt16 with BitConverter. A
        /// value of 65279 (bytes FF FE on a little-endian machine, the UTF-16 little-endian byte
        /// order mark) gives CodePage.UNICODE. Every other file, including those under two bytes,
        /// gets CodePage.GB2312. Any exception clears m_fs and returns 0.
        /// </summary>
        private int GetEncodingPage(string _file)
        {
            byte[] bytes;
            UInt16 flag = 0;
            bytes = new byte[2];

            try
            {
                m_fs = new System.IO.FileStream(_file, FileMode.Open, FileAccess.Read);
                m_length = m_fs.Length;
                if (m_length >= 4)
                {
                    m_fs.Read(bytes, 0, 2);
                    flag = BitConverter.ToUInt16(bytes, 0);
                }
                else if (m_length >= 2)
                {
                    m_fs.Read(bytes, 0, 2);
                    flag = BitConverter.ToUInt16(bytes, 0);
                    bytes = null;
                }
                m_fs.Position = 0L;
                if (flag == 65279)
                {
                    return (int)CodePage.UNICODE;
                }
                return (int)CodePage.GB2312;
            }
            catch
            {
                bytes = null;
                m_fs = null;
                this.m_length = 0L;
                flag = 0;
                return 0;
            }

        }

        /// <summary>
        /// Guarded by m_fs, so it does nothing when no file is open.
        /// </summary>
        public void Close()
        {
            if (m_fs != null)
            {
                m_reader.Close();
                m_reader.Dispose();
                m_reader = null;
                m_fs.Close();
                m_fs.Dispose();
                m_fs = null;
                m_encode = null;
                m_length = 0L;
                m_opened = false;
            }
        }

        public bool IsOpen
        {
            get
            {
                return m_opened;
            }
        }

        public long Length
        {
            get
            {
                return m_length;
            }
        }

        public Encoding Encoding
        {
            get { return m_encode; }
        }


        /// <summary>
        /// Returns String.Empty at end of file or when nothing is open, exactly as for an empty
        /// line; use EndOfStream to tell them apart.
        /// </summary>
        public string ReadLine()
        {
            if (m_reader != null)
            {
                if (!m_reader.EndOfStream)
                {
                    return m_reader.ReadLine();
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Same as ReadToEnd: it reads from the current position, not from the start of the file.
        /// </summary>
        public string ReadAll()
        {
            if (m_reader != null)
            {
                if (!m_reader.EndOfStream)
                {
                    return m_reader.ReadToEnd();
                }
            }
            return String.Empty;
        }

        public string ReadToEnd()
        {
            if (m_reader != null)
            {
                if (!m_reader.EndOfStream)
                {
                    return m_reader.ReadToEnd();
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Reports true when nothing is open.
        /// </summary>
        public bool EndOfStream()
        {
            if (m_reader != null)
            {
                return m_reader.EndOfStream;
            }
            return true;
        }
    }
}
