/*
 * Describes the table of name and value pairs attached to a policy, with each row tied to a
 * VALNEVO_SIEM_POLICY row through MOTHER_UUID.
 */
using System.Collections.Generic;
using NorveNex.Models;
using ZalleVex.Common;

namespace ZalleVex.ADO
{
    public class PreparePolicyParamTable : PrepareSqlTables
    {
        public PreparePolicyParamTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_SIEM_POLICY_PARAM")
        { 
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(PolicyParamTable).Name;
        }


        protected override string[] GetCreationScript()
        {
            // The policy table must exist before the foreign key statement runs, and deleting a
            // policy cascades to its parameters. This index reuses the name MOTHER_UUID, which SQL
            // Server allows because index names are scoped per table.
            return new List<string> { @"
CREATE TABLE [dbo].[VALNEVO_SIEM_POLICY_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[VALUE] [nvarchar](256) NULL
)
", @"
ALTER TABLE [dbo].[VALNEVO_SIEM_POLICY_PARAM] WITH CHECK ADD CONSTRAINT [FK_ARGENTSIEM_POLICYPARAM_POLICY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_SIEM_POLICY] ([UUID])
ON DELETE CASCADE
", @"
ALTER TABLE [dbo].[VALNEVO_SIEM_POLICY_PARAM] CHECK CONSTRAINT [FK_ARGENTSIEM_POLICYPARAM_POLICY_MOTHER_UUID]
", @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_SIEM_POLICY_PARAM] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
