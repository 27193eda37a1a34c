/*
 * Defines a child table of VALNEVO_NETWORK_GROUP that holds vendor, key and value entries per
 * group. It gives the table name to the PrepareSqlTables base, the model class name for schema
 * checks, and an ordered list of creation statements.
 */
#region Header

using QuaroVia.Models;

using System.Collections.Generic;
using System.Linq;

using AlbeLor.Common;


#endregion // Using

namespace AlbeLor.ADO
{
    public class PrepareNetworkGroupExtendedPropertyTable : PrepareSqlTables
    {
        public PrepareNetworkGroupExtendedPropertyTable(string connectionString) 
            : base(connectionString, null, "VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(NetworkGroupExtendedPropertyTable).Name;
        }

        #region Table Structure

        protected override string[] GetCreationScript()
        {
            // KEY is bracketed because it is a reserved word in T-SQL. The foreign key requires
            // VALNEVO_NETWORK_GROUP to exist before this script runs. ON DELETE CASCADE removes a
            // group's property rows when that group is deleted.
            return new List<string>()
            {
            @"
CREATE TABLE [VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[VENDOR] [nvarchar](256) NULL,
	[KEY] [nvarchar](256) NULL,
	[VALUE] [ntext] NULL
)
",

@"
ALTER TABLE [VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY] ADD CONSTRAINT [FK_WELVOTO_NETWORKGROUPEXTENDEDPROPERTY_NETWORKGROUP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_NETWORK_GROUP] ([UUID])
ON DELETE CASCADE
",

@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY] ([MOTHER_UUID] ASC)
",
            }.ToArray();
        }
        #endregion // Table Structure
    }
}
