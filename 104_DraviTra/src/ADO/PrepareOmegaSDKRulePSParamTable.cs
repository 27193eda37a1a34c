/*
 * Supplies the script for the table of script parameters belonging to a rule, one row per
 * parameter tied to its parent rule through MOTHER_UUID. It creates the table, the cascading
 * foreign key, then the index, in that order.
 */
using System.Collections.Generic;
using System.Data.Entity;
using RalriTor;
using DraviTra.Common;

namespace DraviTra.ADO
{
    /// <summary>
    /// Prepare SQL tables for OmegaSDKRulePSParamTable
    /// </summary>
    public class PrepareOmegaSDKRulePSParamTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_EXCHANGE_RULE_PS_PARAM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSDKRulePSParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // NAME here is nullable and not indexed, so unlike rule names, parameter names are not
            // kept unique, even within one rule. VALUE holds up to 1024 characters, and TYPE must
            // always be given.
            var mainScript = new List<string>
                {
                    "\r\nCREATE TABLE [VALNEVO_OMEGA_EXCHANGE_RULE_PS_PARAM](\r\n" +
                    "    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n" +
                    "\t[MOTHER_UUID] [uniqueidentifier] NOT NULL,\r\n" +
                    "\t[NAME] [nvarchar](256) NULL,\r\n" +
                    "\t[TYPE] [int] NOT NULL,\r\n" +
                    "\t[VALUE] [nvarchar](1024) NULL\r\n" +
                    ")\r\n",
                    "\r\nALTER TABLE [VALNEVO_OMEGA_EXCHANGE_RULE_PS_PARAM] ADD CONSTRAINT [FK_RENVAVEL_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])\r\n" +
                    "REFERENCES [VALNEVO_OMEGA_EXCHANGE_RULE] ([UUID])\r\n" +
                    "ON DELETE CASCADE\r\n",
                    "\r\nCREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_EXCHANGE_RULE_PS_PARAM] ([MOTHER_UUID] ASC)\r\n"
                };


            return mainScript.ToArray();
        }
    }
}
