/*
 * Builds JSON text from key/value fields and from nested row objects, and renders it only when
 * ToJson or ToString is called. Fields are kept in m_items, each as an Item that holds the raw
 * value and its preformatted, escaped text. Rows from DataTables and DataRows become child
 * JsonContent objects in m_groups, written as one array under the key taken from Text, or "array"
 * when Text is empty. Children created by AddData keep a parent link and read every formatting
 * setting from the root, so options set on the root before rendering control the whole output. A
 * DataTable stored as a field is turned into an array of row objects at render time.
 */
using System;
using System.Text;
using System.Data;
using System.Globalization;
using telvenia.collections;

namespace telvenia.data
{
    public class JsonContent : Group
    {
        private bool m_quoteValue;
        private string m_newLineChar;
        private bool m_newLineAfterField;
        private bool m_newLineAfterRow;
        private bool m_ignoreNullValue;
        private bool m_neatlyValue;
        /// <summary>
        /// Fields in first-insertion order; adding a key that is already present updates its entry
        /// in place.
        /// </summary>
        private ItemCollection m_items;
        /// <summary>
        /// Row objects written as the single array; filled by AddData and AddContent.
        /// </summary>
        private GroupCollection m_groups;
        /// <summary>
        /// Null for objects built with the public constructor. It is set for rows made by AddData,
        /// whose setting getters then defer to the parent chain.
        /// </summary>
        private JsonContent m_parent;
        private const string DATE_FORMAT_DATEANDTIME = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Defaults: values are quoted, line breaks are "\n", rows go on separate lines but fields
        /// share one line, keys are not padded, and null values are left out.
        /// </summary>
        public JsonContent()
        {
            m_items = new ItemCollection();
            m_groups = new GroupCollection();
            this.m_quoteValue = true;
            this.m_newLineChar = "\n";
            this.m_newLineAfterField = false;
            this.m_newLineAfterRow = true;
            this.m_neatlyValue = false;
            this.m_ignoreNullValue = true;
            this.m_parent = null;
        }

        /// <summary>
        /// Nesting depth counted through m_parent: 0 for a root and 1 for the rows made by its
        /// AddData calls.
        /// </summary>
        private int Level
        {
            get
            {
                if (m_parent != null) return m_parent.Level + 1;
                return 0;
            }
        }

        private JsonContent(JsonContent _parent)
            : this()
        {
            this.m_parent = _parent;
        }

        /// <summary>
        /// The setter always stores the value locally, but the getter returns the parent's value
        /// whenever there is a parent. Setting this on an AddData row therefore has no visible
        /// effect, and the same holds for every setting below.
        /// </summary>
        public bool AddQuoteForValue
        {
            set { this.m_quoteValue = value; }
            get
            {
                if (m_parent != null) return m_parent.AddQuoteForValue;
                return this.m_quoteValue;
            }
        }

        /// <summary>
        /// Only C# null is skipped; a DBNull cell from a DataTable is not null and is still
        /// written.
        /// </summary>
        public bool IgnoreNullValue
        {
            get
            {
                if (m_parent != null) return m_parent.IgnoreNullValue;
                return this.m_ignoreNullValue;
            }
            set { this.m_ignoreNullValue = value; }
        }

        public bool NewLineAfterRow
        {
            get
            {
                if (m_parent != null) return m_parent.NewLineAfterRow;
                return this.m_newLineAfterRow;
            }
            set { this.m_newLineAfterRow = value; }
        }

        public bool NewLineAfterField
        {
            get
            {
                if (m_parent != null) return m_parent.NewLineAfterField;
                return this.m_newLineAfterField;
            }
            set { this.m_newLineAfterField = value; }
        }

        public string NewLineChar
        {
            get
            {
                if (m_parent != null) return m_parent.NewLineChar;
                return this.m_newLineChar;
            }
            set { this.m_newLineChar = value; }
        }

        /// <summary>
        /// NeatlyValue
        /// </summary>
        public bool NeatlyValue
        {
            get
            {
                if (m_parent != null) return m_parent.NeatlyValue;
                return this.m_neatlyValue;
            }
            set { this.m_neatlyValue = value; }
        }

