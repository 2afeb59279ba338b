/*
 * Emergency event type: a confirmation-required event whose constructor fixes its level to
 * EventLevel.EmergencyEvent.
 */
namespace ZenteRia.Model.Event
{
    /// <summary>
    /// 事件编辑器中定义实例，为紧急事件
    /// </summary>
    public class SysaniaEmergencyEvent : SysaniaConfrimEvent
    {
        public SysaniaEmergencyEvent()
        {
            this.level = EventLevel.EmergencyEvent;
        }

    }
}
