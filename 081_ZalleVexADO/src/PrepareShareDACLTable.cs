/*
 * Builds the creation DDL for the share DACL table as four statements: the table, its foreign key
 * to VALNEVO_COMPLIANCE_AUDIT_SHARE, a statement that checks that constraint, and an index. The
 * foreign key statement fails unless the share table already exists.
 */
using ZalleVex.Common;
using System.Collections.Generic;

namespace ZalleVex.ADO
{
    public class PrepareShareDACLTable : PrepareSqlTables
    {
        public PrepareShareDACLTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_COMPLIANCE_AUDIT_SHARE_DACL")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(NorveNex.Models.ShareDACLTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // ON DELETE CASCADE removes a share's DACL rows when the share row is deleted, and the
            // foreign key rejects a MOTHER_UUID with no matching share. The index on MOTHER_UUID
            // serves lookups of one share's entries and the cascade.
            return new List<string> {
@"
CREATE TABLE [dbo].[VALNEVO_COMPLIANCE_AUDIT_SHARE_DACL](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ACCOUNT] [nvarchar](256) NULL,
	[PERMISSION] [nvarchar](256) NULL,
	[DIRECTORY] [bit] NOT NULL,
	[ACETYPE] [int] NOT NULL,
	[ACEFLAGS] [int] NOT NULL,
	[ACCESSMASK] [int] NOT NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_COMPLIANCE_AUDIT_SHARE_DACL] WITH CHECK ADD CONSTRAINT [FK_ARGENTSIEM_SHAREDACL_COMPLIANCESHARE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_COMPLIANCE_AUDIT_SHARE] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_COMPLIANCE_AUDIT_SHARE_DACL] CHECK CONSTRAINT [FK_ARGENTSIEM_SHAREDACL_COMPLIANCESHARE_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_COMPLIANCE_AUDIT_SHARE_DACL] ([MOTHER_UUID] ASC)
",
            }.ToArray();
        }
    }
}
