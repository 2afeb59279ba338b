/*
 * Marks events that need confirmation by starting them with bConfirmed 0, which subclasses may
 * override.
 */
namespace ZenteRia.Model.Event
{
    /// <summary>
    /// 事件编辑器中定义实例，为需要确认的事件，包括重要事件和紧急事件
    /// </summary>
    public abstract class SysaniaConfrimEvent : SysaniaEvent
    {
        public SysaniaConfrimEvent()
        {
            this.bConfirmed = 0;
        }

    }
}
