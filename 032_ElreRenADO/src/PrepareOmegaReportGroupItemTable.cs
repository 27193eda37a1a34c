/*
 * Gives PrepareSqlTables the name, schema-check type name and creation SQL of an item table. Each
 * item row belongs to one VALNEVO_OMEGA_REPORT_GROUP row and requires a NAME and a RANK.
 */
using System.Collections.Generic;
using TorsaTor.Models;
using ElreRen.Common;

namespace ElreRen.ADO
{
	public class PrepareOmegaReportGroupItemTable : PrepareSqlTables
	{
		public PrepareOmegaReportGroupItemTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_REPORT_GROUP_ITEM") { }

		public override string GetSchemaCheckObjectName()
		{
			return typeof(OmegaReportGroupItemTable).Name;
		}
		
		protected override string[] GetCreationScript()
		{
			// The group table must be created first so the foreign key resolves. Deleting a group
			// removes its items, and the MOTHER_UUID index serves lookups by group.
			return new List<string>
			{		
				@"
CREATE TABLE [VALNEVO_OMEGA_REPORT_GROUP_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL,

	CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTGROUPITEM_OMEGAREPORTGROUP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_REPORT_GROUP] ([UUID])
	ON DELETE CASCADE
)
",
				@"
CREATE INDEX [MOTHER_UUID_261FABFB-2996-412B-8ECF-1243395EA0B1] ON [VALNEVO_OMEGA_REPORT_GROUP_ITEM] ([MOTHER_UUID] ASC)
"
			}.ToArray();
		}
	}
}
