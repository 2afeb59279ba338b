// Stand-in for the maker's common library (outside code), written from its callers.
// The tree imports these namespaces but uses nothing from them; a namespace only exists in a
// compiled library when it holds a type, so each gets one internal placeholder.
namespace SysaniaCommon.NetWork { internal static class NamespacePlaceholder { } }
namespace SysaniaCommon.Util { internal static class NamespacePlaceholder { } }
namespace SysaniaCommon.Thread { internal static class NamespacePlaceholder { } }
namespace SysaniaCommon.EntityFactory { internal static class NamespacePlaceholder { } }
namespace SysaniaCommon.Function { internal static class NamespacePlaceholder { } }
