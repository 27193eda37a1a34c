/*
 * Supplies the credential table to the preparation base: the table name VALNEVO_CREDENTIAL with a
 * null schema, the model type name used for the schema check, and two creation statements. Several
 * credential kinds share this one wide table. The column prefixes VM_, XEN_, AZ_, HYPERV_ and
 * SNMP_ group the settings for each kind, and a required DISCRIMINATOR column is stored beside
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using QuaroVia;
using QuaroVia.Models;
using RalriTor;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
    public class PrepareOmegaCredentialTable : Common.PrepareSqlTables
    {
        public PrepareOmegaCredentialTable(string connectionString)
              : base(connectionString, null, "VALNEVO_CREDENTIAL")
        { }

        public  override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaCredentialTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            #region create VALNEVO_CREDENTIAL table
            List<string> creationScript = new List<string>();
            // Besides the per-kind fields, the table carries audit columns for create and modify
            // time, user, machine and domain, a set of lock columns, and a 32-character
            // MD5_CHECKSUM. Apart from UUID, only the two UTC times, the checksum, ROWVERSION,
            // DISCRIMINATOR and NAME are NOT NULL, so a row for one kind can leave every other
            // kind's columns empty. ROWVERSION is filled in by SQL Server itself on each insert
            // and update.
            creationScript.Add
                (@"
CREATE TABLE [VALNEVO_CREDENTIAL](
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
	[DISCRIMINATOR] [nvarchar](128) NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[USER_LOGON] [nvarchar](256) NULL,
	[USER_PASSWORD] [nvarchar](256) NULL,
	[VM_LOGON] [nvarchar](256) NULL,
	[VM_PASSWORD] [nvarchar](256) NULL,
	[VM_PORT] [int] NULL,
	[VM_NO_HTTPS] [bit] NULL,
	[VM_VCENTER] [nvarchar](256) NULL,
	[XEN_XENSERVER] [nvarchar](256) NULL,
	[XEN_PORT] [int] NULL,
	[XEN_LOGON] [nvarchar](256) NULL,
	[XEN_PASSWORD] [nvarchar](256) NULL,
	[AZ_DISPLAYNAME] [nvarchar](256) NULL,
	[AZ_APPLICATIONID] [nvarchar](256) NULL,
	[AZ_DIRECTORYID] [nvarchar](256) NULL,
	[AZ_CERTIFICATETHUMBPRINT] [nvarchar](256) NULL,
	[AZ_AZURECLOUDINSTANCE] [int] NULL,
	[HYPERV_HYPERVHOST] [nvarchar](256) NULL,
	[HYPERV_PS_HTTPS] [bit] NULL,
	[HYPERV_PS_PORT] [int] NULL,
	[HYPERV_LOGON] [nvarchar](256) NULL,
	[HYPERV_PASSWORD] [nvarchar](256) NULL,
	[SNMP_SNMP_VERSION] [int] NULL,
	[SNMP_COMMUNITY] [nvarchar](256) NULL,
	[SNMP_SNMPUSER] [nvarchar](256) NULL,
	[SNMP_SNMPAUTHPASSWORD] [nvarchar](256) NULL,
	[SNMP_SNMPENCRYPTPASSWORD] [nvarchar](256) NULL,
	[SNMP_AUTHENTICATIONPROTOCOL] [int] NULL,
	[SNMP_ENCRYPTIONALGORITHM] [int] NULL,
	[SNMP_PORT] [int] NULL
)
"
                );
            // The unique index rejects a second credential with the same NAME, so names must be
            // distinct across all credential kinds.
            creationScript.Add
                (@"
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_CREDENTIAL] ([NAME] ASC)
"
                );
            #endregion

            return creationScript.ToArray();
        }
    }
}
