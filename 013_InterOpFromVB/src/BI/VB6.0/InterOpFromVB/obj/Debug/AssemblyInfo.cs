using System;
using System.Reflection;
using System.Runtime.InteropServices;

//
// General Information about an assembly is controlled through the following           
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
//
[assembly: AssemblyTitle("Kingdee.ECP.InterOpFromVB")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("Kingdee.ECP.InterOpFromVB")]
[assembly: AssemblyCopyright("Copyright © Microsoft 2015")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]		

// This sets the default COM visibility of types in the assembly to invisible.
// If you need to expose a type to COM, use [ComVisible(true)] on that type.
[assembly: ComVisible(false)]

[assembly:Guid("fc2ffef8-0178-47a8-8901-2014aaf04e52")]

[assembly: AssemblyVersion("0.0.0.0")]
