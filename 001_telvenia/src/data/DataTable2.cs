/*
 * Extends DataTable with bounds-checked cell access, shortcuts for adding columns and rows, and
 * conversion between objects and rows. ImportData lets ImportColumnInfo build columns from an
 * object's type when the table has none, then copies property values into new rows through
 * ImportValue. Both recurse into properties marked with IXmlChildsAttribute, flattening child
 * objects into the same row. Reading back, ReaedAll and ReadAt run a temporary DataReader over
 * this table and detach it with Dispose(false).
 */
using System;
using System.Collections.Generic;
using System.Data;


namespace telvenia.data
{
	/// <summary>
	/// 扩展的数据表,不建议使用。
	/// </summary>
	public class DataTable2 : DataTable
	{
		private DataReader m_reader;

		/// <summary>
		/// 创建新的数据读取器，可以从某一行开始阅读数据
		/// </summary>
		public DataReader CreateReader
		{
			// Each access builds a new reader with its own cursor at -1.
			get { return new DataReader(this); }
		}

		/// <summary>
		/// 数据读取器
		/// </summary>
		public DataReader Reader
		{
			get
			{
				// Created once and cached, so every caller of Reader shares one cursor position.
				if (m_reader == null)
					m_reader = new DataReader(this);
				return m_reader;
			}
		}


		#region 字段方法

		/// <summary>
		/// 添加字段
		/// </summary>
		/// <param name="_name">字段名</param>
		/// <param name="_type">数据类型</param>
		/// <returns>数据列实体</returns>
		public DataColumn AddColumn(string _name, Type _type)
		{
			return AddColumn(_name, _type, string.Empty, null);
		}

		/// <summary>
		/// 添加字段
		/// </summary>
		/// <param name="_name">字段名</param>
		/// <param name="_type">数据类型</param>
		/// <param name="_expression">计算表达式</param>
		/// <returns>数据列实体</returns>
		public DataColumn AddColumn(string _name, Type _type, string _expression)
		{
			return AddColumn(_name, _type, _expression, null);
		}

		/// <summary>
		/// 添加字段
		/// </summary>
		/// <param name="_name">字段名</param>
		/// <param name="_type">数据类型</param>
		/// <param name="_expression">计算表达式</param>
		/// <param name="_defaultValue">默认值</param>
		/// <returns>数据列实体</returns>
		public DataColumn AddColumn(string _name, Type _type, string _expression, object _defaultValue)
		{
			// An existing column of that name is returned as is; the type, expression and default
			// given are then ignored.
			if (!this.Columns.Contains(_name))
			{
				DataColumn dc = this.Columns.Add(_name, _type);
				if (!string.IsNullOrEmpty(_expression))
					dc.Expression = _expression;
				// A null or DBNull default leaves the column's own default unchanged.
				if (_defaultValue != null && (!Convert.IsDBNull(_defaultValue)))
					dc.DefaultValue = _defaultValue;
				return dc;
			}
			return this.Columns[_name];
		}

		#endregion
		#region 读写数据

		/// <summary>
		/// 读取或设置某个值
		/// </summary>
		/// <param name="_rowIndex">行索引</param>
		/// <param name="_columnName">列名</param>
		/// <returns></returns>
		public object this[int _rowIndex, string _columnName]
		{
			get { return GetValue(_rowIndex, _columnName); }
			set { SetValue(_rowIndex, _columnName, value); }
		}

		/// <summary>
		/// 读取或设置某个值
		/// </summary>
		/// <param name="_rowIndex">行索引</param>
		/// <param name="_columnIndex">列索引</param>
		/// <returns></returns>
		public object this[int _rowIndex, int _columnIndex]
		{
			get { return GetValue(_rowIndex, _columnIndex); }
			set { SetValue(_rowIndex, _columnIndex, value); }
		}

		/// <summary>
		/// 读取某个值
		/// </summary>
		/// <param name="_rowIndex">行索引</param>
		/// <param name="_columnName">列名</param>
		/// <returns></returns>
		public object GetValue(int _rowIndex, string _columnName)
		{
			// An out-of-range row or an empty name returns null, but an unknown column name
			// reaches the DataRow indexer, which throws.
			if (_rowIndex < 0 || _rowIndex >= this.Rows.Count || string.IsNullOrEmpty(_columnName))
				return null;
			return this.Rows[_rowIndex][_columnName];
		}

		/// <summary>
		/// 读取某个值
		/// </summary>
		/// <param name="_rowIndex">行索引</param>
		/// <param name="_columnIndex">列索引</param>
		/// <returns></returns>
		public object GetValue(int _rowIndex, int _columnIndex)
		{
			if (_rowIndex < 0 || _rowIndex >= this.Rows.Count || _columnIndex < 0 || _columnIndex >= this.Columns.Count)
				return null;
			return this.Rows[_rowIndex][_columnIndex];
		}

		/// <summary>
		/// 设置某个值
		/// </summary>
		/// <param name="_rowIndex">行索引</param>
		/// <param name="_columnName">列名</param>
		/// <param name="_value">列值</param>
		public void SetValue(int _rowIndex, string _columnName, object _value)
		{
			// An invalid row or an empty name is ignored without error; an unknown column name
			// still throws from the DataRow indexer.
			if (_rowIndex < 0 || _rowIndex >= this.Rows.Count || string.IsNullOrEmpty(_columnName))
				return;
			this.Rows[_rowIndex][_columnName] = _value;
		}

