using System.Collections.Generic;
using System.Data.SqlClient;
using AAM_DATA;
using AAM_DATA.Models;
using AAM_DB_MSSQL.Common;
namespace AAM_DB_MSSQL.ADO
{
    /// <summary>
    /// This is to prepare runtime stat table in AAM MSSQL database.
    /// </summary>
    public class PrepareAAMRuntimeStatTable : PrepareSqlTables
    {
		/// <summary>
        /// Instantiate with connectionString.
		/// For further information please refer to the constructor of base class.
        /// </summary>
        public PrepareAAMRuntimeStatTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_AAM_RUNTIME_STAT") {}

		/// <summary>
        /// This is used to override name of the object for checking schema.
        /// Usually this is the name of the model in AAM DB Project.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(AAMRuntimeStatTable).Name;
        }

        /// <summary>
        /// This is to return a paragraph of creation (include alter and create) scripts.
		/// This paragraph should contains whole table and indexes.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            List<string> script = new List<string>();

            script.Add
            (
@"
CREATE TABLE [dbo].[VALNEVO_AAM_RUNTIME_STAT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[DATE] [datetime2](7) NOT NULL,
	[CATEGORY] [int] NOT NULL,
	[VENDOR] [nvarchar](256) NULL,
	[REQUEST] [int] NOT NULL,
	[INSTANCE] [int] NOT NULL,
	[ALERT] [int] NOT NULL,
	[DISCARDED] [int] NOT NULL
)
"
            );

            script.Add
            (
@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_AAM_RUNTIME_STAT] ([NAME] ASC, [DATE] ASC)
"
            );

            return script.ToArray();
        }
	}
}
