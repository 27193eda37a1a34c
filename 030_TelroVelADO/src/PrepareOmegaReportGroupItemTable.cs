/*
 * Creates the item table of report groups. Each row is one named, ranked entry tied to a
 * VALNEVO_OMEGA_REPORT_GROUP row by MOTHER_UUID. Deleting a group cascades to its items, and
 * MOTHER_UUID is indexed for per-group reads.
 */
namespace TelroVel.ADO {

    public class PrepareOmegaReportGroupItemTable : Common.PrepareSqlTables {

	    public PrepareOmegaReportGroupItemTable(string connectionString)
                : base(connectionString, "dbo", "VALNEVO_OMEGA_REPORT_GROUP_ITEM") {

        }

        public override string GetSchemaCheckObjectName() {
            return typeof(TorsaTor.Models.OmegaReportGroupItemTable).Name;
        }

		protected override string[] GetCreationScript() {

			// WITH CHECK ADD creates the foreign key and the separate CHECK CONSTRAINT statement
			// enables it. Both need the group table to exist already.
			return new System.Collections.Generic.List<string>() {

				@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_REPORT_GROUP_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_REPORT_GROUP_ITEM] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTGROUPITEM_OMEGAREPORTGROUP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_REPORT_GROUP] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_REPORT_GROUP_ITEM] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTGROUPITEM_OMEGAREPORTGROUP_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_REPORT_GROUP_ITEM] ([MOTHER_UUID] ASC)
"
			}.ToArray();

		}

	}

}
