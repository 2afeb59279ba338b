/*
 * Declares a memberless event type by closing CompositeEvent over object.
 */
using SysaniaCommon.Events;

namespace ZenteRia.Events
{
    public class GenerateEvent : CompositeEvent<object>
    {
    }
}
