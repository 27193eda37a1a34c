/*
 * Holds the rule-type strings that OmegaRuleConvert writes into a marshal's ruleType on Wrap and
 * matches, ignoring case, on Unwrap and Convertwrap. It also holds fixed Guid values for several
 * of the performance, summary and status rule kinds. The strings are the link between a stored
 * marshal and its concrete rule class.
 */
using System;

namespace EvdeNix
{
    public static class Constants
    {
        /// <summary>
        /// Each string must stay unique and unchanged. Unwrap picks the class by this text, so a
        /// marshal holding a renamed value would throw, and a duplicated value would come back as
        /// whichever class is tested first.
        /// </summary>
        public const string RuleHostPerformanceTypeString = "HOSTPERFORMANCE";
        public const string RuleVMPerformanceTypeString = "VMPERFORMANCE";
        public const string RuleDatacenterPerformanceTypeString = "DATACENTERPERFORMANCE";
        public const string RuleResourcePoolPerformanceTypeString = "RESOURCEPOOLPERFORMANCE";
        public const string RuleClusterPerformanceTypeString = "CLUSTERPERFORMANCE";

        public const string RuleHostSummaryTypeString = "HOSTSUMMARY";
        public const string RuleVMSummaryTypeString = "VMSUMMARY";
        public const string RuleResourcePoolSummaryTypeString = "RESOURCEPOOLSUMMARY";
        public const string RuleClusterSummaryTypeString = "CLUSTERSUMMARY";

        public const string RuleHostStatusTypeString = "HOSTSTATUS";
        public const string RuleVMStatusTypeString = "VMSTATUS";
        public const string RuleDatacenterStatusTypeString = "DATACENTERSTATUS";
        public const string RuleClusterStatusTypeString = "CLUSTERSTATUS";
        public const string RuleResourcePoolStatusTypeString = "RESOURCEPOOLSTATUS";

        /// <summary>
        /// These rule kinds fall outside the performance, summary and status families; each still
        /// maps to exactly one OmegaSDKRule class in OmegaRuleConvert.
        /// </summary>
        public const string RuleHardwareStatusTypeString = "HARDWARESTATUS";
        public const string RuleSnapshotTypeString = "SNAPSHOT";
        public const string RuleVersionAndPatchTypeString = "VERSIONANDPATCH";
        public const string RulevCenterIdleSessionTypeString = "VCENTERIDLESESSION";
        public const string RuleGuestToolTypeString = "GUESTTOOL";
        public const string RuleDatastoreVolumeTypeString = "DATASTOREVOLUME";
        public const string RuleDatastoreVisibilityTypeString = "DATASTOREVISIBILITY";

        /// <summary>
        /// These Guids are parsed from literals when the type initializes, and the Guid constructor
        /// throws on a malformed string. A bad literal would therefore make the first access to any
        /// of these static fields fail with a TypeInitializationException.
        /// </summary>
        public static Guid uuidHostPerformance = new Guid("04f99533-7be4-485c-ac8d-eea99e3bf115");
        public static Guid uuidVMPerformance = new Guid("b3897fb9-3aaa-412a-9c01-1c493f070119");
        public static Guid uuidResourcePoolPerformance = new Guid("d286292a-0713-4b55-8863-f89f4115beb0");
        public static Guid uuidClusterPerformance = new Guid("8b27c03e-807a-476e-b44c-62fd5c834151");
        public static Guid uuidDatacenterPerformance = new Guid("633dd6f6-d719-4f72-95fa-d06d399b04c0");

        public static Guid uuidHostSummary = new Guid("4225f1ac-af0e-43b1-985c-1da23e304f40");
        public static Guid uuidVMSummary = new Guid("1099e973-a017-4f81-b782-76146b6b3842");
        public static Guid uuidResourcePoolSummary = new Guid("f6057b37-faec-46f1-9a7f-e1d318331ab7");
        public static Guid uuidClusterSummary = new Guid("a078cf3d-22b3-43d6-a25b-424cbf97c567");

        public static Guid uuidVMStatus = new Guid("8b98061f-08c0-4c3a-81fe-51d9ac1ca440");
        public static Guid uuidDatacenterStatus = new Guid("2333f2fb-093c-4cfe-b69a-50c633c8c5c5");
        public static Guid uuidClusterStatus = new Guid("b5f8107b-123a-47bf-b164-6b2a97286f37");
        public static Guid uuidResourcePoolStatus = new Guid("24e44a38-60f8-47c3-8dfb-931af427e74c");

    }
}
