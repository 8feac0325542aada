/// <summary>
/// Holds this assembly's build metadata as compile-time string constants, grouped as source-control
/// identifiers, library title and GUID, separate version parts, composed version strings, and
/// assembly title and information text.
/// </summary>
internal class HgId
{
    public const string Id = "";
    public const string Revision = "";
}

internal static class LibraryInfo
{
    public const string Title = "Kingdee.ECP.DataConverterInterface";
    public const string Guid = "9a941a18-45ef-423d-a86e-bb1e28a33e4a";
}

internal static class RevisionClass
{
    public const string Major = "1";
    public const string Minor = "0";
    public const string Build = "0";
    public const string Revision = "0";
    /// <summary>
    /// The composed strings repeat Major, Minor, Build and Revision joined by dots, so changing one
    /// part means editing the composed strings too.
    /// </summary>
    public const string MainVersion = "1.0";
    public const string HeaderVersion = "1.0.0";
    public const string FullVersion = "1.0.0.0";
}

internal static class ThisAssembly
{
    public const string Title = "Kingdee.ECP.DataConverterInterface";
    public const string FileVersion = "1.0.0.";
    public const string Information = "Name=Kingdee.ECP.DataConverterInterface\r\nBuild=UNKNOW\r\nRevision=1.0.0.0\r\nFile Revision=1.0.0.\r\nMecurial Id=\r\n";
}
