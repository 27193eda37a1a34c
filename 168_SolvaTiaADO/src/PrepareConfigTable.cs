/*
 * Defines the SQL Server key/value configuration table and the DDL that creates it, for the
 * PrepareSqlTables base. GetCreationScript creates the table and then a unique index on KEY_NAME,
 * so each key name can appear only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolvaTia.Common;

namespace SolvaTia.ADO {
    public class PrepareConfigTable : PrepareSqlTables
    {
        public PrepareConfigTable(string connectionString)
            : base(connectionString, null, "VALNEVO_SIEM_CONFIGURATION") { }

        public override string GetSchemaCheckObjectName()
        {
            // Bare class name of the model type.
            return typeof(NorveNex.Models.ConfigTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // Inserting a second row with an existing KEY_NAME fails on the unique index.
            // KEY_VALUE is an ntext column that may be null. ROWVERSION is a timestamp that the
            // server sets on every write.
            return new List<string> {
@"
CREATE TABLE [VALNEVO_SIEM_CONFIGURATION](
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
	[ROWVERSION] [timestamp] NULL,
	[KEY_NAME] [nvarchar](256) NOT NULL,
	[KEY_VALUE] [ntext] NULL,
	[KEY_TYPE] [int] NULL
)
",
@"
CREATE UNIQUE INDEX [IX_NAME_7807F4C9-5138-4A54-9140-9FC36A3A8E82] ON [VALNEVO_SIEM_CONFIGURATION] ([KEY_NAME] ASC)
"
            }.ToArray();
        }
    }
}
