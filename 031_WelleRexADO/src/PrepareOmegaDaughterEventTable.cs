/*
 * Declares two linked tables for the PrepareSqlTables base: an event table keyed by UUID with an
 * index on MACHINE, and a keyword table whose rows point at an event through MOTHER_UUID. Each
 * class passes its table name to the base and returns its DDL as an ordered array of statements.
 * The keyword script adds a foreign key to the event table, so the event table has to exist before
 * that script runs.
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
    ///     This class provides utilties that can be used to check and  prepare the VALNEVO_OMEGA_DAUGHTER_EVENT table.
    /// </summary>
    public class PrepareOmegaDaughterEventTable : PrepareSqlTables
    {
        public PrepareOmegaDaughterEventTable(string connectionString)
            : base(connectionString, tableName: "VALNEVO_OMEGA_DAUGHTER_EVENT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof (OmegaDaughterEventTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // RULE is a T-SQL reserved word, so its brackets must stay. EVENT_TIME_UTC and
            // FIRE_INDIVIDUAL are NOT NULL with no default, so every insert has to set them.
            return new List<string>
                   {
                        @"
CREATE TABLE [VALNEVO_OMEGA_DAUGHTER_EVENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[RELATOR] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL,
	[EVENT_TIME_UTC] [datetime] NOT NULL,
	[FIRE_INDIVIDUAL] [bit] NOT NULL
)
",
                        @"
CREATE INDEX [IX_NAME] ON [VALNEVO_OMEGA_DAUGHTER_EVENT] ([MACHINE] ASC)
"
                   }.ToArray();
        }
    }

    public class PrepareOmegaDaughterEventKeywordTable : PrepareSqlTables
    {
        public PrepareOmegaDaughterEventKeywordTable(string connectionString)
            : base(connectionString, tableName: "VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof (OmegaDaughterEventKeywordTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // A keyword insert fails unless MOTHER_UUID matches an existing event UUID. ON DELETE
            // CASCADE removes an event's keywords when that event row is deleted. The MOTHER_UUID
            // index serves lookups of an event's keywords and those cascading deletes.
            return new List<string>
                   {
                        @"
CREATE TABLE [VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[KEYWORD] [nvarchar](256) NULL
)
",
                        @"
ALTER TABLE [VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD] ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGADAUGHTEREVENTKEYWORD_OMEGADAUGHTEREVENT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_DAUGHTER_EVENT] ([UUID])
ON DELETE CASCADE
",
                        @"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD] ([MOTHER_UUID] ASC)
"
                   }.ToArray();
        }
    }
}
