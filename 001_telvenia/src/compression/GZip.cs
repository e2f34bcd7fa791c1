/*
 * Reads and writes an archive format in which each file is split into packets and each packet is
 * compressed on its own. GZipFile holds one entry's metadata and the offsets of its header and
 * data. GZip owns the archive stream, the entry list and the running totals. Open checks an
 * existing header or sets up a new one, then loads the entry list. AddFiles, AddFolder and the
 * Extract methods store their arguments in one shared parameter object, set the state to Running
 * and start a background thread; that thread moves data in packets of up to 8 MiB through two
 * reused buffers, so only one operation should run at a time. Progress goes into CompressTrans and
 * CompressResult, and WaitForCompleted polls the state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using telvenia.collections;
using telvenia.io;
using telvenia.util;
using System.Windows.Forms;

namespace telvenia.compression
{
    // 文件列表节点信息.
    public class GZipFile : Item
    {
        // 文件名.	
        public string Name
        {
            // The name lives in the inherited Text, so both always read the same value.
            get { return this.Text; }
            protected internal set { this.Text = value; }
        }

        // 压缩包内部路径.
        public string Path { get; protected internal set; }

        // 源路径.
        internal string OriginalPath { get; set; }

        // 压缩包内部路径加入的差量.
        internal string ZipPath { get; set; }

        //源文件文件全名.
        public string FullName { get; protected internal set; }

        // 文件创建时间.
        public DateTime CreateTime { get; protected internal set; }

        // 文件最后修改时间.
        public DateTime ModifyTime { get; protected internal set; }

        // 文件长度.
        public Int64 Length { get; protected internal set; }

        // 压缩后文件长度.
        public Int64 CompressedLength { get; protected internal set; }

        // 是否是绝对路径.
        public bool IsAbsolute { get; protected internal set; }

        // 是否有效.
        public bool IsEmpty { get; protected internal set; }

        // 文件头的偏移位置.
        internal Int64 Position { get; set; }

        // 文件数据的偏移位置.
        internal Int64 DataPosition { get; set; }

        // 文件是否已经存在.
        public bool IsExist { get; private set; }

        /// <summary>
        /// Chains to the parameterless constructor for defaults, then fills the fields from the
        /// file on disk.
        /// </summary>
        public GZipFile(string _file, string _originalPath) : this()
        {
            this.AnalyseFileInfo(_file, _originalPath);
            this.OriginalPath = _originalPath;
        }

        public GZipFile(string _file) : this(_file, "")
		{

		}

        /// <summary>
        /// Defaults used by the list readers and InternalWriteFile, which then overwrite the
        /// fields; the times get a fixed placeholder, and IsExist stays false until AnalyseFileInfo
        /// finds the file.
        /// </summary>
        internal GZipFile() {
            this.Name = "";
            this.FullName = "";
            this.Path = "";
            this.Length = 0;
            this.ModifyTime = new DateTime(2000, 1, 1);
            this.CreateTime = new DateTime(2000, 1, 1);
            this.IsAbsolute = false;
            this.CompressedLength = 0;
            this.IsExist = false;
            this.ZipPath = "";
        }

		protected void AnalyseFileInfo(string _file, string _originalPath)
		{
            this.FullName = _file;
            this.Name = FileHelper.GetFileName(_file);
            this.Path = FileHelper.GetFilePath(_file);
            this.ZipPath = GetZipPath(this.Path, _originalPath);
            // Relative paths are not looked up on disk, so IsExist, Length and the times keep
            // their defaults.
            if (!System.IO.Path.IsPathRooted(_file)) return;
			System.IO.FileInfo file = new System.IO.FileInfo(_file);
			this.IsExist = file.Exists;
			// A missing file leaves Length at 0 and keeps the placeholder times.
			if (!this.IsExist) return;
			this.Length = file.Length;
			this.CreateTime = file.CreationTime;
			this.ModifyTime = file.LastWriteTime;
		}

        /// <summary>
        /// Removes the root prefix by its length. For example, _path "C:\data\sub" with root
        /// "C:\data" gives "\sub" and then "sub". _path must be at least as long as the root, or
        /// Substring throws.
        /// </summary>
        private string GetZipPath(string _path, string _originalPath)
        {
            if (string.IsNullOrEmpty(_originalPath)) return "";
            string result = _path.Substring(_originalPath.Length);
            if (result.StartsWith("\\")) result = result.Substring(1);
            return result;
        }
	}

    public class GZip
    {
        #region private fields.

        // 文件列表.
        private List<GZipFile> m_files;

        /// <summary>
        /// Path of the open archive; Open sets it and Close clears it.
        /// </summary>
        private string m_zipFile;

        // 压缩包文件的文件流.
        private telvenia.io.FileStream m_zipStream;

        // 压缩包中的文件数.
        private int m_zipFileCount;

        // 压缩包中文件的压缩后长度.
        private Int64 m_filesZipLength;

        // 压缩包中文件的源长度.
        private Int64 m_filesOriLength;

        // 控制命令参数.
        private AsyncParam m_param;

        // 交互消息.
        private CompressTrans m_trans;

        // 运行结果.
        private CompressResult m_result;

        // 错误时暂停.
        private bool m_pauseOnError;

        // 序列化使用的临时缓存.
        private byte[] m_baseBuff;

        // 用于序列化的压缩缓存.
        private byte[] m_zipBuff;

        /// <summary>
        /// Shared by the caller thread and the worker thread. Pause, Resume and the workers move it
        /// between Running, Paused and Completed.
        /// </summary>
        private CompressState m_state = CompressState.None;

		#endregion

        #region const fields.

        // 压缩包文件代码.
        private const Int32 FILECODE = 0x1A300020;

        // 文件版本.
        private const Int32 FILEVERSION = 2;

        // 单个文件最大长度限制.
        private const Int64 FILEMAXIMUMLENGTH = ((Int64)100) << 30;

        // 单个包中的文件个数最大限制.
        private const Int32 FILEMAXIMUMCOUNT = 10000;

        // 序列化时一次最大使用的内存缓存.
        private const Int32 PACKETLENGTH = 8 << 20;

        #endregion

        #region constructor & destructor.
        
        /// <summary>
        /// Allocates the two 8 MiB buffers once; every add and extract reuses them.
        /// </summary>
        public GZip() {
            m_files = new List<GZipFile>();
            m_zipStream = new telvenia.io.FileStream();
            m_baseBuff = new byte[PACKETLENGTH];
            m_zipBuff = new byte[PACKETLENGTH];
            m_trans = new CompressTrans();
            m_pauseOnError = false;
            m_result = new CompressResult();
            m_param = new AsyncParam();
        }

        /// <summary>
        /// Closes first so the list and totals are reset, then drops every reference; the object
        /// cannot be used afterwards.
        /// </summary>
        public void Dispose()
        {
            this.Close();

            m_zipStream.Dispose();
            m_zipStream = null;

            m_files = null;
            m_baseBuff = null;
            m_zipBuff = null;
            m_result = null;
            m_trans = null;
            m_param = null;
            m_zipBuff = null;
            m_baseBuff = null;
        }

        #endregion

        #region public properties.

        public Int64 MaximumFileLength { get { return GZip.FILEMAXIMUMLENGTH; } }

        public Int32 MaximumFileCount { get { return GZip.FILEMAXIMUMCOUNT; } }

        /// <summary>
        /// Taken from the header or raised by one for each added file; this is the same value that
        /// is stored at offset 512.
        /// </summary>
        public Int32 FileCount { get { return m_zipFileCount; } }

        public bool IsOpen { get { return m_zipStream.IsOpen; } }

        /// <summary>
        /// An out-of-range index returns null here and an empty string or 0 in the getters below,
        /// instead of throwing.
        /// </summary>
        public GZipFile GetFileInfo(Int32 _index) {
            if(_index >= 0 && _index < m_files.Count) return m_files[_index];
            return null;
        }

        public string GetFileName(Int32 _index) {
            if(_index >= 0 && _index < m_files.Count) return m_files[_index].Name;
            return string.Empty;
        }

        public Int64 GetFileCompressLength(Int32 _index) 
        {
            if(_index >= 0 && _index < m_files.Count) return m_files[_index].CompressedLength;
            return 0;
        }

        public Int64 GetFileSourceLength(Int32 _index) {
            if (_index >= 0 && _index < m_files.Count) return m_files[_index].Length;
            return 0;
        }

        public CompressResult CompressResult { get { return m_result; } }

        public CompressTrans CompressTrans { get { return m_trans; } }

        public bool PauseOnError { get { return m_pauseOnError; } set { m_pauseOnError = value; } }

        public Int64 FileOriginalLength { get { return m_filesOriLength; } }

        public Int64 FileCompressedLength { get { return m_filesZipLength; } }

        public CompressState CompressState => m_state;

        #endregion

        #region public methods.

        /// <summary>
        /// Only a running operation can be paused; the worker sees the change on its next loop and
        /// sleeps in 20 ms steps until Resume.
        /// </summary>
        public void Pause()
        {
            if (m_state == CompressState.Running) {
                m_state = CompressState.Paused;
            }
        }

        public void Resume() {
            if (m_state == CompressState.Paused) {
                m_state = CompressState.Running;
            }
        }

        /// <summary>
        /// The worker thread reads m_param after this method returns, so a second call made before
        /// completion replaces its input.
        /// </summary>
        public void AddFiles(string _sourceFile) {
            if(string.IsNullOrEmpty(_sourceFile)) return;
            m_param.RootFolder = null;
            m_param.Files = new string[]{_sourceFile};
            m_state = CompressState.Running;
            System.Threading.Thread thread = new System.Threading.Thread(AsyncAddFiles);
            thread.IsBackground = true;
            thread.Start();
        }

        public void AddFiles(string[] _sourceFiles) {
            if(_sourceFiles == null) return;
            m_param.RootFolder = null;
            m_param.Files = _sourceFiles;
            m_state = CompressState.Running;
            System.Threading.Thread thread = new System.Threading.Thread(AsyncAddFiles);
            thread.IsBackground = true;
            thread.Start();
        }

        public void AddFolder(string _sourceFolder)
        {
            this.AddFolder(_sourceFolder, true, true);
        }
        
        /// <summary>
        /// Collects the file list up front with Directory.GetFiles, recursing into subfolders when
        /// _containsChildFolders is set. RootFolder is the folder itself, or FileHelper.GetFilePath
        /// of it when _containsCurrentFolderName is set. InternalWriteFile cuts the root length off
        /// each path to form the stored name. Returns silently for an empty or missing folder.
        /// </summary>
        public void AddFolder(string _sourceFolder, bool _containsCurrentFolderName, bool _containsChildFolders)
        {
            if(string.IsNullOrEmpty(_sourceFolder)) return;
            if(!Directory.Exists(_sourceFolder)) return;
            if(_containsCurrentFolderName) {
                m_param.RootFolder = FileHelper.GetFilePath(_sourceFolder);
            }
            else
            {
                m_param.RootFolder = _sourceFolder;
            }
            m_param.Files = Directory.GetFiles(_sourceFolder, "*", _containsChildFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            m_state = CompressState.Running;
            System.Threading.Thread thread = new System.Threading.Thread(AsyncAddFiles);
            thread.IsBackground = true;
            thread.Start();
        }

        public void ExtractAll(string _destFolder) {
            this.ExtractAll(_destFolder, true);
        }

        /// <summary>
        /// Extracts every entry under its stored name; _replace decides whether existing files are
        /// overwritten.
        /// </summary>
        public void ExtractAll(string _destFolder, bool _replace) {
            m_param.Files = null;
            m_param.DestFolder = _destFolder;
            m_param.Replace = _replace;
            m_state = CompressState.Running;
            System.Threading.Thread thread = new System.Threading.Thread(AsyncExtractAll);
            thread.IsBackground = true;
            thread.Start();
        }
        
        public void ExtractFile(string _file, string _destFolder) {
            this.ExtractFile(_file, _destFolder, true);
        }

        /// <summary>
        /// FindFile matches the requested names against stored names, ignoring case.
        /// </summary>
        public void ExtractFile(string _file, string _destFolder, bool _replace) {
            m_param.Files = new string[]{_file};
            m_param.Replace = _replace;
            m_param.DestFolder = _destFolder;
            m_state = CompressState.Running;
            System.Threading.Thread thread = new System.Threading.Thread(AsyncExtractFiles);
            thread.IsBackground = true;
            thread.Start();
        }

        public void ExtractFiles(string[] _files, string _destFolder) {
            this.ExtractFiles(_files, _destFolder, true);
        }
        
        public void ExtractFiles(string[] _files, string _destFolder, bool _replace) {
            m_param.Files = _files;
            m_param.DestFolder = _destFolder;
            m_param.Replace = _replace;
            m_state = CompressState.Running;
            System.Threading.Thread thread = new System.Threading.Thread(AsyncExtractFiles);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Polls every 40 ms and returns only on None, Completed or Abort, so it keeps waiting
        /// while an operation is Paused.
        /// </summary>
        public void WaitForCompleted() {
            while(true) {
                if(m_state == CompressState.None || m_state == CompressState.Completed || m_state == CompressState.Abort) {
                    return;
                }
                System.Threading.Thread.Sleep(40);
            }
        }

        /// <summary>
        /// Resets the list, the count and the totals only when a stream is open.
        /// </summary>
        public void Close()
        {
            if(m_zipStream.IsOpen) {
                m_files.Clear();
                m_zipStream.Close();
                m_zipFileCount = 0;
                m_filesZipLength = 0;
                m_filesOriLength = 0;
                m_zipFile = null;
            }
        }

        /// <summary>
        /// An empty file becomes a new archive: the signature and version are written, then a file
        /// count of 0 at offset 512, where entry records begin.
        /// </summary>
        public void Open(string _zipFile) {
            if(string.IsNullOrEmpty(_zipFile)) return;
            this.Close();
            m_zipStream.Open(_zipFile);
            if(m_zipStream.Length != 0) {
                int version = FileHelper.ReadFileVersion(m_zipStream, FILECODE);
                // A negative version means the signature did not match; the stream is closed and
                // m_zipFile stays null.
                if(version < 0) {
                    m_zipStream.Close();
                    return;
                }
                // Version 1 records have no timestamps. Both versions can be read, but
                // InternalWriteFile only appends to version 2 archives.
                if(version == 1) {
                    ReadFileListV1();
                }
                else if(version == 2) {
                    ReadFileListV2();
                }
                else {
                    m_zipStream.Close();
                }
            }
            else {
                FileHelper.WriteFileVersion(m_zipStream, FILECODE, FILEVERSION);
                m_zipStream.Position = 512;
                m_zipStream.Write(0);
                m_zipStream.Flush();
            }
            m_zipFile = _zipFile;
        }
        
        #endregion

        #region private methods.

        /// <summary>
        /// Walks the version 1 records from offset 512: a count, then for each entry its name, two
        /// lengths, an 8-byte field and its packets. The packet data is skipped, not read.
        /// </summary>
        private void ReadFileListV1()
		{
			Int32 fileCount, packetCount, i, packetIndex;
            m_zipStream.Position = 512;
			fileCount = m_zipStream.ReadInt32();
			for(i=0; i<fileCount; i++)
			{
                GZipFile info = new GZipFile();
                info.Position = m_zipStream.Position;
                info.Name = m_zipStream.ReadString();
				info.Length = m_zipStream.ReadInt64();
				info.CompressedLength = m_zipStream.ReadInt64();
                // Skips an 8-byte field that nothing here reads.
                m_zipStream.Skip(8);
                // data.
                info.DataPosition = m_zipStream.Position;
                m_files.Add(info);
                // read all the packets.
				packetCount = m_zipStream.ReadInt32();
				for(packetIndex=0; packetIndex<packetCount; packetIndex++)
				{
					Int32 dataCount = m_zipStream.ReadInt32();
                    // Each packet is stored as its length, a one-byte compressed flag and the
                    // payload, so the flag adds 1. For example, a 1000-byte payload means skipping
                    // 1001 bytes after the length.
                    dataCount ++;
                    m_zipStream.Skip(dataCount);
				}
			}
			m_zipFileCount = m_files.Count;
            // length.
            for (int fileIndex = 0; fileIndex < m_zipFileCount; fileIndex++) {
                m_filesOriLength += m_files[fileIndex].Length;
                m_filesZipLength += m_files[fileIndex].CompressedLength;
            }
		}

        /// <summary>
        /// Same walk as ReadFileListV1, but the creation and modification times are read after the
        /// name.
        /// </summary>
        private void ReadFileListV2()
        {
            m_zipStream.Position = 512;
            Int32 fileCount = m_zipStream.ReadInt32();
            Int32 i = 0;
            while (i < fileCount) {
                GZipFile info = new GZipFile();
                info.Position = m_zipStream.Position;
                info.Name = m_zipStream.ReadString();
                info.CreateTime = m_zipStream.ReadDateTime();
                info.ModifyTime = m_zipStream.ReadDateTime();
                info.Length = m_zipStream.ReadInt64();
                info.CompressedLength = m_zipStream.ReadInt64();
                m_zipStream.Skip(8);
                // data.
                info.DataPosition = m_zipStream.Position;
                m_files.Add(info);
                // read all the packets.
                Int32 packetCount = m_zipStream.ReadInt32();
                Int32 packetIndex = 0;
                for (; packetIndex < packetCount; packetIndex++) {
                    Int32 dataCount = m_zipStream.ReadInt32();
                    dataCount++;
                    m_zipStream.Skip(dataCount);
                }
                i ++;
            }
            m_zipFileCount = m_files.Count;
            // length.
            for (int fileIndex = 0; fileIndex < m_zipFileCount; fileIndex++) {
                m_filesOriLength += m_files[fileIndex].Length;
                m_filesZipLength += m_files[fileIndex].CompressedLength;
            }
        }
                
        /// <summary>
        /// Worker for AddFiles and AddFolder. It appends each path in order and counts successes
        /// and failures; a failure pauses the run when PauseOnError is set.
        /// </summary>
        private void AsyncAddFiles() {
            m_state = CompressState.Running;
            int rootFolderLength = this.m_param.GetRootFolderLength();
            int count = m_param.Files.Length;
            m_trans.Count = count;
            m_result.Count = count;
            m_result.SuccessCount = 0;
            m_result.FailedCount = 0;
            int i = 0;
            while(i < count) {
                if(m_state == CompressState.Abort) break;
                // When the state is not Running, the loop sleeps without advancing i, so the same
                // file is processed after Resume.
                if(m_state != CompressState.Running) {
                    System.Threading.Thread.Sleep(20);
                    continue;
                }
                m_trans.Index = i;
                m_trans.Filename = m_param.Files[i];
                m_trans.Message = null;
                GZipFile packedFile = InternalWriteFile(m_param.Files[i], rootFolderLength);
                // Only successful entries join m_files, and every failed add returns before
                // writing anything, so list indexes stay in step with the records on disk.
                if(!packedFile.IsEmpty) {
                    m_files.Add(packedFile);
                    m_result.SuccessCount ++;
                }
                else {
                    m_result.FailedCount ++;
                    if(m_pauseOnError) {
                        m_state = CompressState.Paused;
                    }
                }
                i ++;
            }
            // A run that is paused at the end stays Paused instead of becoming Completed.
            if(m_state == CompressState.Running) {
                this.m_state = CompressState.Completed;
            }
        }

        /// <summary>
        /// Worker for ExtractFile and ExtractFiles. It looks up each requested name in the entry
        /// list and writes that entry under the destination folder.
        /// </summary>
        private void AsyncExtractFiles() {
            string destFolder = m_param.DestFolder;
            // The trailing backslash lets the entry name be appended directly to form a path.
            if(!destFolder.EndsWith("\\")) destFolder += "\\";
            m_trans.Count = m_param.Files.Length;
            m_state = CompressState.Running;

            int count = m_param.Files.Length;
            m_result.Count = count;
            m_result.SuccessCount = 0;
            m_result.FailedCount = 0;
            int i = 0;
            while(i < count) {
                if(m_state == CompressState.Abort) break;
                if(m_state != CompressState.Running) {
                    System.Threading.Thread.Sleep(20);
                    continue;
                }
                Int32 fileIndex = FindFile(m_param.Files[i]);
                // Names not found in the archive are skipped without touching either counter, so
                // SuccessCount plus FailedCount can be less than Count.
                if(fileIndex < 0) {
                    i ++;
                    continue;
                }
                m_trans.Index = i;
                m_trans.Filename = m_param.Files[i];
                m_trans.Message = null;
                // The output path uses the spelling the caller requested, not the stored one.
                string destFile = destFolder + this.m_param.Files[i];
                bool ret;
                // Rejects names that resolve outside destFolder; for example, "..\x" under
                // "C:\out\" becomes "C:\x" and is refused.
                if(IsInsideFolder(destFolder, destFile)) {
                    ret = InternalReadFile(m_files[fileIndex], destFile, this.m_param.Replace);
                }
                else {
                    m_trans.Message = "写文件失败!";
                    ret = false;
                }
                if(ret) {
                    m_result.SuccessCount ++;
                }
                else {
                    m_result.FailedCount ++;
                    if(m_pauseOnError) {
                        m_state = CompressState.Paused;
                    }
                }
                i ++;
            }
            if(m_state == CompressState.Running) {
                this.m_state = CompressState.Completed;
            }
        }

		/// <summary>
		/// Same loop as AsyncExtractFiles, but it runs over every stored entry by index, so no
		/// lookup is needed.
		/// </summary>
		private void AsyncExtractAll() {
			string destFolder = m_param.DestFolder;
            if(!destFolder.EndsWith("\\")) destFolder += "\\";
            m_trans.Count = m_files.Count;
            m_state = CompressState.Running;
            
			int count = m_files.Count;
			m_result.Count = count;
			m_result.SuccessCount = 0;
			m_result.FailedCount = 0;
			int i = 0;
			while(i < count) {
                if(m_state == CompressState.Abort) break;
                if(m_state != CompressState.Running) {
                    System.Threading.Thread.Sleep(20);
                    continue;
                }
                m_trans.Index = i;
				m_trans.Filename = m_files[i].Name;
                m_trans.Message = null;
                string destFile = destFolder + this.m_files[i].Name;
                bool ret;
                if(IsInsideFolder(destFolder, destFile)) {
                    ret = InternalReadFile(m_files[i], destFile, this.m_param.Replace);
                }
                else {
                    m_trans.Message = "写文件失败!";
                    ret = false;
                }
                if(ret) {
                    m_result.SuccessCount ++;
                }
                else {
                    m_result.FailedCount ++;
                    if(m_pauseOnError) {
                        m_state = CompressState.Paused;
                    }
                }
				i ++;
			}
            if(m_state == CompressState.Running) {
                this.m_state = CompressState.Completed;
            }
		}
        
		#endregion
           
        #region inner methods.

        /// <summary>
        /// Normalises both paths with GetFullPath and requires the file to lie strictly below the
        /// folder. The added separator stops "C:\out2\a" from matching the root "C:\out", and the
        /// length check rejects the folder itself. Paths that make GetFullPath throw count as
        /// outside.
        /// </summary>
        private static bool IsInsideFolder(string _folder, string _file)
        {
            try {
                string root = System.IO.Path.GetFullPath(_folder);
                if(!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) root += System.IO.Path.DirectorySeparatorChar;
                string full = System.IO.Path.GetFullPath(_file);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) && full.Length > root.Length;
            }
            catch {
                return false;
            }
        }

        /// <summary>
        /// Linear search on Name that ignores case; the first of any duplicates wins, and -1 means
        /// not found.
        /// </summary>
        private Int32 FindFile(string _file)
        {
            for(Int32 i = 0; i < m_files.Count; i++)
            {
                if(string.Compare(m_files[i].Name, _file, true) == 0) return i;
            }
            return -1;
        }
    
		/// <summary>
		/// Appends one file as a new record at the end of the archive and returns its entry. On
		/// every early return nothing has been written, IsEmpty stays true, and m_trans.Message
		/// says why, except for a directory path, which fails with no message.
		/// </summary>
		private GZipFile InternalWriteFile(string _file, int _rootFolderLength) {
            GZipFile info = new GZipFile();
            if(_rootFolderLength == 0) {
                info.Name = FileHelper.GetFileName(_file);
            }
            else {
                info.Name = _file.Substring(_rootFolderLength);
            }
            info.Length = 0;
            info.Position = 0;
            info.CompressedLength = 0;
            info.IsEmpty = true;
            // 旧版本的压缩包记录格式不同, 不能添加文件.
            if(FileHelper.ReadFileVersion(m_zipStream, FILECODE) != FILEVERSION) {
                m_trans.Message = "不能添加文件到旧版本的压缩包!";
                return info;
            }
            if(!File.Exists(_file)) {
                if(!Directory.Exists(_file)) m_trans.Message = "文件没有找到!";
                return info;
            }
            System.IO.FileStream fileStream;
            try {
                fileStream = new System.IO.FileStream(_file, FileMode.Open, FileAccess.Read);
            }
			catch {
                fileStream = null;
                m_trans.Message = "不能访问该文件!";
                return info;
            }
			if(fileStream.Length > FILEMAXIMUMLENGTH) {
				fileStream.Close();
                fileStream.Dispose();
				fileStream = null;
                m_trans.Message = "文件长度超出处理范围!";
				return info;
			}
            // 文件信息.
            m_zipStream.Position = m_zipStream.Length;
            info.Length = fileStream.Length;
            info.CreateTime = File.GetCreationTime(_file);
            info.ModifyTime = File.GetLastWriteTime(_file);
            info.Position = m_zipStream.Position;
			m_zipStream.Write(info.Name);
            m_zipStream.Write(info.CreateTime);
            m_zipStream.Write(info.ModifyTime);
            m_zipStream.Write(info.Length);
            m_zipStream.Write((Int64)0);
            m_zipStream.Write((Int64)0);
            // 文件数据.
            info.DataPosition = m_zipStream.Position;
            // The packet count comes from MathEx.DivisionCeiling of the length by PACKETLENGTH,
            // and each loop reads up to 8 MiB from the source.
            int packetNumbers = (int)MathEx.DivisionCeiling(fileStream.Length, PACKETLENGTH);
            m_zipStream.Write(packetNumbers);
            int i = 0;
            int outCount;
            Int64 readLength = 0;
			while(i < packetNumbers) {
                int readCount = fileStream.Read(m_baseBuff, 0, PACKETLENGTH);
                readLength += readCount;
                // 压缩数据.
                outCount = 0;
                // When compression does not shrink the data, CompressInternal reports the input
                // count, so outCount always equals the number of bytes stored below and the
                // CompressedLength sum matches the stored payloads.
                GZipInternal.CompressInternal(m_baseBuff, readCount, ref m_zipBuff, ref outCount);
                info.CompressedLength += outCount;
                m_zipStream.Write(outCount); 
        		// 判断压缩后的大小是否要小，如果没有比源文件要小，那么不要占用额外的压缩数据.
                if(outCount < readCount) {
                    m_zipStream.Write(true);
                    m_zipStream.Write(m_zipBuff, 0, outCount);
                }
                else {
                    m_zipStream.Write(false);
                    m_zipStream.Write(m_baseBuff, 0, readCount);
                }
				i ++;
			}
            // Steps back over the zero field and the compressed-length slot (two Int64 values, 16
            // bytes) to write the real compressed size.
            m_zipStream.Position = info.DataPosition;
            m_zipStream.Skip(-16);
            m_zipStream.Write(info.CompressedLength);
            // 保存文件个数.
            m_zipFileCount ++;
            // Rewrites the count at offset 512 only after the record is complete, then moves back
            // to the end for the next append.
            m_zipStream.Position = 512;
            m_zipStream.Write(m_zipFileCount);
            m_zipStream.Position = m_zipStream.Length;
            // 关闭 和 返回.
			fileStream.Close();
            fileStream = null;
            // 成功了.
            info.IsEmpty = false;
            // 计算大小.
            m_filesOriLength += info.Length;
            m_filesZipLength += info.CompressedLength;
			return info;
		}
		
		private bool InternalReadFile(GZipFile _info, string _destFile, bool _replace) {
            // 恢复文件.
			m_zipStream.Position = _info.DataPosition;
            // 如果目标目录不存在则创建他.
            string destFolder = System.IO.Path.GetDirectoryName(_destFile);
            if(!Directory.Exists(destFolder)) {
                try {
                    Directory.CreateDirectory(destFolder);
                }
                catch {
                    m_trans.Message = "写文件失败!";
                    return false;
                }
            }
            // 如果目标文件已经存在则删除目标文件.
            if(File.Exists(_destFile)) {
                // An existing file with _replace false returns true without writing, so a skipped
                // file counts as a success.
                if(!_replace) return true;
                try {
                    File.Delete(_destFile);
                }
                catch {
                    m_trans.Message = "文件已经存在!";
                    return false;
                }
            }
            // 创建目标文件.
            System.IO.FileStream destFileStream;
            try {
                destFileStream = new System.IO.FileStream(_destFile, FileMode.Create);
            }
            catch {
                m_trans.Message = "写文件失败!";
                return false;
            }
            
            // 数据Packet个数.
            m_zipStream.Position = _info.DataPosition;
            // Packets are read in the layout InternalWriteFile wrote. Each payload is at most 8
            // MiB, so it fits in m_zipBuff and decompresses into m_baseBuff.
            Int32 packCount = m_zipStream.ReadInt32();
            // 读取Packet.
            Int32 i = 0;
            for(; i < packCount; i++) {
                int inCount = m_zipStream.ReadInt32();
                bool isCompressed = m_zipStream.ReadBoolean();
                // 读取Packet.
                m_zipStream.Read(m_zipBuff, 0, inCount);
                // 是否压缩过.
                if(isCompressed) {
                    int outCount = 0;
                    // 解压数据.
                    GZipInternal.DecompressInternal(m_zipBuff, inCount, ref m_baseBuff, ref outCount);
                    // DecompressInternal returns 0 for a corrupt stream. Breaking here leaves i
                    // below packCount, so the method returns false and the partially written file
                    // stays on disk.
                    if(outCount > 0) {
                        destFileStream.Write(m_baseBuff, 0, outCount);
                        destFileStream.Flush();
                    }
                    else {
                        m_trans.Message = "数据解压缩失败!";
                        break;
                    }
                }
                else {
                    // 直接解析.
                    destFileStream.Write(m_zipBuff, 0, inCount);
                    destFileStream.Flush();
                }
            }
            destFileStream.Close();
            destFileStream.Dispose();
            destFileStream = null;
            // True only when every packet was written.
            return i == packCount;
		}
						
        #endregion
        
    }
}
