/*
 * Keeps a string-keyed set of values of any type, plus a row container and a read-only key fixed
 * when the object is built. The indexer setter adds or replaces entries, and the typed getters
 * read them back by casting. A key that is not present gives a default value instead of an
 * exception. After Dispose both containers are set to null, so every later member call throws
 * NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace telvenia.collections
{
    /// <summary>数据集合</summary>
    public class Data
    { 
        /// <summary>键</summary>
        private String m_key = null;
        /// <summary>列表</summary>
        private Dictionary<string, Object> m_items = null;
        /// <summary>节点</summary>
        private NodeDataRow m_nodes = null;

        #region 构造方法
        /// <summary>实例化一个新的对象</summary>
        public Data()
            : this(String.Empty)
        {
            // The chained constructor has already set the key to String.Empty and created both
            // containers before this body runs.
            m_items = new Dictionary<string, Object>();
        }
        /// <summary>实例化一个新的对象</summary>
        public Data(String _key)
        {
            this.m_key = _key;
            this.m_nodes = new NodeDataRow();
            this.m_items = new Dictionary<string, Object>();
        }
        /// <summary>释放对象所占用的所有资源</summary>
        public void Dispose()
        {
            // The row container is disposed before its reference is dropped; afterwards Rows
            // returns null.
            m_nodes.Dispose();
            m_nodes = null;
            m_items.Clear();
            m_items = null;
        }
        /// <summary>
        /// Unlike Dispose, Clear empties both containers but keeps them, so the object stays usable
        /// and Key is unchanged.
        /// </summary>
        public void Clear()
        {
            m_nodes.Clear();
            m_items.Clear();
        }
        #endregion




        /// <summary>数据行集合</summary>
        public NodeDataRow Rows
        {
            // Returns the same container instance that Clear and Dispose act on, not a copy.
            get { return m_nodes; }
        }
        /// <summary>获取或设置指定名称的值</summary>
        public Object this[String _key]
        {
            get
            {
                // A missing key and a key stored with null both read as null here; use Contains to
                // tell them apart. A null key makes Dictionary throw ArgumentNullException.
                if (m_items.ContainsKey(_key))
                {
                    return m_items[_key];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Adds the key or overwrites its value, so each key appears at most once;
                // assigning null stores a real entry.
                if (m_items.ContainsKey(_key))
                {
                    m_items[_key] = value;
                }
                else
                {
                    m_items.Add(_key, value);
                }
            }
        }
        /// <summary>键</summary>
        public String Key
        {
            // Set only by the constructor; the parameterless constructor gives String.Empty.
            get { return m_key; }
        }

        /// <summary>获取指定名称的布尔型值</summary>
        public Boolean GetBoolean(String _key)
        {
            // Each typed getter unboxes with a direct cast, so the stored type must match exactly.
            // For example, an Int32 5 read through GetInt64 throws InvalidCastException, and a
            // stored null throws NullReferenceException. Only a missing key gives the default.
            if (m_items.ContainsKey(_key))
            {
                return (Boolean)m_items[_key];
            }
            else
            {
                return false;
            }
        }
        /// <summary>获取指定名称的字节型值</summary>
        public Byte GetByte(String _key)
        {
            if (m_items.ContainsKey(_key))
            {
                return (Byte)m_items[_key];
            }
            else
            {
                // A missing key returns 0, the same as a stored 0, so the two cases cannot be told
                // apart from the result.
                return 0;
            }
        }
        /// <summary>获取指定名称的16位有符号整数型值</summary>
        public Int16 GetInt16(String _key)
        {
            if (m_items.ContainsKey(_key))
            {
                return (Int16)m_items[_key];
            }
            else
            {
                return 0;
            }
        }
        /// <summary>获取指定名称的16位无符号整数型值</summary>
        public UInt16 GetUInt16(String _key)
        {
            if (m_items.ContainsKey(_key))
            {
                return (UInt16)m_items[_key];
            }
            else
            {
                return 0;
            }
        }
        /// <summary>获取指定名称的32位有符号整数型值</summary>
        public Int32 GetInt32(String _key)
        {
            if (m_items.ContainsKey(_key))
            {
                return (Int32)m_items[_key];
            }
            else
            {
                return 0;
            }
        }
        /// <summary>获取指定名称的32位无符号整数型值</summary>
        public UInt32 GetUInt32(String _key)
        {
            if (m_items.ContainsKey(_key))
            {
                return (UInt32)m_items[_key];
            }
            else
            {
                return 0;
            }
        }
        /// <summary>获取指定名称的64位有符号整数型值</summary>
        public Int64 GetInt64(String _key)
        {
            if (m_items.ContainsKey(_key))
            {
                return (Int64)m_items[_key];
            }
            else
            {
                return 0;
            }
        }
        /// <summary>获取指定名称的64位无符号整数型值</summary>
        public UInt64 GetUInt64(String _key)
        {
            if (m_items.ContainsKey(_key))
            {
                return (UInt64)m_items[_key];
            }
            else
            {
                return 0;
            }
        }
        /// <summary>获取指定名称的单精度浮点数型值</summary>
        public Single GetSingle(String _key)
        {
            if (m_items.ContainsKey(_key))
            {
                return (Single)m_items[_key];
            }
            else
            {
                return 0;
            }
        }
        /// <summary>获取指定名称的双精度浮点数型值</summary>
        public Double GetDouble(String _key)
        {
            if (m_items.ContainsKey(_key))
            {
                return (Double)m_items[_key];
            }
            else
            {
                return 0;
            }
        }
        /// <summary>获取指定名称的数字值</summary>
        public Decimal GetDecimal(String _key)
        {
            if (m_items.ContainsKey(_key))
            {
                return (Decimal)m_items[_key];
            }
            else
            {
                return 0;
            }
        }
        /// <summary>获取指定名称的日期型值</summary>
        public DateTime GetDateTime(String _key)
        {
            if (m_items.ContainsKey(_key))
            {
                return (DateTime)m_items[_key];
            }
            else
            {
                // The parameterless DateTime constructor gives a value equal to DateTime.MinValue.
                return new DateTime();
            }
        }
        /// <summary>获取指定名称的字符型值</summary>
        public Char GetChar(String _key)
        {
            if (m_items.ContainsKey(_key))
            {
                return (Char)m_items[_key];
            }
            else
            {
                // A missing key returns the null character.
                return '\x00';
            }
        }
        /// <summary>获取指定名称的字符串</summary>
        public String GetString(String _key)
        {
            if (m_items.ContainsKey(_key))
            {
                // A stored null comes back as null, but a stored value of any other type throws
                // InvalidCastException.
                return (String)m_items[_key];
            }
            else
            {
                return null;
            }
        }
        /// <summary>获取指定名称的参数值</summary>
        public Object GetValue(String _key, Object _default)
        {
            if (m_items.ContainsKey(_key))
            {
                // A stored null is returned as null; the default is used only when the key is
                // absent.
                return m_items[_key];
            }
            else
            {
                return _default;
            }
        }
        /// <summary>指示是否存在</summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool Contains(string _key)
        {
            return m_items.ContainsKey(_key);
        }
        /// <summary>指示是否为空</summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool IsNull(string _key)
        {
            // A missing key counts as null, the same as a key stored with null.
            if (m_items.ContainsKey(_key))
            {
                return m_items[_key] == null;
            }
            else
            {
                return true;
            }
        }
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool IsNullOrEmpty(string _key)
        {
            // The cast to String throws InvalidCastException if the stored value is not a string;
            // a missing key, null and "" all give true.
            if (m_items.ContainsKey(_key))
            {
                return String.IsNullOrEmpty((String)m_items[_key]);
            }
            else
            {
                return true;
            }
        }
        /// <summary>指示是和K-V值是否相同</summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool IsEquals(String _key, Object _value)
        {
            if (m_items.ContainsKey(_key))
            {
                // Object.Equals returns true when both values are null and otherwise calls the
                // stored value's Equals. A boxed Int32 5 compared with Int64 5 gives false because
                // the types differ. A missing key gives false even when _value is null.
                return Object.Equals(m_items[_key], _value);
            }
            else
            {
                return false;
            }
        }
    }
}
