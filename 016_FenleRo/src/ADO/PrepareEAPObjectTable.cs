/*
 * Defines the enterprise application object table and its schema-check type name. Each row belongs
 * to a row in VALNEVO_CMDBX_ENTITY and is itself the parent of the rule table's rows.
 */
using QuaroVia.Models;
using System.Collections.Generic;

namespace FenleRo.ADO
{
    public class PrepareEAPObjectTable : FenleRo.Common.PrepareSqlTables
    {
        public PrepareEAPObjectTable(string connectionString)
          : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT")
        {
        }
        public override string GetSchemaCheckObjectName()
        {
          return typeof (EAPObjectTable).Name;
        }
        protected override string[] GetCreationScript()
        {
          // The foreign key needs VALNEVO_CMDBX_ENTITY to exist first. The cascade chains:
          // deleting an entity deletes its objects, and through the rule table's own cascade,
          // their rules. OPTION is bracketed because it is a reserved word.
          return new List<string>{"\r\nCREATE TABLE [VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT](\r\n    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n\t[MOTHER_UUID] [uniqueidentifier] NOT NULL,\r\n\t[DEVICE] [nvarchar](256) NOT NULL,\r\n\t[WEIGHT] [float] NULL,\r\n\t[OPTION] [int] NOT NULL,\r\n\t[THRESHOLD] [float] NULL,\r\n\t[ONE_UP_ALL_UP] [bit] NULL,\r\n\r\n\tCONSTRAINT [FK_WELVOTO_EAPOBJECT_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])\r\n\tREFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])\r\n\tON DELETE CASCADE\r\n)\r\n", "\r\nCREATE INDEX [MOTHER_UUID_5C2DF576-C4C6-4610-8CC9-7FA4B570B3CF] ON [VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT] ([MOTHER_UUID] ASC)\r\n"}.ToArray();
        }
    }
}
