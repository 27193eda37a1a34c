/*
 * Produces the SQL Server script for a standalone table keyed by UUID. It stores audit columns, an
 * MD5 checksum, a rule type identifier, an optional assembly prefix and folder, and ntext EXTRA
 * data. GetCreationScript returns the table and then a unique index over prefix, rule type and
 * folder.
 */
using System.Collections.Generic;
using System.Linq;
using WelleRex.Common;
using TorsaTor.Models;

namespace WelleRex.ADO
{
    public class PrepareOmegaRuleExtraTable : PrepareSqlTables
    {
        private const string TABLE_NAME = "VALNEVO_OMEGA_RULE_EXTRA";

        public PrepareOmegaRuleExtraTable(string connectionString)
            : base(connectionString, null, TABLE_NAME)
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleExtraTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> toReturn = new List<string>();

            toReturn.Add(
@"
CREATE TABLE [" + TABLE_NAME + @"](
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
");
            // Each ASSEMBLY_PREFIX, RULE_TYPE, FOLDER triple may appear only once. SQL Server
            // treats NULLs as equal in a unique index, so two rows with the same RULE_TYPE and
            // both nullable columns NULL collide.
            toReturn.Add(
@"
CREATE UNIQUE INDEX [IX_RULE] ON [" + TABLE_NAME + @"] ([ASSEMBLY_PREFIX] ASC, [RULE_TYPE] ASC, [FOLDER] ASC)
");
            return toReturn.ToArray();
        }
    }
}
