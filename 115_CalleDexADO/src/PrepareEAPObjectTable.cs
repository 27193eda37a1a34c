/*
 * Defines the enterprise application object table, a child of the entity table through
 * MOTHER_UUID. Its creation statements build the table, add a cascading foreign key and index the
 * parent column.
 */
using System.Collections.Generic;
using System.Linq;

namespace CalleDex.ADO
{
    public class PrepareEAPObjectTable : Common.PrepareSqlTables
    {
        public PrepareEAPObjectTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT")
        {
        }
        public override string GetSchemaCheckObjectName()
        {
            return typeof(QuaroVia.Models.EAPObjectTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var returnValue = new List<string>();
            returnValue.Add(@"
CREATE TABLE [dbo].[VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DEVICE] [nvarchar](256) NOT NULL,
	[WEIGHT] [float] NULL,
	[OPTION] [int] NOT NULL,
	[THRESHOLD] [float] NULL,
	[ONE_UP_ALL_UP] [bit] NULL
)
");
            // Deleting an entity removes its object rows, and the rule table's own cascading key
            // then removes their rules as well. The entity table must exist before this runs.
            returnValue.Add(@"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT] WITH CHECK ADD CONSTRAINT [FK_ARGENTATLAS_EAPOBJECT_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
");
            returnValue.Add(@"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT] CHECK CONSTRAINT [FK_ARGENTATLAS_EAPOBJECT_ENTITY_MOTHER_UUID]
");
            // Indexes MOTHER_UUID so that reading one entity's objects need not scan the whole
            // table.
            returnValue.Add(@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT] ([MOTHER_UUID] ASC)
");
            return returnValue.ToArray();
        }
    }
}
