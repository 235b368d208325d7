using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.

[assembly: AssemblyTitle("MotionDeblur Plugin")]
[assembly: AssemblyDescription("Remove Motion Blur for faces")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("PelteVio")]
[assembly: AssemblyProduct("FaceVACS-DBScan")]
[assembly: AssemblyCopyright("Copyright ©  2018")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: ThemeInfo(
    ResourceDictionaryLocation.None, //where theme specific resource dictionaries are located
                                         //(used if a resource is not found in the page, 
                                         // or application resource dictionaries)
    ResourceDictionaryLocation.SourceAssembly //where the generic resource dictionary is located
                                              //(used if a resource is not found in the page, 
                                              // app, or any theme specific resource dictionaries)
)]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
[assembly: AssemblyVersion("5.14.2088.1149")]
[assembly: AssemblyFileVersion("5.14.2088.1149")]
