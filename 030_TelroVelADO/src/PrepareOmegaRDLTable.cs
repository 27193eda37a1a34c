/*
 * Creates the PELVATRA_OMEGA_RDL table, which stores named RDL text with audit columns, a
 * checksum, a row version and a BUILT_IN flag. Besides the UUID primary key, the unique IX_NAME
 * index makes inserting a duplicate NAME fail.
 */
namespace TelroVel.ADO {

    public class PrepareOmegaRDLTable : Common.PrepareSqlTables {

	    public PrepareOmegaRDLTable(string connectionString)
                : base(connectionString, "dbo", "PELVATRA_OMEGA_RDL") {

        }

        public override string GetSchemaCheckObjectName() {
            return typeof(TorsaTor.Models.OmegaRDLTable).Name;
        }

		protected override string[] GetCreationScript() {

			// Index names only have to be unique within a table, so the name IX_NAME can repeat
			// across these tables.
			return new System.Collections.Generic.List<string>() {

				@"
CREATE TABLE [dbo].[PELVATRA_OMEGA_RDL](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime2](7) NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime2](7) NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[RDL] [nvarchar](max) NULL,
	[BUILT_IN] [bit] NOT NULL
)
",
@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[PELVATRA_OMEGA_RDL] ([NAME] ASC)
"
			}.ToArray();

		}

	}

}
