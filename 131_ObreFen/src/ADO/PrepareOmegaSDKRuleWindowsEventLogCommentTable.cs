/*
 * Describes the SQL Server table of event-ID and comment rows belonging to a parent compliance
 * rule row, and supplies the shared table-preparation base with a schema-check name and creation
 * statements; the schema passed on is null.
 */
using GarteTra.Models;
using ObreFen.Common;
using System.Collections.Generic;
using System.Linq;

namespace ObreFen.ADO
{
    public class PrepareOmegaSDKRuleWindowsEventLogCommentTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRuleWindowsEventLogCommentTable(string connectionString) :
            base(connectionString, null, "VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Uses the model type's name for the schema check rather than the SQL table name.
            return typeof(OmegaSDKRuleWindowsEventLogCommentTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Runs in order: first the table, then the foreign key to the rule table, whose
            // cascade removes comments with their rule, then the index on the parent key.
            return new List<string> {
             "\r\nCREATE TABLE [VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT](\r\n    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n\t[MOTHER_UUID] [uniqueidentifier] NOT NULL,\r\n\t[EVENT_ID] [nvarchar](256) NULL,\r\n\t[COMMENT] [nvarchar](256) NULL\r\n)\r\n"
             ,"\r\nALTER TABLE [VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT] ADD CONSTRAINT [FK_ARGENTCOMPLIANCEAUTOMATOR_OMEGASDKRULEWINDOWSEVENTLOGCOMMENT_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])\r\nREFERENCES [VALNEVO_OMEGA_COMPLIANCE_RULE] ([UUID])\r\nON DELETE CASCADE\r\n"
             ,"\r\nCREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT] ([MOTHER_UUID] ASC)\r\n"
            }.ToArray();
        }
    }
}
