/*
 * Declares the table of name and value pairs owned by a policy row through MOTHER_UUID, along with
 * an index on that key for lookups by policy.
 */
using RalriTor;
using NorveNex.Models;
using SolvaTia.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolvaTia.ADO
{
    public class PreparePolicyParamTable : Common.PrepareSqlTables
    {
        public PreparePolicyParamTable(String connectionString) : base(connectionString, null, "VALNEVO_SIEM_POLICY_PARAM")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(PolicyParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The foreign key needs VALNEVO_SIEM_POLICY to exist first, and deleting a policy
            // cascades to its parameters. NAME and VALUE may both be NULL, and nothing here
            // prevents duplicate names within one policy.
            return new List<String>
            {
@"
CREATE TABLE [VALNEVO_SIEM_POLICY_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[VALUE] [nvarchar](256) NULL,

	CONSTRAINT [FK_ARGENTSIEM_POLICYPARAM_POLICY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_SIEM_POLICY] ([UUID])
	ON DELETE CASCADE
)
",
@"
CREATE INDEX [MOTHER_UUID_10389C17-A5C5-4A39-89C3-A77E9072810B] ON [VALNEVO_SIEM_POLICY_PARAM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
