/*
 * Ordinary event type, created already confirmed (bConfirmed 1) with level
 * EventLevel.GeneralEvent.
 */
namespace ZenteRia.Model.Event
{
    using ZenteRia;

    /// <summary>
    /// 事件编辑器中定义实例，为普通事件
    /// </summary>
    public class SysaniaGeneralEvent : SysaniaEvent
    {
        public SysaniaGeneralEvent()
        {
            this.bConfirmed = 1;
            this.level = EventLevel.GeneralEvent;
        }

    }
}
