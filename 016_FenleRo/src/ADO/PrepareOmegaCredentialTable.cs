/*
 * Defines the credential table and names its model type for the schema check. Unlike the entity
 * child tables, it has no foreign keys and carries its own audit, locking, checksum and
 * row-version columns.
 */
using QuaroVia.Models;
using System.Collections.Generic;

namespace FenleRo.ADO
{
    public class PrepareOmegaCredentialTable : FenleRo.Common.PrepareSqlTables
    {
        public PrepareOmegaCredentialTable(string connectionString)
          : base(connectionString, null, "VALNEVO_CREDENTIAL")
        {
        }
        public override string GetSchemaCheckObjectName()
        {
          return typeof (OmegaCredentialTable).Name;
        }
        protected override string[] GetCreationScript()
        {
          // A single table holds several kinds of credential, with column groups prefixed VM_,
          // XEN_, AZ_, HYPERV_ and SNMP_. Every column in these groups is nullable, so a row may
          // leave unused groups empty. NAME is NOT NULL, and the unique index makes the server
          // reject a second credential with the same name. MD5_CHECKSUM is 32 characters, the
          // length of an MD5 digest in hex. ROWVERSION has type timestamp, whose values SQL Server
          // generates itself on insert and update.
          return new List<string>{"\r\nCREATE TABLE [VALNEVO_CREDENTIAL](\r\n    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n\t[CREATE_TIME_UTC] [datetime] NOT NULL,\r\n\t[CREATE_USER] [nvarchar](256) NULL,\r\n\t[CREATE_MACHINE] [nvarchar](256) NULL,\r\n\t[CREATE_DOMAIN] [nvarchar](256) NULL,\r\n\t[MODIFY_TIME_UTC] [datetime] NOT NULL,\r\n\t[MODIFY_USER] [nvarchar](256) NULL,\r\n\t[MODIFY_MACHINE] [nvarchar](256) NULL,\r\n\t[MODIFY_DOMAIN] [nvarchar](256) NULL,\r\n\t[LOCK_STATUS] [int] NULL,\r\n\t[LOCK_COMPONENT] [int] NULL,\r\n\t[LOCK_USER_TYPE] [int] NULL,\r\n\t[LOCK_USER] [nvarchar](256) NULL,\r\n\t[LOCK_DOMAIN] [nvarchar](256) NULL,\r\n\t[LOCK_MACHINE] [nvarchar](256) NULL,\r\n\t[LOCK_MODULE] [nvarchar](256) NULL,\r\n\t[LOCK_PROCESS_ID] [int] NULL,\r\n\t[LOCK_THREAD_ID] [int] NULL,\r\n\t[LOCK_TIME_UTC] [datetime] NULL,\r\n\t[MD5_CHECKSUM] [nvarchar](32) NOT NULL,\r\n\t[ROWVERSION] [timestamp] NULL,\r\n\t[DISCRIMINATOR] [nvarchar](128) NOT NULL,\r\n\t[NAME] [nvarchar](256) NOT NULL,\r\n\t[DESCRIPTION] [ntext] NULL,\r\n\t[USER_LOGON] [nvarchar](256) NULL,\r\n\t[USER_PASSWORD] [nvarchar](256) NULL,\r\n\t[VM_LOGON] [nvarchar](256) NULL,\r\n\t[VM_PASSWORD] [nvarchar](256) NULL,\r\n\t[VM_PORT] [int] NULL,\r\n\t[VM_NO_HTTPS] [bit] NULL,\r\n\t[VM_VCENTER] [nvarchar](256) NULL,\r\n\t[XEN_XENSERVER] [nvarchar](256) NULL,\r\n\t[XEN_PORT] [int] NULL,\r\n\t[XEN_LOGON] [nvarchar](256) NULL,\r\n\t[XEN_PASSWORD] [nvarchar](256) NULL,\r\n\t[AZ_DISPLAYNAME] [nvarchar](256) NULL,\r\n\t[AZ_APPLICATIONID] [nvarchar](256) NULL,\r\n\t[AZ_DIRECTORYID] [nvarchar](256) NULL,\r\n\t[AZ_CERTIFICATETHUMBPRINT] [nvarchar](256) NULL,\r\n\t[AZ_AZURECLOUDINSTANCE] [int] NULL,\r\n\t[HYPERV_HYPERVHOST] [nvarchar](256) NULL,\r\n\t[HYPERV_PS_HTTPS] [bit] NULL,\r\n\t[HYPERV_PS_PORT] [int] NULL,\r\n\t[HYPERV_LOGON] [nvarchar](256) NULL,\r\n\t[HYPERV_PASSWORD] [nvarchar](256) NULL,\r\n\t[SNMP_SNMP_VERSION] [int] NULL,\r\n\t[SNMP_COMMUNITY] [nvarchar](256) NULL,\r\n\t[SNMP_SNMPUSER] [nvarchar](256) NULL,\r\n\t[SNMP_SNMPAUTHPASSWORD] [nvarchar](256) NULL,\r\n\t[SNMP_SNMPENCRYPTPASSWORD] [nvarchar](256) NULL,\r\n\t[SNMP_AUTHENTICATIONPROTOCOL] [int] NULL,\r\n\t[SNMP_ENCRYPTIONALGORITHM] [int] NULL,\r\n\t[SNMP_PORT] [int] NULL\r\n)\r\n", "\r\nCREATE UNIQUE INDEX [IX_NAME_767B3372-36E3-469E-9E9E-A72132FD25BB] ON [VALNEVO_CREDENTIAL] ([NAME] ASC)\r\n"}.ToArray();
        }
    }
}
