// 引用了但未使用其中任何类型的命名空间（库存同步服务端 Kingdee.SyncStock.Core / Common.Domain / Common.Thrift 不在代码中）
namespace Kingdee.SyncStock.Core { internal class NamespaceHolder { } }
namespace Kingdee.SyncStock.Common.Domain { internal class NamespaceHolder { } }
namespace Kingdee.SyncStock.Common.Thrift { internal class NamespaceHolder { } }
