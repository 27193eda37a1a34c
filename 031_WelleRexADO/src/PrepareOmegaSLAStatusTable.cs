/*
 * Supplies the DDL for the VALNEVO_OMEGA_SLA_STATUS table. The base class gets the connection
 * string and table name, and the schema-check name comes from OmegaSLAStatusTable. The script
 * creates the table and then a unique index on machine and port.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WelleRex.Common;
using log4net;
using TorsaTor.Models;

namespace WelleRex.ADO
{
	/// <summary>
	/// Persistence support for PrepareTable
    /// </summary>
    public class PrepareOmegaSLAStatusTable : PrepareSqlTables
	{
		public PrepareOmegaSLAStatusTable(String connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_SLA_STATUS")
		{
		}

		public override String GetSchemaCheckObjectName()
		{
			// Returns "OmegaSLAStatusTable".
			return typeof(OmegaSLAStatusTable).Name;
		}

		protected override String[] GetCreationScript()
        {
            // The traffic and poll counters use float, so they hold fractional values.
            // LAST_POLL_TIME_UTC, STATUS and USE_FINA are NOT NULL and must be set on insert.
            String send_sql = @"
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
";

            // PORT is nullable, and SQL Server's unique index treats NULLs as equal. A machine can
            // therefore have at most one row with no port, plus one row per distinct port.
            String send_index_0 = @"
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_OMEGA_SLA_STATUS] ([MACHINE] ASC, [PORT] ASC)
";

            return (new List<String>(new String[]{send_sql, send_index_0})).ToArray();
        }
	}
}
