/// <summary>
/// Assembly title, file version "1.0.0." with a trailing dot, and a CRLF-separated information
/// block built from RevisionClass and HgId.
/// </summary>
internal static class ThisAssembly
{
    public const string Title = "Kingdee.ECP.DataConverterFactory";
    public const string FileVersion = RevisionClass.HeaderVersion + ".";
    public const string Information = "Name=Kingdee.ECP.DataConverterFactory\r\nBuild=UNKNOW\r\nRevision=" + RevisionClass.FullVersion + "\r\nFile Revision=" + ThisAssembly.FileVersion + "\r\nMecurial Id=" + HgId.Id + "\r\n";
}
