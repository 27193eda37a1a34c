using System.Collections.Generic;
using QuaroVia.Models;
using CalleDex.Common;

namespace CalleDex.ADO
{
    /// <summary> This class prepares an SQL database for later read/write access.
    /// In particular, this class checks or creates the table of ip_device_neighbor 
    /// + part within ArgentAtlas database.
    /// </summary>
    public class PrepareIpDeviceNeighborTable : PrepareSqlTables
    {
        #region Constructor

        /// <summary> Initializes a new instance of the <see cref="PrepareIpDeviceNeighborTable"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string that will be used to
        /// access the remote database.</param>
        public PrepareIpDeviceNeighborTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR")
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
            return typeof (IpDeviceNeighborTable).Name;
        }

        /// <summary> Returns the creation script used to create the SQL table.
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                 @"
CREATE TABLE [dbo].[VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NEIGHBOR_SYSNAME] [nvarchar](256) NULL,
	[NEIGHBOR_MAC_ADDRESS] [nvarchar](256) NULL,
	[NEIGHBOR_IP_ADDRESS] [nvarchar](256) NULL,
	[NEIGHBOR_PORT_NAME] [nvarchar](256) NULL,
	[LOCAL_IFINDEX] [nvarchar](256) NULL,
	[NEIGHBOR_POLLING_METHOD] [nvarchar](256) NULL
)
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR] WITH CHECK ADD CONSTRAINT [FK_ARGENTATLAS_IPDEVICENEIGHBOR_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR] CHECK CONSTRAINT [FK_ARGENTATLAS_IPDEVICENEIGHBOR_ENTITY_MOTHER_UUID]
",
 @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }

        #endregion
    }
}
