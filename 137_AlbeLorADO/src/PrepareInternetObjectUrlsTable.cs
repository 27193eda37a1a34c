/*
 * Supplies the URL table for internet objects to the preparation base: a fixed table name, the
 * model type name for the schema check, and creation statements run in list order. Each URL row
 * belongs to a VALNEVO_CMDBX_ENTITY row through MOTHER_UUID, so the entity table must exist before
 * this script runs.
 */
using System.Collections.Generic;
using System.Linq;
using QuaroVia;
using QuaroVia.Models;
using RalriTor;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
    public class PrepareInternetObjectUrlsTable : Common.PrepareSqlTables
    {
        public PrepareInternetObjectUrlsTable(string connectionString)
              : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_INTERNET_OBJECT_URL")
        { }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(InternetObjectUrlsTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            #region create VALNEVO_CMDBX_ENTITY_INTERNET_OBJECT_URL table
            List<string> creationScript = new List<string>();
            creationScript.Add
                (@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_INTERNET_OBJECT_URL](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[URL] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL
)
"
                );
            creationScript.Add
                (@"
ALTER TABLE [VALNEVO_CMDBX_ENTITY_INTERNET_OBJECT_URL] ADD CONSTRAINT [FK_ARGENTATLAS_INTERNETOBJECTURLS_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
"
                );
            // The index name MOTHER_UUID is reused on several tables. SQL Server allows this
            // because index names only need to be unique within one table.
            creationScript.Add
                (@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_CMDBX_ENTITY_INTERNET_OBJECT_URL] ([MOTHER_UUID] ASC)
"
                );
            #endregion
   
            return creationScript.ToArray();
        }
    }
}
