/*
 * Supplies the creation script and schema-check name for service rows attached to a rule, in the
 * same child-table shape as the counter table.
 */
using System.Collections.Generic;
using RalriTor;
using SelsaTec.Common;

namespace SelsaTec.ADO
{

    #region PrepareOmegaSDKRuleOneServiceTable dbo.class
    public class PrepareOmegaSDKRuleOneServiceTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRuleOneServiceTable(string connectionString)
           : base(connectionString, null, "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_SERVICE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSDKRuleOneServiceTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The statements are returned in execution order, table before its MOTHER_UUID index.
            // USE_REGEXP and USE_MACRO are NOT NULL, so every insert must supply both flags.
            return new List<string>
	        {
		        "\r\nCREATE TABLE [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_SERVICE](\r\n    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n	[MOTHER_UUID] [uniqueidentifier] NOT NULL,\r\n	[DISPLAY_NAME] [nvarchar](256) NULL,\r\n	[SERVICE_NAME] [nvarchar](256) NULL,\r\n	[USE_REGEXP] [bit] NOT NULL,\r\n	[USE_MACRO] [bit] NOT NULL,\r\n\r\n	CONSTRAINT [FK_ARGENTOMEGAFORACTIVEDIRECTORY_OMEGASDKRULEONESERVICE_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])\r\n	REFERENCES [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE] ([UUID])\r\n	ON DELETE CASCADE\r\n)\r\n",
		        "\r\nCREATE INDEX [MOTHER_UUID_2549BC79-86F1-4F30-B8B3-55AA392589D9] ON [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_SERVICE] ([MOTHER_UUID] ASC)\r\n"
	        }.ToArray();
        }
    }
    #endregion PrepareOmegaSDKRuleOneServiceTable dbo.class

}
