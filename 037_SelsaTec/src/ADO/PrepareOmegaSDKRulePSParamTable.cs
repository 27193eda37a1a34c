/*
 * Supplies the creation script and schema-check name for named parameter rows of a rule, each
 * stored as NAME, an integer TYPE and a VALUE of up to 1024 characters.
 */
using System.Collections.Generic;
using RalriTor;
using SelsaTec.Common;

namespace SelsaTec.ADO
{

    #region PrepareOmegaSDKRulePSParamTable dbo.class
    public class PrepareOmegaSDKRulePSParamTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString)
           : base(connectionString, null, "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Reports the row type's simple class name, not the SQL table name, as the object
            // whose schema is checked.
            return typeof(OmegaSDKRulePSParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Table before index, since the index refers to the table. The foreign key declares
            // cascading delete from the parent rule row.
            return new List<string>
	        {
		        "\r\nCREATE TABLE [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM](\r\n    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n	[MOTHER_UUID] [uniqueidentifier] NOT NULL,\r\n	[NAME] [nvarchar](256) NULL,\r\n	[TYPE] [int] NOT NULL,\r\n	[VALUE] [nvarchar](1024) NULL,\r\n\r\n	CONSTRAINT [FK_ARGENTOMEGAFORACTIVEDIRECTORY_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])\r\n	REFERENCES [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE] ([UUID])\r\n	ON DELETE CASCADE\r\n)\r\n",
		        "\r\nCREATE INDEX [MOTHER_UUID_782F6B9F-FF9F-452D-96A5-B517AB3C6395] ON [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM] ([MOTHER_UUID] ASC)\r\n"
	        }.ToArray();
        }
    }
    #endregion PrepareOmegaSDKRulePSParamTable dbo.class

}
