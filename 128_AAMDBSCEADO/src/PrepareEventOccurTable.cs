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
    public class PrepareEventOccurTable : Common.PrepareSqlTables
    {
        public PrepareEventOccurTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_OCCUR")
        {
        }
 
        #region Override methods
        /// <summary>
        /// Get schema check object name that the object is new added after Schema version takeover.
        /// </summary>
        /// <returns></returns>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(AAM_DATA.Models.EventOccurTable).Name;
        }

        // Get creation SQL script
        protected override string[] GetCreationScript()
        {
            return new List<string>() {
@"
CREATE TABLE [VALNEVO_AAM_OCCUR](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[RELATOR] [nvarchar](256) NULL,
	[RULE_CATEGORY] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,
	[MACHINE] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL,
	[KEYWORD] [nvarchar](256) NULL,
	[KEYWORDS] [ntext] NULL,
	[OCCURRENCE] [int] NOT NULL
)
",

@"
CREATE INDEX [IX_RULE_NAME] ON [VALNEVO_AAM_OCCUR] ([RULE] ASC, [MACHINE] ASC)
"
                
            }.ToArray();
        }
#endregion
    }
}
