/*
 * Supplies the DDL for the VALNEVO_OMEGA_EXCESSIVE_AUDIT_FAILURE table. The schema-check name
 * comes from OmegaExcessiveAuditFailureTable. Unlike the agent-style tables it has no
 * create/modify audit columns and no ROWVERSION.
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
    public class PrepareOmegaExcessiveAuditFailureTable : PrepareSqlTables
	{
		public PrepareOmegaExcessiveAuditFailureTable(String connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_EXCESSIVE_AUDIT_FAILURE")
		{
		}

		public override String GetSchemaCheckObjectName()
		{
			// Returns "OmegaExcessiveAuditFailureTable".
			return typeof(OmegaExcessiveAuditFailureTable).Name;
		}

		protected override String[] GetCreationScript()
        {
            // TOTAL and the first and last event times are NOT NULL, so a row must carry its count
            // and time span when it is inserted.
            String send_sql = @"
CREATE TABLE [VALNEVO_OMEGA_EXCESSIVE_AUDIT_FAILURE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[EVENT_ID] [int] NOT NULL,
	[EVENT_DATE_UTC] [datetime] NOT NULL,
	[EVENT_SOURCE] [nvarchar](256) NULL,
	[EVENT_CATEGORY] [nvarchar](256) NULL,
	[MESSAGE] [ntext] NULL,
	[COMPARE] [ntext] NULL,
	[TOTAL] [int] NOT NULL,
	[FIRST_EVENT_TIME_UTC] [datetime] NOT NULL,
	[LAST_EVENT_TIME_UTC] [datetime] NOT NULL
)
";

            // This index is not unique, so several rows with the same machine, event id and date
            // are allowed. The column order serves lookups by MACHINE, or MACHINE plus EVENT_ID.
            String send_index_0 = @"
CREATE INDEX [IX_NAME] ON [VALNEVO_OMEGA_EXCESSIVE_AUDIT_FAILURE] ([MACHINE] ASC, [EVENT_ID] ASC, [EVENT_DATE_UTC] ASC)
";

            return (new List<String>(new String[]{send_sql, send_index_0})).ToArray();
        }
	}
}
