/*
 * Loads a baseline rule by name as its concrete subclass. A raw SQL query reads the row's
 * discriminator, DetermineRuleType maps it to a subclass of OmegaBaselineRuleTable, and a
 * reflected generic call then queries omegabaselinerules filtered to that type. Reflection is
 * needed because the type argument is known only at runtime.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Data.SqlClient;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity;
using System.Linq.Expressions;
using System.Reflection;
using ObnoLia;
using TorsaTor;
using TorsaTor.Models;
using RalriTor;
using AAMHelper;
using BrireVia;
using TelbeTia;
using AAMWebApiData;

namespace DalvoTia
{
    public static class SDKRuleMarshalExtension
    {
        static Type DetermineRuleType(string discriminator)
        {
            // Matching ignores case and compares the class name with the discriminator plus
            // "table", e.g. "Foo" matches FooTable. With no match, the base type is used.
            Type rt = typeof(OmegaBaselineRuleTable).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaBaselineRuleTable))).ToList().Where(m => string.Compare(m.Name, discriminator+ "table", true) == 0).FirstOrDefault();
            if (rt != null)
                return rt;

            return typeof(OmegaBaselineRuleTable);
        }

        static OmegaBaselineRuleTable InternalGetRuleByNameAndType<T>(TorsaTorContext context, string name) where T : OmegaBaselineRuleTable
            { return context.omegabaselinerules.OfType<T>().Where(m => m.name == name).FirstOrDefault(); }

        public static OmegaBaselineRuleTable GetRuleByName(this TorsaTorContext context, string name)
        {
            string sql = string.Format("select [DISCRIMINATOR] from {0} where NAME = @p0", OmegaBaselineRuleTable.TableName);
            string discriminator = context.Database.SqlQuery<string>(sql, name).FirstOrDefault() as string;
            // With no row of that name, null is returned before any type lookup.
            if (discriminator == null)
                return null;
            Type rt = DetermineRuleType(discriminator);

            // Calling the generic version so it will resolve the subtype correctly
            return typeof(SDKRuleMarshalExtension).GetMethod("InternalGetRuleByNameAndType", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(rt).Invoke(null, new object[] { context, name }) as OmegaBaselineRuleTable;
        }
    }

}
