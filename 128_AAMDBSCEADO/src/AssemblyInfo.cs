using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("AAM_DB_SCE")]
[assembly: AssemblyProduct("AAM_DB_SCE")]
[assembly: AssemblyCopyright("Copyright © VELDERIX 2017")]
[assembly: AssemblyTrademark("VELDERIX")]
[assembly: AssemblyCompany("PELVATRA Software GmbH")]

// Version information for an assembly consists of the following four values:
//  Major Version
//  Minor Version
//  Build Number
//  Revision
[assembly: AssemblyDescription("PRODUCTION TREE")]
[assembly: AssemblyConfiguration("Release")]
[assembly: AssemblyVersion("2.2.2607.21")]
[assembly: AssemblyFileVersion("2.2.2607.21")]


// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("ebe24891-2ca8-43c3-8d8d-e124c963616d")]

[assembly: AssemblyFlags(AssemblyNameFlags.PublicKey)]
