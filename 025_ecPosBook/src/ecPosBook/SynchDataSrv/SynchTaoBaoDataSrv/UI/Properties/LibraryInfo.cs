/// <summary>
/// Holds the assembly title and GUID as compile-time constants, matching the values given in the
/// assembly attributes.
/// </summary>
internal static class LibraryInfo
{
    public const string Title = "Kingdee.SynchDataSrv.UI";
    public const string Guid = "f8aca848-b403-4b10-b0fc-7ce0ffc6ebba";
}

internal static class ThisAssembly
{
    public const string Title = "Kingdee.SynchDataSrv.UI";
    public const string FileVersion = "1.0.0.";
    public const string Information = "Name=Kingdee.SynchDataSrv.UI\r\nBuild=UNKNOW\r\nRevision=1.0.0.0\r\nFile Revision=1.0.0.\r\nMecurial Id=\r\n";
}
