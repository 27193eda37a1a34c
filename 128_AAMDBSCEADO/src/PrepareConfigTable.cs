/*
 * Supplies the table name, model type name and creation SQL for a key/value table used by the
 * inherited TestSqlTable check. Each row holds a required KEY_NAME and KEY_TYPE, an optional ntext
 * KEY_VALUE, create/modify columns, a checksum and a timestamp column that SQL Server sets itself
 * on every insert and update.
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
    public class PrepareConfigTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// The null schema and fixed table name go to the base; only the connection string varies
        /// per instance.
        /// </summary>
        public PrepareConfigTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_CONFIGURATION")
        {
        }
 
        #region Override methods
        /// <summary>
        /// Get schema check object name that the object is new added after Schema version takeover.
        /// </summary>
        /// <returns></returns>
        public override string GetSchemaCheckObjectName()
        {
            // Type.Name gives the simple class name without namespace, so this returns
            // "ConfigTable".
            return typeof(AAM_DATA.Models.ConfigTable).Name;
        }

        // Get creation SQL script
        protected override string[] GetCreationScript()
        {
            // The index statement refers to the table, so it must stay after CREATE TABLE in this
            // array. The unique index makes any insert or update that would give two rows the same
            // KEY_NAME fail.
            return new List<string>() {
@"
CREATE TABLE [VALNEVO_AAM_CONFIGURATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[KEY_NAME] [nvarchar](256) NOT NULL,
	[KEY_VALUE] [ntext] NULL,
	[KEY_TYPE] [int] NOT NULL
)
",

@"
CREATE UNIQUE INDEX [IX_KEY_NAME] ON [VALNEVO_AAM_CONFIGURATION] ([KEY_NAME] ASC)
"
                
            }.ToArray();
        }
#endregion
    }
}
