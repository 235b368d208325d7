// Stand-in for the import table of opencvewf's native half. The assembly was C++/CLI: its
// managed code called the C runtime, the C++ library and OpenCV through the module's own import
// thunks, which the decompiler wrote as DllImport with no library and no entry name. A pure IL
// assembly has no such thunks, so in Module1 this attribute takes the place of
// System.Runtime.InteropServices.DllImportAttribute and binds nothing: those externs are, like the
// in-module ones, native code that is not part of this build, and a call to one fails. The few
// that the managed classes reach (malloc, new, delete) have stand-in bodies in Module1.Native.cs.
using System;
using System.Runtime.InteropServices;

[AttributeUsage(AttributeTargets.Method)]
internal sealed class DllImportAttribute : Attribute
{
    public DllImportAttribute(string dllName)
    {
    }

    public string EntryPoint;
    public bool SetLastError;
    public CallingConvention CallingConvention;
}
