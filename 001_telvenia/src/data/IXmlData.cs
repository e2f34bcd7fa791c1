/*
 * Keeps a tree of named nodes rooted at this object and reads and writes values in it by paths
 * whose segments are split on '/' or '\\', storing every value as node text. The typed readers all
 * go through Read and ReadString, then convert the text and fall back to a default on missing,
 * empty or unparsable text. The typed writers format the value as text and funnel into Write(path,
 * value, toBase64), which creates any missing nodes along the path. Load and SaveToFile move the
 * whole tree to and from an XML file and remember the file in FileName for their parameterless
 * overloads. Points, sizes, rectangles and arrays are stored as comma-separated text, colors as
 * eight hex digits, endpoints as address:port and byte arrays as Base64.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Xml;
using telvenia.security;

namespace telvenia.data
{
    /// <summary>
    /// The root itself is never named in a path; the first segment of every path is looked up among
    /// this node's direct children.
    /// </summary>
    public class IXmlData : IXmlNode
    {
        /// <summary>
        /// Uses "Option" in the places where the other constructor uses the given name; when
        /// saving, the root element is built from this node through ToXmlNodeInternal.
        /// </summary>
        public IXmlData()
            : base("Option", "Option", "")
        {

        }

        public IXmlData(string _optionName)
            : base(_optionName, _optionName, "")
        {

        }

        #region Read/Write
        /// <summary>
        /// Empty segments are dropped, so "a//b/", "/a/b" and "a\\b" all resolve to child a and
        /// then its child b. Null is returned for a null or empty path, for a path made only of
        /// separators, and for any segment that is not found on the way down.
        /// </summary>
        public IXmlItem Read(string _path)
        {
            if (string.IsNullOrEmpty(_path)) return null;
            string[] segments = _path.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments == null || segments.Length == 0) return null;
            return ReadNodeCore(this, segments, 0);
        }

        /// <summary>
        /// Consumes one segment per call. It looks the segment up among _parent's children, then
        /// either recurses into the match with the next index or returns the match once the last
        /// segment is used. An empty child list is checked before indexing, and a null lookup
        /// result is treated as not found, which ends the walk with null.
        /// </summary>
        private IXmlNode ReadNodeCore(IXmlNode _parent, string[] _paths, int _pathIndex)
        {
            if (_parent.Items.Count == 0) return null;
            IXmlNode _child = _parent.Items[_paths[_pathIndex]];
            if (_child == null) return null;
            _pathIndex++;
            if (_pathIndex < _paths.Length)
                return ReadNodeCore(_child, _paths, _pathIndex);
            return _child;
        }

        /// <summary>
        /// A missing node reads as string.Empty, so none of the typed readers below can tell a
        /// missing node from one with empty text; both give the default.
        /// </summary>
        public string ReadString(string _path)
        {
            IXmlItem _node = Read(_path);
            if (_node != null)
            {
                return _node.Text;
            }
            return string.Empty;
        }

        /// <summary>
        /// With _fromBase64 the stored text is passed through Base64.DecryptString, which reverses
        /// Write(path, value, true). A missing node still yields string.Empty without any decoding.
        /// </summary>
        public string ReadString(string _path, bool _fromBase64)
        {
            IXmlItem _node = Read(_path);
            if (_node != null)
            {
                if (_fromBase64)
                {
                    return telvenia.security.Base64.DecryptString(_node.Text);
                }
                return _node.Text;
            }
            return string.Empty;
        }

        public bool ReadBoolean(string _path)
        {
            return this.ReadBoolean(_path, false);
        }

        /// <summary>
        /// Convert.ToBoolean accepts only "True" or "False" in any letter case, with surrounding
        /// white space allowed; Write(path, bool) produces exactly this. Text such as "1" or "yes"
        /// throws, and the catch returns _defaultValue.
        /// </summary>
        public bool ReadBoolean(string _path, bool _defaultValue)
        {
            string _value = ReadString(_path);
            try
            {
                if (string.IsNullOrEmpty(_value))
                {
                    return _defaultValue;
                }
                else
                {
                    return Convert.ToBoolean(_value);
                }
            }
            catch
            {
                return _defaultValue;
            }
        }

        public byte ReadByte(string _path)
        {
            return this.ReadByte(_path, (byte)0);
        }

        /// <summary>
        /// Text outside 0..255, such as "300", throws OverflowException, and non-numeric text
        /// throws FormatException. Both end in the catch and return _defaultValue.
        /// </summary>
        public byte ReadByte(string _path, byte _defaultValue)
        {
            string _value = ReadString(_path);
            try
            {
                if (string.IsNullOrEmpty(_value))
                {
                    return _defaultValue;
                }
                else
                {
                    return Convert.ToByte(_value);
                }
            }
            catch
            {
                return _defaultValue;
            }
        }

        public short ReadInt16(string _path)
        {
            return this.ReadInt16(_path, (short)0);
        }

        public short ReadInt16(string _path, short _defaultValue)
        {
            string _value = ReadString(_path);
            try
            {
                if (string.IsNullOrEmpty(_value))
                {
                    return _defaultValue;
                }
                else
                {
                    return Convert.ToInt16(_value);
                }
            }
            catch
            {
                return _defaultValue;
            }
        }

        public int ReadInt32(string _path)
        {
            return this.ReadInt32(_path, 0);
        }

        /// <summary>
        /// Follows the same pattern as the other numeric readers: parse with the current culture,
        /// and return the default for empty text or a failed parse. For example, "2147483648"
        /// overflows and returns _defaultValue; it does not wrap around.
        /// </summary>
        public int ReadInt32(string _path, int _defaultValue)
        {
            string _value = ReadString(_path);
            try
            {
                if (string.IsNullOrEmpty(_value))
                {
                    return _defaultValue;
                }
                else
                {
                    return Convert.ToInt32(_value);
                }
            }
            catch
            {
                return _defaultValue;
            }
        }

        public long ReadInt64(string _path)
        {
            return this.ReadInt64(_path, 0L);
        }

        public long ReadInt64(string _path, long _defaultValue)
        {
            string _value = ReadString(_path);
            try
            {
                if (string.IsNullOrEmpty(_value))
                {
                    return _defaultValue;
                }
                else
                {
                    return Convert.ToInt64(_value);
                }
            }
            catch
            {
                return _defaultValue;
            }
        }

        public float ReadSingle(string _path)
        {
            return this.ReadSingle(_path, 0f);
        }

        /// <summary>
        /// Parses with the current culture, which matches Write(path, float), since that overload
        /// formats with the current culture too.
        /// </summary>
        public float ReadSingle(string _path, float _defaultValue)
        {
            string _value = ReadString(_path);
            try
            {
                if (string.IsNullOrEmpty(_value))
                {
                    return _defaultValue;
                }
                else
                {
                    return Convert.ToSingle(_value);
                }
            }
            catch
            {
                return _defaultValue;
            }
        }

        public double ReadDouble(string _path)
        {
            // The 0.0f default widens to the double 0.0.
            return this.ReadDouble(_path, 0.0f);
        }

        public double ReadDouble(string _path, double _defaultValue)
        {
            string _value = ReadString(_path);
            try
            {
                if (string.IsNullOrEmpty(_value))
                {
                    return _defaultValue;
                }
                else
                {
                    return Convert.ToDouble(_value);
                }
            }
            catch
            {
                return _defaultValue;
            }
        }

        public decimal ReadDecimal(string _path)
        {
            return this.ReadDecimal(_path, 0.0M);
        }

        public decimal ReadDecimal(string _path, decimal _defaultValue)
        {
            string _value = ReadString(_path);
            try
            {
                if (string.IsNullOrEmpty(_value))
                {
                    return _defaultValue;
                }
                else
                {
                    return Convert.ToDecimal(_value);
                }
            }
            catch
            {
                return _defaultValue;
            }
        }

        /// <summary>
        /// new DateTime(1, 1, 1) equals DateTime.MinValue, the value returned for a missing or
        /// unparsable node.
        /// </summary>
        public DateTime ReadDateTime(string _path)
        {
            return this.ReadDateTime(_path, new DateTime(1, 1, 1));
        }

        /// <summary>
        /// Convert.ToDateTime parses with the current culture, while Write(path, DateTime) stores
        /// the fixed "yyyy-MM-dd HH:mm:ss" form.
        /// </summary>
        public DateTime ReadDateTime(string _path, DateTime _defaultValue)
        {
            string _value = ReadString(_path);
            try
            {
                if (string.IsNullOrEmpty(_value))
                {
                    return _defaultValue;
                }
                else
                {
                    return Convert.ToDateTime(_value);
                }
            }
            catch
            {
                return _defaultValue;
            }
        }

        /// <summary>
        /// Returns null, not an empty array, in three cases: a missing node, empty text (which is
        /// what Write(path, byte[]) stores for null or zero-length input), and text that is not
        /// valid Base64.
        /// </summary>
        public byte[] ReadBytes(string _path)
        {
            string _value = ReadString(_path);
            try
            {
                if (string.IsNullOrEmpty(_value))
                {
                    return null;
                }
                else
                {
                    return System.Convert.FromBase64String(_value);
                }
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 写入节点
        /// </summary>
        /// <param name="_path"></param>
        /// <param name="_value"></param>
        public void Write(string _path, string _value)
        {
            Write(_path, _value, false);
        }
        /// <summary>
        /// 写入节点
        /// </summary>
        /// <param name="_path"></param>
        /// <param name="_value"></param>
        /// <param name="_toBase64"></param>
        public void Write(string _path, string _value, bool _toBase64)
        {
            // A null or empty path, or one made only of separators, is ignored and nothing is
            // written. Otherwise the path is split exactly as in Read, so the same string
            // addresses the same node.
            if (string.IsNullOrEmpty(_path)) return;
            string[] segments = _path.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments == null || segments.Length == 0) return;
            // With _toBase64 the value is stored after Base64.EncryptString; ReadString(path,
            // true) reverses this.
            if (_toBase64)
            {
                WriteNodeCore(segments, 0, telvenia.security.Base64.EncryptString(_value), this);
            }
            else
            {
                WriteNodeCore(segments, 0, _value, this);
            }
        }

        /// <summary>
        /// Descends one segment per call. Any missing node is created with the segment as its name
        /// and appended to its parent, so writing "a/b/c" into an empty tree creates a, a/b and
        /// a/b/c. Only the last node gets the text; intermediate nodes, new or existing, keep
        /// whatever text they had.
        /// </summary>
        private void WriteNodeCore(string[] _paths, int _pathIndex, string _value, IXmlNode _parent)
        {
            IXmlNode node = _parent.Items[_paths[_pathIndex]];
            if (node == null)
            {
                node = new IXmlNode(_paths[_pathIndex], "", "");
                _parent.Items.Add(node);
            }
            if (_pathIndex + 1 >= _paths.Length)
                node.Text = _value;
            else
            {
                _pathIndex++;
                WriteNodeCore(_paths, _pathIndex, _value, node);
            }
        }

        /// <summary>
        /// The scalar overloads format with ToString() in the current culture, the form the
        /// Convert-based readers parse back. A bool becomes "True" or "False".
        /// </summary>
        public void Write(string _path, bool _value)
        {
            Write(_path, _value.ToString());
        }

        public void Write(string _path, byte _value)
        {
            Write(_path, _value.ToString());
        }

        public void Write(string _path, int _value)
        {
            Write(_path, _value.ToString());
        }

        public void Write(string _path, float _value)
        {
            Write(_path, _value.ToString());
        }

        public void Write(string _path, decimal _value)
        {
            Write(_path, _value.ToString());
        }

        public void Write(string _path, double _value)
        {
            Write(_path, _value.ToString());
        }

        /// <summary>
        /// Fractional seconds and DateTimeKind are not written, so reading the value back gives it
        /// truncated to whole seconds.
        /// </summary>
        public void Write(string _path, DateTime _value)
        {
            Write(_path, _value.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        /// <summary>
        /// Null and zero-length arrays both store empty text, which ReadBytes turns into null.
        /// </summary>
        public void Write(string _path, byte[] _value)
        {
            if (_value == null || _value.Length == 0)
            {
                Write(_path, "");
            }
            else
            {
                Write(_path, System.Convert.ToBase64String(_value));
            }
        }

        /// <summary>
        /// Point.Empty (0,0) is stored as empty text, and ReadPoint returns Point.Empty for it, so
        /// the round trip holds. Any other point becomes "X,Y"; for example, (3,-4) gives "3,-4".
        /// </summary>
        public void Write(string _path, Point _value)
        {
            string _valueString;
            if (_value.IsEmpty)
            {
                _valueString = "";
            }
            else
            {
                _valueString = string.Format("{0},{1}", _value.X, _value.Y);
            }
            Write(_path, _valueString);
        }

        /// <summary>
        /// Uses the invariant culture and at most five decimals, so (1.234567, 2) becomes
        /// "1.23457,2". ReadPointF also parses with the invariant culture.
        /// </summary>
        public void Write(string _path, PointF _value)
        {
            string _valueString;
            if (_value.IsEmpty)
            {
                _valueString = "";
            }
            else
            {
                _valueString = string.Format(CultureInfo.InvariantCulture, "{0:0.#####},{1:0.#####}", _value.X, _value.Y);

            }
            Write(_path, _valueString);
        }

        public void Write(string _path, Size _value)
        {
            string _valueString;
            if (_value.IsEmpty)
            {
                _valueString = "";
            }
            else
            {

                _valueString = string.Format("{0},{1}", _value.Width, _value.Height);

            }
            Write(_path, _valueString);
        }

        public void Write(string _path, SizeF _value)
        {
            string _valueString;
            if (_value.IsEmpty)
            {
                _valueString = "";
            }
            else
            {

                _valueString = string.Format(CultureInfo.InvariantCulture, "{0:0.#####},{1:0.#####}", _value.Width, _value.Height);
            }
            Write(_path, _valueString);
        }

        /// <summary>
        /// Rectangle.IsEmpty holds only when X, Y, Width and Height are all zero. Any other
        /// rectangle is stored as "X,Y,Width,Height".
        /// </summary>
        public void Write(string _path, Rectangle _value)
        {
            string _valueString;
            if (_value.IsEmpty)
            {
                _valueString = "";
            }
            else
            {
                _valueString = string.Format("{0},{1},{2},{3}", _value.X, _value.Y, _value.Width, _value.Height);
            }
            Write(_path, _valueString);
        }

        /// <summary>
        /// RectangleF.IsEmpty is true whenever Width or Height is zero or less. Such a rectangle is
        /// stored as empty text, and ReadRectangleF returns RectangleF.Empty for it.
        /// </summary>
        public void Write(string _path, RectangleF _value)
        {
            string _valueString;
            if (_value.IsEmpty)
            {
                _valueString = "";
            }
            else
            {
                _valueString = string.Format(CultureInfo.InvariantCulture, "{0:0.#####},{1:0.#####},{2:0.#####},{3:0.#####}", _value.X, _value.Y, _value.Width, _value.Height);
            }
            Write(_path, _valueString);
        }

        /// <summary>
        /// ToArgb packs alpha, red, green and blue into one int, written as eight upper-case hex
        /// digits; for example, opaque red gives "FFFF0000". Color.Empty is stored as empty text.
        /// </summary>
        public void Write(string _path, Color _value)
        {
            if (_value.IsEmpty)
            {
                Write(_path, string.Empty);
            }
            else
            {
                Write(_path, _value.ToArgb().ToString("X8"));
            }
        }
        /// <summary>
        /// 写入int[]
        /// </summary>
        /// <param name="_path"></param>
        /// <param name="_values"></param>
        public void Write(string _path, int[] _values)
        {
            // Null and zero-length arrays both store empty text, which ReadIntArray turns into an
            // empty array. Otherwise {1, -2, 3} becomes "1,-2,3".
            if (_values == null || _values.Length == 0)
            {
                Write(_path, string.Empty);
            }
            else
            {
                string _valueString = string.Empty;
                List<string> _strList = new List<string>();
                foreach (int _v in _values)
                {
                    _strList.Add(_v.ToString());
                }
                _valueString = string.Join(",", _strList.ToArray());
                Write(_path, _valueString);
            }
        }
        /// <summary>
        /// 写入float[]
        /// </summary>
        /// <param name="_path"></param>
        /// <param name="_values"></param>
        public void Write(string _path, float[] _values)
        {
            if (_values == null || _values.Length == 0)
            {
                Write(_path, string.Empty);
            }
            else
            {
                string _valueString = string.Empty;
                List<string> _strList = new List<string>();
                foreach (float _v in _values)
                {
                    // The invariant culture keeps the point as the decimal mark, so the comma
                    // serves only as the separator. At most six decimals are kept; for example,
                    // 0.1234567f gives "0.123457".
                    _strList.Add(_v.ToString("0.######", CultureInfo.InvariantCulture));
                }
                _valueString = string.Join(",", _strList.ToArray());
                Write(_path, _valueString);
            }
        }
        /// <summary>
        /// 读int数组
        /// </summary>
        /// <param name="_path"></param>
        /// <returns></returns>
        public int[] ReadIntArray(string _path)
        {
            // Returns an empty array, never null, for missing or empty text. Parts that fail to
            // parse are skipped rather than failing the whole read, so "1,x,3" yields {1, 3}.
            // Callers that index by position, such as ReadPoint, then see the later values moved
            // forward.
            string _valueString = ReadString(_path);
            if (string.IsNullOrEmpty(_valueString)) return new int[0];
            string[] _parts = _valueString.Split(new char[] { ',' });
            List<int> _numbers = new List<int>();
            foreach (string _part in _parts)
            {
                try
                {
                    // Parses with the current culture, matching the current-culture ToString used
                    // by Write(path, int[]).
                    _numbers.Add(Convert.ToInt32(_part));
                }
                catch
                {
                    continue;
                }
            }
            return _numbers.ToArray();
        }

        /// <summary>
        /// 读float数组
        /// </summary>
        /// <param name="_path"></param>
        /// <returns></returns>
        public float[] ReadFloatArray(string _path)
        {
            string _valueString = ReadString(_path);
            if (string.IsNullOrEmpty(_valueString)) return new float[0];
            string[] _parts = _valueString.Split(new char[] { ',' });
            List<float> _numbers = new List<float>();
            foreach (string _part in _parts)
            {
                try
                {
                    // Parses with the invariant culture, matching the float writers, so a point is
                    // always read as the decimal mark.
                    _numbers.Add(Convert.ToSingle(_part, CultureInfo.InvariantCulture));
                }
                catch
                {
                    continue;
                }
            }
            return _numbers.ToArray();
        }

        /// <summary>
        /// Fewer than two parsed numbers gives Point.Empty; any numbers after the second are
        /// ignored.
        /// </summary>
        public Point ReadPoint(string _path)
        {
            int[] _values = ReadIntArray(_path);
            if (_values == null || _values.Length < 2)
            {
                return Point.Empty;
            }
            else
            {
                return new Point(_values[0], _values[1]);
            }
        }

        public PointF ReadPointF(string _path)
        {
            float[] _values = ReadFloatArray(_path);
            if (_values == null || _values.Length < 2)
            {
                // Point.Empty converts implicitly to a PointF of (0, 0).
                return Point.Empty;
            }
            else
            {
                return new PointF(_values[0], _values[1]);
            }
        }

        public Size ReadSize(string _path)
        {
            int[] _values = ReadIntArray(_path);
            if (_values == null || _values.Length < 2)
            {
                return Size.Empty;
            }
            else
            {
                return new Size(_values[0], _values[1]);
            }
        }

        public SizeF ReadSizeF(string _path)
        {
            float[] _values = ReadFloatArray(_path);
            if (_values == null || _values.Length < 2)
            {
                return SizeF.Empty;
            }
            else
            {
                return new SizeF(_values[0], _values[1]);
            }
        }

        /// <summary>
        /// Needs at least four parsed numbers, in the order X, Y, Width, Height written by
        /// Write(path, Rectangle).
        /// </summary>
        public Rectangle ReadRectangle(string _path)
        {
            int[] _values = ReadIntArray(_path);
            if (_values == null || _values.Length < 4)
            {
                return Rectangle.Empty;
            }
            else
            {
                return new Rectangle(_values[0], _values[1], _values[2], _values[3]);
            }
        }

        public RectangleF ReadRectangleF(string _path)
        {
            float[] _values = ReadFloatArray(_path);
            if (_values == null || _values.Length < 4)
            {
                return RectangleF.Empty;
            }
            else
            {
                return new RectangleF(_values[0], _values[1], _values[2], _values[3]);
            }
        }

        public Color ReadColor(string _path)
        {
            // Empty text is the form Write(path, Color) uses for Color.Empty, so it reads back as
            // Color.Empty.
            string _argbString = ReadString(_path);
            if (string.IsNullOrEmpty(_argbString))
            {
                return Color.Empty;
            }
            else
            {
                try
                {
                    // Convert.ToInt32 with base 16 reads eight hex digits as a two's-complement
                    // int, so "FFFF0000" becomes -65536 and Color.FromArgb restores opaque red.
                    // Text that is not hex, or that has more than eight digits, throws and gives
                    // Color.Empty.
                    return Color.FromArgb(Convert.ToInt32(_argbString, 16));
                }
                catch
                {
                    return Color.Empty;
                }
            }
        }

        /// <summary>
        /// Set only after a successful Load(file) or SaveToFile(file). The parameterless Load and
        /// SaveToFile use it, and they do nothing while it is null or empty.
        /// </summary>
        public string FileName
        {
            get;
            private set;
        }
        /// <summary>
        /// 保存xml到文件
        /// </summary>
        /// <param name="_file"></param>
        public void SaveToFile(string _file)
        {
            // FileName changes only when the save succeeds, so after a failed save the
            // parameterless overload still points at the previous file.
            if (SaveInternal(_file))
            {
                this.FileName = _file;
            }
        }
        /// <summary>
        /// 保存到原文件
        /// </summary>
        public void SaveToFile()
        {
            SaveInternal(this.FileName);
        }
        /// <summary>
        /// 保存
        /// </summary>
        private bool SaveInternal(string _file)
        {
            // Builds a fresh XmlDocument whose root element comes from this node's
            // ToXmlNodeInternal, then appends the children depth-first. Returns false for an empty
            // file name or when an existing file cannot be deleted; returns true once Save has
            // written the file.
            if (string.IsNullOrEmpty(_file)) return false;
            XmlDocument _doc = new XmlDocument();
            XmlNode _root = ToXmlNodeInternal(_doc);
            _doc.AppendChild(_root);
            SaveChildInternal(_doc, _root, this);
            // The old file is deleted only once the new document is built, so a name that cannot
            // become an element leaves the file as it was; the exception reaches the caller.
            if (System.IO.File.Exists(_file))
            {
                try
                {
                    System.IO.File.Delete(_file);
                }
                catch
                {
                    return false;
                }
            }
            _doc.Save(_file);
            _root = null;
            _doc = null;
            return true;
        }

        /// <summary>
        /// Copies the node tree depth-first. Each child becomes an element through
        /// ToXmlNodeInternal and is appended in Items order, and the method recurses only into
        /// children that have children of their own, so document order follows list order.
        /// </summary>
        private void SaveChildInternal(XmlDocument _doc, XmlNode _parentNode, IXmlNode _item)
        {
            for (int i = 0; i < _item.Items.Count; i++)
            {
                XmlNode _node = _item.Items[i].ToXmlNodeInternal(_doc);
                _parentNode.AppendChild(_node);
                if (_item.Items[i].Items.Count > 0)
                {
                    SaveChildInternal(_doc, _node, _item.Items[i]);
                }
            }
        }

        /// <summary>
        /// 加载xml到类
        /// </summary>
        public bool Load()
        {
            return LoadInternal(this.FileName);
        }

        /// <summary>
        /// 加载xml到类
        /// </summary>
        /// <param name="_file"></param>
        public bool Load(string _file)
        {
            // FileName is recorded only on success, so a failed load leaves the previous file name
            // in place for the parameterless overloads.
            if (LoadInternal(_file))
            {
                this.FileName = _file;
                return true;
            }
            return false;
        }
        /// <summary>
        /// 加载xml到类
        /// </summary>
        /// <param name="_file"></param>
        private bool LoadInternal(string _file)
        {
            // Returns false, leaving the tree untouched, in four cases: an empty name, a missing
            // file, a file XmlDocument cannot parse, or a document without a root element. On
            // success the root element's data is copied onto this node and its children are merged
            // in. Nothing is removed, so nodes already in the tree but absent from the file are
            // kept.
            if (string.IsNullOrEmpty(_file)) return false;
            if (!System.IO.File.Exists(_file)) return false;
            XmlDocument _doc;
            try
            {
                _doc = new XmlDocument();
                // With XmlResolver set to null, XmlDocument does not fetch external resources,
                // such as DTDs or entities, that the file refers to.
                _doc.XmlResolver = null;
                _doc.Load(_file);
            }
            catch
            {
                _doc = null;
                return false;
            }
            XmlElement _root = _doc.DocumentElement;
            if (_root == null)
            {
                _doc = null;
                return false;
            }
            FromXmlNodeInternal(_root);
            if (_root.ChildNodes.Count > 0)
            {
                LoadChildCore(_root, this);
            }
            _root = null;
            _doc = null;
            return true;
        }

        /// <summary>
        /// Text children set the node's value; element children are matched by name, and new ones
        /// are added with empty fields filled by FromXmlNodeInternal. Comments and other nodes
        /// are skipped.
        /// </summary>
        private void LoadChildCore(XmlNode _node, IXmlNode _item)
        {
            IXmlNode _child;
            for (int i = 0; i < _node.ChildNodes.Count; i++)
            {
                // Every text child assigns the node's text, so when several text children are
                // separated by elements, the last one wins.
                if (_node.ChildNodes[i].NodeType == XmlNodeType.Text)
                {
                    if (_item != null)
                        _item.Text = _node.ChildNodes[i].InnerText;
                }
                else if (_node.ChildNodes[i].NodeType == XmlNodeType.Element)
                {
                    // Looking the child up by element name lets a load refresh nodes that already
                    // exist in memory instead of adding duplicates.
                    _child = _item.Items[_node.ChildNodes[i].Name];
                    if (_child == null)
                    {
                        _child = new IXmlNode("", "", "");
                        _item.Items.Add(_child);
                    }
                    _child.FromXmlNodeInternal(_node.ChildNodes[i]);
                    if (_node.ChildNodes[i].ChildNodes.Count > 0)
                    {
                        LoadChildCore(_node.ChildNodes[i], _child);
                    }
                }
            }
        }
        #endregion

        #region ip/port
        /// <summary>
        /// Expects "address:port", as written by WriteIPv4. Text without a colon, including the
        /// empty string returned for a missing node, gives null, and only the first two
        /// colon-separated parts are read.
        /// </summary>
        public IPEndPoint ReadIPv4(string _path)
        {
            string _ipstr = ReadString(_path);
            string[] _parts = _ipstr.Split(new char[] { ':' });
            if (_parts.Length < 2) return null;
            try
            {
                IPAddress ipadd;
                // A port that does not parse stays 0, which the range check rejects. An address
                // that does not parse stays null, so the IPEndPoint constructor throws into the
                // catch. Both cases end in null.
                IPAddress.TryParse(_parts[0], out ipadd);
                int port;
                Int32.TryParse(_parts[1], out port);
                // Valid ports run from 1 to IPEndPoint.MaxPort (65535).
                if (port < 1 || port > IPEndPoint.MaxPort)
                {
                    return null;
                }
                return new IPEndPoint(ipadd, port);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// _ep must not be null; its address and port are written through the string overload.
        /// </summary>
        public void WriteIPv4(string _path, IPEndPoint _ep)
        {
            this.WriteIPv4(_path, _ep.Address.ToString(), _ep.Port);
        }

        public void WriteIPv4(string _path, string _ipaddress, int _port)
        {
            this.Write(_path, _ipaddress + ":" + _port);
        }
        #endregion

        #region RSA
        /// <summary>
        /// Null or empty input is replaced by a marker of sixteen characters with code 26 before
        /// Rsa.EncryptString, and ReadStringRSA maps that marker back to empty. As a result, an
        /// empty value is still stored as ciphertext rather than as empty text.
        /// </summary>
        public void WriteStringRSA(string _path, string _value)
        {
            if (string.IsNullOrEmpty(_value))
            {
                _value = new string((char)26, 16);
            }
            this.Write(_path, Rsa.EncryptString(_value));
        }
        public string ReadStringRSA(string _path)
        {
            // A missing node, empty stored text, or text that Rsa.DecryptString rejects all read
            // as string.Empty.
            string _str = this.ReadString(_path);
            if (string.IsNullOrEmpty(_str))
            {
                return string.Empty;
            }
            try
            {
                _str = Rsa.DecryptString(_str);
                if (string.Compare(_str, new string((char)26, 16), true) == 0)
                {
                    _str = string.Empty;
                }
                return _str;
            }
            catch
            {
                return string.Empty;
            }
        }
        #endregion
    }
}
