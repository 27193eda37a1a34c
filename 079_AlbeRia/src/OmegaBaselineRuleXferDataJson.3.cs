using RalriTor;
using DrareVel;

namespace AlbeRia
{
    public partial class OmegaBaselineRuleXferDataJson : CoreXferDataJson
    {
        protected override string GetChangeFilter()
        {
            string filter = string.Empty;

            if (!string.IsNullOrEmpty(subtype) && string.Compare(subtype, "Pelvatra Omega Baseline", true) != 0)
            {
                switch (subtype.ToLower())
                {
                    case "omegarulelinux":
                        filter = string.Format("DISCRIMINATOR = 'omegaruleunix' AND CATEGORY = {0}", (int)DataCommon.InvestCategory.Linux);
                        break;

                    case "omegaruleaix":
                        filter = string.Format("DISCRIMINATOR = 'omegaruleunix' AND CATEGORY = {0}", (int)DataCommon.InvestCategory.Aix);
                        break;

                    case "omegarulehpux":
                        filter = string.Format("DISCRIMINATOR = 'omegaruleunix' AND CATEGORY = {0}", (int)DataCommon.InvestCategory.Hpux);
                        break;

                    case "omegarulesolaris":
                        filter = string.Format("DISCRIMINATOR = 'omegaruleunix' AND CATEGORY = {0}", (int)DataCommon.InvestCategory.Solaris);
                        break;

                    case "omegarulesco":
                        filter = string.Format("DISCRIMINATOR = 'omegaruleunix' AND CATEGORY = {0}", (int)DataCommon.InvestCategory.Sco);
                        break;

                    case "omegaruleunix":
                        filter = string.Format("DISCRIMINATOR = 'omegaruleunix' AND CATEGORY IN ({0}, {1}, {2}, {3})", (int)DataCommon.InvestCategory.Aix, (int)DataCommon.InvestCategory.Hpux, (int)DataCommon.InvestCategory.Solaris, (int)DataCommon.InvestCategory.Sco);
                        break;

                    default:
                        filter = string.Format("DISCRIMINATOR = '{0}'", subtype.Replace("'", "''"));
                        break;
                }
            }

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
