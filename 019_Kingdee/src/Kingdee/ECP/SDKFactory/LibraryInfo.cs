/*
 * Defines the library's title and a GUID as compile-time string constants.
 */
using System;

static class LibraryInfo
{
    public const string Title = "Kingdee.ECP.SDKFactory";
    public const string Guid = "b1dc7e2a-b5d9-4028-bb1e-5f286a24b3b8";
}
