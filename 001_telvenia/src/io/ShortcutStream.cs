/*
 * Builds a Windows shortcut file through a shell link COM object created in the constructor. Each
 * setter stores the value in a field and immediately passes it to the link, turning a failing
 * HRESULT into an exception with Marshal.ThrowExceptionForHR. The getters return the stored fields
 * rather than reading the link back. Properties are set first, and Save then writes the link to
 * disk through its IPersistFile interface.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace telvenia.io
{
    // 快捷方式。

    /// <summary>
    /// 快捷方式输入输出。
    /// </summary>
    public class ShortcutStream
    {
        #region constant value
        /// <summary>
        /// 快捷方式的描述长度。
        /// </summary>
        const int MAX_DESCRIPTION_LENGTH = 512;
        /// <summary>
        /// windows的最大路径长度。
        /// </summary>
        const int MAX_PATH = 512;
        #endregion
        /// <summary>
        /// 链接的文件，应用程序或者文档等等。
        /// </summary>
        string m_appFile;
        /// <summary>
        /// 程序启动的参数。
        /// </summary>
        string m_args;
        /// <summary>
        /// 启动程序的工作目录。
        /// </summary>
        string m_workPath;
        /// <summary>
        /// 快捷方式的描述文本。
        /// </summary>
        string m_description;
        /// <summary>
        /// 快捷方式的图标文件名。
        /// </summary>
        string m_iconFile;
        /// <summary>
        /// Index of the icon inside m_iconFile; the IconFile setter and the one-argument SetIcon
        /// reset it to 0.
        /// </summary>
        int m_iconIndex;

        /// <summary>
        /// The shell link that all setters and Save act on. There is one per instance, so reusing
        /// an instance keeps earlier settings for the next Save.
        /// </summary>
        Native.IShellLinkW m_link;

        /// <summary>
        /// 构造函数。
        /// </summary>
        public ShortcutStream()
        {
            m_appFile = null;
            m_args = null;
            m_workPath = null;
            m_description = null;
            m_iconFile = null;
            m_iconIndex = 0;
            m_link = Native.CreateShellLink();
        }
        /// <summary>
        /// 应用程序文件名。要启动的程序、或者文本等等。
        /// </summary>
        public string FileName
        {
            get
            {
                return m_appFile;
            }
            set
            {
                m_appFile = value;
                Marshal.ThrowExceptionForHR(m_link.SetPath(value));
            }
        }
        public string Description
        {
            get { return m_description; }
            set
            {
                m_description = value;
                Marshal.ThrowExceptionForHR(m_link.SetDescription(value));
            }
        }
        /// <summary>
        /// 图标文件。
        /// </summary>
        public string IconFile
        {
            get { return m_iconFile; }
            set
            {
                m_iconFile = value;
                m_iconIndex = 0;
                // The icon file and index are always sent together, so a change to either one
                // resends both.
                SetIconInternal();
            }
        }
        public void SetIcon(string _iconFile)
        {
            m_iconFile = _iconFile;
            m_iconIndex = 0;
            SetIconInternal();
        }
        public void SetIcon(string _iconFile, int _iconIndex)
        {
            m_iconFile = _iconFile;
            m_iconIndex = _iconIndex;
            SetIconInternal();
        }
        /// <summary>
        /// Sets the path, working folder and icon in that order, and leaves Arguments and
        /// Description as they were. If one step throws, the steps before it have already been
        /// applied to the link.
        /// </summary>
        public void SetFile(string _fileName, string _workPath, string _iconFile, int _iconIndex)
        {
            this.FileName = _fileName;
            this.WorkFolder = _workPath;
            SetIcon(_iconFile, _iconIndex);
        }
        private void SetIconInternal()
        {
            Marshal.ThrowExceptionForHR(m_link.SetIconLocation(m_iconFile, m_iconIndex));
        }
        /// <summary>
        /// 工作目录。
        /// </summary>
        public string WorkFolder
        {
            get
            {
                return m_workPath;
            }
            set
            {
                m_workPath = value;
                Marshal.ThrowExceptionForHR(m_link.SetWorkingDirectory(value));
            }
        }
        /// <summary>
        /// 参数。
        /// </summary>
        public string Arguments
        {
            get
            {
                return m_args;
            }
            set
            {
                m_args = value;
                Marshal.ThrowExceptionForHR(m_link.SetArguments(value));
            }
        }
        /// <summary>
        /// 文件持久接口。
        /// </summary>
        private Native.IPersistFile AsPersist
        {
            // Casting the runtime callable wrapper queries the same COM object for IPersistFile.
            get { return (Native.IPersistFile)m_link; }
        }
        /// <summary>
        /// 保存为文件。
        /// </summary>
        /// <param name="fileName"></param>
        public void Save(string fileName)
        {
            // Passing true makes the saved file the link object's current file.
            Marshal.ThrowExceptionForHR(AsPersist.Save(fileName, true));
        }
    }
}
