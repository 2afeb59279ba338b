using System.ComponentModel;

namespace MidaNo
{
    /// <summary>
    /// 门禁通道请求（Accesstunnel_request.ri）
    /// </summary>
    public enum RequestCommand
    {
        /// <summary>
        /// 远程开门（读取实际刷卡卡号）
        /// </summary>
        RemoteOpenDoorRequest = 1,
        /// <summary>
        /// 延时考勤（中心验证）
        /// </summary>
        DelayedCardRequest = 2,
    }

    /// <summary>
    /// 权限号码类型（accesspri.idtype）
    /// </summary>
    public enum AccessPerType
    {
        [Description("卡号")]
        卡号 = 1,
        [Description("身份证")]
        身份证 = 2,
    }

    /// <summary>
    /// 子控制器类型（access_dev.fi1..fi5）
    /// </summary>
    public enum SubControllerType
    {
        [Description("公安联网")]
        公安联网 = 1,
    }
}

namespace MidaNo.HY
{
    /// <summary>
    /// 机芯柜事件号：上线、下线同 GenerateEventType.OnLine/Offline
    /// </summary>
    public enum EVENT_TYPE
    {
        DEV_TYPE_ONLINE = 240,
        DEV_TYPE_OFFLINE = 241,
        DEV_TYPE_DEV_STATUS = 242,
    }

    /// <summary>
    /// HYCM_SetParam/HYCM_GetParam 的参数类型
    /// </summary>
    public enum HY_TYPE
    {
        HY_TIME_SYNC = AC_PARAM_TYPE.SET_SYSTIME,
        HY_GET_DEV_STAT = AC_PARAM_TYPE.GET_DEV_STATUS,
    }
}