		/// <summary>
		/// 设置某个值
		/// </summary>
		/// <param name="_rowIndex">行索引</param>
		/// <param name="_columnIndex">列索引</param>
		/// <param name="_value">列值</param>
		public void SetValue(int _rowIndex, int _columnIndex, object _value)
		{
			if (_rowIndex < 0 || _rowIndex >= this.Rows.Count || _columnIndex < 0 || _columnIndex >= this.Columns.Count)
				return;
			this.Rows[_rowIndex][_columnIndex] = _value;
		}

		/// <summary>
		/// 添加一行
		/// </summary>
		/// <returns>行实例</returns>
		public DataRow AddRow()
		{
			// An empty value array leaves every column at its default value.
			return this.Rows.Add(new object[0]);
		}

		/// <summary>
		/// 添加一个新行
		/// </summary>
		/// <param name="_values">值集合</param>
		/// <returns>行实例</returns>
		public DataRow AddRow(params object[] _values)
		{
			DataRow dr = this.NewRow();
			if (_values != null && _values.Length != 0)
			{
				int len = _values.Length;
				// Surplus values are dropped: with 3 columns and 5 values only the first 3 are
				// stored, and fewer values leave the remaining columns at their defaults.
				if (len > this.Columns.Count)
					len = this.Columns.Count;
				for (int i = 0; i < len; i++)
				{
					dr[i] = _values[i];
				}
			}
			this.Rows.Add(dr);
			return dr;
		}

		#endregion
		#region 读取实体

		/// <summary>
		/// 从一个实体导入数据到当前表
		/// </summary>
		/// <param name="_data">要导入的数据</param>
		public void ImportData(object _data)
		{
			if (_data == null)
				return;
			// Columns are inferred only for a table without any. For a sequence the first
			// element's type is used, and an empty sequence falls back to the sequence's own type.
			if (this.Columns.Count == 0)
			{
				object sample = _data;
				if (_data is System.Collections.IEnumerable)
				{
					System.Collections.IEnumerable sequence = (System.Collections.IEnumerable)_data;
					foreach (var item in sequence)
					{
						sample = item;
						break;
					}
				}
				ImportColumnInfo(sample.GetType());
			}
			// Each element of a sequence becomes one row; a non-sequence object becomes a single
			// row.
			if (_data is System.Collections.IEnumerable)
			{
				System.Collections.IEnumerable sequence = (System.Collections.IEnumerable)_data;
				foreach (var item in sequence)
				{
					DataRow row = NewRow();
					ImportValue(item, row);
					Rows.Add(row);
				}
			}
			else
			{
				DataRow row = this.NewRow();
				ImportValue(_data, row);
				Rows.Add(row);
			}
		}

		private void ImportValue(object _item, DataRow _row)
		{
			System.Reflection.PropertyInfo[] props = _item.GetType().GetProperties();
			string columnName;
			foreach (var item in props)
			{
				if (telvenia.util.Reflection.CheckPropAttribEqual(item, typeof(IXmlChildsAttribute)))
				{
					// An unset (null) child leaves its columns empty.
					object child = item.GetValue(_item, null);
					if (child != null)
						ImportValue(child, _row);
					continue;
				}
				// Properties whose name from util.Reflection.GetPropWriteFieldName is not a column
				// are skipped, and a null value is stored as DBNull.Value.
				columnName = telvenia.util.Reflection.GetPropWriteFieldName(item);
				if (Columns.Contains(columnName))
					_row[columnName] = item.GetValue(_item, null) ?? DBNull.Value;
			}
		}

		private void ImportColumnInfo(Type _type)
		{
			System.Reflection.PropertyInfo[] props = _type.GetProperties();
			List<Type> childTypes = new List<Type>();
			string columnName;
			foreach (var item in props)
			{
				if (telvenia.util.Reflection.CheckPropAttribEqual(item, typeof(IXmlChildsAttribute)))
				{
					childTypes.Add(item.PropertyType);
					continue;
				}
				// Only properties with a public getter become columns.
				if (!(item.GetMethod != null && item.GetMethod.IsPublic) || !item.CanRead)
					continue;
				columnName = telvenia.util.Reflection.GetPropWriteFieldName(item);
				// The first property to claim a name wins. Nullable<T> maps to T because a
				// DataColumn cannot have a Nullable type, so an int? property becomes an int
				// column that holds DBNull for null.
				if (!Columns.Contains(columnName))
					Columns.Add(columnName, Nullable.GetUnderlyingType(item.PropertyType) ?? item.PropertyType);
			}
			// Child types are expanded after the parent's own properties, so the parent's columns
			// come first.
			foreach (var item in childTypes)
			{
				ImportColumnInfo(item);
			}

			childTypes.Clear();
			childTypes = null;
		}

		#endregion
		#region 读取数据转成实体对象
		/// <summary>
		/// 读取数据表中的数据
		/// </summary>
		/// <typeparam name="T">实体类型</typeparam>
		/// <returns>实体集合</returns>
		public T[] ReaedAll<T>()
		{
			DataReader dr = new DataReader(this);
			T[] rs = dr.ReadAll<T>();
			// Dispose(false) detaches the temporary reader without disposing this table.
			dr.Dispose(false);
			dr = null;
			return rs;
		}

		/// <summary>
		/// 在指定位置读取数据
		/// </summary>
		/// <typeparam name="T">实体类型</typeparam>
		/// <param name="_rowIndex">行索引</param>
		/// <returns>实体对象</returns>
		public T ReadAt<T>(int _rowIndex)
		{
			// An out-of-range row gives default(T); otherwise setting Position points Read<T>
			// straight at that row.
			if (_rowIndex < 0 || _rowIndex >= this.Rows.Count)
				return default(T);
			DataReader dr = new DataReader(this);
			dr.Position = _rowIndex;
			T rs = dr.Read<T>();
			dr.Dispose(false);
			dr = null;
			return rs;
		}
		#endregion
	}
}
