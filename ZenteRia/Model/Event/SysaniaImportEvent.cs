/*
 * Important event type. It starts unconfirmed from the base class, unless ServerInfo's
 * importEventAutoTerminate is on, which creates it confirmed.
 */
namespace ZenteRia.Model.Event
{
    /// <summary>
    /// 事件编辑器中定义实例，为重要事件，略特别，自动终止的重要事件，或需要确认的重要事件
    /// </summary>
    public class SysaniaImportEvent : SysaniaConfrimEvent
    {
        public SysaniaImportEvent()
        {
            this.level = EventLevel.ImportantEvent;
            if (ServerInfo.Instance.importEventAutoTerminate)
            {
                this.bConfirmed = 1;
            }
        }

    }
}
