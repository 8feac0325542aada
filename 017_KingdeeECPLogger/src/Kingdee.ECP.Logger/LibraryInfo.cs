/*
 * Sets the assembly metadata attributes and takes the title and COM GUID from LibraryInfo
 * constants, so those values are defined in one place.
 */
using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle(LibraryInfo.Title)]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Kingdee")]
[assembly: AssemblyProduct("Kingdee.ECP.Framework v4.0.30319")]
[assembly: AssemblyCopyright("Copyright © Kingdee 2011")]
[assembly: AssemblyTrademark("Kingdee")]
[assembly: AssemblyCulture("")]
[assembly: Guid(LibraryInfo.Guid)]
/// <summary>
/// The members must be const so that assembly attributes can use them at compile time.
/// </summary>
static class LibraryInfo
{
	public const string Title = "Kingdee.ECP.Logger";
	public const string Guid = "0077d07e-af8b-4575-9a61-110af48295f0";
}
