/*
 * Defines a child item table whose rows each belong to one row of VALNEVO_AAM_MACRO_PROGRAM
 * through MOTHER_UUID, and its creation script for the inherited TestSqlTable path.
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
    public class PrepareMacroProgramItemTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Schema is null and the table name fixed.
        /// </summary>
        public PrepareMacroProgramItemTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_MACRO_PROGRAM_ITEM")
        {
        }
 
        #region Override methods
        /// <summary>
        /// Get schema check object name that the object is new added after Schema version takeover.
        /// </summary>
        /// <returns></returns>
        public override string GetSchemaCheckObjectName()
        {
            // Returns "MacroProgramItemTable".
            return typeof(AAM_DATA.Models.MacroProgramItemTable).Name;
        }

        // Get creation SQL script
        protected override string[] GetCreationScript()
        {
            // The foreign key requires VALNEVO_AAM_MACRO_PROGRAM to exist first, so that table
            // must be prepared earlier. ON DELETE CASCADE removes all items when their parent row
            // is deleted. RANK is required and the MOTHER_UUID index serves fetching one parent's
            // items.
            return new List<string>() {
@"
CREATE TABLE [VALNEVO_AAM_MACRO_PROGRAM_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[PARAMETER] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL
)
",

@"
ALTER TABLE [VALNEVO_AAM_MACRO_PROGRAM_ITEM] ADD CONSTRAINT [FK_AAM_MACROPROGRAMITEM_MACROPROGRAM_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_AAM_MACRO_PROGRAM] ([UUID])
ON DELETE CASCADE
",

@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_AAM_MACRO_PROGRAM_ITEM] ([MOTHER_UUID] ASC)
"
                
            }.ToArray();
        }
#endregion
    }
}
