/*
 * Supplies the schema for status rows kept per machine and port. It passes the table name to the
 * base class, names the model type for the schema check, and returns the CREATE TABLE and then a
 * unique index. Traffic and poll figures are float columns, and LAST_POLL_TIME_UTC is required on
 * every row.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaSLAStatusTable : PrepareSqlTables
    {
        public PrepareOmegaSLAStatusTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_SLA_STATUS")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSLAStatusTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // STATUS, USE_FINA and LAST_POLL_TIME_UTC are NOT NULL with no default. The port and
            // traffic columns may be null.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_SLA_STATUS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[PORT] [nvarchar](256) NULL,
	[STATUS] [bit] NOT NULL,
	[RELATOR] [nvarchar](256) NULL,
	[LAST_ALIVE_TIME_UTC] [datetime] NULL,
	[USE_FINA] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[PORT_STATUS_VALUE] [int] NULL,
	[PORT_STPSTATE_VALUE] [int] NULL,
	[PORT_DISABLED] [bit] NULL,
	[IN_MBPS] [float] NULL,
	[OUT_MBPS] [float] NULL,
	[IN_MBYTES] [float] NULL,
	[OUT_MBYTES] [float] NULL,
	[WIFI_CLIENTS] [int] NULL,
	[WIFI_GUESTS] [int] NULL,
	[TOTAL_POLLS] [float] NULL,
	[LAST_POLL_TIME_UTC] [datetime] NOT NULL
)
",

            @"
CREATE UNIQUE INDEX [IX_NAME_9CED20F7-1748-4E14-9331-C25FA6B6BA1E] ON [VALNEVO_OMEGA_SLA_STATUS] ([MACHINE] ASC, [PORT] ASC)
"
            }.ToArray();
            // The unique index is on (MACHINE, PORT), and PORT is nullable. Rows ("m1", NULL) and
            // ("m1", "7") can coexist, but a second ("m1", NULL) fails, because the index counts
            // nulls as equal.
            return scripts;
        }
    }
}
