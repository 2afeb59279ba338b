namespace NormeTec {
    /// <summary>
    ///     数据库访问类
    /// </summary>
    public class DataAccess {
        /// <summary>
        ///     数据库实例
        ///     连接访问后保持打开状态
        /// </summary>
        public static readonly DbHelper helper = new DbKeepConnectionHelper();

        /// <summary>
        ///     sqlserver数据库实例
        /// </summary>
        public static readonly SQLSqlServer SqlHelper = new SQLSqlServer();

    }
}
