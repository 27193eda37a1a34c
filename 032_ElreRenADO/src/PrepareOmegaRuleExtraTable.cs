/*
 * Gives PrepareSqlTables the table name, schema-check class name and DDL for
 * VALNEVO_OMEGA_RULE_EXTRA, a standalone table with creation and modification audit columns and no
 * foreign key.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaRuleExtraTable : PrepareSqlTables
    {
        public PrepareOmegaRuleExtraTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_RULE_EXTRA")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleExtraTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The unique index allows one row per ASSEMBLY_PREFIX, RULE_TYPE and FOLDER
            // combination; SQL Server treats NULLs as equal in a unique index, so two rows with
            // the same RULE_TYPE and both prefix and folder NULL are rejected.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_RULE_EXTRA](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ASSEMBLY_PREFIX] [nvarchar](256) NULL,
	[RULE_TYPE] [uniqueidentifier] NOT NULL,
	[FOLDER] [nvarchar](256) NULL,
	[EXTRA] [ntext] NULL
)
",
            @"
CREATE UNIQUE INDEX [IX_RULE_D0CFCEA2-F3A8-504E-8036-C53B89BB1215] ON [VALNEVO_OMEGA_RULE_EXTRA] ([ASSEMBLY_PREFIX] ASC, [RULE_TYPE] ASC, [FOLDER] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
