using System.ComponentModel;

namespace MidaNo.Message
{
    /// <summary>
    /// Kinds of client message; values are implicit, so Login is 0, SqlInquery is 1 and Sql is 2.
    /// Reordering changes them.
    /// </summary>
    public enum InputMessageType
    {
        /// <summary>
        /// 请求登录
        /// </summary>
        [Description("请求登录")]
        Login,
        /// <summary>
        /// 请求查询
        /// </summary>
        [Description("请求查询")]
        SqlInquery,
        /// <summary>
        /// 请求操作
        /// </summary>
        [Description("请求操作")]
        Sql
    }
}
