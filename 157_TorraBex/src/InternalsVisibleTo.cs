// 018 AldeZo's test connect uses TorraBexExtensions.GetInstalledModuleInfo.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("AldeZo")]
