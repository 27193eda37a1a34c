using System.Collections.Generic;
using System.Data.SqlClient;
using AAM_DATA;
using AAM_DATA.Models;
using AAM_DB_MSSQL.Common;
namespace AAM_DB_MSSQL.ADO
{
    /// <summary>
    /// This is to prepare event alert memo table in AAM MSSQL database.
    /// </summary>
    public class PrepareEventAlertMemoTable : PrepareSqlTables
    {
        /// <summary>
        /// Instantiate with connectionString.
		/// For further information please refer to the constructor of base class.
        /// </summary>
        public PrepareEventAlertMemoTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_AAM_CONSOLE_ALERT_MEMO") { }

		/// <summary>
        /// This is used to override name of the object for checking schema.
        /// Usually this is the name of the model in AAM DB Project.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(EventAlertMemoTable).Name;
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
CREATE TABLE [dbo].[VALNEVO_AAM_CONSOLE_ALERT_MEMO](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ALERT] [nvarchar](256) NULL,
	[ALERT_SUBMIT_TIME_UTC] [datetime2](7) NOT NULL,
	[ALERT_FIRE_TIME_UTC] [datetime2](7) NULL,
	[STATUS] [int] NOT NULL,
	[ESCALATION] [bit] NOT NULL,
	[RESOLVED] [bit] NOT NULL,
	[MEMO] [nvarchar](max) NULL
)
"
            );

            script.Add
            (
@"
ALTER TABLE [dbo].[VALNEVO_AAM_CONSOLE_ALERT_MEMO] WITH CHECK ADD CONSTRAINT [FK_AAM_EVENTALERTMEMO_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
ON DELETE CASCADE
"
            );

            script.Add
            (
@"
ALTER TABLE [dbo].[VALNEVO_AAM_CONSOLE_ALERT_MEMO] CHECK CONSTRAINT [FK_AAM_EVENTALERTMEMO_EVENTINSTANCE_MOTHER_UUID]
"
            );

            script.Add
            (
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_AAM_CONSOLE_ALERT_MEMO] ([MOTHER_UUID] ASC)
"
            );

            return script.ToArray();
        }
	}
}
