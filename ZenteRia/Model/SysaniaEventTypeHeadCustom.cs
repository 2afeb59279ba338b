using System.ComponentModel;

namespace ZenteRia.Model
{
    /// <summary>
    /// 数据报文 头部补充定义 事件类型
    /// 0xA100 新门禁系统验证事件类型重定义
    /// 0xB100 新门禁系统锁具事件类型重定义
    /// </summary>
    public enum SysaniaEventTypeHeadCustom
    {
        /// <summary>
        /// 新门禁验证事件   0xA100
        /// </summary>
        [Description("新门禁验证事件重定义")]
        newAccess_verify_EventTypeHeadCustom = 41216,
        /// <summary>
        /// 新门禁系统锁具事件  0xB100
        /// </summary>
        [Description("新门禁系统锁具事件重定义")]
        newAccess_sys_locke_EventTypeHeadCustom = 45312,
    }
}
