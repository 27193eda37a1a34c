using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using AAM_DATA.Models;
using HtmlAgilityPack;

namespace AAMHelper
{
    // Members that Helper, AAMExtensions and the XferData classes call and that the tree holds nowhere
    public static class AAMHelperExtensions
    {
        // Name of a knowledge-base entry in backups and restore lists: the fields that tell one entry from another
        public static string KeyName(this KBTable kb)
        {
            return string.Join("\\", kb.vendor, kb.application, kb.machine_type, kb.machine, kb.rule);
        }
    }

    // HTML of an alert message as plain text (HtmlAgilityPack)
    public static class HtmlUtilities
    {
        public static string ConvertToPlainText(string html)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(html ?? string.Empty);
            var sw = new StringWriter();
            ConvertTo(doc.DocumentNode, sw);
            return sw.ToString();
        }

        static void ConvertTo(HtmlNode node, TextWriter outText)
        {
            switch (node.NodeType)
            {
                case HtmlNodeType.Comment:
                    break;
                case HtmlNodeType.Text:
                    string parent = node.ParentNode.Name;
                    if (parent == "script" || parent == "style")
                        break;
                    string text = HtmlEntity.DeEntitize(((HtmlTextNode)node).Text);
                    if (text.Trim().Length > 0)
                        outText.Write(text);
                    break;
                default:
                    if (node.Name == "br")
                        outText.Write(Environment.NewLine);
                    foreach (HtmlNode child in node.ChildNodes)
                        ConvertTo(child, outText);
                    if (node.Name == "p" || node.Name == "div" || node.Name == "tr" || node.Name == "li")
                        outText.Write(Environment.NewLine);
                    break;
            }
        }
    }
}
