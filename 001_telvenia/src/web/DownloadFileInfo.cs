/*
 * Describes a download job and the open output file of one in progress. DownloadFileInfo keeps the
 * job as given, and DownloadTask is built from it, parsing the URL and creating the local file at
 * once, then receives bytes through WriteBytes until Close.
 */
using System;
using telvenia.util;

namespace telvenia.web
{
    public delegate void DownloadProgressChangedEventHandler(object sender, DownloadEventArgs e);

    public delegate void DownloadFailEventHandler(object sender, DownloadEventArgs e);

    /// <summary>
    /// 下載任務：任務代碼、網址和本地檔案
    /// </summary>
    public class DownloadFileInfo {

        public Int32 Code { get; private set; }

        public String Url { get; private set; }

        public String Path { get; private set; }

        /// <summary>
        /// 網址的協定，例如 "http"；網址無效時為空字串
        /// </summary>
        public String UriScheme { get; private set; }

        public DownloadFileInfo(Int32 _code, String _url, String _path) {
            Code = _code;
            Url = _url;
            Path = _path;
            Uri uri;
            UriScheme = Uri.TryCreate(_url, UriKind.Absolute, out uri) ? uri.Scheme : "";
        }
    }

    /// <summary>
    /// 下載中的任務：任務資訊和已開啟的本地檔案
    /// </summary>
    internal class DownloadTask {

        private System.IO.FileStream m_file;

        public Int32 Code { get; private set; }

        public Uri Url { get; private set; }

        public Int64 Position { get; set; }

        public Int64 FileLength { get; set; }

        public State State { get; set; }

        /// <summary>
        /// false 表示本地檔案無法建立
        /// </summary>
        public Boolean IsOpen { get { return m_file != null; } }

        public DownloadTask(DownloadFileInfo _info) {
            Code = _info.Code;
            Uri uri;
            // An invalid or relative URL leaves Url null rather than throwing.
            Url = Uri.TryCreate(_info.Url, UriKind.Absolute, out uri) ? uri : null;
            State = State.None;
            try {
                // FileMode.Create truncates any existing file, and FileShare.Read lets other
                // readers open it while it is written; any failure is caught and leaves IsOpen
                // false.
                m_file = new System.IO.FileStream(_info.Path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
            } catch {
                m_file = null;
            }
        }

        public void WriteBytes(Byte[] _buffer, Int32 _count) {
            // Writes are ignored after Close or a failed open, and for counts of zero or less.
            if (m_file != null && _count > 0) {
                m_file.Write(_buffer, 0, _count);
            }
        }

        public void Close() {
            if (m_file != null) {
                m_file.Close();
                // Clearing the field lets Close be called again harmlessly and turns IsOpen false.
                m_file = null;
            }
        }
    }
}
