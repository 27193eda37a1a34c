/*
 * Describes the SQL Server table of name, type and value parameter rows belonging to a parent
 * compliance rule row, and supplies the shared table-preparation base with a schema-check name and
 * creation statements; the schema passed on is null.
 */
using ObreFen.Common;
using RalriTor;
using System.Collections.Generic;
using System.Linq;

namespace ObreFen.ADO
{
    public class PrepareOmegaSDKRulePSParamTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString) :
            base(connectionString, null, "VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // The schema-check name is the model type's name, not the SQL table name.
            return typeof(OmegaSDKRulePSParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The order matters: the table must exist before its foreign key and index can be
            // added. The cascade deletes parameter rows along with their parent rule.
            return new List<string> {
             "\r\nCREATE TABLE [VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM](\r\n    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n\t[MOTHER_UUID] [uniqueidentifier] NOT NULL,\r\n\t[NAME] [nvarchar](256) NULL,\r\n\t[TYPE] [int] NOT NULL,\r\n\t[VALUE] [nvarchar](1024) NULL\r\n)\r\n"
             ,"\r\nALTER TABLE [VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM] ADD CONSTRAINT [FK_ARGENTCOMPLIANCEAUTOMATOR_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])\r\nREFERENCES [VALNEVO_OMEGA_COMPLIANCE_RULE] ([UUID])\r\nON DELETE CASCADE\r\n"
             ,"\r\nCREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM] ([MOTHER_UUID] ASC)\r\n"
            }.ToArray();
        }
    }
}
