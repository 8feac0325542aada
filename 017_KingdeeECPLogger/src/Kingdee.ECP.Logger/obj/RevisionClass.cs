/// <summary>
/// Gives the version as Major, Minor, Build and Revision constants, and also as joined two-, three-
/// and four-part strings.
/// </summary>
static class RevisionClass
{
	public const string Major = "1";
	public const string Minor = "0";
	public const string Build = "0";
	public const string Revision = "0";

	public const string MainVersion = "1.0";
	public const string HeaderVersion = "1.0.0";
	public const string FullVersion = "1.0.0.0";
}
