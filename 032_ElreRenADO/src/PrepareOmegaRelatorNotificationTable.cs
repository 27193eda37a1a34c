/*
 * Provides the DDL for notification entries owned by a relator row; the constructor passes the
 * table name VALNEVO_OMEGA_RELATOR_RESOLUTE_NOTIFICATION, which the scripts also use.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaRelatorNotificationTable : PrepareSqlTables
    {
        public PrepareOmegaRelatorNotificationTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_RELATOR_RESOLUTE_NOTIFICATION")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Reports the model type name, OmegaRelatorNotificationTable, which differs from the
            // SQL table name.
            return typeof(OmegaRelatorNotificationTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The table has the same shape as the alert table without MONITORING_GROUP. The
            // cascading foreign key needs VALNEVO_OMEGA_RELATOR to exist first, and the index
            // statement comes after the table it names.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_RELATOR_RESOLUTE_NOTIFICATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ALERT] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL,
	[PARAM_1] [nvarchar](256) NULL,
	[PARAM_2] [nvarchar](256) NULL,
	CONSTRAINT [FK_BRIBELIA_OMEGARELATORNOTIFICATION_OMEGARELATOR_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_RELATOR] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_A177CD25-EBC4-5C7C-847D-44682922970C] ON [VALNEVO_OMEGA_RELATOR_RESOLUTE_NOTIFICATION] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
