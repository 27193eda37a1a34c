/*
 * Implements the generic ReleaseLock entry point of the PelvatraOmega_COPIA partial class. It
 * opens a database context and then sorts the requested entity type T. Types on a fixed list are
 * rejected with a MyUserException saying the object does not support lock. Any other type gets a
 * MyUserException naming it as unknown, so every call that reaches the checks ends by throwing.
 */
namespace ObnoLia
{
    #region Class Definition

    using System;
    using DrareVel;
    using TorsaTor.Models;

    using System.Data.Entity;
    using System.Linq.Expressions;
    #endregion

    #region using

    using TorsaTor;

    #endregion

    #region using

    using PelvatraDATAMSSQL = TelroVel;
    using PelvatraDATALite = ElreRen;

    #endregion

    public static partial class PelvatraOmega_COPIA
    {
        /// <summary>
        /// The class constraint admits any reference type. The checks below compare typeof(T) by
        /// exact identity, so a type derived from a listed table type does not match its base and
        /// falls through to the unknown-type error.
        /// </summary>
        public static void ReleaseLock<T>(System.Linq.Expressions.Expression<Func<T, bool>> pr) where T : class
        {
            // The context is created before any type check, so GetDbContext(null) runs even for
            // types that are then rejected. The using block disposes it as the exception leaves
            // the method.
            using (var cf = GetDbContext(null))
            {
               
                // Each check throws at its first match, so the order of the list does not change
                // the outcome. The matched type is passed for the {0} placeholder. Example:
                // ReleaseLock<OmegaConfigTable>(x => true) throws at the OmegaConfigTable line
                // with that type as the argument.
                if (typeof(T) == typeof(OmegaLicenseTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaLicenseTable));
                if (typeof(T) == typeof(OmegaSLAStatusTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaSLAStatusTable));
                if (typeof(T) == typeof(OmegaRuleExecutionTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaRuleExecutionTable));
                if (typeof(T) == typeof(OmegaExcessiveAuditFailureTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaExcessiveAuditFailureTable));
                if (typeof(T) == typeof(OmegaDaughterTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaDaughterTable));
                if (typeof(T) == typeof(OmegaAgentTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaAgentTable));
                if (typeof(T) == typeof(OmegaConfigTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaConfigTable));
                if (typeof(T) == typeof(OmegaTaskStateTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaTaskStateTable));
                if (typeof(T) == typeof(OmegaJobWatermarkTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaJobWatermarkTable));
                if (typeof(T) == typeof(OmegaRelatorTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaRelatorTable));
                if (typeof(T) == typeof(OmegaWorkflowTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaWorkflowTable));
                if (typeof(T) == typeof(OmegaPerfLastValueTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaPerfLastValueTable));
                if (typeof(T) == typeof(OmegaRuleExtraTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaRuleExtraTable));
                if (typeof(T) == typeof(OmegaBaselineRuleTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaBaselineRuleTable));
                if (typeof(T) == typeof(OmegaNetworkScanTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaNetworkScanTable));
                if (typeof(T) == typeof(BookmarkTable)) throw new MyUserException("Object does not support lock:{0}", typeof(BookmarkTable));

                // The report and daughter-event types sit in their own group but get the same
                // message as the rows above.
                if (typeof(T) == typeof(OmegaReportTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaReportTable));
                if (typeof(T) == typeof(OmegaRDLTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaRDLTable));
                if (typeof(T) == typeof(OmegaEasyAutomatorTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaEasyAutomatorTable));
                if (typeof(T) == typeof(OmegaReportGroupTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaReportGroupTable));
                if (typeof(T) == typeof(OmegaDaughterEventTable)) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaDaughterEventTable));

                // A new type that must get the does-not-support-lock message needs its own line
                // before the final throw, or it reaches the unknown-type error instead.
                if (typeof(T) == typeof(DeviceConfigurationTaskTable)) throw new MyUserException("Object does not support lock:{0}", typeof(DeviceConfigurationTaskTable));
                if (typeof(T) == typeof(WindowsUpdateManagerTable)) throw new MyUserException("Object does not support lock:{0}", typeof(WindowsUpdateManagerTable));
                if (typeof(T) == typeof(PendingUpdateTable)) throw new MyUserException("Object does not support lock:{0}", typeof(PendingUpdateTable));
                if (typeof(T) == typeof(WorkflowAuditTable)) throw new MyUserException("Object does not support lock:{0}", typeof(WorkflowAuditTable));
                
                // Reached only when T matched none of the listed types. For example,
                // ReleaseLock<string>(s => true) lands here with System.String as the argument.
                throw new MyUserException("Unknown object type: {0}", typeof(T));
            }
        }
    }
}
