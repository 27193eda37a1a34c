using System;
using System.Collections.Generic;
using System.Xml;
using RalriTor;

namespace TellaVo
{
    /// <summary>
    /// One record of a legacy AT table export (an XML file whose root holds one element per record, and each
    /// record one element per column), read by the rule imports.
    /// </summary>
    public class RSCache
    {
        public Dictionary<string, string> dictCol2Val { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Guid uuid { get; set; }

        public string GetStringValue(string column)
        {
            return dictCol2Val.GetStringValue(column);
        }

        public static List<RSCache> ReadXml(string path)
        {
            return ReadXml(path, null, null, null);
        }

        /// <summary>
        /// Reads the records of the export. With a suffix, the value of the key column (the rule name) gets the
        /// suffix appended, and dictOld2New maps the upper-cased old name to the new one.
        /// </summary>
        public static List<RSCache> ReadXml(string path, string suffix, string keyColumn, Dictionary<string, string> dictOld2New)
        {
            List<RSCache> result = new List<RSCache>();
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            foreach (XmlNode record in doc.DocumentElement.ChildNodes)
            {
                if (record.NodeType != XmlNodeType.Element)
                    continue;
                RSCache rc = new RSCache();
                foreach (XmlNode column in record.ChildNodes)
                {
                    if (column.NodeType == XmlNodeType.Element)
                        rc.dictCol2Val[column.Name.ToUpper()] = column.InnerText;
                }
                rc.uuid = rc.dictCol2Val.GetGuidValue("UUID") ?? Guid.Empty;
                if (!String.IsNullOrEmpty(suffix) && !String.IsNullOrEmpty(keyColumn) && rc.dictCol2Val.TryGetValue(keyColumn, out string oldName))
                {
                    string newName = oldName + suffix;
                    rc.dictCol2Val[keyColumn] = newName;
                    if (dictOld2New != null)
                        dictOld2New[oldName.ToUpper()] = newName;
                }
                result.Add(rc);
            }
            return result;
        }

        /// <summary>Fills the common rule columns of an imported rule from the record.</summary>
        public void FillRuleBaseInfo(OmegaSDKRuleTable rule, Guid folder_uuid)
        {
            rule.name = dictCol2Val.GetStringValue("NAME") ?? rule.name;
            rule.description = dictCol2Val.GetStringValue("DESCRIPTION") ?? rule.description;
        }
    }
}
