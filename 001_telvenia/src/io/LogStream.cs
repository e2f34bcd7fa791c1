/*
 * Writes log lines to a file on a background thread. WriteLog adds a timestamp prefix, splits the
 * message into lines and pushes them onto a shared AsyncQueue. AppendQueue starts a writer thread
 * whenever none is alive. The writer resolves the file name from the date pattern once, appends
 * queued lines in batches of up to 1024, and exits once the queue has stayed empty for two
 * seconds. Four writer runs failing in a row disable logging and record the error.
 */
using System;
using System.Text;
using System.Threading;
using System.IO;

using telvenia.collections.concurrent;

namespace telvenia.io
{
    public class LogStream
    {

        private object m_writeLock = new object();
        /// <summary>
        /// Counts consecutive writer runs that ended in an exception; a run that completes resets
        /// it to zero.
        /// </summary>
        private int LogWriteErrors = 0;
        private DateTime m_currDay = DateTime.Now.Date;

        /// <summary>
        /// Shared by the calling threads, which enqueue, and the writer thread, which dequeues.
        /// </summary>
        private AsyncQueue<string> m_list;
        private bool m_enable = true;
        private string m_logFile;
        private string m_timeFormat;
        private string m_compositeTimeFormat;
        private Encoding m_encoding;
        private Thread m_writerThread;

        public int ErrorCode { get; private set; }
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Only records the code and message; nothing is thrown.
        /// </summary>
        private void ThrowError(int _code, string _message) 
        {
            this.ErrorCode = _code;
            this.ErrorMessage = _message;
        }

        public Encoding Encoding
        {
            get 
            {
                return m_encoding;      
            }
            
            // A null value falls back to Encoding.Default.
            set 
            {
                m_encoding = value;
                if (m_encoding == null)
                {
                    m_encoding = Encoding.Default;
                }
            }
        }

        public String TimeFormat
        {
            get { return m_timeFormat; }
            // An empty value turns the timestamp prefix off. Otherwise the value is wrapped as a
            // composite format item, so "HH:mm" becomes "{0:HH:mm}" for String.Format.
            set { 
                if(String.IsNullOrEmpty(value)) {
                    m_timeFormat = null;
                    m_compositeTimeFormat = null;
                }
                else {
                    m_timeFormat = value;
                    m_compositeTimeFormat = "{0:" + value + "}";
                }
            }
        }

        public string LogFileName
        {
            get { return m_logFile; }
            // The {date} placeholder becomes a yyyy_MM_dd format item that WriteToFile fills in
            // through String.Format. Any other braces in the name are read as format items too,
            // and a null value throws on Contains.
            set {
                m_logFile = value;
                if(m_logFile.Contains("{date}"))
                {
                    m_logFile = m_logFile.Replace("{date}", "{0:yyyy_MM_dd}");
                }
            }
        }

        public bool Enable
        {
            get { return m_enable; }
            set { m_enable = value; }
        }

        public LogStream()
        {
            m_list = new AsyncQueue<string>();
            this.m_enable = true;
            this.m_currDay = DateTime.Now.Date;
            this.m_timeFormat = "HH:mm:ss";
            m_compositeTimeFormat = "{0:HH:mm:ss}";
            this.m_logFile = "";
            m_encoding = Encoding.Default;
            this.ErrorCode = 0;
            this.ErrorMessage = null;
        }

        /// <summary>
        /// A null or empty message still queues one empty line, with no timestamp.
        /// </summary>
        public void WriteLog(string _message)
        {
            if (!AllowWriteLog())
            {
                return;
            }
            if (String.IsNullOrEmpty(_message))
            {
                this.AppendQueue(new string[] { "" });
                return;
            }
            // Only the first line gets the timestamp. Non-blank continuation lines are indented by
            // the prefix length plus one, so with "HH:mm:ss" (8 characters) they get 9 spaces and
            // line up under the message text.
            string[] lines = _message.Split(new string[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
            if (!String.IsNullOrEmpty(m_compositeTimeFormat))
            {
                string prefix = String.Format(m_compositeTimeFormat, DateTime.Now);
                int indentWidth = prefix.Length + 1;
                lines[0] = prefix + " " + lines[0];
                prefix = new string(' ', indentWidth);
                for (int i = 1; i < lines.Length; i++)
                {
                    if (!String.IsNullOrWhiteSpace(lines[i]))
                    {
                        lines[i] = prefix + lines[i];
                    }
                }
            }
            this.AppendQueue(lines);

        }

        /// <summary>
        /// Unlike the single-string overload, every non-blank line gets its own timestamp, and the
        /// caller's array is changed in place.
        /// </summary>
        public void WriteLog(string[] _lines)
        {
            if (!AllowWriteLog())
            {
                return;
            }
            if (_lines == null || _lines.Length == 0)
            {
                return;
            }
            if (!String.IsNullOrEmpty(m_compositeTimeFormat))
            {
                for (int i = 0; i < _lines.Length; i++)
                {
                    if (!String.IsNullOrWhiteSpace(_lines[i]))
                    {
                        _lines[i] = String.Format(m_compositeTimeFormat, DateTime.Now) + " " + _lines[i];
                    }
                }
            }
            this.AppendQueue(_lines);
        }

        private bool AllowWriteLog()
        {
            if (!m_enable)
            {
                return false;
            }
            if (String.IsNullOrEmpty(m_logFile))
            {
                return false;
            }
            return true;
        }

        private void AppendQueue(string[] _lines) {
            m_list.EnqueueRange(_lines);
            // A new writer starts only when there is none yet or the previous one has exited.
            if (m_writerThread == null || !m_writerThread.IsAlive)
            {
                this.m_writerThread = new Thread(this.WriteToFile) { IsBackground = true };
                m_writerThread.Start();
            }
        }

        private void WriteToFile() {
            // Resolved once per writer run, so every batch in this run goes to the file for the
            // date on which the run began.
            string file = String.Format(m_logFile, DateTime.Now);
            
            // Keeps two writer threads from appending to the file at the same time.
            lock (m_writeLock)
            {
                try
                {
                    while (true)
                    {
                        string[] lines = m_list.Dequeue(1024);
                        File.AppendAllLines(file, lines, m_encoding);
                        // When the queue runs empty the thread waits two seconds and exits only if
                        // it is still empty, so a burst of messages is handled by one thread.
                        if (m_list.Count == 0)
                        {
                            Thread.Sleep(2000);
                            if (m_list.Count == 0)
                            {
                                break;
                            }
                        }
                    }
                  
                    LogWriteErrors = 0;
                }
                catch (Exception ex)
                {
                    // The fourth consecutive failure disables logging, and after that
                    // AllowWriteLog rejects every call until Enable is set again.
                    LogWriteErrors++;
                    if (LogWriteErrors > 3)
                    {
                        this.Enable = false;
                        ErrorCode = 3;
                        ErrorMessage = ex.Message + "\n" + ex.StackTrace;
                    }
                }
            }
        }

    }
}
