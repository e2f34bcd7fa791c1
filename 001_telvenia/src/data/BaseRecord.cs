/*
 * Gives entity classes a shared way to copy themselves and to load, save and delete their own
 * database row, using the runtime type name as the default table name. Clone creates a new object
 * of the same runtime type and fills it through CopyTo, which passes the property copy to
 * Reflection.Copy. Every database method goes through the shared StaticSql.SqlAccInternal
 * accessor. When that accessor is null or the input is empty, each method returns false instead of
 * querying.
 */
using System;
using telvenia.util;
using System.Data;

namespace telvenia.data {
    /// <summary>
    /// 数据记录项
    /// </summary>
    public class BaseRecord {
        /// <summary>
        /// 获取或者设置存储在此对象中的用户定义的信息
        /// </summary>
        public object Tag {
            get;
            set;
        }

        /// <summary>
        /// 创建当前实例的副本
        /// </summary>
        /// <returns>当前实例的副本</returns>
        public virtual object Clone() {
            // GetType() rather than BaseRecord keeps the clone's type equal to the subclass.
            // Activator.CreateInstance needs a public parameterless constructor on that type, so a
            // subclass without one makes Clone throw.
            object result = Activator.CreateInstance(this.GetType());
            this.CopyTo(result);
            return result;
        }
        /// <summary>
        /// 将当前值/属性拷贝到item
        /// </summary>
        /// <param name="item">当前值/属性拷贝到属性对象</param>
        public virtual void CopyTo(object item) {
            if (item == null) {
                return;
            }
            Reflection.Copy(this, item);
        }
        /// <summary>
        /// 将单个实体类的属性/字段转换为 DataTable
        /// </summary>
        /// <returns>包含当前实体数据的 DataTable</returns>
        public DataTable ToDataTable() {
            DataTable2 dt = new DataTable2();
            dt.ImportData(this);
            return dt;
        }
        /// <summary>
        /// 获取单个实体类对象
        /// </summary>
        /// <param name="_condition">除了"select * from BaseRecord where "后的条件语句</param>
        /// <returns>存在值返回true</returns>
        public virtual bool ReadSqlWhen(string _condition) {
            // A null or empty condition returns false without a query. For a subclass named Order
            // and condition "Id=3", the text becomes select * from Order where Id=3.
            if (string.IsNullOrEmpty(_condition)) {
                return false;
            }
            string tblName = this.GetType().Name;
            return ReadSqlByExpression(string.Format("select * from {0} where {1}", tblName, _condition));
        }
        /// <summary>
        /// 获取单个实体类对象
        /// </summary>
        /// <param name="_expression">sql语句</param>
        /// <returns>存在值返回true</returns>
        public virtual bool ReadSqlByExpression(string _expression) {
            if (string.IsNullOrEmpty(_expression)) {
                return false;
            }
            if (StaticSql.SqlAccInternal == null) {
                return false;
            }
            DataTable dt = StaticSql.SqlAccInternal.QueryDataTable(_expression);
            if (dt == null || dt.Rows.Count == 0) {
                return false;
            }
            // Only the first row is copied into this object, and any further rows are ignored. A
            // null or empty result has already returned false, so true means at least one row was
            // read.
            DataReader dr = new DataReader(dt);
            dr.Read();
            dr.ReadTo(this);
            dr.Dispose();
            dr = null;
            return true;
        }
        /// <summary>
        /// 将当前实体类的属性保存到数据库
        /// </summary>
        /// <returns>成功返回true</returns>
        public virtual bool SaveSql() {
            // The table name defaults to the runtime class name, so each subclass maps to a table
            // of the same name.
            return SaveSql(this.GetType().Name);
        }
        /// <summary>
        /// 将当前实体类的属性保存到数据库
        /// </summary>
        /// <param name="_tableName">表名</param>
        /// <returns>成功返回true</returns>
        public virtual bool SaveSql(string _tableName) {
            if (StaticSql.SqlAccInternal == null) {
                return false;
            }
            if (string.IsNullOrWhiteSpace(_tableName)) {
                return false;
            }
            // InsertOrUpdateObj decides between insert and update. This method only adds the
            // null-accessor and blank-name guards.
            return StaticSql.SqlAccInternal.InsertOrUpdateObj(_tableName, this);
        }

        /// <summary>
        /// 将当前实体类对应的记录删除
        /// </summary>
        /// <returns>删除成功返回true</returns>
        public virtual bool DeleteSql() {
            return DeleteSql(this.GetType().Name);
        }
        /// <summary>
        /// 将当前实体类对应的记录删除
        /// </summary>
        /// <param name="_tableName">表名</param>
        /// <returns>删除成功返回true</returns>
        public virtual bool DeleteSql(string _tableName) {
            if (StaticSql.SqlAccInternal == null) {
                return false;
            }
            if (string.IsNullOrWhiteSpace(_tableName)) {
                return false;
            }
            return StaticSql.SqlAccInternal.DeleteObj(_tableName, this);
        }
    }
}
