/*
 * Narrows the inherited config-row transfer so runtime bookkeeping keys are not exported or
 * restored. GetEntityList strips those keys from what the base class reads. SetEntityList strips
 * the same keys from the incoming list before the base class writes it. GetChangeFilter supplies a
 * filter string that excludes the same keys plus MONITOR_INTERVALS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using RalriTor;
using AlbeRia;
using TorsaTor.Models;


namespace AlbeRia
{
    /// <summary>
    /// MOBAR
    /// </summary>
    public class OmegaExportMobarXferDataJson : OmegaMobarXferDataJson
    {
        /// <summary>
        /// GetChangeFilter
        /// </summary>
        /// <returns></returns>
        protected override String GetChangeFilter()
        {
            // Seven literal names are joined into one quoted NOT IN clause, e.g. KEY_NAME NOT IN
            // ('USED_JOB_NUMBER', ..., 'MONITOR_INTERVALS').
            return string.Format("KEY_NAME NOT IN ('{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}')",
                "USED_JOB_NUMBER",
                "CONTROL_INFO_WATERMARK",
                "RELATOR_WATERMARK",
                "LAST_RUNTIME_DATA",
                "LAST_RUNTIME_TEST",
                "GENERATOR_POOL_SIZE",
                "MONITOR_INTERVALS"
                );
        }

        /// <summary>
        /// GetIgnoreKeys
        /// </summary>
        /// <returns></returns>
        List<string> GetIgnoreKeys()
        {
            // Holds six names, without MONITOR_INTERVALS, so rows with that key survive the
            // in-memory filtering below. Contains matches names exactly and case-sensitively.
            return new List<string>() { 
                "USED_JOB_NUMBER",
                "CONTROL_INFO_WATERMARK",
                "RELATOR_WATERMARK",
                "LAST_RUNTIME_DATA",
                "LAST_RUNTIME_TEST",
                "GENERATOR_POOL_SIZE",
                };
        }

        /// <summary>
        /// GetEntityList
        /// </summary>
        /// <param name="dataList"></param>
        /// <returns></returns>
        public override List<OmegaConfigTable> GetEntityList(List<OmegaConfigTable> dataList)
        {
            List<OmegaConfigTable> o_list = base.GetEntityList(dataList);
            // A null result from the base class is returned unchanged.
            if (o_list != null)
            {
                List<string> ignoreKeys = GetIgnoreKeys();
                // Removes rows in place from the list the base class returned.
                o_list.RemoveAll(m => ignoreKeys.Contains(m.key_name));
            }
            return o_list;
        }

        /// <summary>
        /// SetEntityList
        /// </summary>
        /// <param name="dataList"></param>
        /// <param name="option"></param>
        /// <param name="funcLogger"></param>
        /// <param name="taskUuid"></param>
        /// <param name="bSimulate"></param>
        /// <param name="names_to_restore"></param>
        /// <param name="batchSize"></param>
        /// <returns></returns>
        public override Boolean SetEntityList(List<OmegaConfigTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<String> names_to_restore, int batchSize = 100)
        {
            if (dataList != null)
            {
                List<string> ignoreKeys = GetIgnoreKeys();
                // RemoveAll changes the caller's own list, so the dropped rows are also gone from
                // it after the call.
                dataList.RemoveAll(m => ignoreKeys.Contains(m.key_name));
            }
            // A null dataList is forwarded to the base class as is.
            return base.SetEntityList(dataList, option, funcLogger, taskUuid, bSimulate, names_to_restore, batchSize);
        }
    }
}
