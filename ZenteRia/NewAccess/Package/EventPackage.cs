/*
 * Package type with no members of its own; all of its state is the header that PackgeBase creates.
 */
using SysaniaCommon;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Struct;

namespace ZenteRia.NewAccess.Package
{
    public class EventPackage : PackgeBase
    {
        public EventPackage()
        {
        }
    }
}
