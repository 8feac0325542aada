/// <summary>
/// Values are const, so each use is fixed at compile time; edit here, then rebuild.
/// </summary>
internal static class LibraryInfo
{
			/// <summary>
	/// <para>The title ("Kingdee.ECP.SDKInterface").</para>
	/// </summary>
	public const string Title = "Kingdee.ECP.SDKInterface";

			/// <summary>
	/// <para>The GUID ("1137332a-8f7b-463c-a625-a8da60ea8fdb").</para>
	/// </summary>
	public const string Guid = "1137332a-8f7b-463c-a625-a8da60ea8fdb";
}
