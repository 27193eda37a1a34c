using System.Collections.Generic;
using QuaroVia.Models;
using CalleDex.Common;

namespace CalleDex.ADO
{
    /// <summary> This class prepares an SQL database for later read/write access.
    /// In particular, this class checks or creates the table of entity_snmp_params 
    /// + part within ArgentAtlas database.
    /// </summary>
    public class PrepareEntitySnmpTable : PrepareSqlTables
    {
        #region Constructor

        /// <summary> Initializes a new instance of the <see cref="PrepareEntitySnmpTable"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string that will be used to
        /// access the remote database.</param>
        public PrepareEntitySnmpTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_CMDBX_ENTITY_SNMP_PARAMS")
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
            return typeof (EntitySnmpTable).Name;
        }

        /// <summary> Returns the creation script used to create the SQL table.
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                 @"
CREATE TABLE [dbo].[VALNEVO_CMDBX_ENTITY_SNMP_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[SYSOBJECTID] [nvarchar](256) NULL,
	[HOSTING] [nvarchar](256) NULL,
	[SNMP_DEFAULT_CONTEXT_NAME] [nvarchar](256) NULL,
	[SNMP_ARP_TABLE_IP_OID] [nvarchar](256) NULL,
	[SNMP_ARP_TABLE_MAC_OID] [nvarchar](256) NULL,
	[SNMP_NOT_USE_DOT1DBASEBRIDGEPORT] [bit] NOT NULL,
	[SNMP_SUPPORT_RFC2233] [bit] NULL
)
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_SNMP_PARAMS] WITH CHECK ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYSNMP_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
REFERENCES [dbo].[VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_SNMP_PARAMS] CHECK CONSTRAINT [FK_ARGENTATLAS_ENTITYSNMP_ENTITY_MOTHER_UUID]
",
            }.ToArray();
        }

        #endregion
    }
}
