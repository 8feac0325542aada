/// <summary>
/// Holds the assembly's title, file version and an Information string of CRLF-separated Name=Value
/// lines, all as constants.
/// </summary>
static class ThisAssembly
{
    public const string Title = "Kingdee.ECP.SDKFactory";
    public const string FileVersion = "1.0.0.";
    public const string Information = "Name=Kingdee.ECP.SDKFactory\r\nBuild=UNKNOW\r\nRevision=1.0.0.0\r\nFile Revision=1.0.0.\r\nMecurial Id=\r\n";
}
