/*
 * Keyed containers for GDI+ drawing resources: fonts, pens, images and sprite-sheet tiles, each
 * reachable by position or by string key, plus margin, image-content and text-content descriptors
 * and an enum-to-label converter. The font, pen and tile collections keep two parallel lists, one
 * of keys and one of objects, where the same position in both is one entry, so every add and
 * remove touches both lists in step. The image collection instead pairs a list with a name
 * dictionary and generates names for unnamed images. RemoveAt, Remove, Clear and Dispose dispose
 * what they remove; glImageCollection.RemoveAll is the one removal that does not. glImage holds an
 * original image and an optional effect copy, and whenever the effect copy is present it is what
 * gets drawn.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Collections.Generic;

namespace telvenia.drawing
{
    /// <summary>
    /// 资源管理器控件与外部组件交互时使用的简体版Font集合
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
    public class glFontCollection
    {
        /// <summary>
        /// Fonts, parallel to m_keys: the font at position i belongs to the key at position i.
        /// </summary>
        private IList<Font> m_items; // Font集合
        /// <summary>
        /// Keys are not checked for uniqueness, so when a key appears more than once only its first
        /// entry can be reached by the string lookups.
        /// </summary>
        private IList<string> m_keys; // Font索引
        /// <summary>
        /// Read only when an Add overload builds a Font itself; changing it later leaves fonts
        /// already in the collection unchanged.
        /// </summary>
        private GraphicsUnit m_unit; // 集合默认使用的单位

        /// <summary>
        /// 构造函数
        /// </summary>
        public glFontCollection()
        {
            m_items = new List<Font>();
            m_keys = new List<string>();
            // Pixel is the starting unit, so Add(key, name, 12) gives a 12-pixel font unless
            // GraphicsUnit is changed before the call.
            m_unit = GraphicsUnit.Pixel;
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        public void Dispose()
        {
            // Disposes every font and then nulls both lists, so no member may be used after this
            // call.
            Clear();

            m_items = null;
            m_keys = null;
        }

        /// <summary>
        /// 获取或设置集合使用的默认单位
        /// </summary>
        /// <value>The default unit.</value>
        public GraphicsUnit GraphicsUnit
        {
            get { return m_unit; }
            set { m_unit = value; }
        }

        /// <summary>
        /// 获取集合元素的数量
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            get { return m_items.Count; }
        }

        /// <summary>
        /// 根据索引获取集合中的Font
        /// </summary>
        /// <value>The <see cref="Font"/>.</value>
        public Font this[int _index]
        {
            get
            {
                // Out-of-range positions, negative ones included, give null rather than throwing.
                if (_index >= 0 && _index < m_items.Count)
                {
                    return m_items[_index];
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// 根据索引获取集合中的Font
        /// </summary>
        /// <value>The <see cref="Font"/>.</value>
        public Font this[string _key]
        {
            get
            {
                // Linear search over the keys in which the first match wins; a missing key gives
                // null. List.IndexOf compares with Equals, so a null key finds an entry that was
                // added with a null key.
                int i = m_keys.IndexOf(_key);
                if (i >= 0)
                {
                    return m_items[i];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 返回特定元素的索引
        /// </summary>
        /// <param name="_key">The _key.</param>
        /// <returns>元素序号</returns>
        public int IndexOf(string _key)
        {
            // Returns -1 when the key is absent.
            return m_keys.IndexOf(_key);
        }

        /// <summary>
        /// 集合中是否已包含了特定索引的元素
        /// </summary>
        /// <param name="_key">The _key.</param>
        /// <returns>true表示存在</returns>
        public bool Contains(string _key)
        {
            return m_keys.Contains(_key);
        }

        /// <summary>
        /// 添加一个Font
        /// </summary>
        /// <param name="_key">The _key.</param>
        /// <param name="_font">The _font.</param>
        public void Add(string _key, Font _font)
        {
            // Key and font are appended together so that positions stay aligned. No duplicate
            // check is made, and the collection takes the font over: it disposes the font on
            // RemoveAt, Remove, Clear or Dispose.
            m_keys.Add(_key);
            m_items.Add(_font);
        }

        /// <summary>
        /// 添加一个Font
        /// </summary>
        /// <param name="_key">元素的索引</param>
        /// <param name="_name">字体的名称</param>
        /// <param name="_size">字体的大小</param>
        public void Add(string _key, string _name, float _size)
        {
            m_keys.Add(_key);
            // The font is built in regular style with the collection's current unit.
            m_items.Add(new Font(_name, _size, FontStyle.Regular, m_unit));
        }

        /// <summary>
        /// 添加一个Font
        /// </summary>
        /// <param name="_key">元素的索引</param>
        /// <param name="_name">字体的名称</param>
        /// <param name="_size">字体的大小</param>
        /// <param name="_style">字体的样式</param>
        public void Add(string _key, string _name, float _size, FontStyle _style)
        {
            m_keys.Add(_key);
            m_items.Add(new Font(_name, _size, _style, m_unit));
        }

        /// <summary>
        /// 从集合中移除特定序号的Font
        /// </summary>
        /// <param name="_index">序号</param>
        public void RemoveAt(int _index)
        {
            // Invalid positions are ignored without error.
            if (_index >= 0 && _index < m_items.Count)
            {
                // The key is removed first, then the font is disposed, then its slot is removed,
                // so both lists shrink by one at the same position and stay aligned.
                m_keys.RemoveAt(_index);
                m_items[_index].Dispose();
                m_items.RemoveAt(_index);
            }
        }

        /// <summary>
        /// 从集合中移除特定索引的Font
        /// </summary>
        /// <param name="_key">索引</param>
        public void Remove(string _key)
        {
            // Only the first entry with this key is removed, and later duplicates stay.
            int i = m_keys.IndexOf(_key);
            if (i >= 0)
            {
                m_keys.RemoveAt(i);
                m_items[i].Dispose();
                m_items.RemoveAt(i);
            }
        }

        /// <summary>
        /// 移除全部的元素
        /// </summary>
        public void Clear()
        {
            // Every font is disposed before the lists are emptied, so fonts taken from the
            // collection earlier must not be used after Clear.
            foreach (Font item in m_items)
            {
                item.Dispose();
            }
            m_items.Clear();
            m_keys.Clear();
        }
    }

    /// <summary>
    /// 对Image的可序列化封装
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
    public class glImage
    {
        /// <summary>
        /// The image passed to the constructor. Width and Height always report its size, even while
        /// an effect is active.
        /// </summary>
        private Image m_image; // 原始图像数据
        /// <summary>
        /// Copy produced by the most recent EffectTo call. It is null until one runs and becomes
        /// null again after Restore.
        /// </summary>
        private Image m_effectImage; // 图像效果处理的缓存
        /// <summary>
        /// Selects which image the Image property returns. Each EffectTo call sets it and Restore
        /// clears it.
        /// </summary>
        private bool m_effect; // 图像效果的开关

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_image">图像对象</param>
        public glImage(Image _image) : this("~name", _image) { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_name">图像名称</param>
        /// <param name="_image">图像对象</param>
        public glImage(string _name, Image _image)
        {
            // The one-argument constructor passes "~name", so two images wrapped that way share a
            // name and glImageCollection accepts only the first of them.
            Name = _name;
            m_image = _image;
            m_effect = false;
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        public void Dispose()
        {
            // Disposes the image given to the constructor, so the wrapper owns that image. The
            // effect copy is disposed only while the effect flag is set.
            m_image.Dispose();
            m_image = null;
            if (m_effect)
            {
                m_effectImage.Dispose();
                m_effectImage = null;
            }
        }

        /// <summary>
        /// 获取图像名称
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; internal set; }

        /// <summary>
        /// 获取图像对象
        /// </summary>
        /// <value>The image.</value>
        public Image Image
        {
            get
            {
                // Returns the shared instance and not a copy. The wrapper disposes that instance
                // in Dispose, and Restore disposes the effect copy.
                if (!m_effect) return m_image; else return m_effectImage;
            }
        }

        /// <summary>
        /// 获取图像宽度
        /// </summary>
        /// <value>The width.</value>
        public int Width
        {
            get
            {
                return m_image.Width;
            }
        }

        /// <summary>
        /// 获取图像高度
        /// </summary>
        /// <value>The height.</value>
        public int Height
        {
            get
            {
                return m_image.Height;
            }
        }

        /// <summary>
        /// 使图像强制从原有数据转变为灰色图像
        /// </summary>
        public void EffectToGray()
        {
            // Every effect is computed from the original image and never from an earlier effect.
            // Calling EffectToGray and then EffectToAlpha therefore yields an alpha-adjusted
            // original, not a gray one.
            m_effectImage = gdiRendererApi.ConvertGray(m_image);
            m_effect = true;
        }

        /// <summary>
        /// 使图像强制从原有数据转变为指定Alpha值的图像
        /// </summary>
        /// <param name="_alpha">Alpha</param>
        public void EffectToAlpha(byte _alpha)
        {
            // The result becomes the image that Image and DrawTo use until Restore is called.
            m_effectImage = gdiRendererApi.ConvertAlpha(m_image, _alpha);
            m_effect = true;
        }

        /// <summary>
        /// 将原有图像中的指定颜色转换为透明的
        /// </summary>
        /// <param name="_argb">Color</param>
        public void EffectToTransparent(int _argb)
        {
            m_effectImage = gdiRendererApi.ConvertTransparent(m_image, _argb);
            m_effect = true;
        }

        /// <summary>
        /// 将原有图像中的指定位置的点的颜色转换为透明的
        /// </summary>
        /// <param name="_x">X</param>
        /// <param name="_y">Y</param>
        public void EffectToTransparent(int _x, int _y)
        {
            m_effectImage = gdiRendererApi.ConvertTransparent(m_image, _x, _y);
            m_effect = true;
        }

        /// <summary>
        /// 取消图像效果
        /// </summary>
        public void Restore()
        {
            // With no effect active this only clears the flag, so Restore can be called
            // repeatedly.
            if (m_effectImage != null)
            {
                m_effectImage.Dispose();
                m_effectImage = null;
            }
            m_effect = false;
        }

        /// <summary>
        /// 转换为字符串
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="glImage"/>.</returns>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// 绘制图像
        /// </summary>
        /// <param name="_g">绘图设备</param>
        /// <param name="_x">X</param>
        /// <param name="_y">Y</param>
        public void DrawTo(Graphics _g, int _x, int _y)
        {
            // Drawing tests the effect copy for null rather than reading the flag. The effect copy
            // is preferred, the original is drawn otherwise, and nothing is drawn when both are
            // null.
            if (m_effectImage != null)
            {
                Rectangle rectSrc = new Rectangle(0, 0, m_effectImage.Width, m_effectImage.Height);
                Rectangle rectDest = new Rectangle(_x, _y, m_effectImage.Width, m_effectImage.Height);
                // Source and destination rectangles have the same size, so the image is drawn
                // unscaled at its pixel size with its top-left corner at (_x, _y).
                _g.DrawImage(m_effectImage, rectDest, rectSrc, GraphicsUnit.Pixel);
            }
            else if (m_image != null)
            {
                Rectangle rectSrc = new Rectangle(0, 0, m_image.Width, m_image.Height);
                Rectangle rectDest = new Rectangle(_x, _y, m_image.Width, m_image.Height);
                _g.DrawImage(m_image, rectDest, rectSrc, GraphicsUnit.Pixel);
            }
        }

        /// <summary>
        /// 绘制图像
        /// </summary>
        /// <param name="_g">绘图设备</param>
        /// <param name="_rect">显示区域</param>
        /// <param name="_layout">图片布局方式</param>
        public void DrawTo(Graphics _g, Rectangle _rect, glLayout _layout)
        {
            if (m_effectImage != null)
            {
                // Where the image is placed inside _rect for a given _layout is decided by
                // gdiRendererApi.DrawImage.
                gdiRendererApi.DrawImage(_g, m_effectImage, _rect, _layout);
            }
            else if (m_image != null)
            {
                gdiRendererApi.DrawImage(_g, m_image, _rect, _layout);
            }
        }

        /// <summary>
        /// 绘制图像
        /// </summary>
        /// <param name="_g">绘图设备</param>
        /// <param name="_rect">显示区域</param>
        public void DrawTo(Graphics _g, Rectangle _rect)
        {
            if (m_effectImage != null)
            {
                // The whole image is stretched to fill _rect. A 100×50 image drawn into a 200×200
                // rectangle is scaled by 2 horizontally and by 4 vertically.
                _g.DrawImage(m_effectImage, _rect, new Rectangle(0, 0, m_effectImage.Width, m_effectImage.Height), GraphicsUnit.Pixel);
            }
            else if (m_image != null)
            {
                _g.DrawImage(m_image, _rect, new Rectangle(0, 0, m_image.Width, m_image.Height), GraphicsUnit.Pixel);
            }
        }
    }

    /// <summary>
    /// 图像集合
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
    public class glImageCollection
    {
        /// <summary>
        /// Images in insertion order. The position indexer, IndexOf and RemoveAt all work on this
        /// list.
        /// </summary>
        private List<glImage> m_items; // 元素集合
        /// <summary>
        /// Name-to-image map kept in step with m_items. Names are unique because every add path
        /// checks the map before adding.
        /// </summary>
        private Dictionary<string, glImage> m_keys; // 索引key
        /// <summary>
        /// Next number that GetFreeKey tries. It only grows until Clear or RemoveAll resets it to
        /// 1.
        /// </summary>
        private int m_guid; // 索引guid

        /// <summary>
        /// 构造函数
        /// </summary>
        public glImageCollection()
        {
            m_items = new List<glImage>();
            m_keys = new Dictionary<string, glImage>();
            m_guid = 1;
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        public void Dispose()
        {
            // Disposes every image through Clear and then nulls both containers, so no member may
            // be used afterwards.
            Clear();

            m_items = null;
            m_keys = null;
        }

        /// <summary>
        /// 获取图像集合
        /// </summary>
        /// <value>图像数量</value>
        public int Count
        {
            get
            {
                return m_items.Count;
            }
        }

        /// <summary>
        /// 根据元素索引获取图像
        /// </summary>
        /// <value>glImage</value>
        public glImage this[int _index]
        {
            get
            {
                // Out-of-range positions give null.
                if (_index >= 0 && _index < m_items.Count)
                {
                    return m_items[_index];
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// 根据元素名称获取图像
        /// </summary>
        /// <value>glImage</value>
        public glImage this[string _key]
        {
            get
            {
                // Null and empty keys return null before the lookup, because Dictionary lookups
                // throw on a null key.
                if (string.IsNullOrEmpty(_key)) return null;
                if (m_keys.ContainsKey(_key)) return m_keys[_key];
                return null;
            }
        }

        /// <summary>
        /// 返回特定元素的索引
        /// </summary>
        /// <param name="_key">集合中指定序号的图像对象</param>
        /// <returns>元素序号</returns>
        public int IndexOf(string _key)
        {
            // Scans names in list order instead of using the dictionary, because the position is
            // what is wanted. Since names are unique, the first match is the only match.
            if (string.IsNullOrEmpty(_key)) return -1;
            for (int i = 0; i < m_items.Count; i ++)
            {
                if (m_items[i].Name == _key) return i;
            }
            return -1;
        }

        /// <summary>
        /// 集合中是否已包含了特定索引的图像
        /// </summary>
        /// <param name="_key">图像索引</param>
        /// <returns>true表示存在</returns>
        public bool Contains(string _key)
        {
            // There is no null guard here, so a null key makes Dictionary.ContainsKey throw
            // ArgumentNullException.
            return m_keys.ContainsKey(_key);
        }

        /// <summary>
        /// 添加图像到集合中
        /// </summary>
        /// <param name="_item">glImage</param>
        private void AddCore(glImage _item)
        {
            // 校验输入
            if (_item == null) return;
            // The test goes through the Image property. On a new wrapper that is the original
            // image, but on a wrapper with an active effect it is the effect copy.
            if (_item.Image == null) return;
            // 更新名称
            if (string.IsNullOrEmpty(_item.Name))
            {
                // 获取一个可忽略的名称索引
                _item.Name = GetFreeKey();
                // The generated name is written back into the item, which the internal Name setter
                // allows. An empty result means GetFreeKey ran out of numbers, and the image is
                // then dropped without being added.
                if (string.IsNullOrEmpty(_item.Name)) return;
            }
            // 检测是否已添加过此图像
            if (Contains(_item.Name)) return;
            // 添加图像
            m_items.Add(_item);
            // List and dictionary are updated together, and from here on the collection disposes
            // the item on removal or Clear. A rejected item, such as one with a duplicate name or
            // a null image, is neither added nor disposed.
            m_keys.Add(_item.Name, _item);
        }

        /// <summary>
        /// 添加图像
        /// </summary>
        /// <param name="_image">Image</param>
        public void Add(Image _image)
        {
            // An empty name asks for a generated key such as key_00000001.
            Add(string.Empty, _image);
        }

        /// <summary>
        /// 添加图像
        /// </summary>
        /// <param name="_name">图像名称</param>
        /// <param name="_image">Image</param>
        public void Add(string _name, Image _image)
        {
            // 校验输入
            if (_image == null) return;
            // 更新名称
            if (string.IsNullOrEmpty(_name))
            {
                // The name is generated here as well as in AddCore, so the duplicate check below
                // sees the final name. AddCore then accepts that name unchanged.
                _name = GetFreeKey();
                if (string.IsNullOrEmpty(_name)) return;
            }
            // 检测是否已添加过此图像
            if (Contains(_name)) return;
            // 创建图像对象
            glImage item = new glImage(_name, _image);
            // 添加图像
            AddCore(item);
        }

        /// <summary>
        /// 添加图像
        /// </summary>
        /// <param name="_item">图像对象</param>
        public void Add(glImage _item)
        {
            // A glImage passed in keeps its own name. Only a null or empty name is replaced, and
            // the generated name is written back into the object.
            AddCore(_item);
        }

        /// <summary>
        /// 添加图像
        /// </summary>
        /// <param name="_name">图像名称</param>
        /// <param name="_imageData">字节数据</param>
        public void Add(string _name, byte[] _imageData)
        {
            // Null or zero-length data is ignored.
            if (_imageData == null || _imageData.Length < 1) return;
            // 更新名称
            if (string.IsNullOrEmpty(_name))
            {
                // 获取一个可忽略的名称索引
                _name = GetFreeKey();
                // If no free key remains, the data is not decoded at all.
                if (string.IsNullOrEmpty(_name)) return;
            }
            // 检测是否已添加过此图像
            if (Contains(_name)) return;
            // 加载图像
            try
            {
                // The stream is not closed. A GDI+ image decoded from a stream keeps reading from
                // it for its whole lifetime, and nulling the local only drops this reference, not
                // the bitmap's.
                MemoryStream ms = new MemoryStream(_imageData);
                // The cast throws if the data decodes to a metafile rather than a bitmap. That
                // exception, like any decoding error, is caught below, and nothing is added.
                Bitmap bitmap = (Bitmap)Image.FromStream(ms);
                ms = null;
                // 添加图像
                AddCore(new glImage(_name, bitmap));
            }
            catch
            {
                // Every failure is swallowed. A caller can tell whether the add worked only by
                // checking Contains or Count afterwards.
                return;
            }
        }

        /// <summary>
        /// 添加图像
        /// </summary>
        /// <param name="_name">图像名称</param>
        /// <param name="_imageFile">图像文件名称</param>
        public void Add(string _name, string _imageFile)
        {
            // A null, empty or missing path returns without adding anything. A null or empty _name
            // still gets a generated key, in the byte-array overload.
            if (string.IsNullOrEmpty(_imageFile)) return;
            if (!File.Exists(_imageFile)) return;
            // 加载图像
            try
            {
                // Read errors are swallowed in the same way as decoding errors.
                Add(_name, File.ReadAllBytes(_imageFile));
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// 从集合中移除特定序号的资源项
        /// </summary>
        /// <param name="_index">序号</param>
        public void RemoveAt(int _index)
        {
            // The name leaves the dictionary before the image is disposed, which keeps the map and
            // the list consistent. Out-of-range positions are ignored, including the -1 that
            // Remove passes for an unknown name.
            if (_index >= 0 && _index < m_items.Count)
            {
                // 释放素材
                m_keys.Remove(m_items[_index].Name);
                m_items[_index].Dispose();
                m_items.RemoveAt(_index);
            }
        }

        /// <summary>
        /// 从集合中移除特定名称的资源项
        /// </summary>
        /// <param name="_key">数据名称</param>
        public void Remove(string _key)
        {
            // IndexOf returns -1 for a missing, null or empty name, and RemoveAt ignores -1.
            RemoveAt(IndexOf(_key));
        }

        /// <summary>
        /// 移除全部的元素
        /// </summary>
        public void RemoveAll()
        {
            // Unlike Clear, this disposes nothing. The images stay usable by anyone still holding
            // them, and disposing them becomes that holder's job.
            m_items.Clear();
            m_keys.Clear();
            m_guid = 1;
        }

        /// <summary>
        /// 移除全部的元素
        /// </summary>
        public void Clear()
        {
            // 释放素材
            foreach (glImage item in m_items)
            {
                item.Dispose();
            }
            // 释放内存
            m_items.Clear();
            m_keys.Clear();
            // Resetting the counter restarts numbering at key_00000001, so generated names can
            // repeat across clears.
            m_guid = 1;
        }

        /// <summary>
        /// Returns the first unused name of the form key_ followed by m_guid as eight lowercase hex
        /// digits; for example, 1 gives key_00000001 and 255 gives key_000000ff. Every try uses up
        /// a number even when that name is taken. If key_00000001 was added by hand and m_guid is
        /// 1, the call skips it, returns key_00000002 and leaves m_guid at 3.
        /// </summary>
        private string GetFreeKey()
        {
            string key = string.Empty;
            while (m_guid < Int32.MaxValue)
            {
                key = "key_" + m_guid.ToString("x8");
                m_guid++;
                if (!m_keys.ContainsKey(key)) return key;
            }
            // Reached only once the counter hits Int32.MaxValue. Every caller treats the empty
            // string as failure and skips the add.
            return string.Empty;
        }
    }

    /// <summary>
    /// 资源管理器控件与外部组件交互时使用的简体版Pen集合
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
    public class glPenCollection
    {
        /// <summary>
        /// Pens, parallel to m_keys by position. Keys are not checked for duplicates.
        /// </summary>
        private IList<Pen> m_items; // Pen集合
        private IList<string> m_keys; // Pen索引

        /// <summary>
        /// 构造函数
        /// </summary>
        public glPenCollection()
        {
            m_items = new List<Pen>();
            m_keys = new List<string>();
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        public void Dispose()
        {
            // Disposes every pen and then nulls both lists, so no member may be used afterwards.
            Clear();

            m_items = null;
            m_keys = null;
        }

        /// <summary>
        /// 获取集合元素的数量
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            get { return m_items.Count; }
        }

        /// <summary>
        /// 根据索引获取集合中的Pen
        /// </summary>
        /// <value>The <see cref="Pen"/>.</value>
        public Pen this[int _index]
        {
            get
            {
                // A miss gives a new one-pixel black pen instead of null. That pen is not stored,
                // so the caller owns it and must dispose it; a stored pen must not be disposed by
                // the caller.
                if (_index >= 0 && _index < m_items.Count)
                {
                    return m_items[_index];
                }
                else
                    return new Pen(Color.Black, 1.0f);
            }
        }

        /// <summary>
        /// 根据索引获取集合中的Pen
        /// </summary>
        /// <value>The <see cref="Pen"/>.</value>
        public Pen this[string _key]
        {
            get
            {
                // A missing key gets the same unstored black fallback pen as an invalid position,
                // and only the first entry with a duplicated key is reachable.
                int index = m_keys.IndexOf(_key);
                if (index >= 0)
                {
                    return m_items[index];
                }
                else
                    return new Pen(Color.Black, 1.0f);
            }
        }

        /// <summary>
        /// 返回特定元素的索引
        /// </summary>
        /// <param name="_key">The _key.</param>
        /// <returns>元素序号</returns>
        public int IndexOf(string _key)
        {
            return m_keys.IndexOf(_key);
        }

        /// <summary>
        /// 集合中是否已包含了特定索引的元素
        /// </summary>
        /// <param name="_key">The _key.</param>
        /// <returns>true表示存在</returns>
        public bool Contains(string _key)
        {
            return m_keys.Contains(_key);
        }

        /// <summary>
        /// 添加一个Pen
        /// </summary>
        /// <param name="_key">The _key.</param>
        /// <param name="_pen">The _pen.</param>
        public void Add(string _key, Pen _pen)
        {
            m_keys.Add(_key);
            // The collection takes the pen over and disposes it on removal or Clear.
            m_items.Add(_pen);
        }

        /// <summary>
        /// 添加一个Pen
        /// </summary>
        /// <param name="_key">元素的索引</param>
        /// <param name="_color">画笔的颜色</param>
        public void Add(string _key, Color _color)
        {
            m_keys.Add(_key);
            // Overloads that take no width use 1.0.
            m_items.Add(new Pen(_color, 1.0f));
        }

        /// <summary>
        /// 添加一个Pen
        /// </summary>
        /// <param name="_key">元素的索引</param>
        /// <param name="_color">画笔的颜色</param>
        /// <param name="_width">画笔的宽度</param>
        public void Add(string _key, Color _color, float _width)
        {
            m_keys.Add(_key);
            m_items.Add(new Pen(_color, _width));
        }

        /// <summary>
        /// 添加一个Pen
        /// </summary>
        /// <param name="_key">元素的索引</param>
        /// <param name="_argb">画笔的颜色值</param>
        public void Add(string _key, int _argb)
        {
            m_keys.Add(_key);
            // Color.FromArgb(int) reads the value as 0xAARRGGBB, so a zero alpha byte gives an
            // invisible pen. For example, 0x00FF0000 is fully transparent red, while
            // unchecked((int)0xFFFF0000) is opaque red.
            m_items.Add(new Pen(Color.FromArgb(_argb), 1.0f));
        }

        /// <summary>
        /// 添加一个Pen
        /// </summary>
        /// <param name="_key">元素的索引</param>
        /// <param name="_argb">画笔的颜色值</param>
        /// <param name="_width">画笔的宽度</param>
        public void Add(string _key, int _argb, float _width)
        {
            m_keys.Add(_key);
            m_items.Add(new Pen(Color.FromArgb(_argb), _width));
        }

        /// <summary>
        /// 从集合中移除特定序号的Pen
        /// </summary>
        /// <param name="_index">序号</param>
        public void RemoveAt(int _index)
        {
            if (_index >= 0 && _index < m_items.Count)
            {
                // Same order as the other collections: key out, pen disposed, slot out, so the
                // lists stay aligned.
                m_keys.RemoveAt(_index);
                m_items[_index].Dispose();
                m_items.RemoveAt(_index);
            }
        }

        /// <summary>
        /// 从集合中移除特定索引的Pen
        /// </summary>
        /// <param name="_key">索引</param>
        public void Remove(string _key)
        {
            int i = m_keys.IndexOf(_key);
            if (i >= 0)
            {
                m_keys.RemoveAt(i);
                m_items[i].Dispose();
                m_items.RemoveAt(i);
            }
        }

        /// <summary>
        /// 移除全部的元素
        /// </summary>
        public void Clear()
        {
            // Every pen is disposed, so pens fetched earlier from this collection must not be used
            // after Clear.
            foreach (Pen item in m_items)
            {
                item.Dispose();
            }
            m_items.Clear();
            m_keys.Clear();
        }
    }

    /// <summary>
    /// 对纹理的可序列化封装
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
    public class glTile
    {
        /// <summary>
        /// Sheet bitmap holding every tile. Dispose disposes it.
        /// </summary>
        private Bitmap m_image; // 纹理数据
        /// <summary>
        /// Cached sheet size, used to wrap tile positions onto the next row.
        /// </summary>
        private Size m_imagesize; // 纹理大小
        /// <summary>
        /// Size of one tile. Its X and Y also give the position of tile 0 within the sheet.
        /// </summary>
        private Rectangle m_srcRect; // 瓷片大小
        /// <summary>
        /// Starts as a tile-sized rectangle at (0, 0). DestLocation moves it while keeping its
        /// size.
        /// </summary>
        private Rectangle m_destRect; // 目标绘图区域
        /// <summary>
        /// Stored for callers through DestGraphics. The DrawTile methods take their Graphics as a
        /// parameter instead of reading this field.
        /// </summary>
        private Graphics m_destG; // 目标解码器
        /// <summary>
        /// Number of frames. It bounds the values the Index setter accepts.
        /// </summary>
        private int m_total; // 瓷片总数
        /// <summary>
        /// Stored as a float. Index and Rectangle truncate it toward zero, so 2.9 reads as frame 2.
        /// </summary>
        private float m_index; // 当前瓷片所在的位置
        /// <summary>
        /// The Speed setter keeps it within [0, 2), but the constructors store it without checking.
        /// </summary>
        private float m_speed; // 动画的播放速度
        /// <summary>
        /// Whole tiles per row by integer division of sheet width by tile width, for example 100 /
        /// 32 = 3.
        /// </summary>
        private int m_xtotal; // 横向有几块瓷片
        /// <summary>
        /// Whole tiles per column, computed the same way from the heights.
        /// </summary>
        private int m_ytotal; // 竖向有几块瓷片

        /// <summary>
        /// glTile
        /// </summary>
        /// <param name="_image"></param>
        public glTile(Bitmap _image)
        {
            // With no rectangle the whole bitmap is a single tile, so both counts are 1 and Total
            // is 1.
            m_image = _image;
            m_imagesize = _image.Size;
            m_srcRect = new Rectangle(0, 0, _image.Width, _image.Height);
            m_total = 1;
            m_index = 0;
            m_speed = 1.0f;
            m_xtotal = m_imagesize.Width / m_srcRect.Width;
            m_ytotal = m_imagesize.Height / m_srcRect.Height;
            m_destG = null;
            m_destRect = new Rectangle(0, 0, m_srcRect.Width, m_srcRect.Height);
        }

        /// <summary>
        /// glTile
        /// </summary>
        /// <param name="_image"></param>
        /// <param name="_srcRect"></param>
        public glTile(Bitmap _image, Rectangle _srcRect)
        {
            m_image = _image;
            m_imagesize = _image.Size;
            m_srcRect = _srcRect;
            m_total = 1;
            m_index = 0;
            m_speed = 1.0f;
            // _srcRect must have nonzero width and height, because the sheet dimensions are
            // divided by them here.
            m_xtotal = m_imagesize.Width / m_srcRect.Width;
            m_ytotal = m_imagesize.Height / m_srcRect.Height;
            m_destG = null;
            m_destRect = new Rectangle(0, 0, m_srcRect.Width, m_srcRect.Height);
        }

        /// <summary>
        /// glTile
        /// </summary>
        /// <param name="_image"></param>
        /// <param name="_srcRect"></param>
        /// <param name="_total"></param>
        public glTile(Bitmap _image, Rectangle _srcRect, int _total)
        {
            m_image = _image;
            m_imagesize = _image.Size;
            m_srcRect = _srcRect;
            // _total is stored as given and not compared with the number of tiles the sheet holds.
            // DrawTile skips frames whose row falls off the sheet.
            m_total = _total;
            m_index = 0;
            m_speed = 1.0f;
            m_xtotal = m_imagesize.Width / m_srcRect.Width;
            m_ytotal = m_imagesize.Height / m_srcRect.Height;
            m_destG = null;
            m_destRect = new Rectangle(0, 0, m_srcRect.Width, m_srcRect.Height);
        }

        /// <summary>
        /// glTile
        /// </summary>
        /// <param name="_image"></param>
        /// <param name="_srcRect"></param>
        /// <param name="_total"></param>
        /// <param name="_speed"></param>
        public glTile(Bitmap _image, Rectangle _srcRect, int _total, float _speed)
        {
            m_image = _image;
            m_imagesize = _image.Size;
            m_srcRect = _srcRect;
            m_total = _total;
            m_index = 0;
            m_speed = _speed;
            m_xtotal = m_imagesize.Width / m_srcRect.Width;
            m_ytotal = m_imagesize.Height / m_srcRect.Height;
            m_destG = null;
            m_destRect = new Rectangle(0, 0, m_srcRect.Width, m_srcRect.Height);
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        public void Dispose()
        {
            // Disposes the sheet, which the tile owns. A second call does nothing because the
            // field has been nulled.
            if (m_image != null)
            {
                m_image.Dispose();
                m_image = null;
            }
        }

        /// <summary>
        /// 返回原始的图像资源
        /// </summary>
        /// <value>The image.</value>
        public Bitmap Image
        {
            get
            {
                // Returns the whole sheet, not a cropped tile; Rectangle gives the current frame's
                // source area.
                return m_image;
            }
        }

        /// <summary>
        /// 获取瓷片在原始区域中的位置
        /// </summary>
        /// <value>The rectangle.</value>
        public Rectangle Rectangle
        {
            get
            {
                // Source rectangle of the current frame, computed by GetTileRectangle from the
                // truncated index.
                return GetTileRectangle((int)m_index);
            }
        }

        /// <summary>
        /// 获取瓷片的大小
        /// </summary>
        /// <value>The size.</value>
        public Size Size
        {
            get
            {
                // The size of one tile, not of the sheet.
                return m_srcRect.Size;
            }
        }

        /// <summary>
        /// 返回或设置瓷片动画的播放速度
        /// </summary>
        /// <value>The speed.</value>
        public float Speed
        {
            get
            {
                return m_speed;
            }
            set
            {
                // Values outside [0, 2), negatives included, are ignored and the old speed is
                // kept.
                if (value >= 0 && value < 2)
                {
                    m_speed = value;
                }
            }
        }

        /// <summary>
        /// 返回或设置当前瓷片的位置索引
        /// </summary>
        /// <value>The index.</value>
        public int Index
        {
            get
            {
                return (int)m_index;
            }
            set
            {
                // Only indices from 0 to Total-1 are accepted, and anything else is ignored
                // without error. With Total at 0 no index can be set.
                if (value >= 0 && value < m_total)
                {
                    m_index = value;
                }
            }
        }

        /// <summary>
        /// 返回或设置总瓷片的数量
        /// </summary>
        /// <value>The index.</value>
        public int Total
        {
            get
            {
                return m_total;
            }
            set
            {
                // Not validated, and the current index is not clamped, so shrinking Total can
                // leave Index at or beyond the new total.
                m_total = value;
            }
        }

        /// <summary>
        /// 返回或设置解码器
        /// </summary>
        /// <value>The dest graphics.</value>
        public Graphics DestGraphics
        {
            get
            {
                return m_destG;
            }
            set
            {
                m_destG = value;
            }
        }

        /// <summary>
        /// 返回或设置目标区域
        /// </summary>
        /// <value>The src rectangle.</value>
        public Rectangle DestRectangle
        {
            get
            {
                return m_destRect;
            }
            set
            {
                m_destRect = value;
            }
        }

        /// <summary>
        /// 返回或设置目标位置
        /// </summary>
        /// <value>The src location.</value>
        public Point DestLocation
        {
            get
            {
                return m_destRect.Location;
            }
            set
            {
                // Rectangle is a struct, so this assigns into the field's own value and keeps its
                // width and height.
                m_destRect.Location = value;
            }
        }

        /// <summary>
        /// 根据索引获取指定位置的瓷片
        /// </summary>
        /// <param name="_index">The _index.</param>
        /// <returns>Location.</returns>
        private Point GetTileLocation(int _index)
        {
            // Tiles run left to right from m_srcRect's corner. Each wrap subtracts the full sheet
            // width from x and moves down one tile height. With a 96×64 sheet and 32×32 tiles from
            // (0,0), index 4 gives x 128 and wraps once to (32, 32), while index 6 wraps twice to
            // (0, 64), below the sheet. A negative index gives a negative x and never wraps.
            int x = m_srcRect.X + _index * m_srcRect.Width;
            int y = m_srcRect.Y;
            while (x >= m_imagesize.Width)
            {
                x -= m_imagesize.Width;
                y += m_srcRect.Height;
            }
            return new Point(x, y);
        }

        /// <summary>
        /// 根据索引获取指定位置的瓷片
        /// </summary>
        /// <param name="_index">The _index.</param>
        /// <returns>Rectangle.</returns>
        private Rectangle GetTileRectangle(int _index)
        {
            // Same walk as GetTileLocation, but it returns the whole tile rectangle. The row is
            // not compared with the sheet height here, so a frame past the last row yields a
            // rectangle below the sheet.
            int x = m_srcRect.X + _index * m_srcRect.Width;
            int y = m_srcRect.Y;
            while (x >= m_imagesize.Width)
            {
                x -= m_imagesize.Width;
                y += m_srcRect.Height;
            }
            return new Rectangle(x, y, m_srcRect.Width, m_srcRect.Height);
        }

        /// <summary>
        /// 绘制瓷片
        /// </summary>
        /// <param name="_index">瓷片的序号</param>
        /// <param name="_destG">绘图设置</param>
        /// <param name="_location">坐标</param>
        public void DrawTile(int _index, Graphics _destG, Point _location)
        {
            Point srcLocation = GetTileLocation(_index);
            // Frames whose row starts at or below the sheet's bottom edge are skipped. In the
            // example above, index 6 lands at y 64 on a 64-pixel-high sheet, so nothing is drawn.
            if (srcLocation.Y >= m_imagesize.Height) return;
            Rectangle srcRect = new Rectangle(srcLocation, m_srcRect.Size);
            // Destination size equals the tile size, so the tile is drawn unscaled.
            Rectangle destRect = new Rectangle(_location, m_srcRect.Size);
            _destG.DrawImage(m_image, destRect, srcRect, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// 绘制瓷片
        /// </summary>
        /// <param name="_index">瓷片的序号</param>
        /// <param name="_destG">绘图设置</param>
        /// <param name="_location">坐标</param>
        /// <param name="_size">大小</param>
        public void DrawTile(int _index, Graphics _destG, Point _location, Size _size)
        {
            Point srcLocation = GetTileLocation(_index);
            if (srcLocation.Y >= m_imagesize.Height) return;
            Rectangle srcRect = new Rectangle(srcLocation, m_srcRect.Size);
            // The tile is scaled to _size; a 32×32 tile drawn with _size 64×16 is stretched to
            // twice the width and squashed to half the height.
            Rectangle destRect = new Rectangle(_location, _size);
            _destG.DrawImage(m_image, destRect, srcRect, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// 绘制瓷片
        /// </summary>
        /// <param name="_index">瓷片的序号</param>
        /// <param name="_destG">绘图设置</param>
        /// <param name="_destRect">坐标</param>
        public void DrawTile(int _index, Graphics _destG, Rectangle _destRect)
        {
            Point srcLocation = GetTileLocation(_index);
            if (srcLocation.Y >= m_imagesize.Height) return;
            Rectangle srcRect = new Rectangle(srcLocation, m_srcRect.Size);
            // _destRect sets both the position and the size, and the tile is scaled to fit it.
            _destG.DrawImage(m_image, _destRect, srcRect, GraphicsUnit.Pixel);
        }
    }

    /// <summary>
    /// 瓷片集合
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
    public class glTileCollection
    {
        /// <summary>
        /// Tiles, parallel to m_keys by position. Keys are not checked for duplicates.
        /// </summary>
        private List<glTile> m_items;
        private List<string> m_keys;

        /// <summary>
        /// 构造函数
        /// </summary>
        public glTileCollection()
        {
            m_items = new List<glTile>();
            m_keys = new List<string>();
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        public void Dispose()
        {
            // Disposes every tile and its sheet through Clear and then nulls both lists, so no
            // member may be used afterwards.
            Clear();

            m_items = null;
            m_keys = null;
        }

        /// <summary>
        /// 获取集合元素的数量
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            get { return m_items.Count; }
        }

        /// <summary>
        /// 根据索引获取集合中的glTile
        /// </summary>
        /// <value>The <see cref="glTile"/>.</value>
        public glTile this[int _index]
        {
            get
            {
                if (_index >= 0 && _index < m_items.Count)
                {
                    return m_items[_index];
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// 根据索引获取集合中的glTile
        /// </summary>
        /// <value>The <see cref="glTile"/>.</value>
        public glTile this[string _key]
        {
            get
            {
                // A miss gives null, and only the first entry with a duplicated key is reachable.
                int index = m_keys.IndexOf(_key);
                if (index >= 0)
                {
                    return m_items[index];
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// 返回特定元素的索引
        /// </summary>
        /// <param name="_key">集合中指定序号的瓷片</param>
        /// <returns>元素序号</returns>
        public int IndexOf(string _key)
        {
            return m_keys.IndexOf(_key);
        }

        /// <summary>
        /// 集合中是否已包含了特定索引的瓷片
        /// </summary>
        /// <param name="_key">瓷片的索引</param>
        /// <returns>true表示存在</returns>
        public bool Contains(string _key)
        {
            return m_keys.Contains(_key);
        }

        /// <summary>
        /// 增加一个瓷片
        /// </summary>
        /// <param name="_key">索引</param>
        /// <param name="_tile">瓷片对象</param>
        public void Add(string _key, glTile _tile)
        {
            m_keys.Add(_key);
            // The collection takes the tile over. Removing or clearing it disposes the tile, and
            // with it the tile's sheet bitmap.
            m_items.Add(_tile);
        }

        /// <summary>
        /// 增加一个瓷片
        /// </summary>
        /// <param name="_key">索引</param>
        /// <param name="_image">图像数据</param>
        public void Add(string _key, Bitmap _image)
        {
            m_keys.Add(_key);
            // The new glTile owns _image. If the same bitmap is shared between two entries,
            // removing one disposes the other's sheet as well.
            m_items.Add(new glTile(_image));
        }

        /// <summary>
        /// 增加一个瓷片
        /// </summary>
        /// <param name="_key">索引</param>
        /// <param name="_image">图像数据</param>
        /// <param name="_rect">瓷片大小</param>
        public void Add(string _key, Bitmap _image, Rectangle _rect)
        {
            m_keys.Add(_key);
            m_items.Add(new glTile(_image, _rect));
        }

        /// <summary>
        /// 增加一个瓷片
        /// </summary>
        /// <param name="_key">索引</param>
        /// <param name="_image">图像数据</param>
        /// <param name="_rect">瓷片大小</param>
        /// <param name="_total">总瓷片数</param>
        public void Add(string _key, Bitmap _image, Rectangle _rect, int _total)
        {
            m_keys.Add(_key);
            m_items.Add(new glTile(_image, _rect, _total));
        }

        /// <summary>
        /// 增加一个瓷片
        /// </summary>
        /// <param name="_key">索引</param>
        /// <param name="_image">图像数据</param>
        /// <param name="_rect">瓷片大小</param>
        /// <param name="_total">总瓷片数</param>
        /// <param name="_speed">播放速度</param>
        public void Add(string _key, Bitmap _image, Rectangle _rect, int _total, float _speed)
        {
            m_keys.Add(_key);
            m_items.Add(new glTile(_image, _rect, _total, _speed));
        }

        /// <summary>
        /// 从集合中移除特定序号的瓷片
        /// </summary>
        /// <param name="_index">序号</param>
        public void RemoveAt(int _index)
        {
            if (_index >= 0 && _index < m_items.Count)
            {
                // Key out, tile disposed, slot out, in that order, keeping both lists aligned.
                m_keys.RemoveAt(_index);
                m_items[_index].Dispose();
                m_items.RemoveAt(_index);
            }
        }

        /// <summary>
        /// 从集合中移除特定索引的瓷片
        /// </summary>
        /// <param name="_key">索引</param>
        public void Remove(string _key)
        {
            int i = m_keys.IndexOf(_key);
            if (i >= 0)
            {
                m_keys.RemoveAt(i);
                m_items[i].Dispose();
                m_items.RemoveAt(i);
            }
        }

        /// <summary>
        /// 移除全部的元素
        /// </summary>
        public void Clear()
        {
            // Disposing each tile also disposes its bitmap, so bitmaps passed to Add must not be
            // used after Clear.
            foreach (glTile item in m_items)
            {
                item.Dispose();
            }
            m_items.Clear();
            m_keys.Clear();
        }
    }

    /// <summary>
    /// 枚举值的文本转换
    /// </summary>
    public static class glEnumConverter
    {
        /// <summary>
        /// Maps each listed glLayout to a Chinese display label. Any value not tested here, None
        /// included, falls through to the default label.
        /// </summary>
        public static string GetImageLayoutString(glLayout _value)
        {
            if (_value == glLayout.Center) return "中间";
            if (_value == glLayout.Fill) return "填充";
            if (_value == glLayout.Scale) return "适应";
            if (_value == glLayout.Tile) return "平铺";
            return "默认";
        }

        /// <summary>
        /// Tests run in order and the first match wins. Center and CenterMiddle share one label,
        /// and unlisted values get the default label.
        /// </summary>
        public static string GetTextAlignmentString(glAlignment _value)
        {
            if (_value == glAlignment.Left) return "左对齐";
            if (_value == glAlignment.Top) return "上对齐";
            if (_value == glAlignment.Right) return "右对齐";
            if (_value == glAlignment.Bottom) return "下对齐";
            if (_value == glAlignment.Center) return "居中";
            if (_value == glAlignment.CenterBottom) return "中下";
            if (_value == glAlignment.CenterTop) return "中上";
            if (_value == glAlignment.CenterMiddle) return "居中";
            if (_value == glAlignment.LeftTop) return "左上";
            if (_value == glAlignment.LeftMiddle) return "左中";
            if (_value == glAlignment.LeftBottom) return "左下";
            if (_value == glAlignment.RightTop) return "右上";
            if (_value == glAlignment.RightMiddle) return "右中";
            if (_value == glAlignment.RightBottom) return "右下";
            return "默认";
        }
    }

    /// <summary>
    /// 坐标的边界宽度
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
    public struct glMargins
    {
        /// <summary>
        /// Plain struct with no validation. Negative values are kept, and default(glMargins) has
        /// all four sides at zero.
        /// </summary>
        private int m_left;
        private int m_top;
        private int m_right;
        private int m_bottom;
        /// <summary>
        /// The same width on every side; new glMargins(4) gives 4 on the left, top, right and
        /// bottom.
        /// </summary>
        public glMargins(int _all)
        {
            m_left = _all;
            m_top = _all;
            m_right = _all;
            m_bottom = _all;
        }
        public glMargins(int _left, int _top, int _right, int _bottom)
        {
            m_left = _left;
            m_top = _top;
            m_right = _right;
            m_bottom = _bottom;
        }
        public int Left
        {
            get
            {
                return m_left;
            }
            set
            {
                m_left = value;
            }
        }
        public int Top
        {
            get
            {
                return m_top;
            }
            set
            {
                m_top = value;
            }
        }
        public int Right
        {
            get
            {
                return m_right;
            }
            set
            {
                m_right = value;
            }
        }
        public int Bottom
        {
            get
            {
                return m_bottom;
            }
            set
            {
                m_bottom = value;
            }
        }
    }

    /// <summary>
    /// 图像显示内容
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
    public class glImageContent
    {
        /// <summary>
        /// 显示的区域
        /// </summary>
        public RectangleF Destination { get; set; }
        /// <summary>
        /// 图像的自身区域
        /// </summary>
        public RectangleF Source { get; set; }
        /// <summary>
        /// 旋转的角度
        /// </summary>
        public float Rotate { get; set; }
        /// <summary>
        /// 图像的透明度
        /// </summary>
        public int Alpha { get; set; }
        /// <summary>
        /// 图像是否显示为灰色
        /// </summary>
        public bool Graying { get; set; }
        /// <summary>
        /// 图像的显示布局方式
        /// </summary>
        public glLayout Layout { get; set; }
        // 是否使用父层的空间
        public bool DestinationUsePerent { get; set; }

        /// <summary>
        /// glImageContent
        /// </summary>
        public glImageContent()
        {
            // Defaults shared by all constructors: zero-size Source, no rotation, Alpha 255,
            // Layout None and DestinationUsePerent false. Graying stays false because no
            // constructor sets it.
            Destination = new RectangleF(0, 0, 0, 0);
            Source = new RectangleF(0, 0, 0, 0);
            Rotate = 0;
            Alpha = 255;
            Layout = glLayout.None;
            DestinationUsePerent = false;
        }

        /// <summary>
        /// glImageContent
        /// </summary>
        public glImageContent(float _x, float _y)
        {
            // Point-only constructors give a zero-size destination placed at that point.
            Destination = new RectangleF(_x, _y, 0, 0);
            Source = new RectangleF(0, 0, 0, 0);
            Rotate = 0;
            Alpha = 255;
            Layout = glLayout.None;
            DestinationUsePerent = false;
        }

        /// <summary>
        /// glImageContent
        /// </summary>
        /// <param name="_pt"></param>
        public glImageContent(PointF _pt)
        {
            Destination = new RectangleF(_pt.X, _pt.Y, 0, 0);
            Source = new RectangleF(0, 0, 0, 0);
            Rotate = 0;
            Alpha = 255;
            Layout = glLayout.None;
            DestinationUsePerent = false;
        }

        /// <summary>
        /// glImageContent
        /// </summary>
        /// <param name="_x"></param>
        /// <param name="_y"></param>
        /// <param name="_width"></param>
        /// <param name="_height"></param>
        public glImageContent(float _x, float _y, float _width, float _height)
        {
            // The destination gets an explicit size, and everything else takes the same defaults
            // as the other constructors.
            Destination = new RectangleF(_x, _y, _width, _height);
            Source = new RectangleF(0, 0, 0, 0);
            Rotate = 0;
            Alpha = 255;
            Layout = glLayout.None;
            DestinationUsePerent = false;
        }

        /// <summary>
        /// glImageContent
        /// </summary>
        /// <param name="_dest"></param>
        public glImageContent(RectangleF _dest)
        {
            // The destination is used exactly as given, and Source stays zero-size.
            Destination = _dest;
            Source = new RectangleF(0, 0, 0, 0);
            Rotate = 0;
            Alpha = 255;
            Layout = glLayout.None;
            DestinationUsePerent = false;
        }
    }

    /// <summary>
    /// 资源管理器控件与外部组件交互时使用的简体版TextContent
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
    public class glTextContent
    {
        /// <summary>
        /// 获取或设置  此TextContent对象的文本内容
        /// </summary>
        /// <value>The text.</value>
        public string Text { get; set; }
        /// <summary>
        /// 获取或设置  此TextContent对象的文本显示模式  true显示全部文本 false只能显示一行
        /// </summary>
        /// <value><c>true</c> if [word wrap]; otherwise, <c>false</c>.</value>
        public bool WordWrap { get; set; }
        /// <summary>
        /// 获取或设置  此TextContent对象的文本是否使用控件的设置自动设置文本  注意：此属性为true时将忽略同属性
        /// </summary>
        /// <value><c>true</c> if [use control]; otherwise, <c>false</c>.</value>
        public bool UseControl { get; set; }
        /// <summary>
        /// 获取或设置  此TextContent对象的文本行高
        /// </summary>
        /// <value>The height of the line.</value>
        public float LineHeight { get; set; }
        /// <summary>
        /// 获取或设置  此TextContent对象的文本对齐方式
        /// </summary>
        /// <value>The alignment.</value>
        public glAlignment Alignment { get; set; }
        /// <summary>
        /// 获取或设置  此TextContent对象的文本索引
        /// </summary>
        /// <value>The index.</value>
        public int Index { get; set; }
        /// <summary>
        /// 获取或设置  此TextContent对象的文本索引的数量
        /// </summary>
        /// <value>The count.</value>
        public int Count { get; set; }
        /// <summary>
        /// 获取或设置  此TextContent对象的文本是否可用
        /// </summary>
        /// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
        public bool IsEmpty
        {
            // True when there is no text or when Index falls outside the string. For Text "abc",
            // indices 0 to 2 count as non-empty, while 3 or -1 count as empty. Count is not
            // consulted.
            get
            {
                if (string.IsNullOrEmpty(Text)) return true;
                if (Index < 0 || Index >= Text.Length) return true;
                return false;
            }
        }

        /// <summary>
        /// glTextContent
        /// </summary>
        public glTextContent()
        {
            // Starts with empty text, so IsEmpty is true until Text is set. LineHeight starts at
            // 1.0, alignment at LeftMiddle, and Index and Count at 0.
            Text = string.Empty;
            UseControl = false;
            WordWrap = false;
            LineHeight = 1.0f;
            Alignment = glAlignment.LeftMiddle;
            Index = 0;
            Count = 0;
        }
    }
}
