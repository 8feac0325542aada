using System.Runtime.InteropServices;

internal class HgId
{
    public const string Id = "";
    public const string Revision = "";
}

internal static class LibraryInfo
{
    public const string Title = "Kingdee.ECP.InterOpFromVB";
    public const string Guid = "463de5d2-4686-46f5-8fe6-ae78f356a91f";
}
