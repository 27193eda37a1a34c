/*
 * Supplies the SQL Server creation script for a child table of named, typed parameter values, each
 * owned by a row of VALNEVO_OMEGA_SQLSERVER_RULE through MOTHER_UUID. It follows the same pattern
 * as the one-counter table: a constructor with a null schema, plus overrides for the schema check
 * name and the statements.
 */
using RalriTor;
using SolroZa.Common;
using System.Collections.Generic;

namespace SolroZa.ADO
{
    public class PrepareOmegaSDKRulePSParamTable
        : Common.PrepareSqlTables
    {
        //=============================================
        /// <summary>
        ///     Constructor, main initializations
        /// </summary>
        public PrepareOmegaSDKRulePSParamTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_SQLSERVER_RULE_PS_PARAM")
        {
        }
        
        //=============================================
        public override string GetSchemaCheckObjectName()
        {
            // The schema check uses the OmegaSDKRulePSParamTable type name rather than the SQL
            // table name.
            return typeof(OmegaSDKRulePSParamTable).Name;
        }

        //=============================================
        protected override string[] GetCreationScript()
        {
            // The table comes before its index, since CREATE INDEX fails on a missing table. VALUE
            // holds at most 1024 characters. Deleting the owning rule row cascades to its
            // parameter rows.
            return new List<string> {            
@"
CREATE TABLE [VALNEVO_OMEGA_SQLSERVER_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](1024) NULL,

	CONSTRAINT [FK_ARGENTOMEGAFORSQLSERVER_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_SQLSERVER_RULE] ([UUID])
	ON DELETE CASCADE
)
",
@"
CREATE INDEX [MOTHER_UUID_B64A03DB-11CA-48C3-BB94-46D9EDA3E814] ON [VALNEVO_OMEGA_SQLSERVER_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
"                     
                }.ToArray();
        }
        
    }
}
