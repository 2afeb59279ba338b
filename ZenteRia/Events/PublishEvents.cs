/*
 * Declares a memberless event type, another CompositeEvent closed over object.
 */
using SysaniaCommon.Events;

namespace ZenteRia.Events
{
    public class PublishEvents : CompositeEvent<object>
    {
    }
}
