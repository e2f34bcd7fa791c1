/*
 * Wraps one or more ADO.NET DataTables behind a forward cursor. Added tables are kept in m_tabs,
 * one of them is the current table m_data, and m_rowIndex marks the current row, starting at -1
 * before any read. Every change of current table goes through SelectCore, which resets the cursor
 * and rebuilds the cached column-name list m_fields. Callers advance with Read, then fetch cells
 * through GetValue and the typed Get methods, which turn missing or DBNull cells into fixed
 * defaults. ReadTo, Read<T> and ReadAll<T> map rows onto objects by reflection, using
 * util.Reflection helpers to match properties with columns and the typed getters to convert
 * values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data;

#pragma warning disable 1591

namespace telvenia.data
{
	/// <summary>
	/// 数据读取器
	/// </summary>
	public class DataReader : IDisposable
	{
		#region 构造函数

		/// <summary>
		/// 实例化对象
		/// </summary>
		public DataReader()
		{
			// Tables keeps only a back-reference to this reader and forwards its calls here, so it
			// can be built before the lists below exist.
			m_dataTables = new Tables(this);
			m_fields = new List<string>();
			// -1 means no row is current yet, so IsEnd is true until the first Read() moves the
			// cursor to row 0.
			m_rowIndex = -1;
            m_tabs = new List<System.Data.DataTable>();
			m_data = null;
			m_rowIndex = -1;
		}

		/// <summary>
		/// 实例化对象，并绑定数据
		/// </summary>
		/// <param name="_dataset">数据集</param>
		public DataReader(DataSet _dataset)
		{
			m_dataTables = new Tables(this);
			m_fields = new List<string>();
			m_rowIndex = -1;
            m_tabs = new List<System.Data.DataTable>();
			m_data = null;
			m_rowIndex = -1;
            m_tabs = new List<System.Data.DataTable>();
			// Every table of the set is appended and the first one becomes current; a null set
			// leaves the reader with no tables.
			AddTable(_dataset);
		}

		/// <summary>
		/// 实例化对象，并绑定数据
		/// </summary>
		/// <param name="_datatable">数据表</param>
		public DataReader(DataTable _datatable)
		{
			m_dataTables = new Tables(this);
			m_fields = new List<string>();
			m_rowIndex = -1;
            m_tabs = new List<System.Data.DataTable>();
			// A null table leaves the reader with no tables and no current table, so reads return
			// false and getters return defaults.
			if (_datatable != null)
			{
                // The table is stored directly rather than through AddTable, and ReadTableInfo
                // then fills m_fields and resets the cursor.
                m_tabs.Add(_datatable);
				m_data = _datatable;
				ReadTableInfo();
			}
		}		

		#endregion

		#region 释放资源

		/// <summary>
		/// 释放资源
		/// </summary>
		public void Dispose()
		{
			// Disposes every held table as well; Dispose(false) only detaches from them, which is
			// what DataTable2 uses for its temporary readers.
			Dispose(true);
		}

		/// <summary>
		/// 释放资源
		/// </summary>
		/// <param name="_dispose">释放表是否释放数据</param>
		public void Dispose(bool _dispose)
		{
			RemoveAll(_dispose);
		}

		#endregion

		#region 读取数据表信息

		/// <summary>
		/// 读取数据表信息
		/// </summary>
		private void ReadTableInfo()
		{
			// Runs whenever the current table changes, so m_fields lists m_data's column names in
			// column order and its indexes can serve as column indexes in IsDbNull(string) and
			// ReadValues(string). Columns added to the table later are not picked up until it is
			// selected again.
			m_fields.Clear();
			m_rowIndex = -1;
			if (m_data == null)
				return;
			for (int i = 0; i < m_data.Columns.Count; i++)
			{
				m_fields.Add(m_data.Columns[i].ColumnName);
			}
		}

		/// <summary>
		/// 判断是否存在字段
		/// </summary>
		/// <param name="_fieldName"></param>
		/// <returns></returns>
		public bool ContainsField(string _fieldName)
		{
			// Returns false both for an unknown column and when no table is current.
			if (m_data == null || string.IsNullOrEmpty(_fieldName))
				return false;
			return m_data.Columns.Contains(_fieldName);
		}

		/// <summary>
		/// 检查字段
		/// </summary>
		/// <param name="_fieldNames"></param>
		/// <returns></returns>
		public string CheckFieldName(string[] _fieldNames)
		{
			// Returns the first candidate, in array order, that is a column of the current table,
			// or null when none matches. ReadCore uses it to pick the column that feeds a
			// property: candidates {"Name", "Title"} against columns Title and Id give "Title".
			if (m_data == null || _fieldNames == null || _fieldNames.Length == 0)
				return null;
            foreach (var item in _fieldNames)
            {
                if (m_data.Columns.Contains(item))
                    return item;
            }
            return null;
		}

		/// <summary>
		/// 检查字段类型是不是属于某个类型集合
		/// </summary>
		/// <param name="_fieldName">字段名</param>
		/// <param name="_types">类型集合</param>
		/// <returns>不是则返回false，否则返回true</returns>
		public bool CheckFieldType(string _fieldName, params Type[] _types)
		{
			if (m_data == null || string.IsNullOrEmpty(_fieldName))
				return false;
            if (!m_data.Columns.Contains(_fieldName))
                return false;
            // The column's DataType must equal one of the listed types exactly, so no widening
            // applies: a long column checked against int, short and byte gives false, and an empty
            // type list also gives false.
            DataColumn dc = m_data.Columns[_fieldName];
            foreach (var item in _types)
            {
                if (dc.DataType.Equals(item))
                    return true;
            }
			return false;
		}

		#endregion

	
		#region 获取数据表

		/// <summary>
		/// 数据源的数据表
		/// </summary>
		public Tables DataTables
		{
			get
			{
				return m_dataTables;
			}
		}

		/// <summary>
		/// 数据表的数量
		/// </summary>
		public int TableCount
		{
			get { return m_tabs.Count; }
		}

        internal DataTable GetDataTableInternal(int _index)
        {
            // An out-of-range index yields null rather than throwing, and the Tables indexer
            // passes that null on.
            if (_index >= 0 && _index < m_tabs.Count)
                return m_tabs[_index];
            return null;
        }

		#endregion

		#region 添加和移除表

		/// <summary>
		/// 移除全部表
		/// </summary>
		public void RemoveAll()
		{
			RemoveAll(true);
		}

		/// <summary>
		/// 移除全部表
		/// </summary>
		/// <param name="_dispose">移除表时同时移除表中的数据</param>
		public void RemoveAll(bool _dispose)
		{
			// Clearing m_data makes IsEnd true and Read return false until a table is added again;
			// m_rowIndex is not reset here, but the next SelectCore resets it.
			m_data = null;
			// With _dispose true each held table is disposed, including tables that came from a
			// DataSet the caller still holds.
			if (_dispose)
			{
				for (int i = 0; i < m_tabs.Count; i++)
				{
					m_tabs[i].Dispose();
				}
			}
			m_tabs.Clear();
			m_fields.Clear();
		}

		/// <summary>
		/// 添加数据表
		/// </summary>
		/// <param name="_table">数据表</param>
		public void AddTable(DataTable _table)
		{
			if (_table != null)
			{
				m_tabs.Add(_table);
				// Only a table that arrives while nothing is current becomes current; later tables
				// are just appended and must be chosen with SelectTable.
				if (m_data == null)
					SelectCore(_table);
			}

		}

		/// <summary>
		/// 添加数据集
		/// </summary>
		/// <param name="_data">数据集</param>
		public void AddTable(DataSet _data)
		{
			if (_data == null)
				return;
			for (int i = 0; i < _data.Tables.Count; i++)
			{
				m_tabs.Add(_data.Tables[i]);
			}
			// When nothing is current, m_tabs[0] is selected, which is the earliest table added to
			// the reader and not necessarily the first of this set. An empty set adds nothing and
			// changes nothing.
			if (m_data == null && m_tabs.Count > 0)
				SelectCore(m_tabs[0]);
		}		

		/// <summary>
		/// 选择数据表
		/// </summary>
		/// <param name="_tableName">表名</param>
		public void SelectTable(string _tableName)
		{
			for (int i = 0; i < m_tabs.Count; i++)
			{
                // TableName is compared with ordinal string equality, and the first table that
                // matches is taken.
                if (m_tabs[i].TableName == _tableName)
                {
                    SelectCore(m_tabs[i]);
                    return;
                }
			}
            // An unknown name drops the current table rather than keeping the previous one, so
            // reads fail until another selection succeeds; the tables themselves stay in the list.
            SelectCore(null);
		}

		/// <summary>
		/// 选择数据表
		/// </summary>
		/// <param name="_index">表索引</param>
		/// <returns>操作是否成功</returns>
		public bool SelectTable(int _index)
		{
			if (_index >= 0 && _index < m_tabs.Count)
			{
				SelectCore(m_tabs[_index]);
				return true;
			}
            // A bad index likewise leaves no current table and returns false.
            SelectCore(null);
			return false;
		}

		private void SelectCore(DataTable _dt)
		{
			// Every table switch puts the cursor back before the first row.
			m_rowIndex = -1;
			if (_dt == null)
			{
				m_fields.Clear();
				m_data = null;
			}
			else
			{
				m_data = _dt;
				ReadTableInfo();
			}
		}

		#endregion

		#region 数量和位置属性

		/// <summary>
		/// 记录数量
		/// </summary>
		public int RecordCount
		{
			get
			{
				if (m_data != null)
					return m_data.Rows.Count;
				return 0;
			}
		}

		/// <summary>
		/// 当前读取的位置
		/// </summary>
		public int Position
		{
			get { return m_rowIndex; }
			// The setter accepts any value unchecked; an out-of-range position only shows up as
			// IsEnd being true and getters returning null or defaults. DataTable2.ReadAt sets it
			// before calling Read<T>.
			set { m_rowIndex = value; }
		}

		/// <summary>
		/// 是否已经读取到末尾
		/// </summary>
		public bool IsEnd
		{
			get
			{
                // True before the first Read (index -1), past the last row, or with no current
                // table. Every single-row getter checks it first, so m_data.Rows[m_rowIndex] is
                // only indexed for an existing row.
                if (m_data != null && m_rowIndex >= 0 && m_rowIndex < m_data.Rows.Count)
                    return false;
                return true;
			}
		}

		#endregion

		#region Read方法

		/// <summary>
		/// 从当前位置读记录
		/// </summary>
		/// <returns>操作是否成功</returns>
		public bool Read()
		{
			// -1 means advance. With 3 rows, successive calls move the cursor to 0, 1 and 2 and
			// return true, then to 3 and return false.
			return Read(-1);
		}

		/// <summary>
		/// 读记录
		/// </summary>
		/// <param name="_position">要更改的索引位置，如果小于0，则位置增加1</param>
		/// <returns>操作是否成功</returns>
		public bool Read(int _position)
		{
			if (m_data == null)
				return false;
            // Any non-negative _position is taken as is, even beyond the last row; the call then
            // returns false and IsEnd becomes true.
            if (_position >= 0)
                m_rowIndex = _position;
            else
            {
                if (m_rowIndex < 0)
                    m_rowIndex = 0;
                else
                    m_rowIndex++;
            }

            // The index is kept even past the end, so further Read() calls keep incrementing it
            // and keep returning false.
            if (m_rowIndex < m_data.Rows.Count)
				return true;
			return false;
		}		

		#endregion

		#region 读取属性

		/// <summary>
		/// 读取位置的值数组
		/// </summary>
		/// <returns>值数组</returns>
		public object[] GetValues()
		{
			if (IsEnd)
				return null;
			// Builds a new array of the current row's cells in column order; DBNull cells stay
			// DBNull.Value.
			object[] rv = new object[m_data.Columns.Count];
			int len = m_data.Columns.Count;
			for (int i = 0; i < len; i++)
			{
				rv[i] = m_data.Rows[m_rowIndex][i];
			}
			return rv;
		}

        /// <summary>
        /// 读取位置的值数组
        /// </summary>
        /// <returns>值数组</returns>
        public object[] ReadValues(string _fieldName)
        {
            // The name is resolved through m_fields, so an unknown name becomes -1 and the call
            // returns null.
            return ReadValues(m_fields.IndexOf(_fieldName));
        }

        /// <summary>
        /// 读取位置的值数组
        /// </summary>
        /// <param name="_fieldIndex">字段的索引</param>
        /// <returns>值数组</returns>
        public object[] ReadValues(int _fieldIndex)
        {
            // Reads one column down every row of the current table, independent of the cursor.
            // Returns null when there is no table, no row, no column or an out-of-range index.
            if (m_data == null || m_data.Rows.Count == 0 || m_data.Columns.Count == 0)
                return null;
			if (_fieldIndex < 0 || _fieldIndex >= m_data.Columns.Count)
				return null;
            object[] objs = new object[m_data.Rows.Count];
            for (int i = 0; i < m_data.Rows.Count; i++)
            {
                objs[i] = m_data.Rows[i][_fieldIndex];
            }
            return objs;
        }
        

		/// <summary>
		/// 字段值是否为空
		/// </summary>
		/// <param name="_fieldIndex">字段的索引</param>
		/// <returns>如果字段值为空则返回true，否则返回false</returns>
		public bool IsDbNull(int _fieldIndex)
		{
			if (IsEnd)
				return true;
			// An invalid index also reports true, so a missing field and a DBNull cell look the
			// same to the caller.
			if (_fieldIndex >= 0 && _fieldIndex < m_data.Columns.Count)
			{
				return (m_data.Rows[m_rowIndex].IsNull(_fieldIndex));
			}
			return true;
		}

		/// <summary>
		/// 字段值是否为空
		/// </summary>
		/// <param name="_fieldName">字段名</param>
		/// <returns>如果字段值为空则返回true，否则返回false</returns>
		public bool IsDbNull(string _fieldName)
		{
			if (IsEnd)
				return true;
			// Looks the name up in the cached m_fields list, while GetValue(string) asks
			// m_data.Columns directly.
			int index = m_fields.IndexOf(_fieldName);
			if (index >= 0)
			{
				return (m_data.Rows[m_rowIndex].IsNull(index));
			}
			return true;
		}

		/// <summary>
		/// 读取某个字段的值
		/// </summary>
		/// <param name="_fieldIndex">字段索引</param>
		/// <returns>字段的值</returns>
		public object this[int _fieldIndex]
		{
			get { return GetValue(_fieldIndex); }
		}

		/// <summary>
		/// 读取某个字段的值
		/// </summary>
		/// <param name="_fieldName">字段名</param>
		/// <returns>字段的值</returns>
		public object this[string _fieldName]
		{
			get { return GetValue(_fieldName); }
		}

		/// <summary>
		/// 读取某个字段的值
		/// </summary>
		/// <param name="_fieldIndex">字段索引</param>
		/// <returns>字段的值</returns>
		public object GetValue(int _fieldIndex)
		{
			if (IsEnd)
				return null;
			// null here means no current row or a bad index. A stored empty cell comes back as
			// DBNull.Value, which the typed getters below treat the same as null.
			if (_fieldIndex >= 0 && _fieldIndex < m_data.Columns.Count)
			{
				return m_data.Rows[m_rowIndex][_fieldIndex];
			}
			return null;
		}

		/// <summary>
		/// 读取某个字段的值
		/// </summary>
		/// <param name="_fieldName">字段名</param>
		/// <returns>字段的值</returns>
		public object GetValue(string _fieldName)
		{
			if (IsEnd)
				return null;
			// An unknown name gives IndexOf -1 and so null rather than an exception.
			int index = m_data.Columns.IndexOf(_fieldName);
			if (index >= 0)
			{
				return m_data.Rows[m_rowIndex][index];
			}
			return null;
		}

		#endregion

		#region 各类读取方法

		/// <summary>
		/// 读取字段的值
		/// </summary>
		/// <param name="_fieldName">字段名</param>
		/// <returns>字段值</returns>
		public bool GetBoolean(string _fieldName)
		{
			// A missing field, no current row and DBNull all give false; any other value goes
			// through Convert.ToBoolean, which throws for text it cannot parse, such as "yes".
			object obj = GetValue(_fieldName);
			if (obj == null || Convert.IsDBNull(obj))
				return false;
			else
				return Convert.ToBoolean(obj);
		}

		/// <summary>
		/// 读取字段的值
		/// </summary>
		/// <param name="_fieldIndex">字段的索引</param>
		/// <returns>字段值</returns>
		public bool GetBoolean(int _fieldIndex)
		{
			object obj = GetValue(_fieldIndex);
			if (obj == null || Convert.IsDBNull(obj))
				return false;
			else
				return Convert.ToBoolean(obj);
		}		

		/// <summary>
		/// 读取字段的值
		/// </summary>
		/// <param name="_fieldName">字段名</param>
		/// <returns>字段值</returns>
		public byte GetByte(string _fieldName)
		{
			// Null or DBNull give 0; Convert.ToByte throws OverflowException outside 0 to 255, for
			// example on an int cell holding 300.
			object obj = GetValue(_fieldName);
			if (obj == null || Convert.IsDBNull(obj))
				return 0;
			else
				return Convert.ToByte(obj);
		}

		/// <summary>
		/// 读取字段的值
		/// </summary>
		/// <param name="_fieldIndex">字段的索引</param>
		/// <returns>字段值</returns>
		public byte GetByte(int _fieldIndex)
		{
			object obj = GetValue(_fieldIndex);
			if (obj == null || Convert.IsDBNull(obj))
				return 0;
			else
				return Convert.ToByte(obj);
		}		

		/// <summary>
		/// 读取字段的值
		/// </summary>
		/// <param name="_fieldName">字段名</param>
		/// <returns>字段值</returns>
		public short GetInt16(string _fieldName)
		{
			// Same pattern as GetByte: 0 for missing or DBNull, and Convert throws for values out
			// of range, such as 40000 for a short.
			object obj = GetValue(_fieldName);
			if (obj == null || Convert.IsDBNull(obj))
				return 0;
			else
				return Convert.ToInt16(obj);
		}

		/// <summary>
		/// 读取字段的值
		/// </summary>
		/// <param name="_fieldIndex">字段的索引</param>
		/// <returns>字段值</returns>
		public short GetInt16(int _fieldIndex)
		{
			object obj = GetValue(_fieldIndex);
			if (obj == null || Convert.IsDBNull(obj))
				return 0;
			else
				return Convert.ToInt16(obj);
		}

		/// <summary>
		/// 读取字段的值
		/// </summary>
		/// <param name="_fieldName">字段名</param>
		/// <returns>字段值</returns>
		public int GetInt32(string _fieldName)
		{
			// Convert.ToInt32 rounds a double cell to the nearest integer with ties to even, so
			// 2.5 gives 2 and 3.5 gives 4.
			object obj = GetValue(_fieldName);
			if (obj == null || Convert.IsDBNull(obj))
				return 0;
			else
				return Convert.ToInt32(obj);
		}

		/// <summary>
		/// 读取字段的值
		/// </summary>
		/// <param name="_fieldIndex">字段的索引</param>
		/// <returns>字段值</returns>
		public int GetInt32(int _fieldIndex)
		{
			object obj = GetValue(_fieldIndex);
			if (obj == null || Convert.IsDBNull(obj))
				return 0;
			else
				return Convert.ToInt32(obj);
		}

		/// <summary>
		/// 读取字段的值
		/// </summary>
		/// <param name="_fieldName">字段名</param>
		/// <returns>字段值</returns>
		public long GetInt64(string _fieldName)
		{
			object obj = GetValue(_fieldName);
			if (obj == null || Convert.IsDBNull(obj))
				return 0;
			else
				return Convert.ToInt64(obj);
		}

		/// <summary>
		/// 读取字段的值
		/// </summary>
		/// <param name="_fieldIndex">字段的索引</param>
		/// <returns>字段值</returns>
		public long GetInt64(int _fieldIndex)
		{
			object obj = GetValue(_fieldIndex);
			if (obj == null || Convert.IsDBNull(obj))
				return 0;
			else
				return Convert.ToInt64(obj);
		}		

		/// <summary>
		/// 读取字段的值
		/// </summary>
		/// <param name="_fieldName">字段名</param>
		/// <returns>字段值</returns>
		public Single GetSingle(string _fieldName)
		{
			object obj = GetValue(_fieldName);
			if (obj == null || Convert.IsDBNull(obj))
				return 0;
			else
				return Convert.ToSingle(obj);
		}

		/// <summary>
		/// 读取字段的值
		/// </summary>
		/// <param name="_fieldIndex">字段的索引</param>
		/// <returns>字段值</returns>
		public Single GetSingle(int _fieldIndex)
		{
			object obj = GetValue(_fieldIndex);
			if (obj == null || Convert.IsDBNull(obj))
				return 0;
			else
				return Convert.ToSingle(obj);
		}

		/// <summary>
		/// 读取字段的值
		/// </summary>
		/// <param name="_fieldName">字段名</param>
		/// <returns>字段值</returns>
		public double GetDouble(string _fieldName)
		{
			object obj = GetValue(_fieldName);
			if (obj == null || Convert.IsDBNull(obj))
				return 0;
			else
				return Convert.ToDouble(obj);
		}

		/// <summary>
		/// 读取字段的值
		/// </summary>
		/// <param name="_fieldIndex">字段的索引</param>
		/// <returns>字段值</returns>
		public double GetDouble(int _fieldIndex)
		{
			object obj = GetValue(_fieldIndex);
			if (obj == null || Convert.IsDBNull(obj))
				return 0;
			else
				return Convert.ToDouble(obj);
		}

		/// <summary>
		/// 读取字段的值
		/// </summary>
		/// <param name="_fieldName">字段名</param>
		/// <returns>字段值</returns>
		public decimal GetDecimal(string _fieldName)
		{
			object obj = GetValue(_fieldName);
			if (obj == null || Convert.IsDBNull(obj))
				return decimal.Zero;
			else
				return Convert.ToDecimal(obj);
		}

		/// <summary>
		/// 读取字段的值
		/// </summary>
		/// <param name="_fieldIndex">字段的索引</param>
		/// <returns>字段值</returns>
		public decimal GetDecimal(int _fieldIndex)
		{
			object obj = GetValue(_fieldIndex);
			if (obj == null || Convert.IsDBNull(obj))
				return decimal.Zero;
			else
				return Convert.ToDecimal(obj);
		}

        /// <summary>
        /// 读取字段的值
        /// </summary>
        /// <param name="_fieldName">字段名</param>
        /// <returns>字段值</returns>
        public DateTime GetDateTime(string _fieldName)
        {
            // A missing or DBNull cell yields a value equal to DateTime.MinValue; the overloads
            // taking _defaultValue let the caller choose another fallback.
            object obj = GetValue(_fieldName);
            if (obj == null || Convert.IsDBNull(obj))
                return new DateTime(1, 1, 1);
            else
                return Convert.ToDateTime(obj);
        }

        /// <summary>
        /// 读取字段的值
        /// </summary>
        /// <param name="_fieldIndex">字段的索引</param>
        /// <returns>字段值</returns>
        public DateTime GetDateTime(int _fieldIndex)
        {
            object obj = GetValue(_fieldIndex);
            if (obj == null || Convert.IsDBNull(obj))
                return new DateTime(1, 1, 1);
            else
                return Convert.ToDateTime(obj);
        }

        /// <summary>
        /// 读取字段的值
        /// </summary>
        /// <param name="_fieldName">字段名</param>
        /// <param name="_defaultValue">当字段值为空时的默认值</param>
        /// <returns>字段值</returns>
        public DateTime GetDateTime(string _fieldName, DateTime _defaultValue)
        {
            // _defaultValue replaces only the null and DBNull cases; text that is not a date still
            // throws from Convert.ToDateTime.
            object obj = GetValue(_fieldName);
            if (obj == null || Convert.IsDBNull(obj))
                return _defaultValue;
            else
                return Convert.ToDateTime(obj);
        }

        /// <summary>
        /// 读取字段的值
        /// </summary>
        /// <param name="_fieldIndex">字段的索引</param>
        /// <param name="_defaultValue">当字段值为空时的默认值</param>
        /// <returns>字段值</returns>
        public DateTime GetDateTime(int _fieldIndex, DateTime _defaultValue)
        {
            object obj = GetValue(_fieldIndex);
            if (obj == null || Convert.IsDBNull(obj))
                return _defaultValue;
            else
                return Convert.ToDateTime(obj);
        }

		/// <summary>
		/// 读取字段的值
		/// </summary>
		/// <param name="_fieldName">字段名</param>
		/// <returns>字段值</returns>
		public string GetString(string _fieldName)
		{
			// Returns an empty string, not null, for missing or DBNull cells, so callers cannot
			// tell an empty cell from an absent column.
			object obj = GetValue(_fieldName);
			if (obj == null || Convert.IsDBNull(obj))
				return "";
			else
				return obj.ToString();
		}

		/// <summary>
		/// 读取字段的值
		/// </summary>
		/// <param name="_fieldIndex">字段的索引</param>
		/// <returns>字段值</returns>
		public string GetString(int _fieldIndex)
		{
			object obj = GetValue(_fieldIndex);
			if (obj == null || Convert.IsDBNull(obj))
				return "";
			else
				return obj.ToString();
		}		

		/// <summary>
		/// 读取字段的值
		/// </summary>
		/// <param name="_fieldName">字段名</param>
		/// <returns>字段值</returns>
		public byte[] GetBytes(string _fieldName)
		{
			object obj = GetValue(_fieldName);
			if (obj == null || Convert.IsDBNull(obj))
				return null;
			else
			{
				// A byte[] cell is returned as the same array reference, so changes made by the
				// caller show in the table; any other value's string form is passed to
				// util.Bits.GetHex.
				if (obj is Byte[])
					return (Byte[])obj;
				else	//根据字符还原成Byte[]
					return util.Bits.GetHex(obj.ToString());
			}
		}

        #endregion

		#region 读对象

        private bool ReadToRow(DataRow _row)
        {
            if (_row == null)
                return false;
            string fieldName;
            // Copies by the target row's own column names; a column the current table lacks
            // receives what GetValue returns for an unknown name, which is null.
            for (int i = 0; i < _row.Table.Columns.Count; i++)
            {
                fieldName = _row.Table.Columns[i].ColumnName;
                _row[fieldName] = GetValue(fieldName);
            }
            return true;
        }

        /// <summary>
        /// 将当前行读到一个实体
        /// </summary>
        /// <param name="_item">要写入数据的实体对象</param>
        /// <returns>操作是否成功</returns>
        public bool ReadTo(object _item)
        {
            if (_item == null)
                return false;
            if (m_data == null)
                return false;
            // If the cursor has not moved yet, Read() puts it on row 0, so the first call fills
            // from the first row; otherwise the current row is used and the cursor stays put.
            if (this.Position < 0)
                Read();
            if (IsEnd)
                return false;
            // A DataRow target is filled column by column; any other object is filled by
            // reflection over its public properties.
            if (_item is DataRow)
                return ReadToRow((DataRow)_item);
            else
                return ReadToObj(_item);
        }

        private bool ReadToObj(object _item)
        {
			if (_item == null)
				return false;
			Type itemType = _item.GetType();
			// Value types are rejected with false; a class without public properties counts as
			// success with nothing written.
			if (!itemType.IsClass)
				return false;
			PropertyInfo[] props = itemType.GetProperties();
			if (props == null || props.Length == 0)
				return true;
			foreach (var item in props)
			{
				ReadCore(_item, item);
			}
			return true;
        }

        private void ReadCore(object _item, PropertyInfo _prop)
        {
            // A property for which util.Reflection.CheckPropIgnoreAttribute returns true with the
            // Write action is skipped entirely, including any child recursion.
            if (util.Reflection.CheckPropIgnoreAttribute(_prop, IXmlIgnoreAction.Write))
                return;
            // For a property marked with IXmlChildsAttribute, the object it already holds is
            // filled in place from the same row by recursing into its properties; the property
            // itself is never assigned.
            if (util.Reflection.CheckPropAttribEqual(_prop, typeof(IXmlChildsAttribute)))
            {
                object childObj = _prop.GetValue(_item);
                PropertyInfo[] childProps = _prop.PropertyType.GetProperties();
                foreach (var p in childProps)
                {
                    ReadCore(childObj, p);
                }
            }
            else
            {
                // Needs a public getter and a setter (CanWrite); anything else is skipped.
                if (!(_prop.GetMethod != null && _prop.GetMethod.IsPublic && _prop.CanWrite) || (!_prop.CanRead))
                    return;
                string fieldName;
                // The candidate column names come from util.Reflection.GetPropReadFieldNames; the
                // first one present in the current table is used, and the property is left alone
                // when none is present.
                string[] readFieldNames = util.Reflection.GetPropReadFieldNames(_prop);
                fieldName = CheckFieldName(readFieldNames);
                if (string.IsNullOrEmpty(fieldName))
                    return;
                // Each supported type is filled through its typed getter, so DBNull becomes that
                // getter's default; other property types, including nullable ones such as int?,
                // are left untouched. Any exception from conversion or SetValue is swallowed and
                // the property keeps its earlier value.
                try
                {
                    if (_prop.PropertyType.IsEnum)
                    {
                        // An enum is read as a number only when the column type is exactly int,
                        // short or byte. Otherwise the text is used and set only when it names a
                        // defined member, case-sensitively: "Red" matches a member Red, "red" does
                        // not.
                        if (CheckFieldType(fieldName, typeof(int), typeof(short), typeof(byte)))
                        {
                            _prop.SetValue(_item, GetInt32(fieldName), null);
                        }
                        else
                        {
                            string strVal = GetString(fieldName);
                            if (_prop.PropertyType.IsEnumDefined(strVal))
                            {
                                _prop.SetValue(_item, Enum.Parse(_prop.PropertyType, strVal), null);
                            }
                        }
                    }
                    else if (_prop.PropertyType.Equals(typeof(bool)))
                        _prop.SetValue(_item, GetBoolean(fieldName), null);
                    else if (_prop.PropertyType.Equals(typeof(byte)))
                        _prop.SetValue(_item, GetByte(fieldName), null);
                    else if (_prop.PropertyType.Equals(typeof(short)))
                        _prop.SetValue(_item, GetInt16(fieldName), null);
                    else if (_prop.PropertyType.Equals(typeof(int)))
                        _prop.SetValue(_item, GetInt32(fieldName), null);
                    else if (_prop.PropertyType.Equals(typeof(long)))
                        _prop.SetValue(_item, GetInt64(fieldName), null);
                    else if (_prop.PropertyType.Equals(typeof(DateTime)))
                        _prop.SetValue(_item, GetDateTime(fieldName), null);
                    else if (_prop.PropertyType.Equals(typeof(float)))
                        _prop.SetValue(_item, GetSingle(fieldName), null);
                    else if (_prop.PropertyType.Equals(typeof(double)))
                        _prop.SetValue(_item, GetDouble(fieldName), null);
                    else if (_prop.PropertyType.Equals(typeof(decimal)))
                        _prop.SetValue(_item, GetDecimal(fieldName), null);
                    else if (_prop.PropertyType.Equals(typeof(string)))
                        _prop.SetValue(_item, GetString(fieldName), null);
                    else if (_prop.PropertyType.Equals(typeof(byte[])))
                    {
                        _prop.SetValue(_item, GetBytes(fieldName), null);
                    }
                }
                catch { }
            }

        }

        /// <summary>
        /// 读记录转成实体
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <returns>实体对象</returns>
        public T Read<T>()
        {
            if (m_data == null || m_data.Rows.Count == 0)
                return default(T);
            // T needs a public parameterless constructor because Activator.CreateInstance(Type) is
            // used; no table or no rows returns default(T) before any instance is made.
            object item = Activator.CreateInstance(typeof(T));
            // A cursor at -1 is mapped to row 0. Each call reads the current row and steps past
            // it, so with 2 rows three calls return row 0, row 1 and then default(T).
            if (this.Position < 0)
                this.Position = 0;
            if (IsEnd)
                return default(T);
            // The result of ReadTo is not checked, so an object it could not fill is still
            // returned.
            this.ReadTo(item);
            this.Position++;
            return (T)item;
        }

        /// <summary>
        /// 从第一行开始读取所有数据
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <returns>实体集合</returns>
        public T[] ReadAll<T>()
        {
			return ReadAll<T>(0);
        }

        /// <summary>
        /// 从第一行开始读取所有数据
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <param name="_count">记录的数量，如果小于等于0，则全部读取</param>
        /// <returns>实体集合</returns>
        public T[] ReadAll<T>(int _count)
        {
            // Returns null when no table is current and an empty array when it has no rows.
            if (m_data == null)
                return null;
            if (m_data.Rows.Count == 0)
                return new T[0];
            object item;
            // Reading always starts at row 0 regardless of Position, and the old position is
            // restored at the end, so ReadAll does not disturb a cursor loop in progress.
            int oldPos = m_rowIndex;
            List<T> list = new List<T>();
            int i = 0;
            this.m_rowIndex = 0;
            while (i < m_data.Rows.Count)
            {
                item = Activator.CreateInstance(typeof(T));
                // Calls ReadToObj directly, bypassing ReadTo's cursor handling and its DataRow
                // case.
                ReadToObj(item);
                list.Add((T)item);
                i++;
                this.m_rowIndex = i;
                // _count caps the rows read: with 5 rows and _count 2 only rows 0 and 1 come back,
                // while zero or a negative count reads all 5.
                if (_count > 0)
                {
					if (i >= _count)
						break;
                }
            }
            m_rowIndex = oldPos;
            return list.ToArray();
        }
        #endregion

        #region 私有字段

        /// <summary>
        /// Every table the reader holds, in the order added; SelectTable(int) and DataTables index
        /// into this list.
        /// </summary>
        private List<DataTable> m_tabs;//数据表集合
        /// <summary>
        /// The current table or null; when set it is one of the entries in m_tabs.
        /// </summary>
        private DataTable m_data;//当前阅读器关联的数据表
		/// <summary>
		/// Column names of m_data, index-aligned with its columns and rebuilt by ReadTableInfo.
		/// </summary>
		private List<string> m_fields;//字段集合
		/// <summary>
		/// Cursor into m_data.Rows; -1 before the first row, and it may run past the last.
		/// </summary>
		private int m_rowIndex = -1;
		private Tables m_dataTables;//用于数据源里的数据表属性的实体

		#endregion

		/// <summary>
		/// 数据表和数据集对象
		/// </summary>
		[System.ComponentModel.Browsable(false), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public class Tables
		{
			DataReader m_reader;

			internal Tables(DataReader _dr)
			{
				this.m_reader = _dr;
			}

			/// <summary>
			/// 数据源里的数据表数量
			/// </summary>
			public int Count
			{
				get { return m_reader.TableCount; }
			}

			/// <summary>
			/// 获取某个数据表
			/// </summary>
			/// <param name="_index">表的索引</param>
			/// <returns>数据表</returns>
            public DataTable this[int _index]
			{
				get { return m_reader.GetDataTableInternal(_index); }
			}

			/// <summary>
			/// 清空数据源的内容
			/// </summary>
			public void Clear()
			{
				// Goes through RemoveAll(), so the tables are disposed as well as removed.
				m_reader.RemoveAll();
			}

			/// <summary>
			/// 把一个数据表添加到数据源中
			/// </summary>
			/// <param name="_dataTable">数据表</param>
			public void Add(DataTable _dataTable)
			{
				// As with AddTable, the added table becomes current only when no table is current.
				m_reader.AddTable(_dataTable);
			}

			/// <summary>
			/// 把一个数据集添加到数据源中
			/// </summary>
			/// <param name="_dataSet">数据集</param>
			public void Add(System.Data.DataSet _dataSet)
			{
				m_reader.AddTable(_dataSet);
			}
		}
	}
}