        /// <summary>
        /// Any DateTime value has its text replaced here by the fixed "yyyy-MM-dd HH:mm:ss" form,
        /// whatever text the caller passed; this is why AddItem(key, DateTime) passes an empty
        /// string. A key already present (exact, case-sensitive match) has its value and text
        /// overwritten at its original position. Otherwise a new Item is appended.
        /// </summary>
        private void AddItemCore(string _key, string _text, object _value)
        {
            if (_value != null && _value is System.DateTime)
            {
                _text = ((System.DateTime)_value).ToString(DATE_FORMAT_DATEANDTIME);
            }
            Item item = m_items.Find(p => p.Key == _key);
            if (item != null)
            {
                item.Value = _value;
                item.Text = _text;
            }
            else
            {
                item = new Item();
                item.Key = _key;
                item.Value = _value;
                item.Text = _text;
                m_items.Add(item);
            }
        }

        /// <summary>
        /// Null becomes empty text; the null value itself is kept so IgnoreNullValue and the "null"
        /// literal still see it. Numbers are written with a point whatever the culture (dates keep the
        /// culture's form), and bools as the JSON literals true and false.
        /// </summary>
        public void AddObject(string _key, object _value)
        {
            // For a DBNull cell, Convert.ToString gives "", so the field renders as "" when values
            // are quoted and as null otherwise. A true value becomes "True", which is then
            // lower-cased to "true".
            string text = _value != null ? (_value is DateTime ? _value.ToString() : Convert.ToString(_value, CultureInfo.InvariantCulture)) : null;
            if (text == null) text = "";
            if (_value is bool) text = text.ToLowerInvariant();
            text = EscapeText(text);
            AddItemCore(_key, text, _value);
        }

