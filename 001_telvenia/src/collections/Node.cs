/*
 * Builds a tree in which each node owns a NodeCollection of children, and adds NodeDataRow, a
 * keyed list of Data items. A node is linked into the tree only through NodeCollection's add and
 * insert paths, which set Parent and Index. The Parent setter then recomputes Level for the whole
 * moved subtree. Changes to Text, Value, Enable and Visible, and every add or remove in a
 * collection, are passed up the Parent chain through the On* methods until a node that overrides
 * them, such as NodeData, handles them. A subtree can be searched, filtered, counted, and written
 * to a stream and read back in the same field order.
 */
using System;
using System.Collections.Generic;

namespace telvenia.collections
{
    /// <summary>
    /// A node has at most one parent. Children are linked and unlinked only by NodeCollection, so
    /// Parent, Index and the owner's list stay in step.
    /// </summary>
    public class Node : IDisposable
    {
        /// <summary>
        /// The fields are assigned directly rather than through the properties, so construction
        /// raises no update notification. The Guid comes from telvenia.collections.Guid.GetValue
        /// and is the only thing Equals and GetHashCode compare.
        /// </summary>
        protected internal Node()
        {
            m_text = string.Empty;
            m_value = null;

            Name = string.Empty;
            m_index = 0;
            m_level = 0;
            m_enable = true;
            m_visible = true;

            Nodes = new NodeCollection(this);
            m_guid = telvenia.collections.Guid.GetValue(telvenia.collections.Guid.GUID_NODEBASE, int.MaxValue);
        }

        #region ----------事件定义----------
        /// <summary>
        /// Each On* method forwards the event to the parent, so a change anywhere in a subtree
        /// travels toward the root. At a plain Node root the event is dropped, while an override
        /// such as NodeData's raises it and stops the forwarding.
        /// </summary>
        protected internal virtual void OnNodeAdded(NodeEventArgs e)
        {
            if (Parent != null)
            {
                Parent.OnNodeAdded(e);
            }
        }
        protected virtual void OnNodeUpdated(NodeEventArgs e)
        {
            if (Parent != null)
            {
                Parent.OnNodeUpdated(e);
            }
        }
        protected internal virtual void OnNodeRemoving(NodeEventArgs e)
        {
            if (Parent != null)
            {
                Parent.OnNodeRemoving(e);
            }
        }
        protected internal virtual void OnNodeRemoved(NodeEventArgs e)
        {
            if (Parent != null)
            {
                Parent.OnNodeRemoved(e);
            }
        }
        #endregion

        /// <summary>
        /// Only detaches the direct children through Nodes.Clear, which raises the removing and
        /// removed notifications and can be cancelled. The children are not disposed and keep their
        /// own subtrees.
        /// </summary>
        public virtual void Dispose()
        {
            Nodes.Clear();
        }
        #region ----------节点属性定义----------
        private Node m_parent;
        public Node Parent {
            get { return m_parent; }
            // Attaching is silently refused while the node already has a parent, so a node must be
            // detached with null before it can get a new one. Every assignment that gets through
            // calls ChangeParent to refresh Level.
            internal set {
                if (value != null && Parent != null) { return; }
                m_parent = value;
                ChangeParent();
            }
        }

        /// <summary>
        /// Set only in the constructor; CopyTo does not copy it.
        /// </summary>
        private long m_guid;
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public long Guid {
            get {
                return m_guid;
            }
        }

        private string m_text;
        public string Text
        {
            get { return m_text; }
            // The update fires only on a real change, tested with ordinal string inequality.
            set {
                if (m_text != value) {
                    m_text = value;
                    OnNodeUpdated(new NodeEventArgs(this));
                }
            }
        }

        public string Name { get; set; }
        private object m_value;
        public object Value {
            get { return m_value; }
            // Unlike Text, Enable and Visible, this setter raises the update even when the same
            // value is assigned again.
            set {
                m_value = value;
                OnNodeUpdated(new NodeEventArgs(this));
            }
        }
        public object Tag { get; set; }
        private bool m_enable;
        public bool Enable {
            get { return m_enable; }
            set {
                if (m_enable != value) {
                    m_enable = value;
                    OnNodeUpdated(new NodeEventArgs(this));
                }
            }
        }
        private bool m_visible;
        public bool Visible {
            get { return m_visible; }
            set {
                if (m_visible != value) {
                    m_visible = value;
                    OnNodeUpdated(new NodeEventArgs(this));
                }
            }
        }

