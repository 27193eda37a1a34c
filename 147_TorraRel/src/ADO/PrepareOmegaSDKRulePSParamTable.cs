/*
 * Supplies the SQL for a child table whose rows each hold a name, an integer type and a value,
 * tied through MOTHER_UUID to one row of VALNEVO_OMEGA_MICROSOFT365_RULE. GetCreationScript
 * returns three statements in the order they must run: create the table, add the foreign key, then
 * add the index.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalriTor;
using TorraRel.Common;
using PriveRa;

namespace TorraRel.ADO
{
    public class PrepareOmegaSDKRulePSParamTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_MICROSOFT365_RULE_PS_PARAM")
        {
        }

        /// <summary>
        /// Returns the simple type name "OmegaSDKRulePSParamTable", without namespace, which
        /// differs from the SQL table name.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSDKRulePSParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> scriptList = new List<string>();
            StringBuilder sb = new StringBuilder();

            // === TABLE DEFINITION =========================================
            sb.Append(
@"
CREATE TABLE [VALNEVO_OMEGA_MICROSOFT365_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](1024) NULL
)
");
            // === TABLE FOREIGN KEY ========================================
            scriptList.Add(sb.ToString());
            sb.Clear();
            // The foreign key needs the rule table and its UUID key to exist already, so that
            // table must be created first; deleting a rule row then also deletes every row here
            // that points to it.
            sb.Append(
@"
ALTER TABLE [VALNEVO_OMEGA_MICROSOFT365_RULE_PS_PARAM] ADD CONSTRAINT [FK_ARGENTOMEGAFORMICROSOFT365_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_MICROSOFT365_RULE] ([UUID])
ON DELETE CASCADE
");
            // === TABLE INDEX ==============================================
            scriptList.Add(sb.ToString());
            sb.Clear();
            // Indexing MOTHER_UUID lets the rows of one rule be found, including by the cascading
            // delete, without scanning the whole table.
            sb.Append(
@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_MICROSOFT365_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
");
            scriptList.Add(sb.ToString());
            return scriptList.ToArray();
        }
    }
}
