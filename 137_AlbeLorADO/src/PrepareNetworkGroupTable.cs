/*
 * Defines the VALNEVO_NETWORK_GROUP table, which carries creation, modification and lock audit
 * columns plus per-platform settings. The constructor passes the table name to PrepareSqlTables,
 * and the two overrides give the schema-check name and the creation script.
 */
#region Header

using QuaroVia.Models;

using System.Collections.Generic;
using System.Linq;

using AlbeLor.Common;


#endregion // Using

namespace AlbeLor.ADO
{
    public class PrepareNetworkGroupTable : PrepareSqlTables
    {
        public PrepareNetworkGroupTable(string connectionString) 
            : base(connectionString, null, "VALNEVO_NETWORK_GROUP")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "NetworkGroupTable", the model class name rather than the SQL table name.
            return typeof(NetworkGroupTable).Name;
        }

        #region Table Structure

        protected override string[] GetCreationScript()
        {
            // The extended property and preferred engine tables declare foreign keys to UUID here,
            // so this script has to run before theirs. Deleting a group row cascades to their
            // rows. ROWVERSION is maintained by the server on every write, and the unique IX_NAME
            // index rejects a second group with the same NAME.
            return new List<string>()
            {
            @"
CREATE TABLE [VALNEVO_NETWORK_GROUP](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[LOCK_STATUS] [int] NULL,
	[LOCK_COMPONENT] [int] NULL,
	[LOCK_USER_TYPE] [int] NULL,
	[LOCK_USER] [nvarchar](256) NULL,
	[LOCK_DOMAIN] [nvarchar](256) NULL,
	[LOCK_MACHINE] [nvarchar](256) NULL,
	[LOCK_MODULE] [nvarchar](256) NULL,
	[LOCK_PROCESS_ID] [int] NULL,
	[LOCK_THREAD_ID] [int] NULL,
	[LOCK_TIME_UTC] [datetime] NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[LOCATION] [nvarchar](256) NULL,
	[CONTACT] [nvarchar](256) NULL,
	[VMWARE] [nvarchar](256) NULL,
	[AZURE] [nvarchar](256) NULL,
	[XENSERVER] [nvarchar](256) NULL,
	[HYPERV] [nvarchar](256) NULL,
	[SNMP] [nvarchar](256) NULL
)
",

@"
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_NETWORK_GROUP] ([NAME] ASC)
",
            }.ToArray();
        }
        #endregion // Table Structure
    }
}
