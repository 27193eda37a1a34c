/*
 * Builds the text of a filter condition that limits a change query to one rule type and,
 * optionally, to one folder. The subtype picks a DISCRIMINATOR clause, with a CATEGORY test for
 * the rules that share the unix table, and the folder adds a FOLDER_PATH clause joined by AND.
 */
using RalriTor;
using DrareVel;

namespace AlbeRia
{
    public partial class OmegaBaselineRuleXferDataJson : CoreXferDataJson
    {
        protected override string GetChangeFilter()
        {
            string filter = string.Empty;

            // An empty subtype, or the umbrella baseline name matched without regard to case, adds
            // no type clause, so every rule type passes unless a folder narrows it.
            if (!string.IsNullOrEmpty(subtype) && string.Compare(subtype, "Pelvatra Omega Baseline", true) != 0)
            {
                switch (subtype.ToLower())
                {
                    case "omegarulelinux":
                        filter = string.Format("DISCRIMINATOR = 'omegaruleunix' AND CATEGORY = {0}", (int)TorsaTor.Models.OmegaRuleUnixTable.type.eLinuxRule);
                        break;

                    case "omegaruleaix":
                        filter = string.Format("DISCRIMINATOR = 'omegaruleunix' AND CATEGORY = {0}", (int)TorsaTor.Models.OmegaRuleUnixTable.type.eAIXRule);
                        break;

                    case "omegarulehpux":
                        filter = string.Format("DISCRIMINATOR = 'omegaruleunix' AND CATEGORY = {0}", (int)TorsaTor.Models.OmegaRuleUnixTable.type.eHPUXRule);
                        break;

                    case "omegarulesolaris":
                        filter = string.Format("DISCRIMINATOR = 'omegaruleunix' AND CATEGORY = {0}", (int)TorsaTor.Models.OmegaRuleUnixTable.type.eSolarisRule);
                        break;

                    case "omegarulesco":
                        filter = string.Format("DISCRIMINATOR = 'omegaruleunix' AND CATEGORY = {0}", (int)TorsaTor.Models.OmegaRuleUnixTable.type.eSCORule);
                        break;

                    case "omegaruleunix":
                        // The plain unix name selects AIX, HP-UX, Solaris and SCO rows through an
                        // IN list of their enum values; the Linux value is not among them.
                        filter = string.Format("DISCRIMINATOR = 'omegaruleunix' AND CATEGORY IN ({0}, {1}, {2}, {3})", (int)TorsaTor.Models.OmegaRuleUnixTable.type.eAIXRule, (int)TorsaTor.Models.OmegaRuleUnixTable.type.eHPUXRule, (int)TorsaTor.Models.OmegaRuleUnixTable.type.eSolarisRule, (int)TorsaTor.Models.OmegaRuleUnixTable.type.eSCORule);
                        break;

                    default:
                        // Any other subtype is used as the discriminator itself, with each single
                        // quote doubled so the value stays inside the literal, e.g. a'b becomes
                        // 'a''b'.
                        filter = string.Format("DISCRIMINATOR = '{0}'", subtype.Replace("'", "''"));
                        break;
                }
            }

            // With subtype omegaruleaix and folder x, the result is the AIX clause followed by AND
            // FOLDER_PATH = 'x'. With neither, the result is an empty string.
            if (!string.IsNullOrEmpty(folder))
            {
                if (!string.IsNullOrEmpty(filter))
                {
                    filter += " AND ";
                }

                filter += string.Format("FOLDER_PATH = '{0}'", folder.Replace("'", "''"));
            }

            return filter;
        }
    }
}
