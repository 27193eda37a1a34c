/*
 * Provides the DDL for MGROUP rows owned by a relator row, each with a required MGROUP and ENGINE,
 * optional BACKUP_ENGINES and EXCLUDE_NODES text, and a USE_LOCAL_ENGINE flag.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaRelatorMGroupTable : PrepareSqlTables
    {
        public PrepareOmegaRelatorMGroupTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_RELATOR_MGROUP")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRelatorMGroupTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Rows are tied to VALNEVO_OMEGA_RELATOR by MOTHER_UUID, so that table must already
            // exist, and deleting a relator deletes its rows. Nothing in this schema stops the
            // same MGROUP appearing twice under one relator.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_RELATOR_MGROUP](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[MGROUP] [nvarchar](256) NOT NULL,
	[ENGINE] [nvarchar](256) NOT NULL,
	[BACKUP_ENGINES] [ntext] NULL,
	[USE_LOCAL_ENGINE] [bit] NOT NULL,
	[EXCLUDE_NODES] [ntext] NULL,
	CONSTRAINT [FK_BRIBELIA_OMEGARELATORMGROUP_OMEGARELATOR_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_RELATOR] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_AFB310F2-7870-501C-A05C-C590E1D595CF] ON [VALNEVO_OMEGA_RELATOR_MGROUP] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
