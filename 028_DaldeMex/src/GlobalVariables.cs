/*
 * Static fields hold process-wide settings that any code can read or overwrite at run time. The
 * public address is not stored but worked out again on each read.
 */
using System;

using ArgentGSO_DATA;

using log4net;

namespace DaldeMex
{
    public static class GlobalVariables 
    {
        #region Global Settings
        public static String g_Public_FQDN
        {
            get
            {
                var mobar_value = Helper.GetCommonMobarStringValue("PUBLIC_FQDN", null);
                if(String.IsNullOrEmpty(mobar_value))
                {
                    mobar_value = String.Format("http://{0}:6100", DrareVel.Utilities.GetFQDN());
                }
                return mobar_value;
            }
        }
        public static int g_OmegaRuntimeCollectionInterval = 60;
        public static int? g_iSimulateDBError = null;
        public static int g_iSystemEventKeepDays = 30;
        public static int g_iUserEventKeepDays = 365;
        /// <summary>
        /// Seeded from a fresh GUID's hash rather than the default seed.
        /// </summary>
        public static Random g_rnd = new Random(Guid.NewGuid().GetHashCode());
        #endregion
    }
}
