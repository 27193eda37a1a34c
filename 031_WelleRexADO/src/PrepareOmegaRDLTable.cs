/*
 * Registers the PELVATRA_OMEGA_RDL table with the PrepareSqlTables base by passing its connection
 * string and name and returning its DDL: a CREATE TABLE, then a unique index on NAME.
 */
#region using

using System.Collections.Generic;
using TorsaTor.Models;
using WelleRex.Common;
using log4net;

#endregion

namespace WelleRex.ADO
{
    /// <summary>
    ///     This class provides utilties that can be used to check and  prepare the PELVATRA_OMEGA_RDL table.
    /// </summary>
    public class PrepareOmegaRDLTable : PrepareSqlTables
    {
        public PrepareOmegaRDLTable(string connectionString)
            : base(connectionString, tableName: "PELVATRA_OMEGA_RDL")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof (OmegaRDLTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The unique index makes an insert or rename to an existing NAME fail. ROWVERSION
            // needs no value because SQL Server sets a timestamp column itself, while BUILT_IN and
            // the other NOT NULL columns have no default and must be supplied.
            return new List<string>
                   {
                        @"
CREATE TABLE [PELVATRA_OMEGA_RDL](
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
	[NAME] [nvarchar](256) NOT NULL,
	[RDL] [ntext] NULL,
	[BUILT_IN] [bit] NOT NULL
)
",
                        @"
CREATE UNIQUE INDEX [IX_NAME] ON [PELVATRA_OMEGA_RDL] ([NAME] ASC)
"
                   }.ToArray();
        }
    }
}
