using System.Collections.Generic;
using QuaroVia.Models;
using CalleDex.Common;

namespace CalleDex.ADO
{
    /// <summary> This class prepares an SQL database for later read/write access.
    /// In particular, this class checks or creates the table of entity_extended_property 
    /// + part within ArgentAtlas database.
    /// </summary>
    public class PrepareEntityExtendedPropertyTable : PrepareSqlTables
    {
        #region Constructor

        /// <summary> Initializes a new instance of the <see cref="PrepareEntityExtendedPropertyTable"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string that will be used to
        /// access the remote database.</param>
        public PrepareEntityExtendedPropertyTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY")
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
            return typeof (EntityExtendedPropertyTable).Name;
        }

        /// <summary> Returns the creation script used to create the SQL table.
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                 @"
CREATE TABLE [dbo].[VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[VENDOR] [nvarchar](256) NULL,
	[KEY] [nvarchar](256) NULL,
	[VALUE] [nvarchar](max) NULL
)
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY] WITH CHECK ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYEXTENDEDPROPERTY_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY] CHECK CONSTRAINT [FK_ARGENTATLAS_ENTITYEXTENDEDPROPERTY_ENTITY_MOTHER_UUID]
",
 @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }

        #endregion
    }
}
