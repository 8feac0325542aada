/// <summary>
/// Constants giving this library's title and a fixed GUID.
/// </summary>
internal static class LibraryInfo
{
    public const string Title = "Kingdee.ECP.DataConverterFactory";
    public const string Guid = "55a9cbf2-88d6-4a76-9554-02ba94085130";
}
