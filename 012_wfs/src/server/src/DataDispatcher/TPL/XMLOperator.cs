// TPLStockDispatcher.cs 只引用此命名空间（未用其中的类型）
namespace Kingdee.ECP.SDKInterface.TPL.XMLOperator { internal class NamespaceHolder { } }
