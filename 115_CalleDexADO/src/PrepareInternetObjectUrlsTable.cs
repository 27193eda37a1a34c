/*
 * Defines the table of URLs held per entity. Each row points at its entity through MOTHER_UUID,
 * several rows may share one entity, and RANK is a required integer stored with each URL.
 */
using System.Collections.Generic;
using System.Linq;

namespace CalleDex.ADO
{
    public class PrepareInternetObjectUrlsTable : Common.PrepareSqlTables
    {
        public PrepareInternetObjectUrlsTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_CMDBX_ENTITY_INTERNET_OBJECT_URL")
        {
        }
        public override string GetSchemaCheckObjectName()
        {
            return typeof(QuaroVia.Models.InternetObjectUrlsTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var returnValue = new List<string>();
            returnValue.Add(@"
CREATE TABLE [dbo].[VALNEVO_CMDBX_ENTITY_INTERNET_OBJECT_URL](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[URL] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL
)
");
            // ON DELETE CASCADE deletes an entity's URL rows along with it. The entity table must
            // already exist when this statement runs.
            returnValue.Add(@"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_INTERNET_OBJECT_URL] WITH CHECK ADD CONSTRAINT [FK_ARGENTATLAS_INTERNETOBJECTURLS_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
");
            returnValue.Add(@"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_INTERNET_OBJECT_URL] CHECK CONSTRAINT [FK_ARGENTATLAS_INTERNETOBJECTURLS_ENTITY_MOTHER_UUID]
");
            // A non-unique index on the parent column supports reading all URLs of one entity.
            returnValue.Add(@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_CMDBX_ENTITY_INTERNET_OBJECT_URL] ([MOTHER_UUID] ASC)
");
            return returnValue.ToArray();
        }
    }
}
