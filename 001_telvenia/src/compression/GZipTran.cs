/*
 * Declares the job objects, event argument types, enums and delegates used to describe and report
 * archive work. Each WorkerJob subclass pairs a JobAction with its own typed parameters. The event
 * argument classes carry per-file and per-list progress and copy themselves through Clone.
 * CompressState is the value that GZip's workers and WaitForCompleted poll.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Remoting.Messaging;
using telvenia.io;
using telvenia.util;

namespace telvenia.compression
{
    /// <summary>
    /// Base job: Action is fixed at construction, and subclasses can override or reset Data.
    /// </summary>
    internal class WorkerJob {
        public JobAction Action { get; private set; }
        public virtual object Data { get; protected set; }

        protected WorkerJob(JobAction _act, object _data) {
            this.Action = _act;
            this.Data = _data;
        }
    }

    internal class AddFilesJob : WorkerJob {
        internal string[] Files { get; private set; }
        internal bool SaveFolderName { get; private set; }
        internal bool ContainsChildFolders { get; private set; }
        /// <summary>
        /// Both shorthand constructors keep folder names and include child folders.
        /// </summary>
        internal AddFilesJob(string _file) : this(new string[]{_file}, true, true){}
        internal AddFilesJob(string[] _files) : this(_files, true, true){}
        /// <summary>
        /// The file array also serves as the job's Data.
        /// </summary>
        internal AddFilesJob(string[] _files, bool _saveFolderName, bool _containsChildFolders) : base(JobAction.AddFileList, _files) {
            this.Files = _files;
            this.SaveFolderName = _saveFolderName;
            this.ContainsChildFolders = _containsChildFolders;
        }
    }

    internal class PackagingJob : WorkerJob {
        internal PackagingJob(object _data) : base(JobAction.Packaging, _data){}
    }

    internal class ExtractJob : WorkerJob {
        internal string[] Files { get; private set; }
        internal string Path { get; private set; }
        internal bool Replace { get; private set; }
        /// <summary>
        /// Data is null; the parameters are held in the typed properties.
        /// </summary>
        internal ExtractJob(string _path, bool _replace, string[] _files) : base(JobAction.Extract, null) {
            this.Files = _files;
            this.Path = _path;
            this.Replace = _replace;
        }
    }
    
    /// <summary>
    /// Progress of one file (Index of Count) within a list (ListIndex of ListCount).
    /// </summary>
    public class ProcessFileEventArgs : EventArgs
    {
        public String File { get; internal set; }
        public Int32   ListIndex { get; internal set; }
        public Int32   ListCount { get; internal set; }
        public Int32   Index { get; internal set; }
        public Int32   Count { get; internal set; }
        public State   State { get; internal set; }
        internal ProcessFileEventArgs() : this("", 0, 0, 0, 0) {}
        /// <summary>
        /// _numberOfCurrent and _numberOfTotal map to ListIndex and ListCount.
        /// </summary>
        internal ProcessFileEventArgs(string _file, Int32 _index, Int32 _count, Int32 _numberOfCurrent, Int32 _numberOfTotal)
        {
            this.File = _file;
            this.Index = _index;
            this.Count = _count;
            this.ListIndex = _numberOfCurrent;
            this.ListCount = _numberOfTotal;
            this.State = State.None;
        }
        /// <summary>
        /// Each subclass overrides this to return its own type, so a copy keeps both the concrete
        /// class and State.
        /// </summary>
        internal virtual object Clone() {
            ProcessFileEventArgs result = new ProcessFileEventArgs(this.File, this.Index, this.Count, this.ListIndex, this.ListCount);
            result.State = this.State;
            return result;
        }
        /// <summary>
        /// Completed sets both positions to their totals; for example, Index 7 of 10 becomes 10 of
        /// 10, so progress shows as full.
        /// </summary>
        internal void SetState(State _newState) {
            this.State = _newState;
            if(this.State == State.Completed) {
                this.Index = this.Count;
                this.ListIndex = this.ListCount;
            }
        }
    }

    public class AddFileEventArgs : ProcessFileEventArgs {
        public Int32 FileCount { get; internal set; }
        internal AddFileEventArgs() : this("", 0, 0, 0, 0) {}
        internal AddFileEventArgs(string _file, Int32 _index, Int32 _count, Int32 _listIndex, Int32 _listCount) : base(_file, _index, _count, _listIndex, _listCount)
        {
            this.FileCount = 0;
        }
        /// <summary>
        /// Also copies FileCount, which the constructor does not take.
        /// </summary>
        internal override object Clone() { 
            AddFileEventArgs result = new AddFileEventArgs(this.File, this.Index, this.Count, this.ListIndex, this.ListCount);
            result.FileCount = this.FileCount;
            result.State = this.State;
            return result;
        }
    }
        
    public class CompressFileEventArgs : ProcessFileEventArgs
    {
        internal CompressFileEventArgs() : this("", 0, 0, 0, 0) {}
        internal CompressFileEventArgs(string _file, Int32 _index, Int32 _count, Int32 _listIndex, Int32 _listCount) : base(_file, _index, _count, _listIndex, _listCount) { }
        internal override object Clone() { 
            CompressFileEventArgs result = new CompressFileEventArgs(this.File, this.Index, this.Count, this.ListIndex, this.ListCount);
            result.State = this.State;
            return result;
        }
    }

    public class ExtractFileEventArgs : ProcessFileEventArgs {
        internal ExtractFileEventArgs() : this("", 0, 0, 0, 0) {}
        internal ExtractFileEventArgs(string _file, Int32 _index, Int32 _count, Int32 _listIndex, Int32 _listCount) : base(_file, _index, _count, _listIndex, _listCount) { }
        internal override object Clone() { 
            ExtractFileEventArgs result = new ExtractFileEventArgs(this.File, this.Index, this.Count, this.ListIndex, this.ListCount);
            result.State = this.State;
            return result;
        }
    }

	public class ProcessFileErrorEventArgs : EventArgs
	{
        public string Message { get; set; }
        public string File { get; set; }
		/// <summary>
		/// The one-argument form uses an empty file name.
		/// </summary>
		public ProcessFileErrorEventArgs(string _message) : this(_message, "") {
        }
		public ProcessFileErrorEventArgs(string _message, string _file) {
            this.Message = _message;
            this.File = _file;
        }
	}

}

namespace telvenia.compression
{
    /// <summary>
    /// GZip 的压缩状态
    /// </summary>
    public enum CompressState
    {
        /// <summary>
        /// Initial state; WaitForCompleted returns at once for None, Completed and Abort.
        /// </summary>
        None = 0,
        Running,
        /// <summary>
        /// Set by Pause, or by a worker after a failure when PauseOnError is on; workers then idle
        /// until Resume.
        /// </summary>
        Paused,
        Completed,
        Abort,
    }

    /// <summary>
    /// 解压文件失败时的处理：Default 重试 3 次后跳过，Skip 立即跳过，Pause 暂停，Abort 中止
    /// </summary>
    public enum Operate
    {
        Default = 0,
        Skip,
        Pause,
        Abort,
    }

    public delegate void AddFileListEventHandler(object sender, AddFileEventArgs e);

    public delegate void CompressFileListEventHandler(object sender, CompressFileEventArgs e);

    public delegate void ExtractErrorEventHandler(object sender, ProcessFileErrorEventArgs e);

    public delegate void ExtractFileListEventHandler(object sender, ExtractFileEventArgs e);
}
