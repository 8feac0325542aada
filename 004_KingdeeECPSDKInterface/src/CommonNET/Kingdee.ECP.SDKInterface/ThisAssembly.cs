/*
 * Assembly title, file version and a descriptive text block kept as compile-time constants, with
 * missing-XML-doc warnings suppressed.
 */
#pragma warning disable 1591

internal static class ThisAssembly
{
	public const string Title = "Kingdee.ECP.SDKInterface";
	public const string FileVersion = "1.0.0.";
	/// <summary>
	/// Each key=value line ends with CRLF.
	/// </summary>
	public const string Information = "Name=" + "Kingdee.ECP.SDKInterface" + "\r\n" +
									  "Build=" + "UNKNOW" + "\r\n" + 
									  "Revision=" + "1.0.0.0" + "\r\n" + 
									  "File Revision=" + "1.0.0." + "\r\n" + 
									  "Mecurial Id=" + "" + "\r\n";
}

#pragma warning restore 1591
