internal static class RevisionClass
{
			/// <summary>
	/// <para>The major version part ("1").</para>
	/// </summary>
	public const string Major = "1";

			/// <summary>
	/// <para>The minor version part ("0").</para>
	/// </summary>
	public const string Minor = "0";

			/// <summary>
	/// <para>The build number ("0").</para>
	/// </summary>
	public const string Build = "0";

			/// <summary>
	/// <para>The revision number ("0").</para>
	/// </summary>
	public const string Revision = "0";

			/// <summary>
	/// <para>The full version string ("1.0").</para>
	/// </summary>
	public const string MainVersion = Major + "." + Minor;

			/// <summary>
	/// <para>The full version string ("1.0.0").</para>
	/// </summary>
	public const string HeaderVersion = MainVersion + "." + Build;

			/// <summary>
	/// <para>The full version string ("1.0.0.0").</para>
	/// </summary>
	public const string FullVersion = HeaderVersion + "." + Revision;
}
