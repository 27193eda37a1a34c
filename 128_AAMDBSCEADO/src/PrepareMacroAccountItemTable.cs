/*
 * Defines a child item table whose rows each belong to one row of VALNEVO_AAM_MACRO_ACCOUNT
 * through MOTHER_UUID, along with its creation script for the inherited TestSqlTable path.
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
    public class PrepareMacroAccountItemTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Schema is null; the table name is fixed.
        /// </summary>
        public PrepareMacroAccountItemTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_MACRO_ACCOUNT_ITEM")
        {
        }
 
        #region Override methods
        /// <summary>
        /// Get schema check object name that the object is new added after Schema version takeover.
        /// </summary>
        /// <returns></returns>
        public override string GetSchemaCheckObjectName()
        {
            // Returns "MacroAccountItemTable".
            return typeof(AAM_DATA.Models.MacroAccountItemTable).Name;
        }

        // Get creation SQL script
        protected override string[] GetCreationScript()
        {
            // The foreign key needs VALNEVO_AAM_MACRO_ACCOUNT to exist already, so that table must
            // be prepared before this one. With ON DELETE CASCADE, deleting a parent row deletes
            // all its items. The MOTHER_UUID index speeds fetching the items of one parent.
            return new List<string>() {
@"
CREATE TABLE [VALNEVO_AAM_MACRO_ACCOUNT_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[RANK] [int] NOT NULL
)
",

@"
ALTER TABLE [VALNEVO_AAM_MACRO_ACCOUNT_ITEM] ADD CONSTRAINT [FK_AAM_MACROACCOUNTITEM_MACROACCOUNT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_AAM_MACRO_ACCOUNT] ([UUID])
ON DELETE CASCADE
",

@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_AAM_MACRO_ACCOUNT_ITEM] ([MOTHER_UUID] ASC)
"
                
            }.ToArray();
        }
#endregion
    }
}
