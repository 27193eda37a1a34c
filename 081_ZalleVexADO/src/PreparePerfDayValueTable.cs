/*
 * Supplies the table name, schema check key and creation statements for the daily performance
 * summary table, where each row belongs to one row of the performance mother table. The
 * constructor passes the connection string, schema and table name to the shared base class, and
 * TestSqlTable runs creation from the statements returned here.
 */
using System.Collections.Generic;
using NorveNex.Models;
using ZalleVex.Common;

namespace ZalleVex.ADO
{
    public class PreparePerfDayValueTable : PrepareSqlTables
    {
        /// <summary>
        /// Fixes the schema as dbo and sets the table name, which every statement in the script
        /// also spells out in full.
        /// </summary>
        public PreparePerfDayValueTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_SIEM_PERF_DAY_VALUE")
        { 
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(PerfDayValueTable).Name;
        }


        protected override string[] GetCreationScript()
        {
            // The foreign key statement needs VALNEVO_SIEM_PERF_VALUE_MOTHER to exist already, so
            // that table's script must run first. ON DELETE CASCADE removes a mother row's day
            // rows along with it.
            return new List<string> { @"
CREATE TABLE [dbo].[VALNEVO_SIEM_PERF_DAY_VALUE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DATE_UTC] [datetime2](7) NOT NULL,
	[TOTAL] [int] NOT NULL,
	[AVERVAL] [float] NOT NULL,
	[MAXVAL] [float] NOT NULL,
	[MINVAL] [float] NOT NULL,
	[LASTVAL] [float] NOT NULL,
	[WORKHOURS_TOTAL] [int] NOT NULL,
	[WORKHOURS_AVERVAL] [float] NOT NULL,
	[WORKHOURS_MAXVAL] [float] NOT NULL,
	[WORKHOURS_MINVAL] [float] NOT NULL,
	[WORKHOURS_LASTVAL] [float] NOT NULL,
	[OFFHOURS_TOTAL] [int] NOT NULL,
	[OFFHOURS_AVERVAL] [float] NOT NULL,
	[OFFHOURS_MAXVAL] [float] NOT NULL,
	[OFFHOURS_MINVAL] [float] NOT NULL,
	[OFFHOURS_LASTVAL] [float] NOT NULL,
	[LAST_DATA_POINT_UTC] [datetime2](7) NOT NULL
)
", @"
ALTER TABLE [dbo].[VALNEVO_SIEM_PERF_DAY_VALUE] WITH CHECK ADD CONSTRAINT [FK_ARGENTSIEM_PERFDAYVALUE_PERFVALUE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_SIEM_PERF_VALUE_MOTHER] ([UUID])
ON DELETE CASCADE
", @"
ALTER TABLE [dbo].[VALNEVO_SIEM_PERF_DAY_VALUE] CHECK CONSTRAINT [FK_ARGENTSIEM_PERFDAYVALUE_PERFVALUE_MOTHER_UUID]
", @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_SIEM_PERF_DAY_VALUE] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
