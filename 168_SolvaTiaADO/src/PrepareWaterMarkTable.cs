/*
 * Declares the watermark table, which keeps one optional last-data-point text per policy UUID.
 */
using RalriTor;
using NorveNex.Models;
using SolvaTia.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolvaTia.ADO
{
    public class PrepareWaterMarkTable : Common.PrepareSqlTables
    {
        public PrepareWaterMarkTable(String connectionString) : base(connectionString, null, "VALNEVO_SIEM_WATERMARK")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(WaterMarkTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The unique index on POLICY_UUID allows at most one watermark row per policy. Unlike
            // the parameter table, POLICY_UUID has no foreign key here, so deleting a policy does
            // not remove its watermark row.
            return new List<String>
            {
@"
CREATE TABLE [VALNEVO_SIEM_WATERMARK](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[POLICY_UUID] [uniqueidentifier] NOT NULL,
	[LAST_DATA_POINT] [ntext] NULL
)
",
@"
CREATE UNIQUE INDEX [IX_POLICY_2FEF6A5D-B725-4690-845A-59BBD70A20BC] ON [VALNEVO_SIEM_WATERMARK] ([POLICY_UUID] ASC)
"
            }.ToArray();
        }
    }
}