        /// <summary>
        /// Position in the parent's list, kept in step by NodeCollection after every insert and
        /// removal. It is -1 once the node has been removed from a collection and 0 for a node
        /// never added.
        /// </summary>
        private int m_index;
        /// <summary>
        /// 基本节点属性
        /// 节点索引
        /// </summary>
        public int Index {
            get { return m_index; }
            internal set { m_index = value; }
        }
        /// <summary>
        /// Depth from the root: 0 without a parent, otherwise the parent's Level + 1, recomputed by
        /// ChangeParent.
        /// </summary>
        private int m_level;
        /// <summary>
        /// 基本节点属性
        /// 节点层级
        /// </summary>
        public int Level { get { return m_level; } }
        /// <summary>
        /// 基本节点属性
        /// 子级节点
        /// </summary>
        public NodeCollection Nodes { get; private set; }
        /// <summary>
        /// 节点路径,唯一路径
        /// </summary>
        public string Path { get { return GetFullPathProtected(); } }
        #endregion

        /// <summary>
        /// 比较两个节点使用的方法
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Two nodes are equal only when their Guids match, whatever their text, value or
            // position. A non-Node argument gives false.
            if (obj == null)
            {
                return false;
            }
            if (obj is Node)
            {
                Node n = (Node)obj;
                if (n.Guid == this.Guid) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 节点的取哈希码方法
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The long is cast to int, which in an unchecked context keeps only its low 32 bits.
            // Nodes with equal Guids still get equal hash codes, as Equals requires.
            return (int)(this.Guid);
        }
        /// <summary>
        /// 字符串转换方法
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null Value, the default for nodes made by AddNode(text), gives an empty string.
            return Value == null ? string.Empty : Value.ToString();
        }

        /// <summary>
        /// Returns a plain Node with the scalar fields copied by CopyTo. Children, Parent, Index
        /// and Guid are not copied, so the clone is a detached leaf, and a subclass gets a Node
        /// back unless it overrides this.
        /// </summary>
        public virtual object Clone() {
            Node n = new Node();

            CopyTo(n);

            return n;
        }
        /// <summary>
        /// Assigns through the target's properties, so the target raises its own update
        /// notifications. A null or non-Node target is ignored.
        /// </summary>
        public virtual void CopyTo(object _obj) {
            if (_obj == null) {
                return;
            }
            if (_obj is Node)
            {
                Node n = (Node)_obj;
                n.Name = Name;
                n.Text = Text;
                n.Value = Value;
                n.Tag = Tag;
                n.Enable = Enable;
                n.Visible = Visible;
            }
        }

        public void Remove() {
            if (this.Parent != null)
            {
                // RemoveAt can be cancelled by a removing handler; the node then keeps its Index
                // and stays attached, so it is only detached here once it has been removed.
                this.Parent.Nodes.RemoveAt(this.Index);
                if (this.Index >= 0) { return; }
                this.Parent = null;
                this.Index = -1;
            }
        }

        /// <summary>
        /// Builds the path recursively from the root down, joining Names with a backslash, and
        /// includes the root's Name. Example: root "r", child "a" and grandchild "b" give "r\a\b";
        /// if the middle node's Name is empty the result is "r\\b", whose empty segment
        /// NodeData.GetNodeByPath drops when splitting. Nothing keeps sibling Names distinct, so
        /// siblings with the same Name share a path.
        /// </summary>
        protected string GetFullPathProtected()
        {
            string path;
            if (m_parent != null)
            {
                path = m_parent.Path;
                path += "\\" + Name;
            }
            else
            {
                path = Name;
            }
            return path;
        }
        /// <summary>
        /// Walks the whole subtree so that every descendant's Level follows the new depth. Example:
        /// detaching a node at depth 2 sets it to 0, its children to 1 and its grandchildren to 2.
        /// </summary>
        protected void ChangeParent()
        {
            if (m_parent == null)
            {
                m_level = 0;
            }
            else
            {
                m_level = m_parent.Level + 1;
            }
            for (int i = 0; i < this.Nodes.Count; i++)
            {
                Nodes[i].ChangeParent();
            }
        }

