/*
 * Supplies the SQL that builds a table of named, typed values, with each row tied by MOTHER_UUID
 * to a row of VALNEVO_OMEGA_COMPLIANCE_RULE. The base class gets the connection string, a null
 * schema and the table name.
 */
using RalriTor;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace SydaLin.ADO
{
    public class PrepareOmegaSDKRulePSParamTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM")
        { }
        /// <summary>
        /// Gives the name of the type OmegaSDKRulePSParamTable, not the SQL table name.
        /// </summary>
        public override string GetSchemaCheckObjectName() { return (typeof(OmegaSDKRulePSParamTable).Name); }
        protected override string[] GetCreationScript()
        {
            List<string> ret = new List<string>();
            // ON DELETE CASCADE drops these rows with their rule row, so the rule table must
            // already exist.
            string sql = @"
CREATE TABLE [VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](1024) NULL,

	CONSTRAINT [FK_ARGENTCOMPLIANCEAUTOMATOR_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_COMPLIANCE_RULE] ([UUID])
	ON DELETE CASCADE
)
";
            ret.Add(sql);

            sql = @"
CREATE INDEX [MOTHER_UUID_F6A306C6-2766-4DE9-B8CC-D00D243DA6C6] ON [VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
";
            ret.Add(sql);
            // Table first, then index, since the index needs the table.
            return ret.ToArray<string>();
        }
    }
}
