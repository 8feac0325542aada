// Stand-in for the Kingdee Order100 client SDK: namespaces the callers import but take nothing from.
namespace Kingdee.Order100.SDK.Client { internal class NamespaceMarker { } }
namespace Kingdee.Order100.SDK.Enums { internal class NamespaceMarker { } }
namespace Kingdee.Order100.SDK.Manager { internal class NamespaceMarker { } }
