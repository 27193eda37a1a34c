/*
 * Defines the table that links vendor names to rows of VALNEVO_CMDBX_ENTITY. It hands the table
 * name to the PrepareSqlTables base and supplies the name used for schema checks, plus the SQL
 * that builds the table.
 */
#region Header

using QuaroVia.Models;

using System.Collections.Generic;
using System.Linq;

using AlbeLor.Common;


#endregion // Using

namespace AlbeLor.ADO
{
    public class PrepareEntityLicensedProductTable : PrepareSqlTables
    {
        public PrepareEntityLicensedProductTable(string connectionString) 
            : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_LICENSED_PRODUCT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name gives the bare class name without its namespace, here
            // "EntityLicensedProductTable".
            return typeof(EntityLicensedProductTable).Name;
        }

        #region Table Structure

        protected override string[] GetCreationScript()
        {
            // The three statements must stay in this order, because the foreign key and the index
            // both refer to the table the first one creates. The key also needs
            // VALNEVO_CMDBX_ENTITY to exist already.
            return new List<string>()
            {
            @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_LICENSED_PRODUCT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[VENDOR] [nvarchar](256) NULL
)
",

@"
ALTER TABLE [VALNEVO_CMDBX_ENTITY_LICENSED_PRODUCT] ADD CONSTRAINT [FK_WELVOTO_ENTITYLICENSEDPRODUCT_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
",

@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_CMDBX_ENTITY_LICENSED_PRODUCT] ([MOTHER_UUID] ASC)
",
            }.ToArray();
        }
        #endregion // Table Structure
    }
}
