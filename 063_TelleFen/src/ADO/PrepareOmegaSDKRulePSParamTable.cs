/*
 * Supplies the SQL Server table definition for parameter rows that belong to a row of
 * VALNEVO_OMEGA_VMWARE_RULE, passing the schema and table name to the shared table-preparation
 * base and returning the statements needed to build the table.
 */
using System;
using RalriTor;
using System.Collections.Generic;
using TelleFen.Common;

namespace TelleFen.ADO
{
    public class PrepareOmegaSDKRulePSParamTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString)
            :base(connectionString, "dbo", "VALNEVO_OMEGA_VMWARE_RULE_PS_PARAM")
        {
        }

        /// <summary>
        /// Returns the short name of the OmegaSDKRulePSParamTable type, not the SQL table name.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSDKRulePSParamTable).Name;
        }

        /// <summary>
        /// Order matters: the foreign key needs the table to exist first, and deleting a parent
        /// rule cascades to its parameter rows.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<String>() {

@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_VMWARE_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](1024) NULL
)
",

@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_VMWARE_RULE_PS_PARAM] WITH CHECK ADD CONSTRAINT [FK_FENTEZO_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_VMWARE_RULE] ([UUID])
ON DELETE CASCADE
",

@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_VMWARE_RULE_PS_PARAM] CHECK CONSTRAINT [FK_FENTEZO_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID]
",

@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_VMWARE_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
"
}.ToArray();
        }
    }
}
