/*
 * Type strings that Wrap writes into wrapped rules and that unwrapping matches, ignoring case.
 */
namespace CyraLix
{
    public static class Constants
    {
        // Rule Type String
        public const string RuleLDAPQueryTypeString = "LDAPQUERY";
        public const string RuleDNSTypeString = "DNS";
        public const string RuleActiveDirectoryTypeString = "ACTIVEDIRECTORY";
    }
}
