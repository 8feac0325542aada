/**
 * 当前构建的Revision编号(结果示例："a52f8e8775f9+")*/
 
class HgId
{
    /// <summary>
    /// As a const, its value is copied into referencing assemblies at their build.
    /// </summary>
    public const string Id = "a52f8e8775f9";
    public const string Revision = "";
}
