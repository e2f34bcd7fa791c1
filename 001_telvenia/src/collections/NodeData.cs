/*
 * Makes a node the event source and file owner of a tree. It raises the node events that the base
 * Node only forwards up the parent chain, resolves backslash-separated paths, and loads or saves
 * the whole subtree to a file tagged with a code and a version. LoadFile checks the version that
 * io.FileHelper reads from the file before calling LoadStream. SaveFile writes through the base
 * SaveTo into a side file, which then replaces the target.
 */
using System;
using System.ComponentModel;

namespace telvenia.collections
{
    public class NodeData: Node
    {
        /// <summary>
        /// The code and version are passed to io.FileHelper when writing and checked when reading.
        /// The parameterless constructor uses 16 and 1, and a subclass chooses its own through the
        /// protected constructor.
        /// </summary>
        protected int FILE_VERSION { get; set; }
        protected int FILE_CODE { get; set; }
        #region ----------节点事件定义----------
        [Browsable(false)]
        [Description("当添加Node时抛出的事件；")]
        [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public event NodeAddedEventHandler NodeAdded;
        [Browsable(false)]
        [Description("当修改Node时抛出的事件；")]
        [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public event NodeUpdatedEventHandler NodeUpdated;
        [Browsable(false)]
        [Description("当移除Node时抛出前的事件；")]
        [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public event NodeRemovingEventHandler NodeRemoving;
        [Browsable(false)]
        [Description("当移除Node时抛出后的事件；")]
        [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public event NodeRemovingEventHandler NodeRemoved;
        /// <summary>
        /// These overrides raise the events instead of calling the base, so notifications from
        /// descendants stop here and never reach this node's own parent.
        /// </summary>
        protected internal override void OnNodeAdded(NodeEventArgs e)
        {
            if (NodeAdded != null)
            {
                NodeAdded(this, e);
            }
        }
        protected internal override void OnNodeRemoving(NodeEventArgs e)
        {
            if (NodeRemoving != null)
            {
                NodeRemoving(this, e);
            }
        }
        protected internal override void OnNodeRemoved(NodeEventArgs e)
        {
            if (NodeRemoved != null)
            {
                NodeRemoved(this, e);
            }
        }
        protected override void OnNodeUpdated(NodeEventArgs e)
        {
            if (NodeUpdated != null)
            {
                NodeUpdated(this, e);
            }
        }
        #endregion

        protected NodeData(int _fileCode, int _fileVersion) {
            FILE_VERSION = _fileVersion;
            FILE_CODE = _fileCode;
        }
        public NodeData()
        {
            FILE_VERSION = 1;
            FILE_CODE = 16;
        }

        /// <summary>
        /// 按路径查找节点；
        /// 当路径中包含 "." 时，则忽略这一节点的匹配，直接向下查找；
        /// 当路径中包含 ".." 时，则直接继续向上查找；
        /// 当路径中包含 ""{Name}"" 时，则直接继续向下查找；
        /// 当路径为 "." 时，表示不查找，直接返回本身；
        /// 列如 {Name}\child1\child2；
        /// 此处包含根节点
        /// </summary>
        /// <param name="_path"></param>
        /// <returns></returns>
        public Node GetNodeByPath(string _path)
        {
            if (string.IsNullOrEmpty(_path))
            {
                return this;
            }

            string[] pathNodes = _path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (pathNodes == null || pathNodes.Length == 0)
            {
                return this;
            }

            int i, j;
            Node node = this;
            j = pathNodes.Length;
            i = 0;
            // The first segment is skipped when it equals this node's own Name (compared
            // case-sensitively) or "."; any other first segment is read as a child name. Example:
            // for root "r" with child "a" and grandchild "b", both "r\a\b" and "a\b" return b.
            if (pathNodes[0] == Name || pathNodes[0] == ".")
            {
                i = 1;
            }
            while (i < j)
            {
                if (pathNodes[i] == "..")
                {
                    // ".." moves to the parent. At the root that is null, so the walk ends and
                    // returns null.
                    node = node.Parent;
                }
                else if (pathNodes[i] != ".")
                {
                    // Each segment is matched case-insensitively against direct children only, so
                    // "a\b" does not find a b nested deeper under a.
                    node = node.FindNodeByName(pathNodes[i],false);
                }
                i++;
                // Stops at the first segment with no match and returns null.
                if (node == null)
                {
                    break;
                }
            }
            return node;
        }
        /// <summary>
        /// 创建新节点
        /// </summary>
        public Node NewNode(string _text)
        {
            // Creates a node through the factory without attaching it; the caller adds it with
            // AddNode or Nodes.Insert.
            return NewNodeProtected(_text, null, string.Empty);
        }
        public Node NewNode(string _text, object _value)
        {
            return NewNodeProtected(_text, _value, string.Empty);
        }
        public Node NewNode(string _text, object _value, string _name)
        {
            return NewNodeProtected(_text, _value, _name);
        }

        public virtual Node FindNode(object _value)
        {
            // Searches the whole subtree by default; this node's own Value is not tested.
            return FindNode(_value, true);
        }
        public virtual Node FindNode(object _value, bool _containsChilds)
        {
            // A null value returns null before the search, which would otherwise call Equals on
            // it.
            if (_value == null)
            {
                return null;
            }
            return FindNodeByValueProtected(_value, _containsChilds);
        }

        /// <summary>
        /// 从文件中加载数据
        /// </summary>
        /// <param name="_file"></param>
        /// <returns></returns>
        public bool LoadFile(string _file)
        {
            if (string.IsNullOrEmpty(_file))
            {
                return false;
            }
            else if (!System.IO.File.Exists(_file))
            {
                return false;
            }
            io.FileStream fs = new io.FileStream();
            fs.Open(_file);
            if (!fs.IsOpen)
            {
                fs.Dispose();
                fs = null;
                return false;
            }

            // The version is read from the file using this tree's FILE_CODE, and any value other
            // than FILE_VERSION counts as a rejection.
            int version = io.FileHelper.ReadFileVersion(fs, FILE_CODE);
            if (version != FILE_VERSION)
            {
                fs.Close();
                fs.Dispose();
                fs = null;
                //将旧的文件保存起来；
                if (System.IO.File.Exists(_file))
                {
                    // On a mismatch the file is renamed aside with the current tick count
                    // appended, and the tree is left unchanged.
                    string backupFile = _file + ".备份" + DateTime.Now.Ticks.ToString();
                    System.IO.File.Move(_file, backupFile);
                }
                return false;
            }
            else
            {
                // Node data is read from offset 512. LoadStream overwrites this node's fields and
                // adds the loaded children after any already present.
                fs.Position = 512;
                LoadStream(fs, version);
                fs.Close();
                fs.Dispose();
                fs = null;
                return true;
            }
        }
        /// <summary>
        /// 将当前数据保存到文件中
        /// </summary>
        /// <param name="_file"></param>
        public void SaveFile(string _file)
        {
            if (string.IsNullOrEmpty(_file))
            {
                return;
            }
            // The new data is written to a side file first, and the old file is replaced only
            // after that write has finished, so a failed create keeps the old data.
            string tempFile = _file + ".tmp";
            io.FileStream fs = io.FileHelper.CreateFileStream(tempFile, FILE_CODE, FILE_VERSION);
            if (fs == null)
            {
                return;
            }
            // The node data is appended after whatever CreateFileStream has already written.
            fs.SeekToEnd();
            // The call is non-virtual, so Node.SaveTo writes this root even if a subclass
            // overrides SaveTo, while each child's own override still applies.
            base.SaveTo(fs);
            fs.Close();
            fs.Dispose();
            fs = null;
            if (System.IO.File.Exists(_file))
            {
                System.IO.File.Delete(_file);
            }
            System.IO.File.Move(tempFile, _file);
        }

    }
}
