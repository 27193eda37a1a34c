/*
 * Defines the SQL Server setup for a comment table that attaches an event id and comment text to a
 * row in VALNEVO_OMEGA_COMPLIANCE_RULE. It follows the same pattern as the parameter table. The
 * table name goes to the base class, a model type's name serves as the schema-check name, and four
 * statements in order create the table, link and enable its foreign key, and index the parent
 * column.
 */
using GarteTra.Models;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace ZenteTra.ADO
{
    public class PrepareOmegaSDKRuleWindowsEventLogCommentTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRuleWindowsEventLogCommentTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSDKRuleWindowsEventLogCommentTable).Name;
        }
        protected override string[] GetCreationScript()
        {
            List<string> sqlScript = new List<string>();

            sqlScript.Add(@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[EVENT_ID] [nvarchar](256) NULL,
	[COMMENT] [nvarchar](256) NULL
)
");

            sqlScript.Add(@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT] WITH CHECK ADD CONSTRAINT [FK_ARGENTCOMPLIANCEAUTOMATOR_OMEGASDKRULEWINDOWSEVENTLOGCOMMENT_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_COMPLIANCE_RULE] ([UUID])
ON DELETE CASCADE
");

            // This turns on checking for the constraint added just above, so the two constraint
            // names must match exactly.
            sqlScript.Add(@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT] CHECK CONSTRAINT [FK_ARGENTCOMPLIANCEAUTOMATOR_OMEGASDKRULEWINDOWSEVENTLOGCOMMENT_OMEGASDKRULE_MOTHER_UUID]
");

            // SQL Server scopes index names per table, so reusing the index name MOTHER_UUID on
            // the parameter table does not clash.
            sqlScript.Add(@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT] ([MOTHER_UUID] ASC)
");
            return sqlScript.ToArray();
        }
    }
}
