namespace telvenia.data
{
    /// <summary>
    /// Sql的静态类
    /// </summary>
    public static class StaticSql
    {
        /// <summary>
        /// Set only through SetSqlAccessObject. It stays null until a client is registered.
        /// </summary>
        internal static ISqlAccess SqlAccInternal { get; private set; }
        /// <summary>
        /// 设置SqlAccess客户单
        /// </summary>
        /// <param name="_acc"></param>
        public static void SetSqlAccessObject(ISqlAccess _acc)
        {
            // Replaces any previously registered object. The last call wins.
            SqlAccInternal = _acc;
        }
    }
}

namespace telvenia.data
{
    /// <summary>
    /// 数据库访问客户端，由调用者实现并通过 StaticSql.SetSqlAccessObject 设置
    /// </summary>
    public interface ISqlAccess
    {
        /// <summary>
        /// 执行查询，没有记录时返回 null 或空表
        /// </summary>
        System.Data.DataTable QueryDataTable(string _sql);

        bool InsertOrUpdateObj(string _tableName, object _entity);

        bool DeleteObj(string _tableName, object _entity);
    }
}
