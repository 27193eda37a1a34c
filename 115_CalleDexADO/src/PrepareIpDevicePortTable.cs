using System.Collections.Generic;
using QuaroVia.Models;
using CalleDex.Common;

namespace CalleDex.ADO
{
    /// <summary> This class prepares an SQL database for later read/write access.
    /// In particular, this class checks or creates the table of ip_device_port 
    /// + part within ArgentAtlas database.
    /// </summary>
    public class PrepareIpDevicePortTable : PrepareSqlTables
    {
        #region Constructor

        /// <summary> Initializes a new instance of the <see cref="PrepareIpDevicePortTable"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string that will be used to
        /// access the remote database.</param>
        public PrepareIpDevicePortTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_CMDBX_ENTITY_DEVICE_PORT")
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
            return typeof (IpDevicePortTable).Name;
        }

        /// <summary> Returns the creation script used to create the SQL table.
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                 @"
CREATE TABLE [dbo].[VALNEVO_CMDBX_ENTITY_DEVICE_PORT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[IFINDEX] [nvarchar](256) NULL,
	[PORT] [nvarchar](256) NULL,
	[MAC_ADDRESS] [nvarchar](256) NULL,
	[IFDESC] [nvarchar](256) NULL,
	[IFNAME] [nvarchar](256) NULL,
	[IFALIAS] [nvarchar](256) NULL,
	[LINE_SPEED] [int] NULL,
	[VLAN] [nvarchar](256) NULL,
	[TYPE] [nvarchar](256) NULL,
	[TIER] [int] NULL,
	[TAG_1] [nvarchar](256) NULL,
	[TAG_2] [nvarchar](256) NULL,
	[TAG_3] [nvarchar](256) NULL,
	[IGNORE_FLAG] [bit] NOT NULL,
	[IS_WAN_PORT] [bit] NULL,
	[DESCRIPTION] [nvarchar](max) NULL
)
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_DEVICE_PORT] WITH CHECK ADD CONSTRAINT [FK_ARGENTATLAS_IPDEVICEPORT_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_DEVICE_PORT] CHECK CONSTRAINT [FK_ARGENTATLAS_IPDEVICEPORT_ENTITY_MOTHER_UUID]
",
 @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_CMDBX_ENTITY_DEVICE_PORT] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }

        #endregion
    }
}
