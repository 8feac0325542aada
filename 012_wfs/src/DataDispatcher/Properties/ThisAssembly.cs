/*
 * Constant title, file version and a multi-line information string for the assembly, built
 * entirely at compile time.
 */
#pragma warning disable 1591

internal static class ThisAssembly
{
    public const string FileVersion = "1.0.0.";

    public const string Information =
        "Name=Kingdee.ECP.DataDispatcher\r\n" + 
        "Build=UNKNOW\r\n" +
        "Revision=1.0.0.0\r\n" +
        "File Revision=1.0.0." + "\r\n" +
        "Mecurial Id=" + "\r\n";

    public const string Title = "Kingdee.ECP.DataDispatcher";
}
