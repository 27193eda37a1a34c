/*
 * Supplies the SQL Server definition of a child table holding named, typed parameter values for a
 * parent rule row. The base is set to dbo and VALNEVO_OMEGA_SQLSERVER_RULE_PS_PARAM.
 * GetCreationScript returns the table creation, a cascading foreign key to the rule table, the
 * statement enabling it and a MOTHER_UUID index, in that order.
 */
using System.Collections.Generic;
using RalriTor;
using DorbeTia.Common;

namespace DorbeTia.ADO
{
    public class PrepareOmegaSDKRulePSParamTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_OMEGA_SQLSERVER_RULE_PS_PARAM")
        {
        }

        /// <summary>
        /// Gives "OmegaSDKRulePSParamTable", the type name, instead of the SQL table name.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSDKRulePSParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // TYPE is the only NOT NULL column besides the keys. VALUE allows up to 1024
            // characters, more than NAME's 256.
            const string scriptText = @"
CREATE TABLE [dbo].[{0}](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](1024) NULL
)
"; // END scriptText

            // Parameter rows go away with their parent rule row through ON DELETE CASCADE. The
            // rule table must already exist.
            const string scriptTextIndexForeignKey = @"
ALTER TABLE [dbo].[{0}] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGAFORSQLSERVER_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_SQLSERVER_RULE] ([UUID])
ON DELETE CASCADE
";
            const string scriptTextIndexForeignKeyCheck =
                @"
ALTER TABLE [dbo].[{0}] CHECK CONSTRAINT [FK_ARGENTOMEGAFORSQLSERVER_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID]
";
            const string scriptTextIndexCreationMotherUuidName = @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[{0}] ([MOTHER_UUID] ASC)
";
            // END

            string text = string.Format(scriptText, SqlTable);
            var scriptTextIndexForeignKeyScript = string.Format(scriptTextIndexForeignKey, SqlTable);
            var scriptTextIndexForeignKeyCheckScript = string.Format(scriptTextIndexForeignKeyCheck, SqlTable);
            var scriptTextIndexCreationMotherUuidNameScript = string.Format(scriptTextIndexCreationMotherUuidName, SqlTable);

            // The result is the four statements in dependency order, ending with the index.
            var sqlList = new List<string>();
            sqlList.AddRange(new[]
                                 {
                                     text,
                                     scriptTextIndexForeignKeyScript,
                                     scriptTextIndexForeignKeyCheckScript,
                                     scriptTextIndexCreationMotherUuidNameScript
                                 });

            return sqlList.ToArray();
        } // END GetCreationScript
    }
}
