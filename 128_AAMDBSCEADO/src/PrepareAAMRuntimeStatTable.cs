/*
 * Supplies the table name, model type name and creation statements for the runtime statistics
 * table to the shared PrepareSqlTables base, which also receives the connection string.
 */
namespace AAM_DB_SCE.ADO
{
#region Using Directives

    using System.Collections.Generic;
    using AAM_DATA.Models;
    using AAM_DB_SCE.Common;


#endregion

    public class PrepareAAMRuntimeStatTable : Common.PrepareSqlTables
    {
        public PrepareAAMRuntimeStatTable(string connectionString) : base(connectionString: connectionString, schema: null,
            sqlTable:
            "VALNEVO_AAM_RUNTIME_STAT") 
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(AAMRuntimeStatTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var stringList = new List<string>();

            stringList.Add(@"
CREATE TABLE [VALNEVO_AAM_RUNTIME_STAT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[DATE] [datetime] NOT NULL,
	[CATEGORY] [int] NOT NULL,
	[VENDOR] [nvarchar](256) NULL,
	[REQUEST] [int] NOT NULL,
	[INSTANCE] [int] NOT NULL,
	[ALERT] [int] NOT NULL,
	[DISCARDED] [int] NOT NULL
)
");
            // This statement names the table, so it must run after the CREATE TABLE statement. A
            // second row with the same NAME and DATE is rejected, while the same NAME on a
            // different DATE is allowed.
            stringList.Add(@"
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_AAM_RUNTIME_STAT] ([NAME] ASC, [DATE] ASC)
");
            return stringList.ToArray();
        }
    }
}
