/*
 * Stores string and image resources in groups and gives each added item an integer id from a
 * counter kept on the ResData instance. A new instance starts with one default group at index 0.
 * An item added without a group key, or with a key the group lookup does not resolve, goes into
 * that default group. ImageItem holds an Image and converts it to and from encoded bytes, using
 * PNG unless another format is given.
 */
using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace telvenia.resource
{
    /// <summary>
    /// ResData
    /// 按分组保存字符串和图片等资源
    /// </summary>
    public class ResData
    {
        /// <summary>
        /// Index 0 holds the default group added by the constructor and by Clear, and AddItem falls
        /// back to it.
        /// </summary>
        private telvenia.collections.GroupCollection m_groups;
        /// <summary>
        /// Last id handed out by NextGuid; 0 means none has been given since the last reset.
        /// </summary>
        private int m_lastId;

        public ResData()
        {
            m_groups = new collections.GroupCollection();
            // The default group takes id 1 here, and the counter is then set to 0, so the first
            // item added afterwards gets id 1.
            m_groups.Add(new collections.Group(NextGuid(), "默认"));
            m_lastId = 0;
        }

        /// <summary>
        /// Increments before returning, so the first id after a reset to 0 is 1.
        /// </summary>
        protected internal int NextGuid()
        {
            m_lastId += 1;
            return m_lastId;
        }

        #region "Add Item"
        /// <summary>
        /// Overwrites any id already set on _item and returns the new id.
        /// </summary>
        private int AddItem(collections.Item _item, string _groupKey)
        {
            collections.Group _group = null;
            if (string.IsNullOrEmpty(_groupKey))
            {
                _group = m_groups[0];
            }
            else
            {
                _group = m_groups[_groupKey];
                // A group key that the lookup does not resolve falls back to the default group
                // instead of failing.
                if (_group == null)
                {
                    _group = m_groups[0];
                }
            }
            _item.ID = this.NextGuid();
            _group.Items.Add(_item);
            return _item.ID;
        }

        public int AddString(string _key, string _value)
        {
            return AddString(_key, _value, null);
        }

        public int AddString(string _key, string _value, string _groupKey)
        {
            StringItem _item = new StringItem();
            _item.Text = _value;
            _item.Key = _key;
            return AddItem(_item, _groupKey);
        }

        public int AddImage(string _key, Image _image)
        {
            return AddImage(_key, _image, null);
        }

        public int AddImage(string _key, Image _image, string _groupKey)
        {
            ImageItem _item = new ImageItem();
            _item.Image = _image;
            _item.Key = _key;
            return AddItem(_item, _groupKey);
        }
        #endregion

        /// <summary>
        /// This removes every item and group, puts a new default group at index 0, and restarts
        /// the id counter.
        /// </summary>
        public void Clear()
        {
            m_groups.Clear();
            m_groups.Add(new collections.Group(NextGuid(), "默认"));
            m_lastId = 0;
        }
    }

    /// <summary>
    /// StringItem
    /// 字符串资源项
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class StringItem : collections.Item
    {
        public StringItem() : base()
        {
        }
    }

    /// <summary>
    /// ImageItem
    /// 图片资源项, 数据默认以PNG格式保存
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class ImageItem : collections.Item
    {
        public Image Image { get; set; }

        public Size Size
        {
            get
            {
                // With no image, Size is 0 by 0 and Bounds is likewise an empty rectangle at the
                // origin.
                if (Image == null)
                    return new Size(0, 0);
                return Image.Size;
            }
        }

        public Rectangle Bounds
        {
            get
            {
                if (Image == null)
                    return new Rectangle(0, 0, 0, 0);
                return new Rectangle(0, 0, Image.Width, Image.Height);
            }
        }

        /// <summary>
        /// Encodes the image to PNG again on every read and returns a new array each time.
        /// </summary>
        public byte[] Data
        {
            get { return GetData(); }
        }
        
        protected internal byte[] GetData()
        {
            return GetData(System.Drawing.Imaging.ImageFormat.Png);
        }

        protected internal byte[] GetData(System.Drawing.Imaging.ImageFormat _format)
        {
            // Returns null when there is no image, so callers must check for it.
            if (Image == null)
                return null;
            MemoryStream _stream = new MemoryStream();
            Image.Save(_stream, _format);
            byte[] _data = _stream.ToArray();
            _stream.Dispose();
            _stream = null;
            return _data;
        }
        
        protected internal void SetData(byte[] _data)
        {
            // Arrays shorter than 64 bytes are ignored and Image stays as it was.
            if (_data == null || _data.Length < 64)
                return;

            // A decode failure is swallowed, and the previous Image is kept.
            try
            {
                MemoryStream _stream = new MemoryStream();
                _stream.Write(_data, 0, _data.Length);
                _stream.Position = 0;
                Image = Image.FromStream(_stream);
                _stream.Dispose();
                _stream = null;
            }
            catch
            {
            }
        }

        protected internal void SetData(string _file)
        {
            if (string.IsNullOrEmpty(_file))
                return;
            // A missing or unreadable file, or one that is not an image, leaves the previous Image
            // in place.
            try
            {
                Image = Image.FromFile(_file);
            }
            catch
            {
            }
        }
    }
}
