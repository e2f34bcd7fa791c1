/*
 * Small data holders for compression jobs: a result tally, the parameters of an asynchronous job,
 * and a progress record. The Browsable and EditorBrowsable attributes hide all three from
 * designers and IntelliSense.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace telvenia.compression
{
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class CompressResult 
    {
        private int m_fileCount;
        private int m_successCount;
        private int m_failedCount;
        internal CompressResult() 
        {
            m_fileCount = 0;
            m_successCount = 0;
            m_failedCount = 0;
        }
        /// <summary>
        /// Count can be set only inside the assembly; the success and failure counts can be set by
        /// anyone.
        /// </summary>
        public int Count { get { return m_fileCount; } internal set { m_fileCount = value; } }
        public int SuccessCount { get { return m_successCount; } set { m_successCount = value; } }
        public int FailedCount { get { return m_failedCount; } set { m_failedCount = value; } }
    }
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class AsyncParam
    {
        private string m_destFolder, m_rootFolder;
        private bool m_replace;
        private string[] m_files;
        internal AsyncParam() { m_files = null; }
        internal string DestFolder
        {
            get { return m_destFolder; }
            set
            {
                // Appends a backslash when missing: "D:\out" is stored as "D:\out\". A null value
                // throws on EndsWith.
                if (value.EndsWith("\\"))
                    m_destFolder = value;
                else
                    m_destFolder = value + "\\";
            }
        }
        internal string RootFolder 
        {
            get { return m_rootFolder; }
            set { m_rootFolder = value; }
        }
        /// <summary>
        /// Length of the root folder plus one separator: "C:\data" and "C:\data\" both give 8, and
        /// an empty root gives 0.
        /// </summary>
        internal int GetRootFolderLength() 
        {
            if (string.IsNullOrEmpty(m_rootFolder)) return 0;
            if (m_rootFolder.EndsWith("\\")) return m_rootFolder.Length;
            else return m_rootFolder.Length + 1;
        }
        internal string[] Files { get { return m_files; } set { m_files = value; } }
        internal bool Replace { get { return m_replace; } set { m_replace = value; } }
    }
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class CompressTrans 
    {
        /// <summary>
        /// Position, total, file name and message of one progress step; the values can be changed
        /// only inside the assembly.
        /// </summary>
        private int m_count, m_index;
        private string m_file,m_message;
        public CompressTrans() 
        {
            m_count = 0;
            m_index = 0;
            m_file = string.Empty;
            m_message = string.Empty;
        }
        public int Index { get { return m_index; } internal set { m_index = value; } }
        public int Count { get { return m_count; } internal set { m_count = value; } }
        public string Filename { get { return m_file; } internal set { m_file = value; } }
        public string Message { get { return m_message; } internal set { m_message = value; } }
    }

}
