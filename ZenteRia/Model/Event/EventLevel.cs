using System.ComponentModel;

namespace ZenteRia.Model.Event
{
    /// <summary>
    /// 事件级别
    /// </summary>
    public enum EventLevel
    {
        /// <summary>
        /// 一般事件
        /// </summary>
        [Description("一般事件")]
        GeneralEvent = 2,
        /// <summary>
        /// 重要事件
        /// </summary>
        [Description("重要事件")]
        ImportantEvent = 1,
        /// <summary>
        /// 紧急事件
        /// </summary>
        [Description("紧急事件")]
        EmergencyEvent = 0,
        /// <summary>
        /// 所有事件
        /// </summary>
        [Description("所有事件")]
        All = -1,
    }
}
