// Prerequisite definition XML (read by TorraBex.Test.ReadDefinitionXml through XmlSerializer).
// Written from its callers in 157_TorraBex, 164_ARGENTPREREQUISITESTEST, 033_TorlaTix and 069_CalneNia.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace PelvatraPrerequisiteXml
{
    public enum LogicOper
    {
        EQ,     // equal
        NQ,     // not equal
        GT,     // greater than
        GE,     // greater or equal
        LT,     // less than
        LE,     // less or equal
        EQC,    // text equal (case insensitive)
        NQC,    // text not equal (case insensitive)
        SC,     // text contains
        NSC,    // text does not contain
        RM,     // regular expression match
    }

    // <Prerequisites><Prerequiste Name="..."><Conditions>...</Conditions><Tests>...</Tests></Prerequiste>...</Prerequisites>
    [XmlRoot("Prerequisites")]
    public class Prerequisites
    {
        [XmlElement("Prerequiste")]
        public List<Prerequiste> Collection = new List<Prerequiste>();
    }

    public class Prerequiste
    {
        [XmlAttribute]
        public string Name;

        // true: passed when any one test passes; false: all tests must pass
        [XmlAttribute]
        public bool bAnyTest;

        // all must be met, else the tests are skipped
        [XmlArray("Conditions")]
        [XmlArrayItem(typeof(OSVer)), XmlArrayItem(typeof(DotNetVer)), XmlArrayItem(typeof(KBInstall)), XmlArrayItem(typeof(PhysicalMemory)),
         XmlArrayItem(typeof(CpuCore)), XmlArrayItem(typeof(PSVer)), XmlArrayItem(typeof(PSModule)), XmlArrayItem(typeof(FreeSpace)),
         XmlArrayItem(typeof(WindowService)), XmlArrayItem(typeof(WindowProcess)), XmlArrayItem(typeof(RegVal)), XmlArrayItem(typeof(CLI)),
         XmlArrayItem(typeof(WinPerf))]
        public List<TestBase> Conditions = new List<TestBase>();

        [XmlArray("Tests")]
        [XmlArrayItem(typeof(OSVer)), XmlArrayItem(typeof(DotNetVer)), XmlArrayItem(typeof(KBInstall)), XmlArrayItem(typeof(PhysicalMemory)),
         XmlArrayItem(typeof(CpuCore)), XmlArrayItem(typeof(PSVer)), XmlArrayItem(typeof(PSModule)), XmlArrayItem(typeof(FreeSpace)),
         XmlArrayItem(typeof(WindowService)), XmlArrayItem(typeof(WindowProcess)), XmlArrayItem(typeof(RegVal)), XmlArrayItem(typeof(CLI)),
         XmlArrayItem(typeof(WinPerf))]
        public List<TestBase> Tests = new List<TestBase>();
    }

    public abstract class TestBase
    {
        [XmlAttribute]
        public string Comment;
    }

    // a version (dotted numbers) or text compared with LogicOper
    public class TestVersionString
    {
        [XmlAttribute]
        public string Version;

        [XmlAttribute]
        public LogicOper LogicOper = LogicOper.GE;

        // compare the found version (and service pack text, when one is found) against this test
        public bool Test(string version, string servicePack)
        {
            string found = version ?? string.Empty;
            string wanted = Version ?? string.Empty;
            switch (LogicOper)
            {
                case LogicOper.EQC: return string.Compare(found, wanted, true) == 0;
                case LogicOper.NQC: return string.Compare(found, wanted, true) != 0;
                case LogicOper.SC: return (found + " " + servicePack).IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0;
                case LogicOper.NSC: return (found + " " + servicePack).IndexOf(wanted, StringComparison.OrdinalIgnoreCase) < 0;
                case LogicOper.RM: return Regex.IsMatch(found, wanted, RegexOptions.IgnoreCase);
            }
            int cmp = CompareVersion(found, wanted);
            switch (LogicOper)
            {
                case LogicOper.EQ: return cmp == 0;
                case LogicOper.NQ: return cmp != 0;
                case LogicOper.GT: return cmp > 0;
                case LogicOper.GE: return cmp >= 0;
                case LogicOper.LT: return cmp < 0;
                default: return cmp <= 0;
            }
        }

        // compare only as many dotted parts as the wanted version holds ("4.7" matches "4.7.2")
        private static int CompareVersion(string found, string wanted)
        {
            string[] f = found.Trim().TrimStart('v', 'V').Split('.');
            string[] w = wanted.Trim().TrimStart('v', 'V').Split('.');
            for (int i = 0; i < w.Length; i++)
            {
                long a = (i < f.Length) ? LeadingNumber(f[i]) : 0;
                long b = LeadingNumber(w[i]);
                if (a != b) return a < b ? -1 : 1;
            }
            return 0;
        }

        private static long LeadingNumber(string s)
        {
            Match m = Regex.Match(s ?? string.Empty, @"^\s*(\d+)");
            return m.Success ? long.Parse(m.Groups[1].Value) : 0;
        }
    }

    public class OSVer : TestBase
    {
        [XmlElement]
        public TestVersionString VersionTest;
    }

    public class DotNetVer : TestBase
    {
        // every version test must match one installed .NET Framework
        [XmlElement("VersionTest")]
        public List<TestVersionString> Collection = new List<TestVersionString>();
    }

    public class KBInstall : TestBase
    {
        // comma separated list of KB names
        [XmlAttribute]
        public string KBName;
    }

    public class PhysicalMemory : TestBase
    {
        // MB
        [XmlAttribute]
        public double LowLimit;
    }

    public class CpuCore : TestBase
    {
        [XmlAttribute]
        public int LowLimit;
    }

    public class PSVer : TestBase
    {
        [XmlElement]
        public TestVersionString VersionTest;
    }

    public class PSModule : TestBase
    {
        [XmlAttribute]
        public string ModuleName;

        [XmlElement]
        public TestVersionString VersionTest;
    }

    public class FreeSpace : TestBase
    {
        [XmlAttribute]
        public string Drive;

        // MB
        [XmlAttribute]
        public double LowLimit;
    }

    public class WindowService : TestBase
    {
        [XmlAttribute]
        public string Name;

        [XmlAttribute]
        public bool bCheckRunning;
    }

    public class WindowProcess : TestBase
    {
        [XmlAttribute]
        public string Name;

        [XmlAttribute]
        public string Args;

        [XmlAttribute]
        public bool bExist = true;

        [XmlAttribute]
        public int HandleLimit;

        [XmlAttribute]
        public double MemoryLimit;
    }

    public class RegVal : TestBase
    {
        // key path under HKLM
        [XmlAttribute]
        public string RegHive;

        // value name
        [XmlAttribute]
        public string RegKey;

        [XmlAttribute]
        public string Value;

        [XmlAttribute]
        public LogicOper LogicOper;

        [XmlAttribute]
        public bool bVersonString;

        [XmlAttribute]
        public bool OKNotExist;

        // the value is read as text (REG_SZ) unless it is compared as a number (REG_DWORD)
        public bool IsRegSZ()
        {
            if (bVersonString) return true;
            switch (LogicOper)
            {
                case LogicOper.EQC:
                case LogicOper.NQC:
                case LogicOper.SC:
                case LogicOper.NSC:
                case LogicOper.RM:
                    return true;
            }
            return !UInt32.TryParse(Value, out _);
        }
    }

    public class CLI : TestBase
    {
        [XmlAttribute]
        public string Program;

        // seconds
        [XmlAttribute]
        public int Timeout;

        [XmlAttribute]
        public LogicOper LogicOper;

        [XmlAttribute]
        public int ExitCode;
    }

    public class WinPerf : TestBase
    {
        [XmlAttribute]
        public string Object;

        [XmlAttribute]
        public string Counter;

        [XmlAttribute]
        public string Instance;

        [XmlAttribute]
        public LogicOper LogicOper;

        [XmlAttribute]
        public double Value;
    }
}
