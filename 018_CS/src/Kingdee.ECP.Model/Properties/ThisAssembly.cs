/// <summary>
/// Holds compile-time constants for the assembly: its title and GUID, version parts and their
/// joined version strings, and a CRLF-separated information text. Because they are const, their
/// values are copied into any code that reads them when that code is compiled.
/// </summary>
internal static class LibraryInfo
{
    public const string Title = "Kingdee.ECP.Model";
    public const string Guid = "4da40a95-1fcc-424b-bd44-0621944fb426";
}

internal static class RevisionClass
{
    public const string Major = "1";
    public const string Minor = "0";
    public const string Build = "0";
    public const string Revision = "0";
    public const string MainVersion = "1.0";
    public const string HeaderVersion = "1.0.0";
    public const string FullVersion = "1.0.0.0";
}

internal static class ThisAssembly
{
    public const string Title = "Kingdee.ECP.Model";
    public const string FileVersion = "1.0.0.";
    public const string Information = "Name=Kingdee.ECP.Model\r\nBuild=UNKNOW\r\nRevision=1.0.0.0\r\nFile Revision=1.0.0.\r\nMecurial Id=\r\n";
}
