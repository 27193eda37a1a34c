/*
 * Decides whether a raw Windows event carries a directory change worth handling by reading
 * positional UserData strings: a newline-separated access list at index 11, an object class at
 * index 2 and a newline-separated property list at index 12. An event passes only if some access
 * entry is a change-type right. The object must also be an organizationalUnit or
 * groupPolicyContainer, or a container whose property list names one of those two.
 */
using System;
using System.Linq;
using ObleDor;

namespace ZenriZo
{
    static class DSParseLogicExtension
    {
        public static bool ShouldHandleEvent566(this RawWinEvent p)
        {
            if (p.UserData == null)
                return false;

            // Indexes up to 12 are read below, and anything shorter than 16 entries is rejected
            // before any indexing happens.
            if (p.UserData.Length < 16)
                return false;

            // Each line is trimmed, so "Write Property\n  DELETE" yields "Write Property" and
            // "DELETE"; the comparisons below ignore case.
            var accessList = Array.ConvertAll(p.UserData[11].Split('\n'), m => m.Trim()).ToArray();
            bool bPropertyChanged = false;
            foreach (var access in accessList)
            {
                if (0 == String.Compare(access, "Create Child", true))
                {
                    bPropertyChanged = true;
                    break;
                }
                else if (0 == String.Compare(access, "Write Property", true))
                {
                    bPropertyChanged = true;
                    break;
                }
                else if (0 == String.Compare(access, "WRITE_DAC", true))
                {
                    bPropertyChanged = true;
                    break;
                }
                else if (0 == String.Compare(access, "DELETE", true))
                {
                    bPropertyChanged = true;
                    break;
                }
            }

            if (!bPropertyChanged)
                return false;

            // Any class other than these three returns false here; only container falls through to
            // the property-list check.
            var action = p.UserData[2];
            if (0 == String.Compare(action, "organizationalUnit", true))
                return true;
            else if (0 == String.Compare(action, "groupPolicyContainer", true))
                return true;
            else if (0 != String.Compare(action, "container", true))
                return false;

            var propertyList = Array.ConvertAll(p.UserData[12].Split('\n'), m => m.Trim()).ToArray();
            foreach (var property in propertyList)
            {
                if (0 == String.Compare(property, "organizationalUnit", true))
                    return true;
                else if (0 == String.Compare(property, "groupPolicyContainer", true))
                    return true;
            }

            return false;
        }
    }
}
