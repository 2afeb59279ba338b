/*
 * Status event type; it keeps the general event's confirmed state and GeneralEvent level
 * unchanged.
 */
namespace ZenteRia.Model.Event
{
    /// <summary>
    /// 事件编辑器中定义实例，不产生事件记录，为状态记录
    /// </summary>
    public class SysaniaStatusEvent : SysaniaGeneralEvent
    {
        public SysaniaStatusEvent()
        {
        }

    }
}
