internal static class RevisionClass
{
    public const string Major = "1";
    public const string Minor = "0";
    public const string Build = "0";
    public const string Revision = "0";

    public const string MainVersion = Major + "." + Minor;
    public const string HeaderVersion = MainVersion + "." + Build;
    public const string FullVersion = HeaderVersion + "." + Revision;
}
