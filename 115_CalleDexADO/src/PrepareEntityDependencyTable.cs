using System.Collections.Generic;
using QuaroVia.Models;
using CalleDex.Common;

namespace CalleDex.ADO
{
    /// <summary> This class prepares an SQL database for later read/write access.
    /// In particular, this class checks or creates the table of entity_dependency 
    /// + part within ArgentAtlas database.
    /// </summary>
    public class PrepareEntityDependencyTable : PrepareSqlTables
    {
        #region Constructor

        /// <summary> Initializes a new instance of the <see cref="PrepareEntityDependencyTable"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string that will be used to
        /// access the remote database.</param>
        public PrepareEntityDependencyTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_CMDBX_ENTITY_DEPENDENCY")
        {
        }

        #endregion

        #region Prepare Table

        /// <summary> Returns the database object name used to check if the database has been created
        /// or not.
        /// </summary>
        /// <returns></returns>
        public override string GetSchemaCheckObjectName()
        {
            return typeof (EntityDependencyTable).Name;
        }

        /// <summary> Returns the creation script used to create the SQL table.
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                 @"
CREATE TABLE [dbo].[VALNEVO_CMDBX_ENTITY_DEPENDENCY](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL
)
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_DEPENDENCY] WITH CHECK ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYDEPENDENCY_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_DEPENDENCY] CHECK CONSTRAINT [FK_ARGENTATLAS_ENTITYDEPENDENCY_ENTITY_MOTHER_UUID]
",
 @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_CMDBX_ENTITY_DEPENDENCY] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }

        #endregion
    }
}
