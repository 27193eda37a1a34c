/*
 * Supplies the DDL for VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH, a child of the
 * VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH table. The script creates the table, adds a cascading
 * foreign key to the license table and indexes MOTHER_UUID. The license table therefore has to
 * exist before this script runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WelleRex.Common;
using log4net;
using TorsaTor.Models;

namespace WelleRex.ADO
{
	/// <summary>
	/// Persistence support for PrepareTable
    /// </summary>
    public class PrepareOmegaLicenseProductTable : PrepareSqlTables
	{
		public PrepareOmegaLicenseProductTable(String connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH")
		{
		}

		public override String GetSchemaCheckObjectName()
		{
			// Returns "OmegaLicenseProductTable".
			return typeof(OmegaLicenseProductTable).Name;
		}

		protected override String[] GetCreationScript()
        {
            // Apart from NAME, every per-platform column (WINDOWS through GENERIC) is a nullable
            // int, so a product row can leave any of them unset.
            String send_sql = @"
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
	[GENERIC] [int] NULL
)
";

            // ON DELETE CASCADE: deleting a license row removes all of its product rows. A product
            // row cannot reference a license UUID that does not exist.
            String send_foreign_key_0 = @"
ALTER TABLE [VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH] ADD CONSTRAINT [FK_BRIBELIA_OMEGALICENSEPRODUCT_OMEGALICENSE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH] ([UUID])
ON DELETE CASCADE
";

            // Supports lookups by parent and the cascade deletes, since the foreign key does not
            // index the column on its own.
            String send_index_0 = @"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH] ([MOTHER_UUID] ASC)
";

            // Table, then constraint, then index. Each later statement depends on the table
            // already existing.
            return (new List<String>(new String[]{send_sql, send_foreign_key_0, send_index_0})).ToArray();
        }
	}
}
