using SysaniaCommon.Events;

namespace ZenteRia.NewAccess.EventMsg
{
    /// <summary>
    /// 监听网络阶段的  管理器发送的消息
    /// </summary>
    public class NewAccessMsg : CompositeEvent<string>
    {
    }

}
