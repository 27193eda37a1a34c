/*
 * Defines the URL child table of an internet entity and names the model type used to check its
 * schema. It passes a null schema.
 */
using QuaroVia.Models;
using System.Collections.Generic;

namespace FenleRo.ADO
{
    public class PrepareInternetObjectUrlsTable : FenleRo.Common.PrepareSqlTables
    {
        public PrepareInternetObjectUrlsTable(string connectionString)
          : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_INTERNET_OBJECT_URL")
        {
        }
        public override string GetSchemaCheckObjectName()
        {
          return typeof (InternetObjectUrlsTable).Name;
        }
        protected override string[] GetCreationScript()
        {
          // Each URL row carries a RANK and points to VALNEVO_CMDBX_ENTITY with a cascading
          // delete, so that table must exist first. MOTHER_UUID is indexed for lookups by parent.
          return new List<string>{"\r\nCREATE TABLE [VALNEVO_CMDBX_ENTITY_INTERNET_OBJECT_URL](\r\n    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n\t[MOTHER_UUID] [uniqueidentifier] NOT NULL,\r\n\t[URL] [nvarchar](256) NULL,\r\n\t[RANK] [int] NOT NULL,\r\n\r\n\tCONSTRAINT [FK_WELVOTO_INTERNETOBJECTURLS_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])\r\n\tREFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])\r\n\tON DELETE CASCADE\r\n)\r\n", "\r\nCREATE INDEX [MOTHER_UUID_E5B3CBC1-2C72-4F12-82A2-38F868EA1E94] ON [VALNEVO_CMDBX_ENTITY_INTERNET_OBJECT_URL] ([MOTHER_UUID] ASC)\r\n"}.ToArray();
        }
    }
}
