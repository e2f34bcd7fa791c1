/*
 * Manages one package file: it queues source files, appends them as entries split into compressed
 * packets, and extracts entries back to disk. The three jobs (add, compress, extract) all run on
 * the same BackgroundWorker. Public methods build a WorkerJob and start the worker. worker_DoWork
 * picks the job by JobAction, and each job loop polls the shared m_state field, which Pause,
 * Resume and Stop change. Progress objects are cloned and passed through ReportProgress to the
 * public events. Open must succeed before files can be added or compressed. On disk, a version
 * header is followed by a 32-bit entry count at offset 512, then each entry's metadata followed by
 * its packets.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.ComponentModel;
using System.IO;

namespace telvenia.compression
{
    //内部使用胶囊对象
    internal enum JobAction 
    {
        /// <summary>
        /// Chooses the branch in worker_DoWork; None, or any value not matched there, runs no work
        /// and yields a null result.
        /// </summary>
        None,
        AddFileList,
        Packaging,
        Extract 
    }
    /// <summary>
    /// 实现 XGZIP 压缩算法
    /// 封装了 GZIP 的压缩/解压缩过程
    /// 支持压缩/解压缩大文件
    /// </summary>
    public class GZip2
    {
        private telvenia.util.Exception2 m_err;
        private BackgroundWorker m_worker = null;
        /// <summary>
        /// Source files waiting to be compressed; add jobs append to it and AsyncCompressFiles
        /// takes from the front.
        /// </summary>
        private List<GZipFile> m_srcFiles;
        /// <summary>
        /// Entries stored in the open package, filled by ReadFileListV1/V2 at Open and by each
        /// successful WriteFileCore; extraction and the index getters read only this list.
        /// </summary>
        private List<GZipFile> m_files;
        private string m_zipFile;
        /// <summary>
        /// The single package stream, reused across Open and Close; reading and writing both move
        /// its Position, so one job uses it at a time.
        /// </summary>
        private telvenia.io.FileStream m_zipStream;

        private int m_zipFileCount;/// <summary>包文件数</summary>
        private long m_filesZipLength,m_filesOriLength;///<summary>所有包文件的原始大小、压缩后大小</summary>
        /// <summary>
        /// Decides what AsyncExtractFiles does after an entry fails to extract.
        /// </summary>
        private Operate m_operateOnError;
        #region 异步事件
        public event AddFileListEventHandler ReportingAddFileProgress;
        /// <summary>
        /// These raisers are called from worker_ProgressChanged and worker_RunWorkerCompleted, so
        /// handlers run where BackgroundWorker raises those events, not on the worker thread.
        /// </summary>
        protected void OnReportingAddFileProgress(AddFileEventArgs _arg)
        {
            if (ReportingAddFileProgress != null) ReportingAddFileProgress(this, _arg);
        }
        public event CompressFileListEventHandler ReportingCompressFileProgress;
        protected void OnReportingPackagingFileProgress(CompressFileEventArgs _arg)
        {
            if (ReportingCompressFileProgress != null) ReportingCompressFileProgress(this, _arg);
        }
        public event ExtractErrorEventHandler ExtractError;
        protected void OnExtractError(ProcessFileErrorEventArgs _arg)
        {
            if (ExtractError != null) ExtractError(this, _arg);
        }
        public event ExtractFileListEventHandler ReportingExtractFileProgress;
        protected void OnReportingExtractFileProgress(ExtractFileEventArgs _arg)
        {
            if (ReportingExtractFileProgress != null) ReportingExtractFileProgress(this, _arg);
        }
        #endregion
        #region 构造函数
        public GZip2()
        {
            // Only progress reporting is enabled; cancellation goes through m_state instead of the
            // worker's own cancel support.
            m_worker = new BackgroundWorker();
            m_worker.WorkerReportsProgress = true;
            m_worker.DoWork +=new DoWorkEventHandler(worker_DoWork);
            m_worker.ProgressChanged +=new ProgressChangedEventHandler(worker_ProgressChanged);
            m_worker.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            m_srcFiles = new List<GZipFile>();
            m_files = new List<GZipFile>();
            m_zipStream = new telvenia.io.FileStream();

            // Both buffers are PACKETLENGTH (8 MB) and are reused for every packet of every file.
            m_baseBuff = new byte[PACKETLENGTH];
            m_zipBuff = new byte[PACKETLENGTH];
            
            // In seconds: by default at most one progress event every 3 seconds.
            ReportingProgressInternal = 3;
            m_eventTime = DateTime.Now;
            m_operateOnError = Operate.Default;
            m_err = new telvenia.util.Exception2();
            this.IsBusy = false;
        }
        public void Dispose() 
        {
            // Closes the package and clears the pending list before the stream itself is disposed;
            // the instance must not be used after this, since its fields are set to null.
            CloseCore(true);
            m_zipStream.Dispose();
            m_zipStream = null;
            m_files = null;
            m_baseBuff = null;
            m_zipBuff = null;
            m_zipBuff = null;
            m_baseBuff = null;
            if (m_err != null) 
            {
                m_err.Dispose();
                m_err = null;
            }
        }
        #endregion
        public int ErrorCode { get { return m_err.Code; } }
        public string ErrorMessage { get { return m_err.Message; } }
        #region 通用属性
        public int FileVersion { get; private set; }
        public bool AllowAddFiles
        {
            get
            {
                // While a package is open, only packages in the current format version accept new
                // entries, because WriteFileCore writes version 2 entries; with nothing open it
                // reports true.
                if (IsOpen) return FileVersion == FILEVERSION;
                return true;
            }
        }
        public bool IsBusy { get; private set; }
        /// <summary>
        /// Minimum number of seconds between throttled progress reports; zero or a negative value
        /// lets every report through.
        /// </summary>
        public int ReportingProgressInternal { get; set; }
        private bool AllowThrowEvent(DateTime _lastEventTime)
        {
            // Example: with an interval of 3, a last event 2.5 s ago gives false and one 3.0 s ago
            // gives true.
            if (ReportingProgressInternal <= 0) return true;
            if ((DateTime.Now - _lastEventTime).TotalSeconds >= ReportingProgressInternal) return true;
            return false;
        }
        /// <summary>
        /// Stamps the current state on the args and, when the interval has passed, sends a clone so
        /// the worker can keep changing the original while listeners read the copy; returns whether
        /// a report was sent.
        /// </summary>
        private bool ThrowEventCore(ProcessFileEventArgs _arg)
        {
            _arg.State = m_state;
            if (AllowThrowEvent(m_eventTime))
            {
                m_eventTime = DateTime.Now;
                m_worker.ReportProgress(0, _arg.Clone());
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same as the overload above, but measures the interval from the caller's per-file timer
        /// passed in _time, while still resetting the shared m_eventTime.
        /// </summary>
        private bool ThrowEventCore(ProcessFileEventArgs _arg, DateTime _time)
        {
            _arg.State = m_state;
            if (AllowThrowEvent(_time))
            {
                m_eventTime = DateTime.Now;
                m_worker.ReportProgress(0, _arg.Clone());
                return true;
            }
            return false;
        }
        /// <summary>
        /// _originalPath is stored with the entry as given: empty for files named directly, the
        /// folder path for files found under a folder when folder names are kept.
        /// </summary>
        private void AddFileCore(string _file, string _originalPath)
        {
            m_srcFiles.Add(new GZipFile(_file, _originalPath));
        }
        /// <summary>添加单个文件到压缩包</summary>
        public void AddFile(string _file) 
        {
            // Ignored without any error when a job is running or no package is open.
            if (this.IsBusy) return;
            if (!IsOpen) return;
            // IsBusy is set before the worker starts, so a second call made before DoWork runs is
            // rejected here.
            IsBusy = true;
            WorkerJob job = new AddFilesJob(new string[] { _file });
            m_worker.RunWorkerAsync(job);
        }
        /// <summary>添加多个文件到压缩包</summary>
        public void AddFiles(string[] _files) 
        {
            // Defaults: keep folder names and recurse into subfolders.
            AddFiles(_files, true, true);
        }
        /// <summary>添加文件到压缩包</summary>
        /// <param name="_files">含有文件名的数组或文件夹名数组</param>
        /// <param name="_saveFolderName">是否保存文件夹名</param>
        /// <param name="_containsChildFolders">遇文件夹是否递归添加子文件夹</param>
        public void AddFiles(string[] _files, bool _saveFolderName, bool _containsChildFolders)
        {
            if (this.IsBusy) return;
            if (!IsOpen) return;
            IsBusy = true;
            WorkerJob job = new AddFilesJob(_files, _saveFolderName, _containsChildFolders);
            m_worker.RunWorkerAsync(job);
        }
        /// <summary> 添加文件夹下的所有文件到压缩包（含子文件夹） </summary>
        /// <param name="_folder">添加的目标文件目录</param>
        /// <param name="_containsFolder">是否保存文件夹名</param>
        public void AddFolder(string _folder, bool _containsFolder) 
        {
            AddFolder(_folder, _containsFolder, true);
        }
        /// <summary> 添加文件夹下的所有文件到压缩包 </summary>
        /// <param name="_folder">添加的目标文件目录</param>
        /// <param name="_saveFolderName">是否保存文件夹名</param>
        /// <param name="_containsChildFolders">遇文件夹是否递归添加子文件夹</param>
        public void AddFolder(string _folder, bool _saveFolderName , bool _containsChildFolders)
        {
            if (this.IsBusy) return;
            if (!IsOpen) return;
            IsBusy = true;
            WorkerJob job = new AddFilesJob(new string[] { _folder }, _saveFolderName, _containsChildFolders);
            m_worker.RunWorkerAsync(job);
        }
        /// <summary> 压缩文件 </summary>
        public void Compress()
        {
            if (this.IsBusy) return;
            if (!IsOpen)
            {
                IsBusy = false;
                return;
            }
            // Version 1 packages can be opened and extracted but cannot take new entries; the
            // refusal is only recorded in m_err.
            if (FileVersion != FILEVERSION)
            {
                m_err.Add("不能添加文件到旧版本的压缩包!");
                IsBusy = false;
                return;
            }
            IsBusy = true;
            WorkerJob job = new PackagingJob(null);
            m_worker.RunWorkerAsync(job);
        }
        /// <summary>
        /// 压缩文件到目标文件
        /// </summary>
        /// <param name="_file">压缩包文件(空参数则使用当前打开的压缩包)</param>
        public void CompressTo(string _file)
        {
            CompressTo(_file, true);
        }
        /// <summary>
        /// With a file name, the current package is closed but the pending list is kept and carried
        /// into the newly opened package. With _append false, an existing file is deleted first, so
        /// Open writes a fresh header. A null or empty name compresses into the package already
        /// open. Does nothing when no files are pending or a job is running.
        /// </summary>
        public void CompressTo(string _file, bool _append)
        {
            if (m_srcFiles == null || m_srcFiles.Count == 0) return;
            if (this.IsBusy) return;
            m_err.Add();
            if (!string.IsNullOrEmpty(_file))
            {
                CloseCore(false);
                // The copy is needed because Open calls CloseCore(true), which clears m_srcFiles.
                List<GZipFile> src = new List<GZipFile>(m_srcFiles);
                if (!_append)
                {
                    if (System.IO.File.Exists(_file)) System.IO.File.Delete(_file);
                }
                // If Open fails, IsOpen stays false and Compress returns without work, leaving the
                // pending files queued.
                Open(_file);
                m_srcFiles.AddRange(src);
            }
            Compress();
        }
        #endregion
        #region m_worker处理
        /// <summary>
        /// Runs after DoWork finishes. An exception thrown by any job, including add and compress
        /// jobs, goes to m_err and to ExtractError. Otherwise the job's final args are raised once
        /// more through the matching event, so listeners see the final state whatever the
        /// throttling let through earlier.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsBusy = false;
            if (e.Error != null)
            {
                m_err.Add(e.Error.Message);
                OnExtractError(new ProcessFileErrorEventArgs(e.Error.Message));
            }
            else if (e.Result != null)
            {
                object o = e.Result;
                if (o is AddFileEventArgs)
                {
                    this.OnReportingAddFileProgress((AddFileEventArgs)o);
                }
                else if (o is CompressFileEventArgs)
                {
                    this.OnReportingPackagingFileProgress((CompressFileEventArgs)o);
                }
                else if (o is ExtractFileEventArgs)
                {
                    this.OnReportingExtractFileProgress((ExtractFileEventArgs)o);
                }
                else if (o is IndexOutOfRangeException)
                {
                    IndexOutOfRangeException ex = (IndexOutOfRangeException)o;
                    OnExtractError(new ProcessFileErrorEventArgs(ex.InnerException.Message));
                }
            }
        }
        /// <summary>
        /// UserState is either a cloned progress args from ThrowEventCore or an error args from
        /// ThrowExtractError. The state is refreshed on delivery because m_state may have changed
        /// after the report was queued.
        /// </summary>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState != null)
            {
                if (e.UserState is ProcessFileEventArgs)
                {
                    ProcessFileEventArgs arg = (ProcessFileEventArgs)e.UserState;
                    arg.SetState(m_state);
                    if (arg is AddFileEventArgs)
                        this.OnReportingAddFileProgress((AddFileEventArgs)arg);
                    else if (arg is CompressFileEventArgs)
                        this.OnReportingPackagingFileProgress((CompressFileEventArgs)arg);
                    else if (arg is ExtractFileEventArgs)
                        this.OnReportingExtractFileProgress((ExtractFileEventArgs)arg);
                }
                else if (e.UserState is ProcessFileErrorEventArgs)
                {
                    ProcessFileErrorEventArgs arg = (ProcessFileErrorEventArgs)e.UserState;
                    this.OnExtractError(arg);
                }
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread. It sets m_state to Running, which overwrites any Pause
        /// issued before the job began. After the job, the returned args capture the final state
        /// (Completed, Aborted, or Paused if a pause was never resumed). m_state then returns to
        /// None, so Pause and Stop no longer apply.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            WorkerJob job = (WorkerJob)e.Argument;
            ProcessFileEventArgs arg = null;
            IsBusy = true;
            m_state = telvenia.util.State.Running;
            if (job.Action == JobAction.AddFileList)
                arg = AsyncAddFileList((AddFilesJob)job);
            else if (job.Action == JobAction.Packaging)
                arg = AsyncCompressFiles();
            else if (job.Action == JobAction.Extract)
                arg = AsyncExtractFiles((ExtractJob)job);
            else
                m_state = telvenia.util.State.None;
            // Example: after Stop, IsAbort has set Aborted, so the args carry Aborted before
            // m_state is reset.
            if (arg != null) arg.SetState(m_state);
            m_state = telvenia.util.State.None;
            e.Result = arg;
        }
        /// <summary>
        /// A pending pause request becomes Paused on the first poll. The loops then sleep until
        /// Resume sets Running or Stop sets AbortRequest; the latter makes this return false so
        /// IsAbort can see it.
        /// </summary>
        private bool IsPaused()
        {
            if (m_state == telvenia.util.State.PauseRequest) m_state = telvenia.util.State.Paused;
            return m_state == telvenia.util.State.Paused;
        }
        /// <summary>
        /// Both AbortRequest and StopRequest end up as Aborted, which is never reset during the
        /// job, so every enclosing loop breaks in turn.
        /// </summary>
        private bool IsAbort()
        {
            if (m_state == telvenia.util.State.AbortRequest || m_state == telvenia.util.State.StopRequest)
                m_state = telvenia.util.State.Aborted;
            return m_state == telvenia.util.State.Aborted;
        }
        #region 添加文件列表
        /// <summary>
        /// Walks the job's entries with 1-based Index and ListIndex. Existing files are queued
        /// directly, and folders are expanded with Directory.GetFiles, recursing only if the job
        /// asks for it. FileCount counts every file queued since the job began. Example: for
        /// [a.txt, a folder holding 3 files], the folder loop reports 2, 3 and 4.
        /// </summary>
        private ProcessFileEventArgs AsyncAddFileList(AddFilesJob _job)
        {
            // Backdating the last event by a day makes the first ThrowEventCore report
            // immediately.
            this.m_eventTime = DateTime.Now.AddDays(-1);
            System.IO.SearchOption searchOption = _job.ContainsChildFolders ? System.IO.SearchOption.AllDirectories : System.IO.SearchOption.TopDirectoryOnly;
            string folderPath;
            string[] subFiles;
            AddFileEventArgs arg= new AddFileEventArgs("",0,0,0,0);
            folderPath = "";
            DateTime allowTime = DateTime.Now;
            int listCount = _job.Files.Length;
            int fileCount = 0,oldCount = m_srcFiles.Count;
            arg.Count = listCount;
            arg.ListCount = listCount;
            string file = null;
            int k = 0;
            while (k < listCount)
            {
                if (IsPaused())
                {
                    // Continues without advancing k, so the same entry is handled after Resume.
                    System.Threading.Thread.Sleep(1000);continue;
                }
                // Files already queued before an abort stay in m_srcFiles.
                if (IsAbort()) break;
                file = _job.Files[k];
                arg.Index = k+1;
                arg.ListIndex = k+1;
                if (System.IO.File.Exists(file))
                {
                    AddFileCore(file, "");
                    arg.File = file;
                    ThrowEventCore(arg);
                }
                else if (System.IO.Directory.Exists(file))
                {
                    // SaveFolderName is fixed for the job, so without it folderPath stays empty
                    // for every file.
                    if (_job.SaveFolderName)
                        folderPath = telvenia.io.FileHelper.GetFilePath(file);
                    // GetFiles can throw, for example on an inaccessible folder; the exception
                    // leaves DoWork and reaches worker_RunWorkerCompleted as e.Error.
                    subFiles = System.IO.Directory.GetFiles(file, "*.*", searchOption);
                    int subFileIndex = 0;
                    fileCount = (subFiles != null) ? subFiles.Length : 0;
                    while (subFileIndex < fileCount)
                    {
                        if (IsPaused()) { System.Threading.Thread.Sleep(500); continue; }
                        // Breaking here leaves k to advance; the outer loop's IsAbort check then
                        // also sees Aborted and stops.
                        if (IsAbort()) break;
                        file = subFiles[subFileIndex];
                        AddFileCore(file, folderPath);
                        arg.File = file;
                        arg.FileCount = m_srcFiles.Count - oldCount;
                        ThrowEventCore(arg);
                        subFileIndex++;
                    }
                }
                k++;
            }
            // Completed is set only when the job was neither paused at the end nor aborted.
            if (m_state == telvenia.util.State.Running) m_state = telvenia.util.State.Completed; 
            return arg;
        }
        #endregion
        #region 压缩文件列表
        /// <summary>
        /// Compresses pending files in queue order, appending each as a new entry; successful
        /// entries join m_files. A missing, unreadable or oversized file yields null and is
        /// dropped, with its message in m_err. State is checked only between files, so Pause and
        /// Stop never interrupt a file midway.
        /// </summary>
        private ProcessFileEventArgs AsyncCompressFiles()
        {
            this.m_eventTime = DateTime.Now;
            int fileCount = m_srcFiles.Count;
            int k;
            GZipFile file, packedFile;
            CompressFileEventArgs arg = new CompressFileEventArgs();
            arg.ListCount = fileCount;
            k = 0;
            while (k < fileCount)
            {
                if (IsPaused()) { System.Threading.Thread.Sleep(1000); continue; }
                if (IsAbort()) break;
                file = m_srcFiles[k];
                arg.File = file.FullName;
                arg.ListIndex = k+1;
                // Reported before writing, so listeners see which file is in progress; the report
                // is throttled.
                ThrowEventCore(arg);
                packedFile = WriteFileCore(file, arg);
                if (packedFile != null) m_files.Add(packedFile);
                k++;
            }
            // Removes only the processed files. Example: with 5 pending and an abort after 2, k is
            // 2 and 3 files stay queued for the next Compress.
            m_srcFiles.RemoveRange(0, k);
            if (m_state == telvenia.util.State.Running) m_state = telvenia.util.State.Completed; 
            return arg;
        }
        #endregion
        #region 解包文件列表
        /// <summary>
        /// Resolves the entries to extract, builds each target as folder plus entry FullName, and
        /// rejects targets that fall outside the folder. On failure, OperateOnError decides: Skip
        /// moves on, Pause pauses before retrying, Abort stops. Any other setting retries the same
        /// entry until its third consecutive failure, then skips it.
        /// </summary>
        private ProcessFileEventArgs AsyncExtractFiles(ExtractJob _job)
        {
            ExtractFileEventArgs arg = new ExtractFileEventArgs();
            List<GZipFile> files = GetExtractFileList(_job);
            if (files == null || files.Count == 0)
            {
                // With no matching entries, the job completes at once with empty args.
                m_state = telvenia.util.State.Completed;
                return arg;
            }
            int k=0;
            GZipFile file;
            string path, dest;
            bool result;
            int errorCount = 0;
            path = _job.Path;
            // Ensures concatenation forms a child path: "D:\out" and "docs\a.txt" give
            // "D:\out\docs\a.txt".
            if (!path.EndsWith("\\")) path = path + "\\";
            arg.ListCount = files.Count;
            while (k < files.Count)
            {
                if (IsPaused()) { System.Threading.Thread.Sleep(1000); continue; }
                if (IsAbort()) break;
                file = files[k];
                arg.File = file.FullName; 
                dest = path + file.FullName;
                // Names containing ".." or rooted paths that resolve outside the target are
                // reported and skipped; nothing is written for them.
                if (!IsInsideFolder(path, dest))
                {
                    m_err.Add("文件名无效!");
                    ThrowExtractError(this.ErrorMessage, file.FullName);
                    k++; errorCount = 0;
                    continue;
                }
                arg.File = dest;
                arg.ListIndex = k + 1;
                ThrowEventCore(arg);
                // Also returns true when the target exists and replacing is off, so that entry
                // counts as done.
                result = ReadFileCore(file, dest, _job.Replace, arg);
                if (result)
                {
                    k++; errorCount = 0;
                }
                else
                {
                    errorCount++;
                    // Example with the default setting: failures 1 and 2 retry the entry; failure
                    // 3 reports it and moves on.
                    if (m_operateOnError == Operate.Skip || errorCount >= 3)
                    {
                        k++; errorCount = 0;
                        ThrowExtractError(this.ErrorMessage, file.FullName);
                    }
                    else if (m_operateOnError == Operate.Pause)
                    {
                        // The next iteration sleeps in IsPaused; after Resume the same entry is
                        // retried, and after Stop the job aborts.
                        m_state = telvenia.util.State.Paused; errorCount = 0;
                        ThrowExtractError(this.ErrorMessage, file.FullName);
                    }
                    else if (m_operateOnError == Operate.Abort)
                    {
                        // Stops without an ExtractError event; the message stays in m_err, and the
                        // final args report Aborted.
                        m_state = telvenia.util.State.Aborted; errorCount = 0;
                        break;
                    }
                }

            }
            if (m_state == telvenia.util.State.Running) m_state = telvenia.util.State.Completed;
            return arg;
        }
        /// <summary>
        /// GetFullPath resolves "." and ".." in both paths, and any exception from it counts as
        /// outside. The trailing separator keeps "C:\out" from matching "C:\output\x". The
        /// comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string _folder, string _file)
        {
            string root, full;
            try
            {
                root = System.IO.Path.GetFullPath(_folder);
                full = System.IO.Path.GetFullPath(_file);
            }
            catch (Exception) { return false; }
            if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) root += System.IO.Path.DirectorySeparatorChar;
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        private List<GZipFile> GetExtractFileList(ExtractJob _job)
        {
            // With no names, the list m_files itself is returned.
            if (_job.Files == null || _job.Files.Length == 0) return m_files;
            List<GZipFile> lst = new List<GZipFile>();
            // Names are matched against entry Name, not FullName. Unknown names are dropped
            // silently, and a name listed twice is extracted twice.
            foreach (string f in _job.Files)
            {
                int k = FindFile(f);
                if (k >= 0) lst.Add(m_files[k]);
            }
            return lst;
        }
        #endregion
        /// <summary>
        /// Same throttling as ThrowEventCore, but the state is not stamped on the args.
        /// </summary>
        private void ThrowExtractFileProgressCore(ExtractFileEventArgs _arg)
        {
            if (AllowThrowEvent(this.m_eventTime))
            {
                m_eventTime = DateTime.Now;
                m_worker.ReportProgress(0, _arg.Clone());
            }
        }
        /// <summary>
        /// Errors are not throttled: every call reaches ExtractError through
        /// worker_ProgressChanged.
        /// </summary>
        private void ThrowExtractError(string _message, string _file)
        {
            m_worker.ReportProgress(0, new ProcessFileErrorEventArgs(_message, _file));
        }
        #endregion
        #region 公共函数
        /// <summary>最大文件大小限制</summary>
        public long MaximumFileLength { get { return FILEMAXIMUMLENGTH; } }
        /// <summary>最大文件数限制</summary>
        public int MaximumFileCount { get { return FILEMAXIMUMCOUNT; } }
        /// <summary>
        /// Entries read at Open plus those written since.
        /// </summary>
        public int FileCount { get { return m_zipFileCount; } }
        public bool IsOpen { get { return m_zipStream.IsOpen; } }
        /// <summary>
        /// These index getters return null, an empty string or 0 for an index outside m_files.
        /// </summary>
        public GZipFile GetFileInfo(int _index)
        {
            if (_index >= 0 && _index < m_files.Count)
            {
                return m_files[_index];
            }
            return null;
        }
        public string GetFileName(int _index)
        {
            if (_index >= 0 && _index < m_files.Count)
                return m_files[_index].Name;
            return string.Empty;
        }
        public long GetFileCompressLength(int _index)
        {
            if (_index >= 0 && _index < m_files.Count)
                return m_files[_index].CompressedLength;
            return 0;
        }
        public long GetFileSourceLength(int _index)
        {
            if (_index >= 0 && _index < m_files.Count)
                return m_files[_index].Length;
            return 0;
        }
        public Operate OperateOnError
        {
            get { return m_operateOnError; }
            set { m_operateOnError = value; }
        }
        public long FileOriginalLength { get { return m_filesOriLength; } }
        public long FileCompressedLength { get { return m_filesZipLength; } }
        /// <summary>
        /// Pause, Resume and Stop only change m_state; the running loop acts on it at its next
        /// check. A Pause made while not Running is ignored.
        /// </summary>
        public void Pause()
        {
            if (m_state == telvenia.util.State.Running)
                m_state = telvenia.util.State.PauseRequest;
        }
        public void Resume()
        {
            if (m_state == telvenia.util.State.PauseRequest || m_state == telvenia.util.State.Paused)
                m_state = telvenia.util.State.Running;
        }
        /// <summary>
        /// Aborts from running or paused; the loops turn AbortRequest into Aborted.
        /// </summary>
        public void Stop()
        {
            if (m_state == telvenia.util.State.Running || m_state == telvenia.util.State.PauseRequest || m_state == telvenia.util.State.Paused)
                m_state = telvenia.util.State.AbortRequest;
        }
        public void ExtractAll(string _destFolder)
        {
            ExtractAll(_destFolder, true);
        }
        public void ExtractAll(string _destFolder, bool _replace)
        {
            // Returns without any event when the package has no entries or the destination folder
            // cannot be created.
            if (m_files.Count == 0) return;
            if (!telvenia.io.FileHelper.CreateFolder(_destFolder)) return;
            m_err.Add();
            // A null name list selects every entry.
            ExtractJob job = new ExtractJob(_destFolder, _replace, null);
            m_state = telvenia.util.State.Running;
            IsBusy = true;
            m_worker.RunWorkerAsync(job);
        }
        public void ExtractFile(string _file, string _destFolder)
        {
            ExtractFiles(new string[] { _file }, _destFolder, true);
        }
        public void ExtractFile(string _file, string _destFolder, bool _replace)
        {
            ExtractFiles(new string[] { _file }, _destFolder, _replace);
        }
        public void ExtractFiles(string[] _files, string _destFolder)
        {
            ExtractFiles(_files, _destFolder, true);
        }
        public void ExtractFiles(string[] _files, string _destFolder, bool _replace)
        {
            if (m_files.Count == 0) return;
            if (!telvenia.io.FileHelper.CreateFolder(_destFolder)) return;
            ExtractJob job = new ExtractJob(_destFolder, _replace, _files);
            IsBusy = true;
            m_worker.RunWorkerAsync(job);
        }
        public void Close() 
        {
            CloseCore(true);
        }
        /// <summary>
        /// Resets all per-package state; passing false keeps the pending source list, which
        /// CompressTo relies on.
        /// </summary>
        private void CloseCore(bool _clearSrcFileList) 
        {
            if (_clearSrcFileList) m_srcFiles.Clear();
            if (m_zipStream.IsOpen) 
                m_zipStream.Close();
            m_files.Clear();
            m_zipFileCount = 0;
            m_filesZipLength = 0;
            m_filesOriLength = 0;
            FileVersion = 0;
            m_zipFile = null;
        }
        /// <summary>
        /// Reads the entry list of a non-empty package by its version, or writes a fresh header
        /// into an empty file. A null or empty name, a stream that fails to open, or an unknown
        /// version leaves IsOpen false, with a message in m_err.
        /// </summary>
        public void Open(string _zipFile) 
        {
            if (string.IsNullOrEmpty(_zipFile))
            {
                m_err.Add("文件名无效!"); return;
            }
            CloseCore(true);
            m_zipStream.Open(_zipFile);
            if (!m_zipStream.IsOpen) { m_err.Add("打开文件失败! 请检查文件是否被其他程序打开或文件是否可访问!"); return; }
            if (m_zipStream.Length != 0)
            {
                // FILECODE identifies package files; a negative result means the header did not
                // match.
                int version = telvenia.io.FileHelper.ReadFileVersion(m_zipStream, FILECODE);
                if (version < 0) { m_zipStream.Close(); m_err.Add("不可识别的文件!"); return; }
                FileVersion = version;
                // Version 1 packages can be listed and extracted, but Compress refuses them.
                if (version == 1) ReadFileListV1();
                else if (version == 2) ReadFileListV2();
                else { m_zipStream.Close(); m_err.Add("不可识别的文件!"); }
            }
            else //空文件情况
            {
                telvenia.io.FileHelper.WriteFileVersion(m_zipStream, FILECODE, FILEVERSION);
                // The entry count sits at offset 512 and is written as the 32-bit value ReadInt32
                // reads back; entries follow it.
                m_zipStream.Position = 512;
                m_zipStream.Write(0);
                m_zipStream.Flush();
                FileVersion = FILEVERSION;
            }
            m_zipFile = _zipFile;
        }
        #region 打开包文件
        /// <summary>
        /// A version 1 entry holds a name, the original and compressed lengths, 8 skipped bytes,
        /// then a packet count and packets of length, flag and data. Only metadata is kept: packet
        /// data is skipped to reach the next entry. Without a stored path, FullName equals Name.
        /// </summary>
        private void ReadFileListV1() 
        {
            int fileCount, packetCount;
            int packetIndex, packetLength;
            GZipFile info;

            m_zipStream.Position = 512;
            fileCount = m_zipStream.ReadInt32();
            for (int fileIndex = 0; fileIndex < fileCount; fileIndex++)
            {
                info = new GZipFile();
                info.Position = m_zipStream.Position;
                info.Name = m_zipStream.ReadString();
                info.ZipPath = "";
                info.FullName = info.Name;
                info.Length = m_zipStream.ReadInt64();
                info.CompressedLength = m_zipStream.ReadInt64();
                m_zipStream.Skip(8);
                info.DataPosition = m_zipStream.Position;
                m_files.Add(info);
                packetCount = m_zipStream.ReadInt32();
                for (packetIndex = 0; packetIndex < packetCount; packetIndex++)
                {
                    packetLength = m_zipStream.ReadInt32();
                    // Adds one for the compression flag stored between the length and the data.
                    packetLength += 1;
                    m_zipStream.Skip(packetLength);
                }
            }
            // Totals are summed once the whole list is read.
            m_zipFileCount = m_files.Count;
            for (int i = 0; i < m_zipFileCount; i++)
            {
                m_filesOriLength += m_files[i].Length;
                m_filesZipLength += m_files[i].CompressedLength;
            }
        }
        /// <summary>
        /// Version 2 adds the stored path and the creation and modification times; FullName joins
        /// path and name, so "docs" and "a.txt" give "docs\a.txt".
        /// </summary>
        private void ReadFileListV2()
        {
            m_zipStream.Position = 512;
            int fileCount = m_zipStream.ReadInt32();
            for (int fileIndex = 0; fileIndex < fileCount; fileIndex++)
            {
                int packetCount, packetIndex, packetLength;
                GZipFile info = new GZipFile();
                info.Position = m_zipStream.Position;
                info.Name = m_zipStream.ReadString();
                info.ZipPath = m_zipStream.ReadString();
                info.FullName = info.ZipPath + "\\"+ info.Name;
                info.CreateTime = m_zipStream.ReadDateTime();
                info.ModifyTime = m_zipStream.ReadDateTime();
                info.Length = m_zipStream.ReadInt64();
                info.CompressedLength = m_zipStream.ReadInt64();
                // Skips the second reserved long, which WriteFileCore leaves zero.
                m_zipStream.Skip(8);
                info.DataPosition = m_zipStream.Position;
                m_files.Add(info);
                packetCount = m_zipStream.ReadInt32();
                for (packetIndex = 0; packetIndex < packetCount; packetIndex++)
                {
                    packetLength = m_zipStream.ReadInt32();
                    packetLength += 1;
                    m_zipStream.Skip(packetLength);
                }
            }
            m_zipFileCount = m_files.Count;
            for (int i = 0; i < m_zipFileCount; i++)
            {
                m_filesOriLength += m_files[i].Length;
                m_filesZipLength += m_files[i].CompressedLength;
            }
        }
        #endregion
        /// <summary>
        /// Returns the first entry whose Name matches case-insensitively, or -1.
        /// </summary>
        private int FindFile(string _file)
        {
            for (int k = 0; k < m_files.Count; k++)
            {
                if (string.Compare(m_files[k].Name, _file, true) == 0)
                    return k;
            }
            return -1;
        }
        /// <summary>
        /// Creates the target folder and handles an existing target (kept and counted as success
        /// when not replacing). It then reads the packets in order: each has a length, a flag and
        /// its data. Flagged packets are decompressed from m_zipBuff into m_baseBuff. A failed
        /// decompression closes the partly written file and returns false, with the reason in
        /// m_err.
        /// </summary>
        private bool ReadFileCore(GZipFile _info, string _destFile, bool _replace, ExtractFileEventArgs _arg)
        {
            m_zipStream.Position = _info.DataPosition;
            string path = System.IO.Path.GetDirectoryName(_destFile);
            if (!System.IO.Directory.Exists(path))
            {
                try { System.IO.Directory.CreateDirectory(path); }
                catch (Exception ex) { m_err.Add("创建文件夹失败!\n" + ex.Message); return false; }
            }
            if (System.IO.File.Exists(_destFile))
            {
                if (!_replace) { return true; }
                try { System.IO.File.Delete(_destFile); }
                catch (Exception ex) { m_err.Add("写文件失败!\n" + ex.Message); return false; }
            }
            DateTime allowTime = DateTime.Now;
            // Also acts as the success flag: it becomes -1 only when a packet fails to decompress.
            int decompressedLength = 0;
            System.IO.FileStream fs;
            try { fs = new System.IO.FileStream(_destFile, System.IO.FileMode.Create); }
            catch (Exception ex) { m_err.Add("写文件失败!\n" + ex.Message); return false; }
            m_zipStream.Position = _info.DataPosition;
            int packetCount = m_zipStream.ReadInt32();
            _arg.Count = packetCount;
            for (int k=0;k<packetCount;k++)
            {
                _arg.Index = k;
                // The first packet is never reported; later ones are throttled against this file's
                // own timer.
                if (k > 0)
                {
                    if (ThrowEventCore(_arg, allowTime)) allowTime = DateTime.Now;
                }
                int packetLength = m_zipStream.ReadInt32();
                bool isCompressed = m_zipStream.ReadBoolean();
                m_zipStream.Read(m_zipBuff, 0, packetLength);
                if (isCompressed)
                {
                    decompressedLength = 0;
                    GZipInternal.DecompressInternal(m_zipBuff, packetLength, ref m_baseBuff, ref decompressedLength);
                    if (decompressedLength > 0)
                    {
                        fs.Write(m_baseBuff, 0, decompressedLength);
                        fs.Flush();
                    }
                    else
                    {
                        m_err.Add("数据解压缩失败!");
                        decompressedLength = -1; break;
                    }
                }
                else
                {
                    fs.Write(m_zipBuff, 0, packetLength);
                    fs.Flush();
                }
            }
            fs.Close();
            fs.Dispose();
            fs = null;
            if (decompressedLength >= 0)
            {
                // Restores the entry's creation and modification times on the extracted file.
                System.IO.FileInfo info = new System.IO.FileInfo(_destFile);
                info.CreationTime = _info.CreateTime;
                info.LastWriteTime = _info.ModifyTime;
                info = null;
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Appends one entry at the end of the package: metadata, two placeholder longs, the packet
        /// count, then the packets. It then writes the compressed length back into the first
        /// placeholder and updates the count at offset 512. Returns the new entry, or null before
        /// anything is written if the source is missing, unreadable or larger than
        /// FILEMAXIMUMLENGTH.
        /// </summary>
        private GZipFile WriteFileCore(GZipFile _file, CompressFileEventArgs _arg)
        {
            if (!_file.IsExist)
            {
                m_err.Add(string.Format("文件（{0}）不存在!", _file.FullName));
                return null;
            }
            DateTime allowTime = DateTime.Now;
            GZipFile result = new GZipFile();
            result.ZipPath = _file.ZipPath;
            result.Length = _file.Length;
            result.Position = 0;
            result.CompressedLength = 0;
            result.Name = _file.Name;
            result.ZipPath = _file.ZipPath;
            result.FullName = _file.ZipPath + "\\" + _file.Name;
            result.CreateTime = _file.CreateTime;
            result.ModifyTime = _file.ModifyTime;
            result.IsEmpty = true;
            System.IO.FileStream fs;
            try { fs = new System.IO.FileStream(_file.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read); }
            catch { fs = null; m_err.Add(string.Format("文件（{0}）不可访问!", _file.FullName)); return null; }
            if (fs.Length > FILEMAXIMUMLENGTH) { fs.Close(); fs.Dispose(); fs = null; m_err.Add("包文件长度超出处理范围!"); return null; }
            m_zipStream.Position = m_zipStream.Length;
            result.Length = fs.Length;
            result.Position = m_zipStream.Position;
            m_zipStream.Write(result.Name);
            m_zipStream.Write(result.ZipPath);
            m_zipStream.Write(result.CreateTime);
            m_zipStream.Write(result.ModifyTime);
            m_zipStream.Write(result.Length);
            // The first long is patched with the compressed length after the packets are written;
            // the second stays zero, and readers skip it.
            m_zipStream.Write((long)0); m_zipStream.Write((long)0);
            result.DataPosition = m_zipStream.Position;
            int packetLength;
            // The packet count is written before any data is read. With a count of 3 for a 20 MB
            // file, reads of up to 8 MB return 8, 8 and 4 MB.
            int packetCount = (int)telvenia.util.MathEx.DivisionCeiling(fs.Length, (long)PACKETLENGTH);
            m_zipStream.Write(packetCount);
            _arg.Count = packetCount;
            int packetIndex = 0,outLength;
            long sumLength = 0;
            while (packetIndex < packetCount)
            {
                _arg.Index = packetIndex;
                if (packetIndex > 0)
                {
                    // As in ReadFileCore, the first packet is not reported and later ones are
                    // throttled per file.
                    if (ThrowEventCore(_arg, allowTime)) allowTime = DateTime.Now;
                }
                packetLength = fs.Read(m_baseBuff,0,PACKETLENGTH);
                sumLength += packetLength;
                outLength = 0;
                GZipInternal.CompressInternal(m_baseBuff, packetLength, ref m_zipBuff, ref outLength);
                // The total adds the compressor's output size for every packet, including packets
                // stored uncompressed.
                result.CompressedLength += outLength;
                m_zipStream.Write(outLength);
                // The flag is true only when compression made the packet smaller; otherwise the
                // raw bytes are stored.
                if (outLength < packetLength)
                {
                    m_zipStream.Write(true);
                    m_zipStream.Write(m_zipBuff, 0, outLength);
                }
                else
                {
                    m_zipStream.Write(false);
                    m_zipStream.Write(m_baseBuff, 0, packetLength);
                }
                packetIndex++;
            }
            // DataPosition minus 16 is the first placeholder long written before the packet count.
            m_zipStream.Position = result.DataPosition;
            m_zipStream.Skip(-16);
            m_zipStream.Write(result.CompressedLength);
            m_zipFileCount++;
            // The header count is updated after every entry, so it matches the entries written so
            // far.
            m_zipStream.Position = 512;
            m_zipStream.Write(m_zipFileCount);
            // Returns to the end so the next entry appends.
            m_zipStream.Position = m_zipStream.Length;
            fs.Close();
            fs = null;
            result.IsEmpty = false;
            m_filesOriLength += result.Length;
            m_filesZipLength += result.CompressedLength;
            return result;
        }
        #endregion
        private const int FILECODE = 0x1A300020;
        private const int FILEVERSION = 2;
        /// <summary>支持的文件大小不超过100GB</summary>
        private const long FILEMAXIMUMLENGTH=100L * 1024 * 1024 * 1024;
        /// <summary>支持的文件数量不超过1万</summary>
        private const int FILEMAXIMUMCOUNT = 10000;
        /// <summary>
        /// Packet size, 8 MB; both work buffers are allocated at this size.
        /// </summary>
        private const int PACKETLENGTH = 8 * 1024 * 1024;
        private byte[] m_baseBuff, m_zipBuff;
        /// <summary>
        /// Written by the caller's thread through Pause, Resume and Stop, and by the worker loops.
        /// </summary>
        private telvenia.util.State m_state;
        /// <summary>
        /// Time of the last throttled progress report.
        /// </summary>
        DateTime m_eventTime;
    }
}
