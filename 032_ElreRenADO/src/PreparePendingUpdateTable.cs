/*
 * Describes the pending update table, which has no foreign keys, so its creation does not depend
 * on any other table here: a name constant, the model type name for schema checks, and a script
 * for the table plus an index on MACHINE.
 */
using TorsaTor.Models;
using ElreRen.Common;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    /// <summary>
    /// Create the table that 'holds' the DATA for the 'table'
    /// </summary>
    public class PreparePendingUpdateTable : PrepareSqlTables
    {
        private const string SqlTable = "VALNEVO_PENDING_UPDATE";

        public PreparePendingUpdateTable(string connectionString) : base(connectionString, null, SqlTable)
        {
        }

        /// <summary>
        /// Gives the model type's simple name, which differs from the SQL table name.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(PendingUpdateTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                @"
CREATE TABLE [" + SqlTable + @"](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[QUERY_TIME_UTC] [datetime] NULL,
	[TITLE] [nvarchar](256) NOT NULL,
	[SEVERITY] [nvarchar](256) NULL,
	[TYPE] [nvarchar](256) NULL,
	[LAST_DEPLOY_CHANGE_TIME_UTC] [datetime] NULL,
	[OPTIONAL] [bit] NOT NULL
)
",
                @"
CREATE INDEX [IX_MACHINE_1846F426-F66B-49CE-9D85-F1E217F68F4C] ON [" + SqlTable + @"] ([MACHINE] ASC)
",
            }.ToArray();
        }
    }
}
