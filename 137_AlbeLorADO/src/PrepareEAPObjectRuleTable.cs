/*
 * Supplies the rule table for enterprise application objects to the preparation base, giving the
 * table name, the model type name for the schema check and the creation statements in run order.
 * Each rule row points through MOTHER_UUID to a row in the application object table, so that table
 * must already exist when this script runs.
 */
using System.Collections.Generic;
using System.Linq;
using QuaroVia;
using QuaroVia.Models;
using RalriTor;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
    public class PrepareEAPObjectRuleTable : Common.PrepareSqlTables
    {
        public PrepareEAPObjectRuleTable(string connectionString)
              : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT_RULE")
        { }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(EAPObjectRuleTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            #region create VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT_RULE table
            List<string> creationScript = new List<string>();
            creationScript.Add
                (@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT_RULE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[TOOLSET] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,
	[USE_OUTSTANDING_EVENT] [bit] NOT NULL,
	[WEIGHT] [float] NULL
)
"
                );
            // Deleting a parent application object also deletes its rules through the cascade. The
            // constraint is added only after the table exists, so the order of the list matters.
            creationScript.Add
                (@"
ALTER TABLE [VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT_RULE] ADD CONSTRAINT [FK_ARGENTATLAS_EAPOBJECTRULE_EAPOBJECT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT] ([UUID])
ON DELETE CASCADE
"
                );
            creationScript.Add
                (@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT_RULE] ([MOTHER_UUID] ASC)
"
                );
            #endregion

            return creationScript.ToArray();
        }
    }
}
