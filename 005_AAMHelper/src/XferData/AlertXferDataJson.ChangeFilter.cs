/*
 * Builds the text of a filter condition on DISCRIMINATOR, CATEGORY and FOLDER_PATH that limits
 * alert records to this object's subtype and folder. The subtype picks a fixed condition for the
 * Unix-action kinds and for the 'correction' and 'notification' groups, and any other subtype is
 * matched as a discriminator value. A folder adds a path equality joined by AND, and with neither
 * subtype nor folder set the result is an empty string.
 */
using System;
using System.Data.SqlClient;
using AAM_DATA;
using AAM_DAL;

namespace AAMHelper.XferData
{
    public partial class AlertXferDataJson : AAMXferDataJson
    {
        protected override string GetChangeFilter()
        {
            string query = string.Empty;

            // A null or empty subtype leaves query empty, so only the folder, if one is set, can
            // limit the records.
            if (!string.IsNullOrEmpty(subtype))
            {
                // The subtype is lowercased before the switch, so 'AlertAIX' and 'alertaix' select
                // the same branch.
                switch (subtype.ToLower())
                {
                    case "alertlinux":
                        query = string.Format(@"DISCRIMINATOR = 'alertunixaction' AND CATEGORY = {0}", (int)AAMCommon.AAM_Alert_UnixAction_Category.LINUX);
                        break;
                    case "alertaix":
                        query = string.Format(@"DISCRIMINATOR = 'alertunixaction' AND CATEGORY = {0}", (int)AAMCommon.AAM_Alert_UnixAction_Category.AIX);
                        break;
                    case "alerthpux":
                        query = string.Format(@"DISCRIMINATOR = 'alertunixaction' AND CATEGORY = {0}", (int)AAMCommon.AAM_Alert_UnixAction_Category.HPUX);
                        break;
                    case "alertsolaris":
                        query = string.Format(@"DISCRIMINATOR = 'alertunixaction' AND CATEGORY = {0}", (int)AAMCommon.AAM_Alert_UnixAction_Category.SUNOS);
                        break;
                    case "alertsco":
                        query = string.Format(@"DISCRIMINATOR = 'alertunixaction' AND CATEGORY = {0}", (int)AAMCommon.AAM_Alert_UnixAction_Category.SCO);
                        break;
                    case "alertunixaction":
                        // Matches the AIX, HPUX, SUNOS and SCO category values together under the
                        // single 'alertunixaction' discriminator.
                        query = string.Format(@"DISCRIMINATOR = 'alertunixaction' AND CATEGORY IN ({0}, {1}, {2}, {3})", (int)AAMCommon.AAM_Alert_UnixAction_Category.AIX, (int)AAMCommon.AAM_Alert_UnixAction_Category.HPUX, (int)AAMCommon.AAM_Alert_UnixAction_Category.SUNOS, (int)AAMCommon.AAM_Alert_UnixAction_Category.SCO);
                        break;
                    case "correction":
                        query = @"DISCRIMINATOR in ('alertunixaction', 'alertas400', 'alertwmiaction', 'alertps', 'alertsql', 'alertcommand', 'alertreboot', 'alertservice')";
                        break;
                    case "notification":
                        query = @"DISCRIMINATOR in ('alertservicenow', 'alertservicemanager', 'alertopsgenie', 'alertbeep', 'alertemail', 'alerteventlog', 'alerthelpdesk', 'alertmessage', 'alertpager', 'alertsms', 'alertsnmp', 'alerttweet')";
                        break;
                    default:
                        // Doubling single quotes keeps a subtype such as o'x inside the quoted
                        // literal, giving DISCRIMINATOR = 'o''x'.
                        query = string.Format(@"DISCRIMINATOR = '{0}'", subtype.Replace("'", "''"));
                        break;
                }
            }

            if (!string.IsNullOrEmpty(folder))
            {
                // AND is added only when a subtype condition already exists, so a folder alone
                // gives a condition with no leading AND.
                if (!string.IsNullOrEmpty(query))
                {
                    query += " AND ";
                }

                // For subtype 'alertemail' and folder A'B the result is DISCRIMINATOR =
                // 'alertemail' AND FOLDER_PATH = 'A''B'.
                query += string.Format(@"FOLDER_PATH = '{0}'", folder.Replace("'", "''"));
            }

            return query;
        }
    }
}
