using System.Reflection;
using System.Runtime.InteropServices;

// The report prints the major and minor version; the program's registry keys carry "5.0".
[assembly: AssemblyTitle("Forensic Video Report")]
[assembly: AssemblyProduct("Forensic Video Report")]
[assembly: AssemblyVersion("5.0.0.0")]
[assembly: AssemblyFileVersion("5.0.0.0")]
[assembly: ComVisible(false)]