        /// <summary>
        /// Factory used by AddNode(text, ...) and NodeData.NewNode, which a subclass can override
        /// to create its own node type. The new node has no parent yet, so the setters in the
        /// initializer notify nobody.
        /// </summary>
        protected virtual Node NewNodeProtected(string _text, object _value, string _name)
        {
            return new Node()
            {
                Name = _name,
                Value = _value,
                Text = _text,
            };
        }

        /// <summary>
        /// 添加节点操作
        /// </summary>
        /// <param name="_node"></param>
        /// <returns></returns>
        public bool AddNode(Node _node)
        {
            // Returns false for null, and also for a node that already has a parent, because the
            // collection refuses it.
            if (_node != null)
            {
                return Nodes.Add(_node);
            }
            return false;
        }
        /// <summary>
        /// Returns true for any non-empty array, even if some entries were refused because they
        /// were already attached.
        /// </summary>
        public bool AddNodes(Node[] _nodes) {
            if (_nodes == null || _nodes.Length == 0)
            {
                return false;
            }
            return Nodes.AddRange(_nodes);
        }
        public Node AddNode(string _text)
        {
            return AddNode(_text, null, string.Empty);
        }
        public Node AddNode(string _text, object _value)
        {
            return AddNode(_text, _value, string.Empty);
        }
        /// <summary>
        /// A node from the base factory has no parent, so Add accepts it; the result of Add is not
        /// checked.
        /// </summary>
        public Node AddNode(string _text, object _value, string _name)
        {
            Node n = NewNodeProtected(_text, _value, _name);
            Nodes.Add(n);
            return n;
        }

