/*
 * Defines the rule table for enterprise application objects and the model type name for its schema
 * check. Each row hangs off a parent object through MOTHER_UUID.
 */
using QuaroVia.Models;
using System.Collections.Generic;

namespace FenleRo.ADO
{
    public class PrepareEAPObjectRuleTable : FenleRo.Common.PrepareSqlTables
    {
        public PrepareEAPObjectRuleTable(string connectionString)
          : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT_RULE")
        {
        }
        public override string GetSchemaCheckObjectName()
        {
          return typeof (EAPObjectRuleTable).Name;
        }
        protected override string[] GetCreationScript()
        {
          // The foreign key references the application object table, so that table must exist
          // first. ON DELETE CASCADE removes an object's rules when the object is deleted. The
          // second statement indexes MOTHER_UUID so rules can be looked up by parent.
          return new List<string>{"\r\nCREATE TABLE [VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT_RULE](\r\n    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n\t[MOTHER_UUID] [uniqueidentifier] NOT NULL,\r\n\t[TOOLSET] [nvarchar](256) NULL,\r\n\t[RULE] [nvarchar](256) NULL,\r\n\t[USE_OUTSTANDING_EVENT] [bit] NOT NULL,\r\n\t[WEIGHT] [float] NULL,\r\n\r\n\tCONSTRAINT [FK_WELVOTO_EAPOBJECTRULE_EAPOBJECT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])\r\n\tREFERENCES [VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT] ([UUID])\r\n\tON DELETE CASCADE\r\n)\r\n", "\r\nCREATE INDEX [MOTHER_UUID_653D890E-0FA6-4A78-A6DC-F8752CAED913] ON [VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT_RULE] ([MOTHER_UUID] ASC)\r\n"}.ToArray();
        }
    }
}
