/*
 * Supplies the SQL that builds a table of event IDs with comments, each row tied by MOTHER_UUID to
 * a VALNEVO_OMEGA_COMPLIANCE_RULE row. It also adds an index on that key, and follows the same
 * pattern as the other table-preparing classes.
 */
using GarteTra.Models;
using RalriTor;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace SydaLin.ADO
{
    public class PrepareOmegaSDKRuleWindowsEventLogCommentTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRuleWindowsEventLogCommentTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT")
        { }
        /// <summary>
        /// Gives the name of the type OmegaSDKRuleWindowsEventLogCommentTable rather than the SQL
        /// table name.
        /// </summary>
        public override string GetSchemaCheckObjectName() { return (typeof(OmegaSDKRuleWindowsEventLogCommentTable).Name); }
        protected override string[] GetCreationScript()
        {
            List<string> ret = new List<string>();
            // Deleting a rule row cascades to its comment rows, and the referenced rule table must
            // exist first.
            string sql = @"
CREATE TABLE [VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[EVENT_ID] [nvarchar](256) NULL,
	[COMMENT] [nvarchar](256) NULL,

	CONSTRAINT [FK_ARGENTCOMPLIANCEAUTOMATOR_OMEGASDKRULEWINDOWSEVENTLOGCOMMENT_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_COMPLIANCE_RULE] ([UUID])
	ON DELETE CASCADE
)
";
            ret.Add(sql);

            // The index on MOTHER_UUID serves lookups of the comments of one rule.
            sql = @"
CREATE INDEX [MOTHER_UUID_E92A76F1-2C77-4E11-A88E-B01A04E2AC82] ON [VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT] ([MOTHER_UUID] ASC)
";
            ret.Add(sql);
            return ret.ToArray<string>();
        }
    }
}
