using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data;
using telvenia.data;

namespace telvenia.util {
    //反射文件
    public static partial class Reflection {
        /// <summary>
        /// 将数据转换为DataTable，IXmlChildsAttribute属性的子对象会被展开合并到同一行
        /// </summary>
        /// <param name="_value"></param>
        /// <returns></returns>
        public static DataTable ConvertToDataTable(object _value) {
            // Null or value-type input returns null instead of an empty table.
            if(_value == null) { return null; }
            Type _type = _value.GetType();
            if (_type.IsValueType) { return null; }

            DataTable dataSource = new DataTable();
            // The table is named after the runtime type, e.g. a Person object gives table
            // "Person".
            dataSource.TableName = _type.Name;
            //内部方法
            ConvertToCore(dataSource, _value);
            return dataSource;
        }//func-end

        /// <summary>
        /// 将对象转换为数据行
        /// </summary>
        /// <param name="_data"></param>
        /// <param name="_item"></param>
        private static void ConvertToCore(DataTable _data, object _item) {
            //处理对象
            PropertyInfo[] props = _item.GetType().GetProperties();

            //子对象
            List<object> childs = new List<object>();
            string columnName;
            foreach (PropertyInfo prop in props) {
                //子节点
                if (Reflection.CheckPropAttribEqual(prop, typeof(IXmlChildsAttribute))) {
                    // Child objects are expanded after this object's own columns, so parent
                    // columns come first.
                    childs.Add(prop.GetValue(_item));
                    continue;
                }

                //获取可读取的属性字段集合
                string[] fieldnames = Reflection.GetPropReadFieldNames(prop);
                //读取属性字段名和值
                if (fieldnames == null || fieldnames.Length == 0) {
                    columnName = prop.Name;
                } else {
                    // Only the first read field name becomes the column; the property name itself
                    // comes first in that list.
                    columnName = fieldnames[0];
                }

                //如果没有添加列名时，才添加
                if (!_data.Columns.Contains(columnName)) {
                    // A nullable property gets a column of its value type, since DataTable
                    // rejects Nullable<> columns.
                    _data.Columns.Add(columnName, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
                    //至少添加一行
                    if (_data.Rows.Count == 0) {
                        // The table always holds a single row; all values go into row 0.
                        _data.Rows.Add(new object[] { });
                    }
                    // A null property value is stored as DBNull, since DataTable needs DBNull for
                    // missing values.
                    _data.Rows[0][columnName] = prop.GetValue(_item) ?? DBNull.Value;
                }//if-end
            }//loop-end

            //迭代子节点
            foreach (object child in childs) {
                // An unset (null) child object adds no columns and is skipped.
                if (child == null) { continue; }
                ConvertToCore(_data, child);
            }
        }//func-end
    }
}
