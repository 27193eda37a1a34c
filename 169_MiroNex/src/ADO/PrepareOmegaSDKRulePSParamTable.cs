/*
 * Supplies the SQL Server statements and a schema-check type name for
 * VALNEVO_OMEGA_VMWARE_RULE_PS_PARAM. Each row in that table points at one
 * VALNEVO_OMEGA_VMWARE_RULE row through MOTHER_UUID, and the shared PrepareSqlTables base receives
 * the table name.
 */
using System.Collections.Generic;

using RalriTor.SCE;
using RalriTor;
using System.Linq;

using System.Data.SqlClient;

using MiroNex.Common;

using FenraBex;


namespace MiroNex.ADO
{
    public class PrepareOmegaSDKRulePSParamTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_VMWARE_RULE_PS_PARAM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {       
            // typeof(...).Name gives only the short type name, "OmegaSDKRulePSParamTable", without
            // its namespace.
            return typeof(RalriTor.OmegaSDKRulePSParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The foreign key needs VALNEVO_OMEGA_VMWARE_RULE to exist first, and ON DELETE
            // CASCADE removes a rule's parameter rows when that rule row is deleted.
            return new List<string>
            {
                "\r\nCREATE TABLE [VALNEVO_OMEGA_VMWARE_RULE_PS_PARAM](\r\n" +
                "    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n" +
                "\t[MOTHER_UUID] [uniqueidentifier] NOT NULL,\r\n" +
                "\t[NAME] [nvarchar](256) NULL,\r\n" +
                "\t[TYPE] [int] NOT NULL,\r\n" +
                "\t[VALUE] [nvarchar](1024) NULL\r\n" +
                ")\r\n",

                "\r\nALTER TABLE [VALNEVO_OMEGA_VMWARE_RULE_PS_PARAM] ADD CONSTRAINT [FK_FENTEZO_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])\r\n" +
                "REFERENCES [VALNEVO_OMEGA_VMWARE_RULE] ([UUID])\r\n" +
                "ON DELETE CASCADE\r\n",

                "\r\nCREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_VMWARE_RULE_PS_PARAM] ([MOTHER_UUID] ASC)\r\n"
            }.ToArray();
        }
    }
}
