#pragma warning disable 1591

internal static class RevisionClass
{
    public const string Build = "0";

    public const string Minor = "0";

    public const string Revision = "0";

    public const string Major = "1";

    public const string HeaderVersion = RevisionClass.Major + "." + RevisionClass.Minor + "." + RevisionClass.Build;

    public const string FullVersion = RevisionClass.HeaderVersion + "." + RevisionClass.Revision;

    public const string MainVersion = RevisionClass.Major + "." + RevisionClass.Minor;
}
