/*
 * Provides HTTP helpers in two parts. The static HttpAssists posts form bodies and fetches pages,
 * recording failures in static error fields instead of throwing. Ant runs file downloads on
 * BackgroundWorker threads and tracks each DownloadTask in a dictionary keyed by an integer code.
 * Callers steer a running download only by changing the task's State through Pause, Resume and
 * Stop; the worker loop polls that state. Progress and failure reach subscribers as
 * DownloadEventArgs, raised from the worker's ProgressChanged and RunWorkerCompleted handlers.
 * Each download makes two requests: one to read the remote length, then one for the body.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Net;

using telvenia.util;

namespace telvenia.web {
    /// <summary>
    /// Its only state is static: the last error fields and CharEncoding. They are shared by every
    /// caller, so LastErrorCode holds whatever the most recent failing call wrote.
    /// </summary>
    public static class HttpAssists {

        public static Int32 LastErrorCode { get; private set; }
        public static String LastErrorMessage { get; private set; }

        private static void ThrowError() {
            ThrowError(0, "");
        }

        /// <summary>
        /// Records the error instead of throwing, and callers return an empty string right after.
        /// The codes used here are 1 for a bad URL or empty data, 11 for an unusable encoding, and
        /// 255 for a WebException.
        /// </summary>
        private static void ThrowError(Int32 _error, String _msg) {
            LastErrorCode = _error;
            LastErrorMessage = _msg;
        }

        /// <summary>
        /// 網路文字編碼
        /// </summary>
        public static Encoding CharEncoding { get; set; }

        /// <summary>
        /// UTF-8 is the default for SubmitPost(url, content) until a caller assigns another
        /// encoding.
        /// </summary>
        static HttpAssists() {
            CharEncoding = Encoding.UTF8;
        }

        /// <summary>
        /// 提交POST表單
        /// </summary>
        /// <param name="_url"></param>
        /// <param name="_content"></param>
        /// <returns></returns>
        public static String SubmitPost(String _url, String _content) {
            // Uses whatever CharEncoding holds now. If it has been set to null, the call returns
            // an empty string with error 11 from the null check in the Encoding overload.
            return SubmitPost(_url, _content, CharEncoding);
        }

        /// <summary>
        /// 提交POST表單
        /// </summary>
        /// <param name="_url"></param>
        /// <param name="_content"></param>
        /// <param name="_codePage"></param>
        /// <returns></returns>
        public static String SubmitPost(String _url, String _content, CodePage _codePage) {

            if (String.IsNullOrEmpty(_url)) {
                ThrowError(1, "URL无效!");
                return "";
            }

            Encoding encoding = null;
            Byte[] data = null;

            try {
                if (!String.IsNullOrEmpty(_content)) {
                    // Casts the CodePage value to a numeric code page. GetEncoding throws for an
                    // unknown or unsupported page, and the catch below turns that into error 11.
                    // Empty content skips this block entirely, leaving data null, so
                    // SubmitPostCore then rejects the call with error 1.
                    encoding = Encoding.GetEncoding((Int32)_codePage);
                    if (encoding != null) {
                        data = encoding.GetBytes(_content);
                    } else {
                        ThrowError(11, "指定的编码无效!");
                        return "";
                    }
                }
            } catch {
                ThrowError(11, "指定的编码无效!");
                return "";
            }

            return SubmitPostCore(_url, encoding, data);
        }

        public static String SubmitPost(String _url, String _content, Encoding _charEncoding) {

            if (String.IsNullOrEmpty(_url)) {
                ThrowError(1, "URL无效!");
                return "";
            }

            if (_charEncoding == null) {
                ThrowError(11, "指定的编码无效!");
                return "";
            }

            Byte[] data = null;
            // With empty content, data stays null, and SubmitPostCore records error 1 without
            // sending anything.
            if (!String.IsNullOrEmpty(_content)) {
                data = _charEncoding.GetBytes(_content);
            }

            return SubmitPostCore(_url, _charEncoding, data);
        }

        private static String SubmitPost(String _url, Byte[] _data) {
            return SubmitPostCore(_url, CharEncoding, _data);
        }

        /// <summary>
        /// Rejects a null URL or an empty body with error 1 before any network activity, so a POST
        /// without a body is never sent.
        /// </summary>
        private static String SubmitPostCore(String _url, Encoding _charEncoding, Byte[] _data) {

            if (String.IsNullOrEmpty(_url)) {
                ThrowError(1, "URL无效!");
                return "";
            }

            if (_data == null || _data.Length == 0) {
                ThrowError(1, "数据不能为空!");
                return "";
            }

            String resBody = String.Empty;

            try {
                // A malformed URL makes new Uri throw UriFormatException. Only WebException is
                // caught below, so that exception reaches the caller.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(_url));
                request.Method = "POST";
                // The bytes are sent unchanged, so the caller's content must already be
                // form-url-encoded.
                request.ContentType = "application/x-www-form-urlencoded";

                if (_data == null || _data.Length == 0) {
                    request.ContentLength = 0;
                } else {
                    request.ContentLength = _data.Length;
                    // Writes exactly ContentLength bytes, then closes the request stream before
                    // GetResponse is called.
                    Stream rqBody = request.GetRequestStream();
                    rqBody.Write(_data, 0, _data.Length);
                    rqBody.Close();
                }

                WebResponse resp = request.GetResponse();
                if (resp == null) {
                    return String.Empty;
                }

                HttpWebResponse hwResp = (HttpWebResponse)resp;
                // The reply is decoded with the static CharEncoding, independent of the encoding
                // the body was sent with.
                StreamReader sr = new StreamReader(hwResp.GetResponseStream(), CharEncoding);

                resBody = sr.ReadToEnd();

                sr.Close();

                hwResp.Close();

                return resBody;

            } catch(WebException _exc) {
                // Non-success HTTP statuses also arrive here as WebException. Because the
                // exception text is returned as the result, the return value alone does not
                // distinguish a failure from a response body.
                ThrowError(255, _exc.Message);
                return _exc.Message;
            }
        }

        /// <summary>
        /// Always decodes the reply as UTF-8, whatever CharEncoding holds. Any exception yields an
        /// empty string and leaves LastErrorCode and LastErrorMessage unchanged.
        /// </summary>
        public static String RequestHttpGet(String _url) {
            try {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(_url);
                httpWebRequest.Accept = "text/html,application/xhtml+xml,*/*";
                httpWebRequest.ContentType = "application/text/xml";
                httpWebRequest.Method = "GET";


                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                string responseText = string.Empty;
                using (StreamReader streamReaderObject = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8)) {
                    responseText = streamReaderObject.ReadToEnd();
                }
                httpWebResponse.Close();
                httpWebResponse.Dispose();
                httpWebResponse = null;

                return responseText;
            }
            catch (Exception) {
                return String.Empty;
            }
        }
    }

    /// <summary>
    /// Starts HTTP downloads on BackgroundWorker threads, keyed by an integer code, and reports
    /// progress and failure through events. m_tasks is touched from the caller's thread and in
    /// RunWorkerCompleted; both run on the UI thread when started from one.
    /// </summary>
    public class Ant {

        /// <summary>
        /// 在分割上下文過程中發生錯誤
        /// </summary>
        private Exception2 m_exc;

        /// <summary>
        /// 下載代碼
        /// </summary>
        private Int32 m_lastCode;

        /// <summary>
        /// A task stays here from Download until RunWorkerCompleted removes it. Pause, Resume and
        /// Stop look tasks up here and silently ignore codes that are not present.
        /// </summary>
        private Dictionary<Int32, DownloadTask> m_tasks;

        /// <summary>
        /// 讀取串流超時時間
        /// </summary>
        private const Int32 TIMEOUT = 10000;

        /// <summary>
        /// 一次下載慾求封包大小
        /// </summary>
        private const Int32 DOWNLOAD_DATASIZE = 4096;

        /// <summary>
        /// 取得最後一個錯誤的錯誤代碼
        /// </summary>
        public Int32 ErrorCode {
            get { return m_exc.Code; }
        }

        /// <summary>
        /// 取得最後一個錯誤的錯誤訊息
        /// </summary>
        public String ErrorMessage {
            get { return m_exc.Message; }
        }

        /// <summary>
        /// 報告錯誤
        /// </summary>
        private void ThrowError() {
            // Called at the start of every Download, before the new task is checked.
            m_exc.Add();
        }

        /// <summary>
        /// 報告錯誤
        /// </summary>
        /// <param name="_code"></param>
        /// <param name="_message"></param>
        private void ThrowError(Int32 _code, String _message) {
            m_exc.Add(_code, _message);
        }
        
        /// <summary>
        /// 出發下載工作進度
        /// </summary>
        public event DownloadProgressChangedEventHandler DownloadProgressChanged;

        /// <summary>
        /// 出發下載工作錯誤事件
        /// </summary>
        public event DownloadFailEventHandler DownloadFail;

        /// <summary>
        /// 實作鼠蟻下載物件
        /// </summary>
        public Ant() {
            m_exc = new Exception2();
            m_tasks = new Dictionary<Int32, DownloadTask>();

            m_lastCode = 0;
        }

        /// <summary>
        /// 抓取實際檔名需要很多時間，若此時繼續下一個動作會發生有找不到檔名的情形
        /// 一個檔案就是一個任務，同時只能下載一個檔案
        /// </summary>
        /// <param name="_url"></param>
        /// <param name="_path"></param>
        /// <returns></returns>
        public DownloadFileInfo Download(String _url, String _path) {

            // The new task's code is assigned before any check, so a download that is later
            // rejected still uses up a code.
            m_lastCode++;

            ThrowError();

            DownloadFileInfo info = new DownloadFileInfo(m_lastCode, _url, _path);
            DownloadTask task = new DownloadTask(info);
            // A task that failed to open returns null and is never registered or started.
            if (task.IsOpen == false) {
                return null;
            }

            // Exact string comparison: any other scheme value, "https" included, makes Download
            // return null.
            if (info.UriScheme == "http") {
                m_tasks.Add(m_lastCode, task);
                HttpDownload(task);
                return info;

            }

            return null;
        }

        /// <summary>
        /// 暫停下載
        /// </summary>
        /// <param name="_code"></param>
        public void PauseDownload(Int32 _code) {

            // A pause is only requested from Running. The worker turns PauseRequest into Paused at
            // the top of its next loop pass, after the read in progress finishes.
            if (m_tasks.ContainsKey(_code)) {
                DownloadTask info = m_tasks[_code];
                if (info.State == State.Running) {
                    info.State = State.PauseRequest;
                }
            }
        }

        /// <summary>
        /// 恢復下載
        /// </summary>
        /// <param name="_code"></param>
        public void ResumeDownload(Int32 _code) {

            // Only Paused is resumed. A PauseRequest the worker has not yet acknowledged is left
            // alone, so that task still pauses.
            if (m_tasks.ContainsKey(_code)) {
                DownloadTask info = m_tasks[_code];
                if (info.State == State.Paused) {
                    info.State = State.Running;
                }
            }
        }

        public void StopDownload(Int32 _code) {

            // The worker sees StopRequest on its next pass, even while paused, because the paused
            // loop wakes every 500 ms. A stopped task raises no DownloadFail event.
            if (m_tasks.ContainsKey(_code)) {
                DownloadTask info = m_tasks[_code];
                if (info.State == State.Running || info.State == State.PauseRequest || info.State == State.Paused) {
                    info.State = State.StopRequest;
                }
            }
        }

        /// <summary>
        /// 取得遠端檔案長度
        /// </summary>
        /// <param name="_url"></param>
        /// <returns></returns>
        public Int64 ReadWebFileLength(Uri _url) {

            HttpWebRequest req = null;

            try {
                // This is a default GET request. Calling Abort right after GetResponse drops the
                // connection without reading the body, so only the headers are used. ContentLength
                // is -1 when the server sends no Content-Length header.
                req = (HttpWebRequest)WebRequest.Create(_url);
                req.Timeout = TIMEOUT;
                req.ReadWriteTimeout = TIMEOUT;
                WebResponse resp = req.GetResponse();
                req.Abort();

                return resp.ContentLength;

            } catch (Exception _exc) {

                if (req != null) {
                    req.Abort();
                }

                ThrowError(255, _exc.Message);

                // 0 on failure, like a missing length, makes worker_DoWork fail the task before
                // any data is requested.
                return 0;
            }
        }

        /// <summary>
        /// 使用誰不適當的BackgroundWork
        /// 有兩個事件，下載進度與下載完成
        /// </summary>
        /// <param name="_info"></param>
        /// <returns></returns>
        private Int32 HttpDownload(DownloadTask _info) {

            // m_lastCode is bumped a second time, so consecutive task codes from Download go up by 2.
            // The value returned here is not the task's own code.
            m_lastCode++;

            // Each download gets its own worker, so several can run at once while sharing m_exc,
            // m_lastCode and m_tasks.
            System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(worker_ProgressChanged);

            // RunWorkerAsync is what starts the download. worker is nulled only locally; the running
            // worker stays alive through its own thread.
            worker.RunWorkerAsync(_info);

            worker = null;

            return m_lastCode;
        }

        void worker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e) {
            // e.ProgressPercentage is ignored; DownloadEventArgs recomputes the fraction from the
            // task's Position and FileLength.
            DownloadTask info = (DownloadTask)e.UserState;
            DownloadProgressChanged?.Invoke(this, new DownloadEventArgs(info.Code, info.Position, info.FileLength, info.State));
        }

        void worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
            
            // Every return path of worker_DoWork sets e.Result, so the cast always has a task to
            // work on.
            DownloadTask info = (DownloadTask)e.Result;
            if(m_tasks.ContainsKey(info.Code)) {
                m_tasks.Remove(info.Code);
            }

            if (info.State == State.Failed) {
                // m_exc is shared by all tasks of this Ant, so the code and message are simply the
                // last ones recorded by any of them.
                DownloadFail?.Invoke(this, new DownloadEventArgs(info.Code, m_exc.Code, m_exc.Message));
            } else if (info.State == State.Completed) {
                // The completion event uses the constructor that carries Progress 1 with Position
                // and Length of 0.
                DownloadProgressChanged?.Invoke(this, new DownloadEventArgs(info.Code, 1d, State.Completed));
            }

            info = null;
        }
        
        /// <summary>
        /// Runs on the worker thread. Exceptions from creating the request or getting the response
        /// are caught here and end the task as Failed, so e.Result is always set.
        /// </summary>
        void worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
            
            System.ComponentModel.BackgroundWorker worker = (System.ComponentModel.BackgroundWorker)sender;

            DownloadTask info = (DownloadTask)e.Argument;
            // Set on the worker thread, so a Pause or Stop that arrives before this line is
            // overwritten.
            info.State = State.Running;

            HttpWebRequest req = null;

            // 1.獲取檔案大小
            Int64 fileLen = ReadWebFileLength(info.Url);

            // A length of 0 or less, from a failed probe or a missing Content-Length, ends the
            // task as Failed before any data is requested, and releases the local file.
            if (fileLen > 0) {
                info.FileLength = fileLen;
            } else {
                info.FileLength = fileLen;
                info.State = State.Failed;
                info.Close();
                e.Result = info;
                // 異常回傳
                return;
            }

            // 2.取得遠端串流
            WebResponse resp = null;
            try {
                req = (HttpWebRequest)WebRequest.Create(info.Url);

                req.ReadWriteTimeout = TIMEOUT;
                req.Timeout = TIMEOUT;

                // 如果需要續傳，就要這樣
                if (info.Position > 0) {
                    // AddRange(Position) asks for the bytes from Position to the end. fileSeek
                    // starts at Position, so offsets stay absolute against the full fileLen. For
                    // example, resuming at 4096 of 10000 fetches the remaining 5904 bytes, and the
                    // loop ends when fileSeek reaches 10000.
                    req.AddRange(info.Position);
                }

                resp = req.GetResponse();
            } catch (Exception _exc) {
                // A failed request ends the task as Failed, like a failed probe, so that
                // RunWorkerCompleted removes it and raises DownloadFail.
                ThrowError(255, _exc.Message);
                info.State = State.Failed;
                info.Close();
                e.Result = info;
                return;
            }

            Int64 fileSeek = info.Position;
            System.IO.Stream responseStream = resp.GetResponseStream();

            DateTime lastReportTime = System.DateTime.Now;
            // Each Read fills at most this many bytes.
            Byte[] buff = new Byte[DOWNLOAD_DATASIZE]; // 4096
            Int32 len;
            Int32 timeoutRepeatCount = 0;

            // Reports once before the first read, so subscribers see the starting position and
            // length.
            ThrowEvent(worker, info);

            while(true) {

                // 使用情形非常罕見，所以先這樣進行
                if (info.State == State.PauseRequest) {
                    // The Paused report is sent once, on the transition; later paused passes only
                    // sleep.
                    info.State = State.Paused;
                    ThrowEvent(worker, info);
                } else if (info.State == State.StopRequest) {
                    info.State = State.Stopped;
                    ThrowEvent(worker, info);
                    break;
                }

                if (info.State == State.Paused) {
                    // 這裡需要較長時間的Sleep
                    // 沒有長時間的Sleep會讓耗用大量CPU資源
                    System.Threading.Thread.Sleep(500);
                    continue;
                }

                try {

                    // Read returning 0 means the stream ended before fileLen was reached; that
                    // fails the task through the catch below instead of calling Read forever.
                    len = responseStream.Read(buff, 0, DOWNLOAD_DATASIZE);
                    if (len == 0) {
                        throw new EndOfStreamException();
                    }
                    // Each chunk is written before Position advances, so Position never counts
                    // bytes that were not written.
                    info.WriteBytes(buff, len);
                    fileSeek += len;
                    info.Position = fileSeek;

                    timeoutRepeatCount = 0;

                    // Progress reports are throttled to at most one every three seconds.
                    if ((System.DateTime.Now - lastReportTime).TotalSeconds >= 3) {
                        ThrowEvent(worker, info);
                        lastReportTime = System.DateTime.Now;
                    }

                    // Using >= also ends the loop when the final read carries the position past
                    // fileLen.
                    if (fileSeek >= fileLen) {
                        break;
                    }

                } catch (Exception _exc) {
                    ThrowError(255, _exc.Message);

                    // timeoutRepeatCount counts consecutive timeouts. For example, three timeouts
                    // in a row continue the loop with counts 1, 2 and 3; a fourth makes the count
                    // 4, which exceeds 3 and fails the task with error 200 as the last one
                    // recorded. Any successful read resets the count to 0.
                    if (_exc is WebException) {
                        WebException excWeb = (WebException)_exc;
                        if (excWeb.Status == WebExceptionStatus.Timeout) {
                            timeoutRepeatCount++;
                            if (timeoutRepeatCount <= 3) {
                                continue;
                            } else {
                                info.State = State.Failed;
                                ThrowError(200, _exc.Message);
                                break;
                            }
                        } else {
                            info.State = State.Failed;
                            ThrowError(255, _exc.Message);
                            break;
                        }
                    } else {
                        // Any other exception, including the EndOfStreamException thrown above,
                        // fails the task with error 255.
                        info.State = State.Failed;
                        ThrowError(255, _exc.Message);
                        break;
                    }
                }
            }

            // Cleanup runs for Stopped, Failed and fully read downloads alike; info.Close releases
            // the local file.
            responseStream.Close();
            responseStream.Dispose();
            responseStream = null;

            resp.Close();
            resp = null;

            req.Abort();
            req = null;

            info.Close();

            // Only a task still Running reaches Completed; Stopped and Failed keep their state for
            // RunWorkerCompleted.
            if (info.State == State.Running) {
                info.State = State.Completed;
                ThrowEvent(worker, info);
            }

            // 3.執行序結果
            e.Result = info;
        }

        private void ThrowEvent(System.ComponentModel.BackgroundWorker _worker, DownloadTask _info) {
            // Scales the fraction to units of 1/10000. For example, Position 2500 of FileLength
            // 10000 gives 0.25 × 10000 = 2500. FileLength is always positive when called from
            // worker_DoWork, because of the length check there.
            Double progress = _info.Position;
            progress /= _info.FileLength;
            progress *= 10000;

            _worker.ReportProgress((Int32)progress, _info);
        }
    }

    /// <summary>
    /// 下載進度事件使用
    /// </summary>
    public class DownloadEventArgs {

        /// <summary>
        /// 任務指標
        /// </summary>
        public Int32 Code { get; private set; }

        /// <summary>
        /// 檔案下載進度
        /// </summary>
        public Double Progress { get; private set; }

        /// <summary>
        /// 下載指標
        /// </summary>
        public Int64 Position { get; private set; }

        /// <summary>
        /// 檔案長度
        /// </summary>
        public Int64 Length { get; private set; }

        /// <summary>
        /// 目前下載狀態
        /// </summary>
        public State State { get; private set; }

        /// <summary>
        /// 錯誤代碼
        /// </summary>
        public Int32 ErrorCode { get; private set; }

        /// <summary>
        /// 錯誤訊息
        /// </summary>
        public String ErrorMessage { get; private set; }

        /// <summary>
        /// 下載時進度報告
        /// </summary>
        /// <param name="_code"></param>
        /// <param name="_pos"></param>
        /// <param name="_length"></param>
        /// <param name="_state"></param>
        internal DownloadEventArgs(Int32 _code, Int64 _pos, Int64 _length, State _state) {
            // Progress is a fraction from 0 to 1 when the length is known. For example, position
            // 1500 of 6000 gives 0.25, while a length of 0 or less leaves Progress at 0.
            Code = _code;
            Position = _pos;
            Length = _length;
            ErrorCode = 0;
            ErrorMessage = "";

            Double progress = 0d;
            if (_length > 0) {
                progress = _pos;
                progress /= _length;
            }

            Progress = progress;

            State = _state;
        }

        /// <summary>
        /// 紀錄下載狀態、工作進度、狀態碼
        /// </summary>
        /// <param name="_code"></param>
        /// <param name="_progress"></param>
        /// <param name="_state"></param>
        internal DownloadEventArgs(Int32 _code, Double _progress, State _state) {
            // Takes the progress value as given. Position and Length are zero, so subscribers must
            // read Progress rather than recompute it.
            Code = _code;
            Position = 0;
            Length = 0;
            Progress = _progress;
            State = _state;
            ErrorCode = 0;
            ErrorMessage = "";
        }

        /// <summary>
        /// 下載失敗事件
        /// </summary>
        /// <param name="_code"></param>
        /// <param name="_errorCode"></param>
        /// <param name="_message"></param>
        internal DownloadEventArgs(Int32 _code, Int32 _errorCode, String _message) {
            // Always carries State Failed and Progress 0, with the error code and message taken
            // from the Ant at completion time.
            Code = _code;
            Position = 0;
            Length = 0;
            Progress = 0;
            State = State.Failed;
            ErrorCode = _errorCode;
            ErrorMessage = _message;
        }
    }
}
