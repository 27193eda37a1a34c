using System.Collections.Generic;
using RalriTor;
using SyviZa.Common;

namespace SyviZa.ADO
{
    /// <summary>
    /// To prepare the OMEGA_SDK_RULE_PS_PARAM table
    /// </summary>
    public class PrepareOmegaSDKRulePSParamTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connectionString">The connection string to the database</param>
        public PrepareOmegaSDKRulePSParamTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_MICROSOFT365_RULE_PS_PARAM")
        {
        }

        /// <summary>
        /// To get a string. In general, the string is used to check whether the underlying data schema has been changed to make sure
        /// the data table is up to date.
        /// </summary>
        /// <returns>A string for checking schema</returns>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSDKRulePSParamTable).Name;
        }

        /// <summary>
        /// To get database creation TSQL script
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                "\r\n" +
                "CREATE TABLE [VALNEVO_OMEGA_MICROSOFT365_RULE_PS_PARAM](\r\n" +
                "    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n" +
                "\t[MOTHER_UUID] [uniqueidentifier] NOT NULL,\r\n" +
                "\t[NAME] [nvarchar](256) NULL,\r\n" +
                "\t[TYPE] [int] NOT NULL,\r\n" +
                "\t[VALUE] [nvarchar](1024) NULL,\r\n" +
                "\r\n" +
                "\tCONSTRAINT [FK_ARGENTOMEGAFORMICROSOFT365_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])\r\n" +
                "\tREFERENCES [VALNEVO_OMEGA_MICROSOFT365_RULE] ([UUID])\r\n" +
                "\tON DELETE CASCADE\r\n" +
                ")\r\n",
                "\r\nCREATE INDEX [MOTHER_UUID_DD289419-0BFB-4FF7-A257-C5FA158999B3] ON [VALNEVO_OMEGA_MICROSOFT365_RULE_PS_PARAM] ([MOTHER_UUID] ASC)\r\n"
            }.ToArray();
        }
    }
}
