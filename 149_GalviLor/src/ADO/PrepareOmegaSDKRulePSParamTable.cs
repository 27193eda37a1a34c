/*
 * Declares the SQL table of NAME, TYPE and VALUE parameter rows that belong to a rule row in
 * VALNEVO_OMEGA_VMWARE_RULE, along with the script that creates it.
 */
using System.Collections.Generic;

using RalriTor;
using System.Linq;

using GalviLor.Common;

using FenraBex;


namespace GalviLor.ADO
{
    public class PrepareOmegaSDKRulePSParamTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_VMWARE_RULE_PS_PARAM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {       
            return typeof(RalriTor.OmegaSDKRulePSParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The foreign key needs VALNEVO_OMEGA_VMWARE_RULE to exist before this script runs,
            // and its cascade deletes a rule's parameter rows together with the rule. The index on
            // MOTHER_UUID serves lookups of one rule's parameters.
            return new List<string>
            {
                "\r\nCREATE TABLE [VALNEVO_OMEGA_VMWARE_RULE_PS_PARAM](\r\n" +
                "    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n" +
                "\t[MOTHER_UUID] [uniqueidentifier] NOT NULL,\r\n" +
                "\t[NAME] [nvarchar](256) NULL,\r\n" +
                "\t[TYPE] [int] NOT NULL,\r\n" +
                "\t[VALUE] [nvarchar](1024) NULL,\r\n" +
                "\tCONSTRAINT [FK_FENTEZO_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID]) REFERENCES [VALNEVO_OMEGA_VMWARE_RULE] ([UUID]) ON DELETE CASCADE\r\n" +
                ")\r\n",

                "\r\nCREATE INDEX [MOTHER_UUID_VMWARE_RULE_PS_PARAM] ON [VALNEVO_OMEGA_VMWARE_RULE_PS_PARAM] ([MOTHER_UUID] ASC)\r\n"
            }.ToArray();
        }
    }
}
