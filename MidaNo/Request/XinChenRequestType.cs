using System.ComponentModel;
using ZenteRia.Events;
using MidaNo.XinChen;

namespace MidaNo.Request
{
    /// <summary>
    /// Request codes for the second door hardware kind, numbered 0xF0 to 0xF5; each maps to one
    /// native call in ImportXinChenDll.
    /// </summary>
    public enum XinChenRequestType
    {
        /// <summary>
        /// 远程开锁
        /// </summary>
        [Description("远程开锁")]
        XinChenUnlock = 0xF0,
        /// <summary>
        /// 远程锁闭
        /// </summary>
        [Description("远程锁闭")]
        XinChenClose = 0xF1,
        /// <summary>
        /// 远程复位
        /// </summary>
        [Description("远程复位")]
        XinChenReset = 0xF2,
        /// <summary>
        /// 同步时间
        /// </summary>
        [Description("同步时间")]
        XinChenSyncTime = 0xF3,
        /// <summary>
        /// 获取状态
        /// </summary>
        [Description("获取状态")]
        XinChenGetStatus = 0xF4,
        /// <summary>
        /// 获取事件
        /// </summary>
        [Description("获取事件")]
        XinChenGetEventList = 0xF5
    }
}
