using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

// Information about this assembly is defined by the following attributes.

[assembly: AssemblyTitle("Breezer")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Ixnerix Apps")]
[assembly: AssemblyProduct("Breezer")]
[assembly: AssemblyCopyright("Copyright ©  2014")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// This sets the default COM visibility of types in the assembly to invisible.
// If you need to expose a type to COM, use [ComVisible(true)] on that type.
[assembly: ComVisible(false)]

// The tests reach the program's internal classes (ProxyLauncher, the services).
[assembly: InternalsVisibleTo("Breezer.Tests")]

[assembly: NeutralResourcesLanguage("en-EN", UltimateResourceFallbackLocation.Satellite)]

[assembly: AssemblyVersion("2.0.9.0")]
[assembly: AssemblyFileVersion("2.0.9.0")]
