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
