/*
 * Defines another named-definition table, with the same columns as the event-ID table, plus its
 * model type name and creation script for the inherited TestSqlTable path. Each row needs a NAME
 * and a BUNDLED flag, may hold an ntext DEFINITION, and carries create/modify and LOCK_ columns, a
 * checksum and a timestamp that SQL Server maintains.
 */
using AAM_DATA;
using AAM_DATA.Models;
using RalriTor;
using System.Collections.Generic;
using AAM_DB_SCE.Common;
using System.Linq;

namespace AAM_DB_SCE.ADO
{
    /// <summary>
    /// Prepare SQL Table
    /// </summary>
    public class PrepareMacroUserTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// A null schema and this fixed table name go to the base.
        /// </summary>
        public PrepareMacroUserTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_MACRO_USER")
        {
        }
 
        #region Override methods
        /// <summary>
        /// Get schema check object name that the object is new added after Schema version takeover.
        /// </summary>
        /// <returns></returns>
        public override string GetSchemaCheckObjectName()
        {
            // Returns "MacroUserTable", without namespace.
            return typeof(AAM_DATA.Models.MacroUserTable).Name;
        }

        // Get creation SQL script
        protected override string[] GetCreationScript()
        {
            // The unique index on NAME makes saving a second row with an existing name fail. Index
            // names need only be unique per table in SQL Server, so IX_NAME here does not clash
            // with the same name on the sibling tables. CREATE TABLE must stay first.
            return new List<string>() {
@"
CREATE TABLE [VALNEVO_AAM_MACRO_USER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[LOCK_STATUS] [int] NULL,
	[LOCK_COMPONENT] [int] NULL,
	[LOCK_USER_TYPE] [int] NULL,
	[LOCK_USER] [nvarchar](256) NULL,
	[LOCK_DOMAIN] [nvarchar](256) NULL,
	[LOCK_MACHINE] [nvarchar](256) NULL,
	[LOCK_MODULE] [nvarchar](256) NULL,
	[LOCK_PROCESS_ID] [int] NULL,
	[LOCK_THREAD_ID] [int] NULL,
	[LOCK_TIME_UTC] [datetime] NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[DEFINITION] [ntext] NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL
)
",

@"
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_AAM_MACRO_USER] ([NAME] ASC)
"
                
            }.ToArray();
        }
#endregion
    }
}
