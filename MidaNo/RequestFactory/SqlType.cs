namespace MidaNo.RequestFactory
{
    #region 公共请求操作命令-如果请求是直接修改数据库

    /// <summary>
    /// None is -1, so Update, Delete and Insert get 0, 1 and 2 implicitly.
    /// </summary>
    public enum SqlType
    {
        /// <summary>
        /// 什么也不做-响应人家的
        /// </summary>
        None = -1,
        /// <summary>
        /// 数据库更改代码
        /// </summary>
        Update,
        /// <summary>
        /// 数据库删除代码
        /// </summary>
        Delete,
        /// <summary>
        /// 数据库插入代码
        /// </summary>
        Insert,
    } 

    #endregion
}
