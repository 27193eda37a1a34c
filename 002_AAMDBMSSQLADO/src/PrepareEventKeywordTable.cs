using System.Collections.Generic;
using System.Data.SqlClient;
using AAM_DATA;
using AAM_DATA.Models;
using AAM_DB_MSSQL.Common;
namespace AAM_DB_MSSQL.ADO
{
    /// <summary>
    /// This is to prepare event keyword table in AAM MSSQL database.
    /// </summary>
    public class PrepareEventKeywordTable : PrepareSqlTables
    {
		/// <summary>
        /// Instantiate with connectionString.
		/// For further information please refer to the constructor of base class.
        /// </summary>
        public PrepareEventKeywordTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_AAM_CONSOLE_KEYWORD") { }

        /// <summary>
        /// This is used to override name of the object for checking schema.
        /// Usually this is the name of the model in AAM DB Project.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(EventKeywordTable).Name;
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
CREATE TABLE [dbo].[VALNEVO_AAM_CONSOLE_KEYWORD](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[KEYWORD] [nvarchar](256) NULL,
	[RESOLVED] [bit] NOT NULL
)
"
            );

            script.Add
            (
@"
ALTER TABLE [dbo].[VALNEVO_AAM_CONSOLE_KEYWORD] WITH CHECK ADD CONSTRAINT [FK_AAM_EVENTKEYWORD_EVENTCONSOLE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_AAM_CONSOLE] ([UUID])
ON DELETE CASCADE
"
            );

            script.Add
            (
@"
ALTER TABLE [dbo].[VALNEVO_AAM_CONSOLE_KEYWORD] CHECK CONSTRAINT [FK_AAM_EVENTKEYWORD_EVENTCONSOLE_MOTHER_UUID]
"
            );

            script.Add
            (
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_AAM_CONSOLE_KEYWORD] ([MOTHER_UUID] ASC)
"
            );

            return script.ToArray();
        }
	}
}
