/*
 * Supplies the enterprise application object table to the preparation base, with its fixed name,
 * the model type name for the schema check and three ordered creation statements. Rows hang off
 * VALNEVO_CMDBX_ENTITY through MOTHER_UUID and are themselves the parents of the rule table. The
 * entity table therefore has to exist before this script runs, and this table before the rule
 * table's script runs.
 */
using System.Collections.Generic;
using System.Linq;
using QuaroVia;
using QuaroVia.Models;
using RalriTor;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
    public class PrepareEAPObjectTable : Common.PrepareSqlTables
    {
        public PrepareEAPObjectTable(string connectionString)
              : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT")
        { }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(EAPObjectTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            #region create VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT table
            List<string> creationScript = new List<string>();
            creationScript.Add
                (@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DEVICE] [nvarchar](256) NOT NULL,
	[WEIGHT] [float] NULL,
	[OPTION] [int] NOT NULL,
	[THRESHOLD] [float] NULL,
	[ONE_UP_ALL_UP] [bit] NULL
)
"
                );
            // Deleting the owning entity row cascades to its application objects and, through
            // them, to their rules.
            creationScript.Add
                (@"
ALTER TABLE [VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT] ADD CONSTRAINT [FK_ARGENTATLAS_EAPOBJECT_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
"
                );
            creationScript.Add
                (@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT] ([MOTHER_UUID] ASC)
"
                );
            #endregion

            return creationScript.ToArray();
        }
    }
}