        /// <summary>
        /// JSON string escaping (RFC 8259): quote, backslash and every control character.
        /// </summary>
        private static string EscapeText(string _text)
        {
            StringBuilder sb = new StringBuilder(_text.Length);
            foreach (char c in _text)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u" + ((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        public void AddItem(string _key, string _value)
        {
            AddItem(_key, _value, false);
        }

        /// <summary>
        /// Without Base64 the text is escaped for JSON: quotes, backslashes and control characters.
        /// </summary>
        public void AddItem(string _key, string _value, bool _convertToBase64)
        {
            // Base64 output is not escaped, because its alphabet contains no quote, backslash or
            // control character. The stored value is the string itself, so GetJsonValue always
            // quotes it, whatever AddQuoteForValue says.
            if (_convertToBase64)
            {
                _value = telvenia.security.Base64.EncryptString(_value);
            }
            else
            {
                _value = EscapeText(_value);
            }
            AddItemCore(_key, _value, _value);
        }

        public void AddItem(string _key, bool _value)
        {
            // Stores the lower-case literals, which are quoted as "true" or "false" unless
            // AddQuoteForValue is off.
            AddItemCore(_key, _value ? "true" : "false", _value);
        }

        public void AddItem(string _key, int _value)
        {
            AddItemCore(_key, _value.ToString(), _value);
        }

        /// <summary>
        /// Up to six decimals, trailing zeros dropped: 2.50 becomes "2.5", 1.0 becomes "1". The
        /// decimal mark is a point whatever the culture.
        /// </summary>
        public void AddItem(string _key, double _value)
        {
            AddItemCore(_key, _value.ToString("0.######", CultureInfo.InvariantCulture), _value);
        }

        public void AddItem(string _key, float _value)
        {
            AddItemCore(_key, _value.ToString("0.######", CultureInfo.InvariantCulture), _value);
        }

        public void AddItem(string _key, long _value)
        {
            AddItemCore(_key, _value.ToString(), _value);
        }

        public void AddItem(string _key, DateTime _value)
        {
            // The empty text is replaced by the fixed date format in AddItemCore.
            AddItemCore(_key, "", _value);
        }

        /// <summary>
        /// Copies each column of the row as a field of this object, not as an array row. A null
        /// row, or a row without a table, adds nothing.
        /// </summary>
        public void AddItem(DataRow _row)
        {
            AddDataRowCore(_row, this);
        }

        private void AddDataRowCore(DataRow _row, JsonContent _content)
        {
            if (_row == null || _row.Table == null) return;
            for (int i = 0; i < _row.Table.Columns.Count; i++)
            {
                _content.AddObject(_row.Table.Columns[i].ColumnName, _row[i]);
            }
        }

        /// <summary>
        /// The added object keeps its own parent link. One made with the public constructor
        /// therefore renders with its own settings rather than this object's.
        /// </summary>
        public void AddContent(JsonContent _content)
        {
            this.m_groups.Add(_content);
        }

        public void AddItem(string _key, DataTable _data)
        {
            // The table is kept by reference and rendered only when JSON is produced, so rows
            // changed before ToJson appear in the output.
            AddItemCore(_key, "", _data);
        }

        public void AddData(System.Data.DataTable _data)
        {
            // Each row becomes a child JsonContent linked to this object, so it takes this
            // object's settings at render time. Its columns become fields through AddObject.
            if (_data == null || _data.Rows.Count == 0) return;
            for (int i = 0; i < _data.Rows.Count; i++)
            {
                JsonContent content = new JsonContent(this);
                for (int k = 0; k < _data.Columns.Count; k++)
                {
                    content.AddObject(_data.Columns[k].ColumnName, _data.Rows[i][k]);
                }
                this.m_groups.Add(content);
            }
        }
        /// <summary>
        /// A _count of zero or less takes every row from _index on; otherwise at most _count rows
        /// are taken. With 10 rows, _index 7 and _count 5, num is 10 - 7 = 3, so rows 7, 8 and 9
        /// are added. An _index outside 0..Rows.Count-1 adds nothing.
        /// </summary>
        public void AddData(System.Data.DataTable _data, int _index, int _count)
        {
            if (_data == null || _data.Rows.Count == 0) return;
            if ((_index < 0) || (_index >= _data.Rows.Count)) return;
            int num = _data.Rows.Count - _index;
            if ((_count > 0) && (num > _count))
            {
                num = _count;
            }
            for (int i = 0; i < num; i++)
            {
                JsonContent content = new JsonContent(this);
                for (int k = 0; k < _data.Columns.Count; k++)
                {
                    content.AddObject(_data.Columns[k].ColumnName, _data.Rows[_index + i][k]);
                }
                this.m_groups.Add(content);
            }
        }

        /// <summary>
        /// Every row is read with the column list of the first row's table, so the array is
        /// expected to hold rows of one table.
        /// </summary>
        public void AddData(DataRow[] _rows)
        {
            if (_rows == null || _rows.Length == 0) return;
            DataTable _data = _rows[0].Table;
            foreach (DataRow _row in _rows)
            {
                JsonContent content = new JsonContent(this);
                for (int k = 0; k < _data.Columns.Count; k++)
                {
                    content.AddObject(_data.Columns[k].ColumnName, _row[k]);
                }
                this.m_groups.Add(content);
            }
        }

        /// <summary>
        /// Adds the single row as one array element, unlike AddItem(DataRow), which merges the
        /// row's columns into this object.
        /// </summary>
        public void AddData(DataRow _row)
        {
            if (_row == null || _row.Table == null) return;
            JsonContent content = new JsonContent(this);
            AddDataRowCore(_row, content);
            this.m_groups.Add(content);
        }

        /// <summary>
        /// ToString and ToJson both render afresh on each call, so changes made between calls show
        /// up.
        /// </summary>
        public override string ToString()
        {
            return GetJson();
        }

        /// <summary>
        /// JSON
        /// </summary>
        /// <returns></returns>
        public string ToJson()
        {
            return GetJson();
        }

        /// <summary>
        /// Writes "{", then the fields, then the array key and the array if there are rows, then
        /// "}". A line break and one space open the body when fields go on separate lines or when
        /// rows exist, and a line break precedes the closing brace in the same cases.
        /// </summary>
        protected string GetJson()
        {
            int _indentCount = 1;
            string _indentChar = " ";
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            if (this.NewLineAfterField || m_groups.Count > 0)
            {
                sb.Append(this.NewLineChar);
                sb.Append(_indentChar);
            }
            string fieldJson = GetFieldJson();
            if (!string.IsNullOrEmpty(fieldJson))
            {
                if (this.NewLineAfterField)
                {
                    fieldJson = this.GetIndentStr(fieldJson, 1);
                }
                sb.Append(fieldJson);
            }
            if (m_groups.Count > 0)
            {
                if (!string.IsNullOrEmpty(fieldJson))
                {
                    sb.Append(",");
                    if (!NewLineAfterField && !NewLineAfterRow)
                    {
                        sb.Append(" ");
                    }
                }
                if (this.NewLineAfterField || this.NewLineAfterRow)
                {
                    sb.Append(this.NewLineChar);
                }
                // Text supplies the array key, so set Text on this object to name the array.
                string _childKey = this.Text;
                //父节点没有标识时，给子节点拟一个标识
                if (string.IsNullOrEmpty(_childKey)) _childKey = "array";
                sb.Append(GetKeyStr(_childKey, 0) + ":");
                // Computes the indent for the array contents: 1 for the body indent, plus the
                // key's byte count, plus 2 for its quotes. For the key "array" that is 1 + 5 + 2 =
                // 8, so GetArrayJson indents the items by 9 and puts the closing bracket after 8
                // spaces.
                _indentCount += util.StringHelper.GB2312.GetByteCount(_childKey) + 2;
                sb.Append(GetArrayJson(_indentCount));
            }
            if (this.NewLineAfterField || m_groups.Count > 0)
            {
                sb.Append(this.NewLineChar);
            }
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// Returns "" when there are no items. In per-field mode the separator is "," followed by a
        /// line break and a space; otherwise it is ", ". Keys are padded only when
        /// NewLineAfterField and NeatlyValue are both on. _itemIndex counts written fields, not
        /// items, so a skipped null never leaves a leading separator.
        /// </summary>
        private string GetFieldJson()
        {
            if (this.m_items.Count == 0) return "";
            string _indentChar = " ";
            StringBuilder sb = new StringBuilder();
            int _itemIndex;
            int _len = 0;
            string _itemSeparator = ",";
            if (this.NewLineAfterField)
            {
                if (this.NeatlyValue)
                {
                    _len = GetMaximumKeywordLen();
                }
            }
            else
            {
                _itemSeparator = ", ";
            }
            _itemIndex = 0;
            for (int i = 0; i < this.m_items.Count; i++)
            {
                if (this.m_items[i].Value == null && this.IgnoreNullValue) continue;
                if (_itemIndex > 0)
                {
                    sb.Append(_itemSeparator);
                    if (NewLineAfterField)
                    {
                        sb.Append(this.NewLineChar);
                        sb.Append(_indentChar);
                    }
                }
                sb.Append(GetKeyStr(this.m_items[i].Key, _len) + ": " + GetJsonValue(this.m_items[i]));
                _itemIndex++;
            }
            return sb.ToString();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="_indent">相对缩进量</param>
        /// <returns></returns>
        private string GetArrayJson(int _indent)
        {
            // In either newline mode the items start on a new line with every line indented
            // _indent + 1, and the closing bracket sits on its own line after _indent spaces.
            // Otherwise the whole array stays on one line between the brackets.
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            string _json = GetArrayItemsJson();
            if (this.NewLineAfterField || this.NewLineAfterRow)
            {
                sb.Append(this.NewLineChar);
                _json = GetIndentStr(_json, _indent + 1);
            }
            sb.Append(_json);
            if (this.NewLineAfterField || this.NewLineAfterRow)
            {
                sb.Append(this.NewLineChar);
                sb.Append(new string(' ', _indent));
            }
            sb.Append("]");
            return sb.ToString();
        }

        /// <summary>
        /// Each row renders itself through ToJson, reading its settings through its parent link.
        /// Between rows, the separator is followed by a line break and a space in every mode. In
        /// the newline modes each row is also indented by 1 through GetIndentStr.
        /// </summary>
        private string GetArrayItemsJson()
        {
            string _separator = ",";
            string _indentChar = " ";
            StringBuilder sb = new StringBuilder();
            if (!NewLineAfterField && !NewLineAfterRow)
            {
                _separator = ", ";
            }
            int _itemIndex = 0;
            for (int i = 0; i < this.m_groups.Count; i++)
            {
                string _json = ((JsonContent)this.m_groups[i]).ToJson();
                if (_itemIndex > 0)
                {
                    sb.Append(_separator);
                    sb.Append(this.NewLineChar + _indentChar);
                }
                if (NewLineAfterField || NewLineAfterRow)
                {
                    _json = this.GetIndentStr(_json, 1);
                }
                sb.Append(_json);
                _itemIndex++;
            }
            return sb.ToString();
        }

        /// <summary>
        /// 返回一个字符串，所有行向右缩进
        /// </summary>
        /// <param name="_str"></param>
        /// <param name="_indentCharCount">缩进字符数</param>
        /// <returns></returns>
        private string GetIndentStr(string _str, int _indentCharCount)
        {
            // Splits on NewLineChar only, not on every kind of line break, and prefixes each
            // piece, so "a\nb" with 2 gives "  a\n  b".
            if (string.IsNullOrEmpty(_str)) return "";
            string _indentChars = new string(' ', _indentCharCount);
            string[] _lines;
            StringBuilder sb = new StringBuilder();
            _lines = _str.Split(new string[] { this.NewLineChar }, StringSplitOptions.None);
            int _index = 0;
            foreach (string _line in _lines)
            {
                if (_index > 0)
                {
                    sb.Append(this.NewLineChar);
                }
                sb.Append(_indentChars + _line);
                _index++;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the longest key in bytes plus 2 for the quotes; for keys "id" and "name" that is
        /// 4 + 2 = 6. Items that will be skipped as null still count.
        /// </summary>
        private int GetMaximumKeywordLen()
        {
            int _maxLen = 0;
            int _len = 0;
            for (int i = 0; i < this.m_items.Count; i++)
            {
                // Measures length as the byte count from util.StringHelper.GB2312, so a character
                // encoded in two bytes counts as two columns.
                _len = util.StringHelper.GB2312.GetByteCount(this.m_items[i].Key);
                if (_len > _maxLen)
                {
                    _maxLen = _len;
                }
            }
            _maxLen = _maxLen + 2;
            return _maxLen;
        }

        /// <summary>
        /// Pads on the right up to _len by byte count; for example, "\"id\"" (4 bytes) padded to 6
        /// gets two spaces. A value that is already as long or longer is returned unchanged.
        /// </summary>
        private string GetPaddedStr(string _value, int _len)
        {
            if (_len <= 0) return _value;
            int _raLen = util.StringHelper.GB2312.GetByteCount(_value);
            _raLen = _len - _raLen;
            if (_raLen > 0)
            {
                _value = _value + (new string(' ', _raLen));
            }
            return _value;
        }
        /// <summary>
        /// A _len of 0 passes through GetPaddedStr with no padding; negative values skip padding too.
        /// </summary>
        private string GetKeyStr(string _value, int _len)
        {
            // Keys are escaped the same way as values, and a null key is written as an empty key
            // "".
            _value = EscapeText(_value ?? "");
            if (_len < 0)
            {
                return string.Format("\"{0}\"", _value);
            }
            return GetPaddedStr(string.Format("\"{0}\"", _value), _len);
        }

        /// <summary>
        /// Order matters: null is checked first and DataTable second, so a table is never quoted.
        /// Strings and dates are quoted even with AddQuoteForValue off. Their texts were escaped or
        /// formatted when added, so nothing is escaped again here.
        /// </summary>
        private string GetJsonValue(Item _item)
        {
            if (_item.Value == null)
            {
                return "null";
            }
            if (_item.Value is System.Data.DataTable)
            {
                return GetJsonText((_item.Value as System.Data.DataTable));
            }
            if (this.AddQuoteForValue || _item.Value is string || _item.Value is DateTime)
            {
                return string.Format("\"{0}\"", _item.Text);
            }
            else
            {
                // A DBNull cell has empty text, which unquoted would leave the key without a value.
                return _item.Value is DBNull ? "null" : _item.Text;
            }
        }

        /// <summary>
        /// Each row is rendered by a fresh root JsonContent that copies four of this object's
        /// settings. AddQuoteForValue and IgnoreNullValue are not copied and keep their defaults of
        /// true, so table cells are rendered quoted.
        /// </summary>
        private string GetJsonText(System.Data.DataTable _data)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            JsonContent rowContent;
            for (int i = 0; i < _data.Rows.Count; i++)
            {
                rowContent = new JsonContent();
                rowContent.NewLineAfterField = this.NewLineAfterField;
                rowContent.NewLineChar = this.NewLineChar;
                rowContent.NewLineAfterRow = this.NewLineAfterRow;
                rowContent.NeatlyValue = this.NeatlyValue;
                rowContent.AddItem(_data.Rows[i]);
                // Rows are joined by ",", followed by a line break only when NewLineAfterRow is
                // on.
                if (i > 0)
                {
                    sb.Append(",");
                    if (this.NewLineAfterRow)
                    {
                        sb.Append(this.NewLineChar);
                    }
                }
                sb.Append(rowContent.ToJson());
                // The row renderer is disposed once its text has been appended to sb.
                rowContent.Dispose();
                rowContent = null;
            }
            sb.Append("]");
            return sb.ToString();
        }

    }
}
