/*
 * Defines the rule table whose rows hang off enterprise application objects. The statements from
 * GetCreationScript create the table, link MOTHER_UUID to the object table's UUID and index that
 * column, in that order.
 */
using System.Collections.Generic;
using System.Linq;

namespace CalleDex.ADO
{
    public class PrepareEAPObjectRuleTable : Common.PrepareSqlTables
    {
        public PrepareEAPObjectRuleTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT_RULE")
        {
        }
        public override string GetSchemaCheckObjectName()
        {
            return typeof(QuaroVia.Models.EAPObjectRuleTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var returnValue = new List<string>();
            returnValue.Add(@"
CREATE TABLE [dbo].[VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT_RULE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[TOOLSET] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,
	[USE_OUTSTANDING_EVENT] [bit] NOT NULL,
	[WEIGHT] [float] NULL
)
");
            // The referenced object table must already exist, so this preparer has to run after
            // the one for that table. ON DELETE CASCADE removes every rule when its parent object
            // row is deleted.
            returnValue.Add(@"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT_RULE] WITH CHECK ADD CONSTRAINT [FK_ARGENTATLAS_EAPOBJECTRULE_EAPOBJECT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT] ([UUID])
ON DELETE CASCADE
");
            // Enables the foreign key so that later inserts and updates are checked against it.
            returnValue.Add(@"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT_RULE] CHECK CONSTRAINT [FK_ARGENTATLAS_EAPOBJECTRULE_EAPOBJECT_MOTHER_UUID]
");
            returnValue.Add(@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT_RULE] ([MOTHER_UUID] ASC)
");
            return returnValue.ToArray();
        }
    }
}
