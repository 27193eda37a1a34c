/*
 * Holds fourteen rule-type names, one for each SDK rule class. Each value is the same text that
 * OmegaRuleConvert writes into ruleType and matches when it turns JSON back into a rule.
 */
namespace WelriNia
{
    /// <summary>
    /// OmegaRuleConvert ignores case when it matches tags, so a stored ruleType of "mailboxsize"
    /// still equals MAILBOXSIZE here. The PS tag for script rules has no entry.
    /// </summary>
    public static class Constants
    {
        public const string RuleTeamStorUsageTypeString = "TEAMSTORUSAGE";
        public const string RuleOneDriveUsageTypeString = "ONEDRIVEUSAGE";
        public const string RuleSPUrlSizeTypeString = "SPURLSIZE";
        public const string RuleSPSiteChangeTypeString = "SPSITECHANGE";
        public const string RuleSPSiteSizeTypeString = "SPSITESIZE";
        public const string RuleSPSiteHealthTypeString = "SPSITEHEALTH";
        public const string RuleMailRoundTripTypeString = "MAILROUNDTRIP";
        public const string RuleMailboxItemTypeString = "MAILBOXITEM";
        public const string RuleMailboxInactiveTypeString = "MAILBOXINACTIVE";
        public const string RuleMailboxSizeTypeString = "MAILBOXSIZE";
        public const string RuleMessageCenterTypeString = "MESSAGECENTER";
        public const string RuleServiceHealthTypeString = "SERVICEHEALTH";
        public const string RuleExpiringLicenseTypeString = "EXPIRINGLICENSE";
        public const string RuleServiceConnectivityTypeString = "SERVICECONNECTIVITY";
    }
}
