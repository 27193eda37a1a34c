/*
 * Declares the table of parameter rows for a rule, each with a name, an int type code and a value
 * of up to 1024 characters, linked to its parent in VALNEVO_OMEGA_SQLSERVER_RULE. It follows the
 * same pattern as the counter table: a null schema, a type name for the schema check and an
 * ordered list of statements.
 */
using System.Collections.Generic;
using EvbeRen.Common;
using RalriTor;
using System.Data.Entity;

namespace EvbeRen.ADO
{
    public class PrepareOmegaSDKRulePSParamTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString) : 
            base(connectionString, null, "VALNEVO_OMEGA_SQLSERVER_RULE_PS_PARAM") { }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSDKRulePSParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The three statements must run in order: CREATE TABLE, then the cascading foreign
            // key, so deleting a rule removes its parameter rows, then the MOTHER_UUID index.
            return new List<string>() {

            "\r\nCREATE TABLE [VALNEVO_OMEGA_SQLSERVER_RULE_PS_PARAM](\r\n" +
            "    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n" +
	        "	[MOTHER_UUID] [uniqueidentifier] NOT NULL,\r\n" +
	        "	[NAME] [nvarchar](256) NULL,\r\n" +
	        "	[TYPE] [int] NOT NULL,\r\n" +
	        "	[VALUE] [nvarchar](1024) NULL\r\n" +
            ")\r\n",

            "\r\nALTER TABLE [VALNEVO_OMEGA_SQLSERVER_RULE_PS_PARAM] ADD CONSTRAINT [FK_ARGENTOMEGAFORSQLSERVER_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])\r\n" +
            "REFERENCES [VALNEVO_OMEGA_SQLSERVER_RULE] ([UUID])\r\n" +
            "ON DELETE CASCADE\r\n",

            "\r\nCREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_SQLSERVER_RULE_PS_PARAM] ([MOTHER_UUID] ASC)\r\n",

            }.ToArray();
        }
    }
}
