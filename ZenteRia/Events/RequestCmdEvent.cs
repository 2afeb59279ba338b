/*
 * Declares a memberless event type by closing CompositeEvent over string.
 */
using SysaniaCommon.Events;

namespace ZenteRia.Events
{
    public class RequestCmdEvent : CompositeEvent<string>
    {
    }
}