        /// <summary>
        /// 按值的方式查找节点
        /// 此函数递归查找
        /// _value 查找值；
        /// _containsChilds 是否包含子节点；
        /// </summary>
        protected Node FindNodeByValueProtected(object _value, bool _containsChilds)
        {
            // Searches depth-first in pre-order: each child is tested, and when _containsChilds is
            // set its subtree is searched before the next sibling. The first hit wins: with
            // children A (holding A1) and B, where A1 and B both hold the value, A1 is returned.
            // This node itself is never tested. Equals is called on _value, so _value must not be
            // null; the public FindNode checks for that.
            Node ret = null;
            for (int i = 0; i < this.Nodes.Count; i++)
            {
                if (_value.Equals(Nodes[i].Value))
                {
                    ret = Nodes[i];
                    break;
                }

                if (_containsChilds) {
                    ret = Nodes[i].FindNodeByValueProtected(_value, _containsChilds);
                    if (ret != null) {
                        break;
                    }
                }
            }
            return ret;
        }
        protected Node FindNodeByGuidProtected(long _guid, bool _containsChilds)
        {
            // Same search order as the value search, matching on Guid. Returns null when nothing
            // below this node matches.
            Node ret = null;
            for (int i = 0; i < this.Nodes.Count; i++)
            {
                if (Nodes[i].Guid == _guid)
                {
                    ret = Nodes[i];
                    break;
                }

                if (_containsChilds)
                {
                    ret = Nodes[i].FindNodeByGuidProtected(_guid, _containsChilds);
                    if (ret != null)
                    {
                        break;
                    }
                }
            }
            return ret;
        }
        protected Node FindNodeByNameProtected(string _name,bool _ignoreCase, bool _containsChilds)
        {
            // A null or empty name never matches, so nodes with an empty Name cannot be found this
            // way. string.Compare with _ignoreCase compares using the current culture.
            if (string.IsNullOrEmpty(_name)) {
                return null;
            }
            Node ret = null;
            for (int i = 0; i < this.Nodes.Count; i++)
            {
                if (string.Compare(Nodes[i].Name, _name, _ignoreCase) == 0)
                {
                    ret = Nodes[i];
                    break;
                }

                if (_containsChilds) {
                    ret = Nodes[i].FindNodeByNameProtected(_name, _ignoreCase, _containsChilds);
                    if (ret != null) {
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Searches every level below this node; this node's own Guid is not checked.
        /// </summary>
        public Node FindNodeByGuid(long _guid)
        {
            return FindNodeByGuidProtected(_guid, true);
        }
        /// <summary>
        /// 按名称查找节点，查找到第一个符合名称的节点
        /// _name 查找名称
        /// </summary>
        /// <param name="_name"></param>
        /// <returns></returns>
        public Node FindNodeByName(string _name)
        {
            // Always case-insensitive and always recursive.
            return FindNodeByNameProtected(_name,true, true);
        }
        /// <summary>
        /// 按名称查找节点，查找到第一个符合名称的节点
        /// _name 查找名称；
        /// _containsChilds 是否包含子节点；
        /// </summary>
        /// <param name="_name"></param>
        /// <param name="_containsChilds"></param>
        /// <returns></returns>
        public Node FindNodeByName(string _name, bool _containsChilds)
        {
            // Case-insensitive. With _containsChilds false only direct children are tested, which
            // is how NodeData.GetNodeByPath steps down one level per segment.
            return FindNodeByNameProtected(_name,true, _containsChilds);
        }

        /// <summary>
        /// Counts descendants, not the node itself. Example: two children with three children each
        /// give 2 + 3 + 3 = 8 when recursing, and 2 otherwise.
        /// </summary>
        protected int CalcChildCount(bool _containsChilds) {
            int count = 0;
            count = Nodes.Count;
            if (_containsChilds) {
                for (var i = 0; i < Nodes.Count; i++) {
                    count += Nodes[i].CalcChildCount(_containsChilds);
                }
            }
            return count;
        }

        /// <summary>
        /// Visits the children first and sums their counts. A node tests its own text only when no
        /// descendant matched, so a non-zero count means the subtree holds a match and the node
        /// stays visible on the way to it; subtrees without a match are hidden. Example: a parent
        /// "abc" with children "x" and "y", filtered by "ab": both children return 0 and are
        /// hidden, then the parent matches itself, returns 1 and stays visible. With an empty
        /// filter every node is shown and the result is the number of leaves.
        /// </summary>
        internal int FilterTextInternal(string _str, bool _ingoreCase)
        {
            int count = 0;
            for (int i = 0; i < Nodes.Count; i++)
            {
                count += Nodes[i].FilterTextInternal(_str, _ingoreCase);
            }
            if (count == 0) {
                if (string.IsNullOrEmpty(_str) || OnFilterText(_str, _ingoreCase))
                {
                    count++;
                }
            }
            if (count >= 1)
            {
                Visible = true;
            }
            else
            {
                Visible = false;
            }
            return count;
        }
        /// <summary>
        /// 过滤文本
        /// </summary>
        /// <param name="_str"></param>
        /// <param name="_ingoreCase"></param>
        /// <returns></returns>
        protected virtual bool OnFilterText(string _str, bool _ingoreCase)
        {
            // Searches for the filter as a substring of the stored text, using current-culture
            // rules. An empty filter matches everything.
            if (string.IsNullOrEmpty(_str))
            {
                return true;
            }

            if (_ingoreCase)
            {
                if (m_text.IndexOf(_str, 0, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    return true;
                }
            }
            else
            {
                if (m_text.IndexOf(_str, 0, StringComparison.CurrentCulture) >= 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 持久化功能处理方法，把数据写入
        /// </summary>
        /// <param name="_fs"></param>
        protected virtual void SaveTo(io.FileStream _fs)
        {
            // Writes the subtree in pre-order: this node's Name, Text, Enable, Visible and child
            // count, then each child's own record. Value and Tag are not written. LoadStream reads
            // exactly this sequence, so the two methods must change together.
            _fs.Write(Name);
            _fs.Write(Text);
            _fs.Write(Enable);
            _fs.Write(Visible);
            _fs.Write(Nodes.Count);

            for (int i = 0; i < Nodes.Count; i++)
            {
                Nodes[i].SaveTo(_fs);
            }
        }
        /// <summary>
        /// 持久化功能处理方法，把数据读取
        /// </summary>
        /// <param name="_fs"></param>
        /// <param name="_version"></param>
        protected virtual void LoadStream(io.FileStream _fs, int _version)
        {
            // Reads the fields back in the order SaveTo wrote them. The setters raise update
            // notifications through the parent chain as the data arrives.
            Name = _fs.ReadString();
            Text = _fs.ReadString();
            Enable = _fs.ReadBoolean();
            Visible = _fs.ReadBoolean();
            // Loaded children are added after any that are already present; nothing is cleared
            // first.
            int count = _fs.ReadInt32();
            Node n;
            for (int i = 0; i < count; i++)
            {
                // Each child is created by LoadChildNode and attached before its own record is
                // read, so the added notification sees an empty node. The child then reads its
                // fields and subtree recursively with the same _version.
                n = LoadChildNode(_fs);
                AddNode(n);
                n.LoadStream(_fs, _version);
            }
        }
        /// <summary>
        /// Override point that lets a subclass choose the node type created for each child record.
        /// </summary>
        protected virtual Node LoadChildNode(io.FileStream _fs)
        {
            return new Node();
        }
    }

    /// <summary>
    /// 节点链表
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class NodeCollection : IDisposable, System.Collections.IEnumerable
    {
        #region ----------变量----------
        /// <summary>
        /// Holds the children in order; each child's Index equals its position here.
        /// </summary>
        private List<Node> m_items;
        /// <summary>
        /// The owning node, which becomes each added child's Parent and receives the add and remove
        /// notifications.
        /// </summary>
        private Node m_parent;
        #endregion

        internal NodeCollection(Node _parent)
        {
            m_items = new List<Node>();
            m_parent = _parent;
        }
        /// <summary>
        /// Clears through Clear, which raises the cancellable notifications, and then drops the
        /// list and the owner, so the collection cannot be used afterwards.
        /// </summary>
        public void Dispose()
        {
            this.Clear();
            m_items = null;
            m_parent = null;
        }

        /// <summary>
        /// 节点数量
        /// </summary>
        public int Count { get { return m_items.Count; } }
        /// <summary>
        /// 按索引查找节点
        /// </summary>
        public Node this[int _index] {
            // An out-of-range index returns null instead of throwing.
            get
            {
                if (_index >= 0 && _index < m_items.Count)
                {
                    return m_items[_index];
                }
                return null;
            }
        }
        /// <summary>
        /// 按名字查找节点
        /// 忽略大小写
        /// </summary>
        /// <param name="_name"></param>
        /// <returns></returns>
        public int FindIndex(string _name)
        {
            return FindIndex(_name, true);
        }
        /// <summary>
        /// Looks at direct children only. Ignoring case uses string.Compare with the current
        /// culture; otherwise == compares ordinally. A null or empty name gives -1, and when names
        /// repeat the first match wins.
        /// </summary>
        public int FindIndex(string _name, bool _ignoreCase)
        {
            if (string.IsNullOrEmpty(_name))
            {
                return -1;
            }
            return m_items.FindIndex(value =>
            {
                if (_ignoreCase) {
                    return string.Compare(value.Name, _name, true) == 0;
                }
                else {
                    return value.Name == _name;
                }
            });
        }
        /// <summary>
        /// 按名字查找节点
        /// 忽略大小写
        /// </summary>
        /// <param name="_name"></param>
        /// <returns></returns>
        public virtual Node FindNode(string _name)
        {
            return FindNode(_name, true);
        }
        /// <summary>
        /// Matches exactly as FindIndex does, but returns the node, or null.
        /// </summary>
        public virtual Node FindNode(string _name, bool _ignoreCase)
        {
            if (string.IsNullOrEmpty(_name))
            {
                return null;
            }
            return m_items.Find(value =>
            {
                if (_ignoreCase) {
                    return string.Compare(value.Name, _name, true) == 0;
                }
                else {
                    return value.Name == _name;
                }
            });
        }

        /// <summary>
        /// 核心添加节点方法
        /// </summary>
        /// <param name="_node"></param>
        /// <param name="_index"></param>
        /// <returns></returns>
        private bool AddCore(Node _node, int _index)
        {
            // A node that already belongs somewhere is refused, so a node sits in at most one
            // collection and must be detached before it can be moved.
            if (_node.Parent != null)
            {
                return false;
            }
            // Parent is set before the node enters the list, so ChangeParent has already fixed
            // Level when the added notification fires.
            _node.Parent = m_parent;
            // An index at or beyond Count appends (Add passes int.MaxValue), and a negative index
            // is clamped to 0. Example: [A(0), B(1)] with Insert(0, C) becomes [C, A, B], and
            // UpdateNodeIndex renumbers from 0 to give 0, 1, 2.
            if (_index >= m_items.Count)
            {
                m_items.Add(_node);
                UpdateNodeIndex(m_items.Count - 1);
            }
            else
            {
                if (_index < 0)
                    _index = 0;
                m_items.Insert(_index, _node);
                UpdateNodeIndex(_index);
            }
            // The notification starts at the owner and travels up its parent chain from there.
            if (m_parent != null)
            {
                m_parent.OnNodeAdded(new NodeEventArgs(_node));
            }
            return true;
        }
        /// <summary>
        /// 更新节点的索引值
        /// </summary>
        /// <param name="_startIndex"></param>
        private void UpdateNodeIndex(int _startIndex)
        {
            // Renumbers only from _startIndex onward, because entries before an insert or removal
            // point keep their positions.
            for (int i = _startIndex; i < m_items.Count; i++)
            {
                m_items[i].Index = i;
            }
        }
        /// <summary>
        /// 添加一个节点
        /// </summary>
        /// <param name="_node"></param>
        /// <returns></returns>
        public bool Add(Node _node)
        {
            if (_node != null)
            {
                // Null is rejected here and gives false.
                return AddCore(_node, int.MaxValue);
            }

            return false;
        }
        /// <summary>
        /// 添加节点集
        /// </summary>
        /// <param name="_nodes"></param>
        /// <returns></returns>
        public bool AddRange(Node[] _nodes)
        {
            if (_nodes == null || _nodes.Length == 0)
            {
                return false;
            }

            // Each item is appended in order and the per-item result is ignored, so nodes that
            // already have a parent are skipped while the method still returns true.
            foreach (var item in _nodes)
            {
                AddCore(item, int.MaxValue);
            }
            return true;
        }
        /// <summary>
        /// 插入一个节点
        /// 忽略重复插入
        /// </summary>
        /// <param name="_index"></param>
        /// <param name="_node"></param>
        public bool Insert(int _index, Node _node)
        {
            // Relies on AddCore's clamping: a negative index inserts at the front, an index at or
            // past Count appends, and an already-attached node is refused with false.
            return AddCore(_node, _index);
        }
        /// <summary>
        /// 删除指定索引的项目
        /// </summary>
        /// <param name="_index"></param>
        public void RemoveAt(int _index)
        {
            // Out-of-range indexes are ignored silently, including the -1 that Remove passes for
            // an unknown name.
            if (_index < 0 || _index >= m_items.Count)
            {
                return;
            }
            NodeEventArgs arg = new NodeEventArgs(m_items[_index]);
            // Handlers reached through the owner's chain can set Cancel to keep the node where it
            // is.
            m_parent.OnNodeRemoving(arg);
            if (arg.Cancel) {
                return;
            }
            // The node is unlinked before it leaves the list: Index becomes -1 and Parent null,
            // which also resets Levels in its subtree. The later siblings are then renumbered down
            // by one.
            m_items[_index].Index = -1;
            m_items[_index].Parent = null;
            m_items.RemoveAt(_index);
            UpdateNodeIndex(_index);

            // The same event-arguments object is reused for the removed notification.
            m_parent.OnNodeRemoved(arg);
        }
        /// <summary>
        /// 根据名称删除节点
        /// </summary>
        /// <param name="_name"></param>
        public void Remove(string _name)
        {
            // Removes only the first case-insensitive match; other siblings with the same name
            // stay.
            int index = FindIndex(_name);
            this.RemoveAt(index);
        }
        /// <summary>
        /// 清空节点集
        /// </summary>
        public void Clear()
        {
            // Raises one removing and one removed notification, whose node is null, rather than
            // one per child. Cancelling the first leaves every child in place.
            NodeEventArgs arg = new NodeEventArgs(null);
            m_parent.OnNodeRemoving(arg);
            if (arg.Cancel) {
                return;
            }

            // Each child is unlinked, which resets its Level, before the list is emptied.
            foreach (var item in m_items)
            {
                item.Index = -1;
                item.Parent = null;
            }
            m_items.Clear();

            arg = new NodeEventArgs(null);
            m_parent.OnNodeRemoved(arg);
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            // Enumerates the live list, so adding or removing children during a foreach over it
            // makes List<T> throw.
            return ((System.Collections.IEnumerable)m_items).GetEnumerator();
        }
    }

    /** 节点关键字行 */
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class NodeDataRow
    {
        #region ---------- 构造 ----------
        /// <summary>
        /// Starts empty. Keys keep their insertion order, and duplicates are allowed because Add
        /// does not check for existing keys.
        /// </summary>
        internal NodeDataRow()
        {
            m_items = new List<Data>();
        }
        #endregion
        #region ---------- 释放 ----------
        /// <summary>
        /// Disposes every item through Clear and then drops the list, leaving the row unusable.
        /// </summary>
        internal void Dispose()
        {
            this.Clear();
            m_items = null;
        }
        #endregion
        #region ---------- 变量 ----------
        private List<Data> m_items;
        #endregion
        #region ---------- 属性 ----------
        /// <summary>
        /// 关键字数量
        /// </summary>
        public int Count { get { return m_items.Count; } }
        /// <summary>
        /// 获取关键字对象[索引]
        /// </summary>
        /// <param name="_index">索引</param>
        /// <returns>对象</returns>
        public Data this[Int32 _index]
        {
            // Unlike the string indexer, an out-of-range index throws from List<T>.
            get { return m_items[_index]; }
        }
        /// <summary>
        /// 获取关键字对象[关键字名称]
        /// </summary>
        /// <param name="_key">关键字名称</param>
        /// <returns>对象</returns>
        public Data this[string _key]
        {
            get
            {
                // Returns null when the key is absent.
                int index = FindKey(_key);
                if (index >= 0) return m_items[index];
                return null;
            }
        }
        #endregion
        #region ---------- 方法 ----------
        /// <summary>
        /// 查找key位置
        /// </summary>
        /// <param name="_key">Key名称</param>
        /// <returns></returns>
        public Int32 FindKey(string _key)
        {
            // Scans linearly, comparing Key with ordinal, case-sensitive ==; the first of several
            // equal keys wins.
            for (Int32 i = 0; i < m_items.Count; i++)
            {
                if (m_items[i].Key == _key) return i;
            }
            return -1;
        }
        /// <summary>
        /// 是否存在Key
        /// </summary>
        /// <param name="_key">Key名称</param>
        /// <returns></returns>
        public bool Contains(string _key)
        {
            for (Int32 i = 0; i < m_items.Count; i++)
            {
                if (m_items[i].Key == _key) return true;
            }
            return false;
        }
        /// <summary>
        /// 追加关键字对象
        /// </summary>
        /// <param name="_item">关键字对象</param>
        public void Add(Data _item)
        {
            m_items.Add(_item);
        }
        /// <summary>
        /// 追加关键字
        /// </summary>
        /// <param name="_key">关键字名称</param>
        public void Add(string _key)
        {
            m_items.Add(new Data(_key));
        }
        /// <summary>
        /// 插入关键字对象
        /// </summary>
        /// <param name="_item">关键字对象</param>
        public void Insert(Int32 _index, Data _item)
        {
            // An index outside 0..Count-1, whether negative or equal to Count, appends instead of
            // inserting.
            if (_index >= 0 && _index < m_items.Count)
            {
                m_items.Insert(_index, _item);
            }
            else
            {
                m_items.Add(_item);
            }
        }
        /// <summary>
        /// 插入关键字
        /// </summary>
        /// <param name="_key">关键字名称</param>
        public void Insert(Int32 _index, string _key)
        {
            Data item = new Data(_key);
            if (_index >= 0 && _index < m_items.Count)
            {
                m_items.Insert(_index, item);
            }
            else
            {
                m_items.Add(item);
            }
            item = null;
        }
        /// <summary>
        /// 删除Key
        /// </summary>
        /// <param name="_index">索引</param>
        public void RemoveAt(Int32 _index)
        {
            // Out-of-range indexes are ignored. The removed item is not disposed, unlike in Clear.
            if (_index >= 0 && _index < m_items.Count) m_items.RemoveAt(_index);
        }
        /// <summary>
        /// 删除Key
        /// </summary>
        /// <param name="_key">Key名称</param>
        public void Remove(string _key)
        {
            Int32 index = FindKey(_key);
            // Removes only the first matching key.
            if (index >= 0) m_items.RemoveAt(index);
        }
        /// <summary>
        /// 清除全部关键字
        /// </summary>
        public void Clear()
        {
            // Each item is disposed before the list is emptied, so items must not be used after
            // Clear.
            foreach (var item in m_items)
            {
                item.Dispose();
            }
            m_items.Clear();
        }
        #endregion
    }
}
