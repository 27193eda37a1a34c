/*
 * Defines the pending update table, whose rows pair a MACHINE with an update TITLE plus query
 * time, severity, type, last deploy change time and an optional flag. The script builds the table
 * and one index on MACHINE. There is no foreign key, so this table does not depend on any other
 * being prepared first.
 */
using TelroVel.Common;
using System.Collections.Generic;
using TorsaTor.Models;

namespace TelroVel.ADO
{
    public class PreparePendingUpdateTable : PrepareSqlTables
    {
        public PreparePendingUpdateTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_PENDING_UPDATE")
        { 
        }
        public override string GetSchemaCheckObjectName()
        {
            return typeof(PendingUpdateTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            #region Check_Script 
            const string SQLCreateTable = @"
CREATE TABLE [dbo].[VALNEVO_PENDING_UPDATE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[QUERY_TIME_UTC] [datetime2](7) NULL,
	[TITLE] [nvarchar](256) NOT NULL,
	[SEVERITY] [nvarchar](256) NULL,
	[TYPE] [nvarchar](256) NULL,
	[LAST_DEPLOY_CHANGE_TIME_UTC] [datetime2](7) NULL,
	[OPTIONAL] [bit] NOT NULL
)
";

            // A plain index is not unique, so one machine can have many pending rows.
            const string SQLCreateIndexOnMachine = @"
CREATE INDEX [IX_MACHINE] ON [dbo].[VALNEVO_PENDING_UPDATE] ([MACHINE] ASC)
";

            List<string> sql = new List<string>();

            sql.Add(SQLCreateTable);
            sql.Add(SQLCreateIndexOnMachine);

            return sql.ToArray();
            #endregion
        }
    }
}
