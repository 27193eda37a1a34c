/*
 * Supplies the DDL for the VALNEVO_PENDING_UPDATE table to the shared PrepareSqlTables base: a
 * standalone table with no foreign keys and a single index on MACHINE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelleRex.Common;

namespace WelleRex.ADO
{
    public class PreparePendingUpdateTable : PrepareSqlTables
    {
        public PreparePendingUpdateTable(String connectionString)
            : base(connectionString, null, "VALNEVO_PENDING_UPDATE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns the simple class name "PendingUpdateTable", without its namespace.
            return typeof(TorsaTor.Models.PendingUpdateTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // The table statement is listed before the index statement, since an index cannot be
            // created on a table that does not yet exist.
            List<String> _creationLines = new List<String>();

            //Create the Table
            _creationLines.Add(@"
CREATE TABLE [VALNEVO_PENDING_UPDATE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[QUERY_TIME_UTC] [datetime] NULL,
	[TITLE] [nvarchar](256) NOT NULL,
	[SEVERITY] [nvarchar](256) NULL,
	[TYPE] [nvarchar](256) NULL,
	[LAST_DEPLOY_CHANGE_TIME_UTC] [datetime] NULL,
	[OPTIONAL] [bit] NOT NULL
)
");

            //Create the indexes
            _creationLines.Add(@"
CREATE INDEX [IX_MACHINE] ON [VALNEVO_PENDING_UPDATE] ([MACHINE] ASC)
");

            return _creationLines.ToArray();
        }
    }
}
