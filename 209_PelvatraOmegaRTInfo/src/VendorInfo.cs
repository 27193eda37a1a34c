// The Omega SDK packages (tool sets) installed beside the programs, written from the callers in 033_TorlaTix,
// 069_CalneNia and 071_PririTra: each package has a name, an assembly prefix (abbrev, the <prefix>WebApi/Marshal
// plug-ins), its rule and its prerequisite definition XML. The list is read from Vendors.json in the program folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrareVel;
using Newtonsoft.Json;

namespace PelvatraOmegaRTInfo
{
    public class VendorInfo : VendorInfoBase
    {
        public const string VendorFile = "Vendors.json";

        /// <summary>
        /// Prerequisite definition XML of the package, a file in the program folder
        /// </summary>
        public string prerequisite_xml { get; set; }

        public static List<VendorInfo> GetVendors()
        {
            string path = Path.Combine(Utilities.GetCurrentAssemblyDirectory(), VendorFile);
            if (!File.Exists(path))
                return new List<VendorInfo>();
            return JsonConvert.DeserializeObject<List<VendorInfo>>(File.ReadAllText(path)) ?? new List<VendorInfo>();
        }

        /// <summary>
        /// The prerequisite XML of a package by its name; null when no such package is installed
        /// </summary>
        public static string GetPrequisiteXml(string name)
        {
            VendorInfo vendor = GetVendors().FirstOrDefault(m => string.Compare(m.name, name, true) == 0);
            if (vendor == null || string.IsNullOrEmpty(vendor.prerequisite_xml))
                return null;
            string path = Path.Combine(Utilities.GetCurrentAssemblyDirectory(), vendor.prerequisite_xml);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }
    }
}
