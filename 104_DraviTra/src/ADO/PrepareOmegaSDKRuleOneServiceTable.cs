/*
 * Supplies the script for the table that lists the services attached to a rule, one row per
 * service, each tied to its parent rule row through MOTHER_UUID. The statements run as table,
 * foreign key, then index, and the foreign key step needs the rule table to exist already.
 */
using System.Collections.Generic;
using System.Data.Entity;
using RalriTor;
using DraviTra.Common;

namespace DraviTra.ADO
{
    /// <summary>
    /// Prepare SQL tables for OmegaSDKRuleOneServiceTable
    /// </summary>
    public class PrepareOmegaSDKRuleOneServiceTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRuleOneServiceTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_EXCHANGE_RULE_ONE_SERVICE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSDKRuleOneServiceTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // USE_REGEXP and USE_MACRO are NOT NULL bits with no default, so every insert must
            // supply both. The non-unique index on MOTHER_UUID lets a lookup of one rule's
            // services, and the cascading delete from a parent rule, find rows without scanning
            // the whole table.
            var mainScript = new List<string>
                {
                    "\r\nCREATE TABLE [VALNEVO_OMEGA_EXCHANGE_RULE_ONE_SERVICE](\r\n" +
                    "    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n" +
                    "\t[MOTHER_UUID] [uniqueidentifier] NOT NULL,\r\n" +
                    "\t[DISPLAY_NAME] [nvarchar](256) NULL,\r\n" +
                    "\t[SERVICE_NAME] [nvarchar](256) NULL,\r\n" +
                    "\t[USE_REGEXP] [bit] NOT NULL,\r\n" +
                    "\t[USE_MACRO] [bit] NOT NULL\r\n" +
                    ")\r\n",
                    "\r\nALTER TABLE [VALNEVO_OMEGA_EXCHANGE_RULE_ONE_SERVICE] ADD CONSTRAINT [FK_RENVAVEL_OMEGASDKRULEONESERVICE_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])\r\n" +
                    "REFERENCES [VALNEVO_OMEGA_EXCHANGE_RULE] ([UUID])\r\n" +
                    "ON DELETE CASCADE\r\n",
                    "\r\nCREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_EXCHANGE_RULE_ONE_SERVICE] ([MOTHER_UUID] ASC)\r\n"
                };


            return mainScript.ToArray();
        }
    }
}
