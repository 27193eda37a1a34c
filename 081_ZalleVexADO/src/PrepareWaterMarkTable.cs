/*
 * Describes the watermark table, which keeps one LAST_DATA_POINT text value per policy.
 */
using System.Collections.Generic;
using NorveNex.Models;
using ZalleVex.Common;

namespace ZalleVex.ADO
{
    public class PrepareWaterMarkTable : PrepareSqlTables
    {
        public PrepareWaterMarkTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_SIEM_WATERMARK")
        { 
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(WaterMarkTable).Name;
        }


        protected override string[] GetCreationScript()
        {
            // The unique index on POLICY_UUID allows at most one watermark row per policy. No
            // foreign key is declared here, so nothing in this script cascades policy deletes to
            // these rows.
            return new List<string> { @"
CREATE TABLE [dbo].[VALNEVO_SIEM_WATERMARK](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[POLICY_UUID] [uniqueidentifier] NOT NULL,
	[LAST_DATA_POINT] [nvarchar](max) NULL
)
", @"
CREATE UNIQUE INDEX [IX_POLICY] ON [dbo].[VALNEVO_SIEM_WATERMARK] ([POLICY_UUID] ASC)
"}.ToArray();
        }
    }
}
