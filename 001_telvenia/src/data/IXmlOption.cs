/*
 * Maps an object's public properties to an option file and back, in either an XML layout or a
 * binary stream. Loading walks the properties, finds each stored text and converts it to the
 * property's type through PutPropItemValueOfString and its Put helpers. Saving goes the other way
 * through GetPropItemValueOfString and the Get helpers, so each Get helper writes the layout its
 * Put counterpart parses. IXmlChilds properties recurse into the object they hold. m_file and
 * m_fileExt remember the last path and format used, which is where Save writes.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Xml;
using System.IO;

using telvenia.io;
using telvenia.util;
using telvenia.security;
using FileStream = telvenia.io.FileStream;

namespace telvenia.data
{
    /// <summary>
    /// Subclasses expose their settings as public properties. Loading runs inside this base
    /// constructor, so a subclass constructor body runs afterwards and any value it assigns
    /// overwrites the loaded one; field initializers and OnInit run before the load.
    /// </summary>
    public class IXmlOption
    {
        /// <summary>
        /// Path of the last file loaded or saved; calls with an empty path return before touching
        /// it.
        /// </summary>
        private string m_file;
        /// <summary>
        /// 0 for the XML layout, 1 for the binary stream; Save picks its writer from this.
        /// </summary>
        private int m_fileExt;

        /// <summary>
        /// Loads nothing: the empty path makes LoadXmlCore return at once, leaving m_file null and
        /// m_fileExt 0. The static helpers rely on this to get a blank worker instance.
        /// </summary>
        protected IXmlOption()
            : this(string.Empty, true)
        {

        }
        /// <summary>
        /// 允许加载 
        /// </summary>
        protected IXmlOption(string _file, bool _useXml)
        {
            // OnInit comes first so the defaults it sets are kept when the file lacks an entry and
            // replaced when the file has one.
            OnInit();
            if (_useXml)
            {
                LoadXml(_file);
                m_fileExt = 0;
            }
            else
            {
                LoadFile(_file);
                m_fileExt = 1;
            }

        }
        /// <summary>
        /// Called from the base constructor before any file is read, so an override runs before the
        /// subclass's own constructor body.
        /// </summary>
        protected virtual void OnInit()
        {

        }

        #region Read Xml file
        protected void LoadXml(string _file)
        {
            LoadXmlCore(_file, this);
        }
        /// <summary>
        /// The path and XML format are recorded even when the file does not exist yet, so a first
        /// run loads nothing and the next Save creates the file at that path.
        /// </summary>
        private void LoadXmlCore(string _file, object _target)
        {
            if (string.IsNullOrEmpty(_file))
            {
                return;
            }
            m_file = _file;
            m_fileExt = 0;
            if (!File.Exists(_file)) { return; }

            // GetProperties on the runtime type includes inherited public properties, so a
            // subclass's settings are found from this base class.
            PropertyInfo[] props = _target.GetType().GetProperties();

            IXmlData xmlDoc = new IXmlData();
            xmlDoc.Load(m_file);
            foreach (var item in props)
            {
                ReadXml(item, _target, xmlDoc);
            }
            xmlDoc.Dispose();
            xmlDoc = null;
        }
        private void ReadXml(PropertyInfo _prop, object _obj, IXmlNode _node)
        {
            // A property flagged to skip ReadFile keeps its current value; for a group this skips
            // all of its children too.
            if (util.Reflection.CheckPropIgnoreAttribute(_prop, IXmlIgnoreAction.ReadFile))
            {
                return;
            }

            // A missing element leaves the property, or the whole child group, at its current
            // value.
            IXmlNode item = _node.Items[_prop.Name];
            if (item == null)
            {
                return;
            }
            // The group is filled in place through the object the property already holds; the
            // property itself is never assigned. It must therefore reference a class instance
            // before loading, since a struct would come back from GetValue as a boxed copy.
            if (util.Reflection.CheckPropAttribEqual(_prop, typeof(IXmlChildsAttribute)))
            {
                object childObj = _prop.GetValue(_obj);

                PropertyInfo[] childProps = _prop.PropertyType.GetProperties();
                foreach (var childProp in childProps)
                {
                    ReadXml(childProp, childObj, item);
                }
            }
            else
            {
                // Without a public setter the stored value is not applied, even when the file has
                // it.
                if (_prop.SetMethod == null || !_prop.SetMethod.IsPublic)
                {
                    return;
                }
                PutPropItemValueOfString(_prop, _obj, item.Text);
            }
        }

        /// <summary>
        /// Converts stored text into the property's type and assigns it. Strings are decoded
        /// according to IXmlEncrypt and assigned even when empty. Other types are matched by exact
        /// type, so a type without a branch, such as a Nullable int?, keeps its value. Each Put
        /// helper swallows its own parse errors, so malformed text also leaves the old value in
        /// place.
        /// </summary>
        private void PutPropItemValueOfString(PropertyInfo _propItem, object _obj, string _value)
        {
            if (_propItem.PropertyType.Equals(typeof(string)))
            {
                //判断是否加密
                IXmlEncryptMode mode = IXmlEncryptMode.NONE;
                CodePage page = CodePage.UNICODE;
                // The mode stays NONE, and the text is assigned as stored, unless the attribute
                // lookup returns a value.
                object[] objAtt = util.Reflection.GetPorpAttribInternal(_propItem, typeof(IXmlEncryptAttribute), "Mode");
                if (objAtt != null && objAtt.Length > 0)
                {
                    mode = (IXmlEncryptMode)objAtt[0];
                }
                objAtt = util.Reflection.GetPorpAttribInternal(_propItem, typeof(IXmlEncryptAttribute), "CodePage");
                if (objAtt != null && objAtt.Length > 0)
                {
                    page = (CodePage)objAtt[0];
                }
                // Decoding undoes GetPropItemValueOfString in reverse order. For RSA and ENCRYPT
                // the outer Base64 layer, always in UNICODE, comes off first. The attribute's
                // CodePage is used only by the BASE64 step or the inner RSA step.
                if (mode == IXmlEncryptMode.BASE64)
                {
                    _value = Base64.DecryptString(_value, page);
                }
                else if (mode == IXmlEncryptMode.RSA)
                {
                    _value = Base64.DecryptString(_value, CodePage.UNICODE);
                    _value = Rsa.DecryptString(_value, page);
                }
                else if (mode == IXmlEncryptMode.ENCRYPT)
                {
                    _value = Base64.DecryptString(_value, CodePage.UNICODE);
                    _value = EncipherV2.DecryptStr(_value);
                }

                _propItem.SetValue(_obj, _value);
            }
            else
            {
                // An empty element never clears a non-string property, whereas a string property
                // is set to the empty text above.
                if (string.IsNullOrEmpty(_value))
                {
                    return;
                }
                // Only text equal to a single defined name is applied, as written by ToString for
                // a plain value; numeric text such as "2" or a flag combination such as "Read,
                // Write" leaves the property unchanged.
                if (_propItem.PropertyType.IsEnum)
                {
                    if (_propItem.PropertyType.IsEnumDefined(_value))
                    {
                        _propItem.SetValue(_obj, Enum.Parse(_propItem.PropertyType, _value));
                    }
                }
                else if (_propItem.PropertyType.Equals(typeof(DateTime)))
                {
                    // The date is parsed with the current culture, while GetDate writes the fixed
                    // yyyy-MM-dd HH:mm:ss pattern. Fractions of a second are not written, so they
                    // do not survive a save and load.
                    PutDate(_propItem, _obj, _value);
                }
                else if (_propItem.PropertyType.Equals(typeof(Byte))) { PutByte(_propItem, _obj, _value); }
                else if (_propItem.PropertyType.Equals(typeof(Boolean))) { PutBoolean(_propItem, _obj, _value); }
                else if (_propItem.PropertyType.Equals(typeof(Byte[]))) { PutBytes(_propItem, _obj, _value); }
                else if (_propItem.PropertyType.Equals(typeof(Int16))) { PutInt16(_propItem, _obj, _value); }
                else if (_propItem.PropertyType.Equals(typeof(UInt16))) { PutUInt16(_propItem, _obj, _value); }
                else if (_propItem.PropertyType.Equals(typeof(Int32))) { PutInt32(_propItem, _obj, _value); }
                else if (_propItem.PropertyType.Equals(typeof(UInt32))) { PutUInt32(_propItem, _obj, _value); }
                else if (_propItem.PropertyType.Equals(typeof(Int64))) { PutInt64(_propItem, _obj, _value); }
                else if (_propItem.PropertyType.Equals(typeof(UInt64))) { PutUInt64(_propItem, _obj, _value); }
                else if (_propItem.PropertyType.Equals(typeof(Single))) { PutSingle(_propItem, _obj, _value); }
                else if (_propItem.PropertyType.Equals(typeof(Double))) { PutDouble(_propItem, _obj, _value); }
                else if (_propItem.PropertyType.Equals(typeof(Decimal))) { PutDecimal(_propItem, _obj, _value); }

                else if (_propItem.PropertyType.Equals(typeof(Point))) { PutPoint(_propItem, _obj, _value); }
                else if (_propItem.PropertyType.Equals(typeof(PointF))) { PutPointF(_propItem, _obj, _value); }

                else if (_propItem.PropertyType.Equals(typeof(Size))) { PutSize(_propItem, _obj, _value); }
                else if (_propItem.PropertyType.Equals(typeof(SizeF))) { PutSizeF(_propItem, _obj, _value); }

                else if (_propItem.PropertyType.Equals(typeof(Rectangle))) { PutRect(_propItem, _obj, _value); }
                else if (_propItem.PropertyType.Equals(typeof(RectangleF))) { PutRectF(_propItem, _obj, _value); }

                else if (_propItem.PropertyType.Equals(typeof(Font))) { PutFont(_propItem, _obj, _value); }
                else if (_propItem.PropertyType.Equals(typeof(Color))) { PutColor(_propItem, _obj, _value); }
                else if (_propItem.PropertyType.Equals(typeof(SolidBrush))) { PutSolidBrush(_propItem, _obj, _value); }
                else if (_propItem.PropertyType.Equals(typeof(Pen))) { PutPen(_propItem, _obj, _value); }

                else if (_propItem.PropertyType.Equals(typeof(IPAddress))) { PutIP(_propItem, _obj, _value); }
                else if (_propItem.PropertyType.Equals(typeof(IPEndPoint))) { PutIPEnd(_propItem, _obj, _value); }

            }

        }

        #region Common type
        private void PutDate(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                _prop.SetValue(_obj, Convert.ToDateTime(_value));
            }
            catch { }
        }
        /// <summary>
        /// Accepts the True/False text that ToString writes for a bool, in any letter case; "1" or
        /// "yes" throws and the value stays as it was.
        /// </summary>
        private void PutBoolean(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                _prop.SetValue(_obj, Convert.ToBoolean(_value));
            }
            catch { }
        }
        private void PutByte(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                _prop.SetValue(_obj, Convert.ToByte(_value));
            }
            catch { }
        }
        /// <summary>
        /// Bits.GetHex reads back the hex text that Bits.GetHexString writes on save.
        /// </summary>
        private void PutBytes(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                _prop.SetValue(_obj, Bits.GetHex(_value));
            }
            catch { }
        }
        /// <summary>
        /// Out-of-range text, such as 70000 for an Int16, makes Convert throw, and the property
        /// keeps its value; the same holds for every integer helper below.
        /// </summary>
        private void PutInt16(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                _prop.SetValue(_obj, Convert.ToInt16(_value));
            }
            catch { }
        }
        private void PutUInt16(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                _prop.SetValue(_obj, Convert.ToUInt16(_value));
            }
            catch { }
        }
        private void PutInt32(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                _prop.SetValue(_obj, Convert.ToInt32(_value));
            }
            catch { }
        }
        private void PutUInt32(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                _prop.SetValue(_obj, Convert.ToUInt32(_value));
            }
            catch { }
        }
        private void PutInt64(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                _prop.SetValue(_obj, Convert.ToInt64(_value));
            }
            catch { }
        }
        private void PutUInt64(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                _prop.SetValue(_obj, Convert.ToUInt64(_value));
            }
            catch { }
        }
        /// <summary>
        /// Single, Double and Decimal go through the current culture both when written by GetValue
        /// and when parsed here. The parts of PointF, SizeF, RectangleF and Pen use
        /// InvariantCulture instead.
        /// </summary>
        private void PutSingle(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                _prop.SetValue(_obj, Convert.ToSingle(_value));
            }
            catch { }
        }
        private void PutDouble(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                _prop.SetValue(_obj, Convert.ToDouble(_value));
            }
            catch { }
        }
        private void PutDecimal(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                _prop.SetValue(_obj, Convert.ToDecimal(_value));
            }
            catch { }
        }
        /// <summary>
        /// GetColor writes "#" plus eight hex digits, alpha first. For opaque red, "#ffff0000" is
        /// parsed in base 16 to the signed value -65536, and Color.FromArgb(-65536) gives red
        /// again.
        /// </summary>
        private void PutColor(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                int colorValue = 0;
                // Without '#' the text is read as a signed decimal ARGB value, e.g. -16777216 for
                // opaque black.
                if (_value.StartsWith("#"))
                {
                    _value = _value.Substring(1);
                    colorValue = Convert.ToInt32(_value, 16);
                }
                else
                {
                    colorValue = Convert.ToInt32(_value);
                }
                _prop.SetValue(_obj, Color.FromArgb(colorValue));
            }
            catch { }
        }
        /// <summary>
        /// Uses the same colour text as PutColor and creates a new SolidBrush on every load.
        /// </summary>
        private void PutSolidBrush(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                int colorValue = 0;
                if (_value.StartsWith("#"))
                {
                    _value = _value.Substring(1);
                    colorValue = Convert.ToInt32(_value, 16);
                }
                else
                {
                    colorValue = Convert.ToInt32(_value);
                }

                _prop.SetValue(_obj, new SolidBrush(Color.FromArgb(colorValue)));
            }
            catch { }
        }
        /// <summary>
        /// Needs exactly two parts, colour then width. For example, "#ff0000ff,2.5" gives a blue
        /// pen 2.5 wide; the width uses InvariantCulture to match GetPen.
        /// </summary>
        private void PutPen(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                string[] values = _value.Split(new char[] { ',' });
                if (values == null || values.Length != 2)
                {
                    return;
                }
                int colorValue = 0;
                if (values[0].StartsWith("#"))
                {
                    values[0] = values[0].Substring(1);
                    colorValue = Convert.ToInt32(values[0], 16);
                }
                else
                {
                    colorValue = Convert.ToInt32(values[0]);
                }
                Color color = Color.FromArgb(colorValue);
                float width = Convert.ToSingle(values[1], CultureInfo.InvariantCulture);
                _prop.SetValue(_obj, new Pen(new SolidBrush(color), width));
            }
            catch { }
        }
        /// <summary>
        /// Reads name, size, style and unit in GetFont's order. "name,9.75,1,3" gives a bold
        /// 9.75-point font, since FontStyle 1 is Bold and GraphicsUnit 3 is Point; parts after the
        /// fourth are ignored.
        /// </summary>
        private void PutFont(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                string[] values = _value.Split(new char[] { ',' });
                if (values == null || values.Length < 4)
                {
                    return;
                }
                string fName = values[0];
                float fSize = Convert.ToSingle(values[1], CultureInfo.InvariantCulture);
                int fStyle = Convert.ToInt32(values[2]);
                int fUnit = Convert.ToInt32(values[3]);
                _prop.SetValue(_obj, new Font(fName, fSize, (FontStyle)fStyle, (GraphicsUnit)fUnit));
            }
            catch { }
        }
        /// <summary>
        /// Needs at least two integer parts. "10,20" works, while "10.5,20" throws and leaves the
        /// point unchanged; PutSize follows the same rule.
        /// </summary>
        private void PutPoint(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                string[] values = _value.Split(new char[] { ',' });
                if (values == null || values.Length < 2)
                {
                    return;
                }
                int x = Convert.ToInt32(values[0]);
                int y = Convert.ToInt32(values[1]);
                _prop.SetValue(_obj, new Point(x, y));
            }
            catch { }
        }
        private void PutPointF(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                string[] values = _value.Split(new char[] { ',' });
                if (values == null || values.Length < 2)
                {
                    return;
                }
                float x = Convert.ToSingle(values[0], CultureInfo.InvariantCulture);
                float y = Convert.ToSingle(values[1], CultureInfo.InvariantCulture);
                _prop.SetValue(_obj, new PointF(x, y));
            }
            catch { }
        }
        private void PutSizeF(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                string[] values = _value.Split(new char[] { ',' });
                if (values == null || values.Length < 2)
                {
                    return;
                }
                float w = Convert.ToSingle(values[0], CultureInfo.InvariantCulture);
                float h = Convert.ToSingle(values[1], CultureInfo.InvariantCulture);
                _prop.SetValue(_obj, new SizeF(w, h));
            }
            catch { }
        }
        private void PutSize(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                string[] values = _value.Split(new char[] { ',' });
                if (values == null || values.Length < 2)
                {
                    return;
                }
                int w = Convert.ToInt32(values[0]);
                int h = Convert.ToInt32(values[1]);
                _prop.SetValue(_obj, new Size(w, h));
            }
            catch { }
        }
        /// <summary>
        /// Parts are x, y, width, height in GetRect's order, so "0,0,640,480" gives a 640 by 480
        /// rectangle at the origin.
        /// </summary>
        private void PutRect(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                string[] values = _value.Split(new char[] { ',' });
                if (values == null || values.Length < 4)
                {
                    return;
                }
                int x = Convert.ToInt32(values[0]);
                int y = Convert.ToInt32(values[1]);
                int w = Convert.ToInt32(values[2]);
                int h = Convert.ToInt32(values[3]);
                _prop.SetValue(_obj, new Rectangle(x, y, w, h));
            }
            catch { }
        }
        private void PutRectF(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                string[] values = _value.Split(new char[] { ',' });
                if (values == null || values.Length < 4)
                {
                    return;
                }
                float x = Convert.ToSingle(values[0], CultureInfo.InvariantCulture);
                float y = Convert.ToSingle(values[1], CultureInfo.InvariantCulture);
                float w = Convert.ToSingle(values[2], CultureInfo.InvariantCulture);
                float h = Convert.ToSingle(values[3], CultureInfo.InvariantCulture);
                _prop.SetValue(_obj, new RectangleF(x, y, w, h));
            }
            catch { }
        }
        /// <summary>
        /// IPAddress.Parse reads the same text that IPAddress.ToString writes in GetIP.
        /// </summary>
        private void PutIP(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                _prop.SetValue(_obj, IPAddress.Parse(_value));
            }
            catch { }
        }
        /// <summary>
        /// The text is split at ':'. The first part is parsed as the address and the second as the
        /// port, so "…:8080" yields port 8080.
        /// </summary>
        private void PutIPEnd(PropertyInfo _prop, object _obj, string _value)
        {
            try
            {
                string[] values = _value.Split(new char[] { ':' });
                if (values == null || values.Length < 2)
                {
                    return;
                }
                IPAddress ip = IPAddress.Parse(values[0]);
                int port = Convert.ToInt32(values[1]);
                _prop.SetValue(_obj, new IPEndPoint(ip, port));
            }
            catch { }
        }
        #endregion

        #endregion


        #region SaveToFile with xml

        /// <summary>
        /// Writes in the format and to the path last recorded by a load or save. Until one of them
        /// has set a path, m_file is null and both writers return without writing.
        /// </summary>
        public void Save()
        {
            if (m_fileExt == 0)
            {
                SaveXmlCore(m_file, this);
            }
            else
            {
                SaveFileCore(m_file, this);
            }
        }
        public void SaveXml(string _file)
        {
            SaveXmlCore(_file, this);
        }
        /// <summary>
        /// Like the loader, this records the path and format first, so later calls to Save repeat
        /// the XML format.
        /// </summary>
        private void SaveXmlCore(string _file, object _target)
        {
            if (_target == null || string.IsNullOrEmpty(_file))
            {
                return;
            }
            m_file = _file;
            m_fileExt = 0;

            PropertyInfo[] props = _target.GetType().GetProperties();

            IXmlData xmlDoc = new IXmlData();
            // Names the root element; loading looks up property elements by name and does not
            // check it.
            xmlDoc.Text = "Option";
            foreach (var item in props)
            {
                WriteXml(item, _target, xmlDoc);
            }
            // The old file is deleted only after every value has been read, so a getter that
            // throws leaves it as it was.
            if (File.Exists(_file))
            {
                File.Delete(_file);
            }
            xmlDoc.SaveToFile(m_file);
            xmlDoc.Dispose();
            xmlDoc = null;
        }
        /// <summary>
        /// Adds one element per property under _node, named after the property. An IXmlChilds
        /// property becomes an element holding one element per property of the object it
        /// references.
        /// </summary>
        private void WriteXml(PropertyInfo _prop, object _obj, IXmlNode _node)
        {
            if (util.Reflection.CheckPropIgnoreAttribute(_prop, IXmlIgnoreAction.WriteFile))
            {
                return;
            }
            if (util.Reflection.CheckPropAttribEqual(_prop, typeof(IXmlChildsAttribute)))
            {
                object childObj = _prop.GetValue(_obj);

                PropertyInfo[] childProps = _prop.PropertyType.GetProperties();
                // The group element is created before its children so they nest under it; its own
                // text stays empty.
                IXmlNode newNode = _node.Items.Add(_prop.Name, "");
                foreach (var childProp in childProps)
                {
                    WriteXml(childProp, childObj, newNode);
                }
            }
            else
            {
                // Only properties with a public getter and a setter of any access are written, so
                // read-only computed properties stay out of the file. ReadXml, however, applies a
                // value only through a public setter.
                if (_prop.GetMethod == null ||
                    !_prop.GetMethod.IsPublic || !_prop.CanWrite || !_prop.CanRead)
                {
                    return;//判断是否属性
                }
                _node.Items.Add(_prop.Name, GetPropItemValueOfString(_prop, _obj));
            }
        }
        /// <summary>
        /// Turns a property value into the text both file formats store; a null reference becomes
        /// the empty string.
        /// </summary>
        private string GetPropItemValueOfString(PropertyInfo _propItem, object _obj)
        {
            // Only the fall-through branch applies IXmlEncryptAttribute. Properties of the
            // drawing, date, IP and byte[] types are always written in plain text.
            string aimValue;
            if (_propItem.PropertyType.Equals(typeof(DateTime))) { aimValue = GetDate(_propItem, _obj); }
            else if (_propItem.PropertyType.Equals(typeof(Point))) { aimValue = GetPoint(_propItem, _obj); }
            else if (_propItem.PropertyType.Equals(typeof(PointF))) { aimValue = GetPointF(_propItem, _obj); }
            else if (_propItem.PropertyType.Equals(typeof(Size))) { aimValue = GetSize(_propItem, _obj); }
            else if (_propItem.PropertyType.Equals(typeof(SizeF))) { aimValue = GetSizeF(_propItem, _obj); }
            else if (_propItem.PropertyType.Equals(typeof(Rectangle))) { aimValue = GetRect(_propItem, _obj); }
            else if (_propItem.PropertyType.Equals(typeof(RectangleF))) { aimValue = GetRectF(_propItem, _obj); }
            else if (_propItem.PropertyType.Equals(typeof(Font))) { aimValue = GetFont(_propItem, _obj); }
            else if (_propItem.PropertyType.Equals(typeof(Color))) { aimValue = GetColor(_propItem, _obj); }
            else if (_propItem.PropertyType.Equals(typeof(Pen))) { aimValue = GetPen(_propItem, _obj); }
            else if (_propItem.PropertyType.Equals(typeof(SolidBrush))) { aimValue = GetSolidBrush(_propItem, _obj); }
            else if (_propItem.PropertyType.Equals(typeof(IPAddress))) { aimValue = GetIP(_propItem, _obj); }
            else if (_propItem.PropertyType.Equals(typeof(IPEndPoint))) { aimValue = GetIPEnd(_propItem, _obj); }
            else if (_propItem.PropertyType.Equals(typeof(Byte[]))) { aimValue = Bits.GetHexString((byte[])_propItem.GetValue(_obj)); }
            else
            {
                // Everything else, including enums, numbers, bools and strings, uses ToString with
                // the current culture, so an enum is written by its name.
                aimValue = GetValue(_propItem, _obj);
                //判断是否加密
                if (util.Reflection.CheckPropAttribEqual(_propItem, typeof(IXmlEncryptAttribute)))
                {
                    IXmlEncryptMode mode = IXmlEncryptMode.NONE;
                    CodePage page = CodePage.UNICODE;
                    object[] objAtt = util.Reflection.GetPorpAttribInternal(_propItem, typeof(IXmlEncryptAttribute), "Mode");
                    if (objAtt != null && objAtt.Length > 0)
                    {
                        mode = (IXmlEncryptMode)objAtt[0];
                    }
                    objAtt = util.Reflection.GetPorpAttribInternal(_propItem, typeof(IXmlEncryptAttribute), "CodePage");
                    if (objAtt != null && objAtt.Length > 0)
                    {
                        page = (CodePage)objAtt[0];
                    }
                    // The encoded text replaces the plain one in both formats. In the binary
                    // format WriteStream then passes it through EncipherV2 once more.
                    if (mode == IXmlEncryptMode.BASE64)
                    {
                        aimValue = Base64.EncryptString(aimValue, page);
                    }
                    else if (mode == IXmlEncryptMode.RSA)
                    {
                        aimValue = Rsa.EncryptString(aimValue, page);
                        aimValue = Base64.EncryptString(aimValue, CodePage.UNICODE);
                    }
                    else if (mode == IXmlEncryptMode.ENCRYPT)
                    {
                        aimValue = EncipherV2.EncryptStr(aimValue);
                        aimValue = Base64.EncryptString(aimValue, CodePage.UNICODE);
                    }
                }
            }

            return aimValue;
        }
        #region Common Type
        /// <summary>
        /// Null becomes "", so a null string property reads back as an empty string rather than
        /// null.
        /// </summary>
        private string GetValue(PropertyInfo _prop, object _obj)
        {
            object val = _prop.GetValue(_obj);
            string valStr = val == null ? null : val.ToString();
            if (valStr == null)
            {
                valStr = "";
            }
            return valStr;
        }
        /// <summary>
        /// Stores seconds precision with a 24-hour clock, so the text carries no AM/PM marker.
        /// </summary>
        private string GetDate(PropertyInfo _prop, object _obj)
        {
            object val = _prop.GetValue(_obj);
            if (val != null)
            {
                DateTime d = (DateTime)val;
                return d.ToString("yyyy-MM-dd HH:mm:ss");
            }
            return "";
        }
        /// <summary>
        /// Writes "x,y" for PutPoint, e.g. Point(10, 20) becomes "10,20".
        /// </summary>
        private string GetPoint(PropertyInfo _prop, object _obj)
        {
            object val = _prop.GetValue(_obj);
            if (val != null)
            {
                Point p = (Point)val;
                return string.Format("{0},{1}", p.X, p.Y);
            }
            return "";
        }
        /// <summary>
        /// InvariantCulture keeps the decimal point a dot, so the ',' between parts stays
        /// unambiguous: PointF(1.5, 2) becomes "1.5,2".
        /// </summary>
        private string GetPointF(PropertyInfo _prop, object _obj)
        {
            object val = _prop.GetValue(_obj);
            if (val != null)
            {
                PointF p = (PointF)val;
                return string.Format(CultureInfo.InvariantCulture, "{0},{1}", p.X, p.Y);
            }
            return "";
        }
        private string GetSize(PropertyInfo _prop, object _obj)
        {
            object val = _prop.GetValue(_obj);
            if (val != null)
            {
                Size size = (Size)val;
                return string.Format("{0},{1}", size.Width, size.Height);
            }
            return "";
        }
        private string GetSizeF(PropertyInfo _prop, object _obj)
        {
            object val = _prop.GetValue(_obj);
            if (val != null)
            {
                SizeF size = (SizeF)val;
                return string.Format(CultureInfo.InvariantCulture, "{0},{1}", size.Width, size.Height);
            }
            return "";
        }
        /// <summary>
        /// Rectangle(0, 0, 640, 480) becomes "0,0,640,480", the order PutRect reads.
        /// </summary>
        private string GetRect(PropertyInfo _prop, object _obj)
        {
            object val = _prop.GetValue(_obj);
            if (val != null)
            {
                Rectangle rect = (Rectangle)val;
                return string.Format("{0},{1},{2},{3}", rect.X, rect.Y, rect.Width, rect.Height);
            }
            return "";
        }
        private string GetRectF(PropertyInfo _prop, object _obj)
        {
            object val = _prop.GetValue(_obj);
            if (val != null)
            {
                RectangleF rect = (RectangleF)val;
                return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", rect.X, rect.Y, rect.Width, rect.Height);
            }
            return "";
        }
        /// <summary>
        /// "x8" pads to eight hex digits with alpha first, so opaque black is written as
        /// "#ff000000".
        /// </summary>
        private string GetColor(PropertyInfo _prop, object _obj)
        {
            object val = _prop.GetValue(_obj);
            if (val != null)
            {
                Color color = (Color)val;
                return "#" + color.ToArgb().ToString("x8");
            }
            return "";
        }
        /// <summary>
        /// Only colour and width are kept, and any other pen setting is lost. "#.##" rounds the
        /// width to two decimals, e.g. 1.256 is written as "1.26".
        /// </summary>
        private string GetPen(PropertyInfo _prop, object _obj)
        {
            object val = _prop.GetValue(_obj);
            if (val != null)
            {
                Pen pen = (Pen)val;
                return "#" + pen.Color.ToArgb().ToString("x8") + "," + pen.Width.ToString("#.##", CultureInfo.InvariantCulture);
            }
            return "";
        }
        /// <summary>
        /// Only the brush colour is stored; PutSolidBrush builds a new brush from it.
        /// </summary>
        private string GetSolidBrush(PropertyInfo _prop, object _obj)
        {
            object val = _prop.GetValue(_obj);
            if (val != null)
            {
                SolidBrush brush = (SolidBrush)val;
                return "#" + brush.Color.ToArgb().ToString("x8");
            }
            return "";
        }
        /// <summary>
        /// The style and unit enums are written as their numbers, which PutFont casts back.
        /// </summary>
        private string GetFont(PropertyInfo _prop, object _obj)
        {
            object val = _prop.GetValue(_obj);
            if (val != null)
            {
                Font font = (Font)val;
                return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", font.Name, font.Size, (int)font.Style, (int)font.Unit);
            }
            return "";
        }
        private string GetIP(PropertyInfo _prop, object _obj)
        {
            object val = _prop.GetValue(_obj);
            if (val != null)
            {
                IPAddress ip = (IPAddress)val;
                return ip.ToString();
            }
            return "";
        }
        /// <summary>
        /// IPEndPoint.ToString gives address:port, which PutIPEnd splits at ':'.
        /// </summary>
        private string GetIPEnd(PropertyInfo _prop, object _obj)
        {
            object val = _prop.GetValue(_obj);
            if (val != null)
            {
                IPEndPoint endPoint = (IPEndPoint)val;
                return endPoint.ToString();
            }
            return "";
        }
        #endregion
        #endregion

        #region SaveToFile with stream


        protected void LoadFile(string _file)
        {
            LoadFileCore(_file, this);
        }
        /// <summary>
        /// Records the path and binary format before opening, so a later Save writes a binary file
        /// there even when this load read nothing.
        /// </summary>
        protected void LoadFileCore(string _file, object _target)
        {
            if (_target == null || string.IsNullOrEmpty(_file))
            {
                return;
            }
            m_file = _file;
            m_fileExt = 1;

            // Reads back what SaveFileCore writes: the version header, then the values from
            // offset 512. A missing file or one of another code leaves the object as it is.
            FileStream fs = new FileStream();
            if (fs.Open(_file, false) && fs.ReadFileVersion(FileCode.OPTIONSTREAM) == 1)
            {
                fs.Position = 512;
                foreach (var item in _target.GetType().GetProperties())
                {
                    ReadStream(item, _target, fs);
                }
            }
            fs.Close();
            fs.Dispose();
            fs = null;
        }
        private void ReadStream(PropertyInfo _prop, object _obj, FileStream _stream)
        {
            // Mirrors WriteStream entry by entry, so a value is read even when it is not set.
            if (util.Reflection.CheckPropIgnoreAttribute(_prop, IXmlIgnoreAction.WriteFile))
            {
                return;
            }
            // A group entry is a child count, then each child's entry with four filler bytes after
            // it. The loop stops at the smaller of the stored count and the number of child
            // properties the type has now.
            if (util.Reflection.CheckPropAttribEqual(_prop, typeof(IXmlChildsAttribute)))
            {
                object childObj = _prop.GetValue(_obj);

                PropertyInfo[] childProps = _prop.PropertyType.GetProperties();
                int count = _stream.ReadInt32();
                for (int i = 0; i < count && i < childProps.Length; i++)
                {
                    ReadStream(childProps[i], childObj, _stream);
                    // Skips the four random bytes that follow each child entry.
                    _stream.Skip(4);
                }
            }
            else
            {
                // The stored string is hex text: Bits.GetHex turns it into bytes for
                // EncipherV2.Decrypt, and the result then goes through the same decoding as an XML
                // value.
                string value = EncipherV2.Decrypt(Bits.GetHex(_stream.ReadString()));
                // The same rules as ReadXml decide whether the value is set.
                if (util.Reflection.CheckPropIgnoreAttribute(_prop, IXmlIgnoreAction.ReadFile) ||
                    _prop.SetMethod == null || !_prop.SetMethod.IsPublic)
                {
                    return;
                }
                PutPropItemValueOfString(_prop, _obj, value);
            }
        }

        /// <summary>
        /// Uses the recorded path; with none recorded, SaveFileCore returns without writing.
        /// </summary>
        public void SaveFile()
        {
            SaveFileCore(m_file, this);
        }
        public void SaveFile(string _file)
        {
            SaveFileCore(_file, this);
        }
        /// <summary>
        /// The old file is deleted before the stream is opened, so the new file is written from
        /// empty.
        /// </summary>
        private void SaveFileCore(string _file, object _target)
        {
            if (_target == null || string.IsNullOrEmpty(_file))
            {
                return;
            }
            m_file = _file;
            m_fileExt = 1;

            if (File.Exists(_file))
            {
                File.Delete(_file);
            }

            PropertyInfo[] props = _target.GetType().GetProperties();
            FileStream fs = new FileStream();
            fs.Open(_file, true);

            // LoadFileCore reads only files carrying exactly this code and version 1.
            fs.WriteFileVersion(FileCode.OPTIONSTREAM, 1);

            // Values start at the fixed offset 512, the same offset LoadFileCore seeks to.
            fs.Position = 512;

            // The binary layout stores no property names, so reading depends on GetProperties
            // returning the same properties in the same order. Adding, removing or reordering
            // properties shifts every later entry.
            foreach (var item in props)
            {
                WriteStream(item, _target, "", fs);
            }

            fs.Close();
            fs.Dispose();
            fs = null;
        }
        /// <summary>
        /// Writes each leaf as one string, in property order. A group writes its child count, then
        /// each child followed by four random bytes, which ReadStream skips.
        /// </summary>
        private void WriteStream(PropertyInfo _prop, object _obj, string _path, FileStream _stream)
        {
            if (util.Reflection.CheckPropIgnoreAttribute(_prop, IXmlIgnoreAction.WriteFile))
            {
                return;
            }
            if (util.Reflection.CheckPropAttribEqual(_prop, typeof(IXmlChildsAttribute)))
            {
                object childObj = _prop.GetValue(_obj);

                PropertyInfo[] childProps = _prop.PropertyType.GetProperties();
                // The count covers every child property, ignored ones too. An ignored child writes
                // no entry but still gets its four bytes, and ReadStream, checking the same flag,
                // skips the same way.
                _stream.Write(childProps.Length);
                foreach (var childProp in childProps)
                {
                    WriteStream(childProp, childObj, _path + _prop.Name + "\\", _stream);
                    _stream.WriteRandom(4);
                }

            }
            else
            {
                string value = GetPropItemValueOfString(_prop, _obj);
                // Every leaf is wrapped by EncipherV2 here, whether or not it has IXmlEncrypt, so
                // encrypted properties are encoded twice.
                value = EncipherV2.EncryptStr(value, 4, 8, true);
                _stream.Write(value);
            }
        }
        #endregion

        #region Static Function
        /// <summary>
        /// 保存XML类型的配置文件
        /// </summary>
        /// <param name="_file"></param>
        /// <param name="_target"></param>
        public static void SaveXmlObj(string _file, object _target)
        {
            // A throwaway instance does the work, and _target, not the helper, is the object whose
            // properties are read and written.
            IXmlOption option = new IXmlOption();
            // The path is recorded only in the helper, which is dropped; _target may be any object
            // and keeps no record, so later saves must pass the path again.
            option.SaveXmlCore(_file, _target);
            option = null;
        }
        /// <summary>
        /// 保存二进制类型的配置文件
        /// </summary>
        public static void SaveBinaryObj(string _file, object _target)
        {
            // Writes _target's public properties in the binary layout, under the same ordering
            // rule as SaveFileCore.
            IXmlOption option = new IXmlOption();
            option.SaveFileCore(_file, _target);
            option = null;
        }
        /// <summary>
        /// 读取XML文件的配置
        /// </summary>
        public static void LoadXmlObj(string _file, object _target)
        {
            // Fills an existing object in place: properties absent from the file keep the values
            // _target already has.
            IXmlOption option = new IXmlOption();
            option.LoadXmlCore(_file, _target);
            option = null;
        }
        /// <summary>
        /// 读取文件的配置
        /// </summary>
        public static void LoadBinaryObj(string _file, object _target)
        {
            // Entries are matched by position, so _target must be of the same type, with the same
            // properties, as the object that was saved.
            IXmlOption option = new IXmlOption();
            option.LoadFileCore(_file, _target);
            option = null;
        }
        #endregion
    }
}
