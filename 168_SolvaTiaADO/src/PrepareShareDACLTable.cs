/*
 * Defines the SQL Server table holding the access-control entries of each share and its creation
 * DDL, for the PrepareSqlTables base. Each row points at a share row through MOTHER_UUID.
 * GetCreationScript creates the table, then indexes MOTHER_UUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolvaTia.Common;

namespace SolvaTia.ADO {
    public class PrepareShareDACLTable : PrepareSqlTables
    {
        public PrepareShareDACLTable(string connectionString)
            : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_SHARE_DACL") { }

        public override string GetSchemaCheckObjectName()
        {
            // Simple name of the model type, without its namespace.
            return typeof(NorveNex.Models.ShareDACLTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // The foreign key requires VALNEVO_COMPLIANCE_AUDIT_SHARE to exist before this script
            // runs, and each MOTHER_UUID to match an existing share UUID. ON DELETE CASCADE
            // removes a share's entries when the share row is deleted. The MOTHER_UUID index
            // speeds the lookup of one share's entries.
            return new List<string> {
@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_SHARE_DACL](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ACCOUNT] [nvarchar](256) NULL,
	[PERMISSION] [nvarchar](256) NULL,
	[DIRECTORY] [bit] NOT NULL,
	[ACETYPE] [int] NOT NULL,
	[ACEFLAGS] [int] NOT NULL,
	[ACCESSMASK] [int] NOT NULL,

	CONSTRAINT [FK_CALRETRA_SHAREDACL_COMPLIANCESHARE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_COMPLIANCE_AUDIT_SHARE] ([UUID])
	ON DELETE CASCADE
)
",
@"
CREATE INDEX [MOTHER_UUID_1561B25C-DE06-46D3-8026-1A73179FF5A8] ON [VALNEVO_COMPLIANCE_AUDIT_SHARE_DACL] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }

}
