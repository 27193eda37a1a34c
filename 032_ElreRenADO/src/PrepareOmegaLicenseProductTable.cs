/*
 * Supplies the schema for per-product rows that belong to a license row. It passes the table name
 * to the base class, names the model type for the schema check, and returns the CREATE TABLE and
 * then an index. The foreign key means VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH must exist before this
 * table is created.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaLicenseProductTable : PrepareSqlTables
    {
        public PrepareOmegaLicenseProductTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaLicenseProductTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // MOTHER_UUID must match a license UUID or the insert fails. Deleting that license row
            // deletes its product rows. The count columns are all nullable ints.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[ABBREV] [nvarchar](256) NULL,
	[WINDOWS] [int] NULL,
	[WORKSTATION] [int] NULL,
	[UNIX] [int] NULL,
	[IP] [int] NULL,
	[AS400] [int] NULL,
	[CLUSTER] [int] NULL,
	[PRINTER] [int] NULL,
	[XENHOST] [int] NULL,
	[VMWARE_OBJECT] [int] NULL,
	[INTERNET_OBJECT] [int] NULL,
	[OFFICE365] [int] NULL,
	[SQLMI] [int] NULL,
	[LINK] [int] NULL,
	[EAP] [int] NULL,
	[GENERIC] [int] NULL,

	CONSTRAINT [FK_ARGENTOMEGA_OMEGALICENSEPRODUCT_OMEGALICENSE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH] ([UUID])
	ON DELETE CASCADE
)
",

            @"
CREATE INDEX [MOTHER_UUID_753E8C8B-61E5-4699-AEF9-4A6CB5FD70E3] ON [VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            // The MOTHER_UUID index is not unique, and no constraint covers NAME, so the same
            // product name can appear more than once under one license.
            return scripts;
        }
    }
}
