using System.ComponentModel;

namespace ZenteRia.Model.Message
{
    /// <summary>
    /// 消息请求类型
    /// </summary>
    public enum InputMessageType
    {
        /// <summary>
        /// Values are explicit and leave a gap before 59. Keep the existing numbers when adding a
        /// type.
        /// </summary>
        [Description("请求登录")]
        Login = 0, 
         /// <summary>
         ///  请求 查询   
         /// </summary>
        [Description("请求查询")]
        SqlInquery = 1,
        /// <summary>
        /// 请求 操作 (如执行一些事务)
        /// </summary>
        [Description("请求操作")]
        Sql = 2,  
        /// <summary>
        /// 非SQL请求（一般是跟设备进行交互）
        /// </summary>
        [Description("非SQL请求")]
        NonSqlControlCmd = 59,
    }
}
