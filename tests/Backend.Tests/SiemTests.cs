using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MivoVio;
using NorveNex.Models;
using Xunit;

namespace Backend.Tests
{
    // The SIEM data layer: 106 PelvatraSIEM_COPIA over 168 (SQLite) with the 191 model. PelvatraSIEM_COPIA keeps its
    // settings in statics: one test at a time.
    [Collection("PelvatraSIEM_COPIA")]
    public class SiemTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "siem-" + Guid.NewGuid().ToString("N"));

        public SiemTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

        internal static string NewSiemDb(string dir)
        {
            string path = Path.Combine(dir, "siem.db");
            Assert.True(PelvatraSIEM_COPIA.Initialize(PelvatraSIEM_DBType.SQLite, PelvatraSIEM_COPIA.GetSqliteJson(path), null));
            Assert.True(PelvatraSIEM_COPIA.CheckDatabase());
            return path;
        }

        [Fact]
        public void SqliteCreatesSiemTablesAndKeepsPoliciesAndRepositories()
        {
            NewSiemDb(dir);
            using (var context = PelvatraSIEM_COPIA.GetDbContext())
            {
                var tables = context.Database.SqlQuery<string>("SELECT name FROM sqlite_master WHERE type = 'table'").ToList();
                Assert.Equal(27, tables.Count(t => t.StartsWith("VALNEVO_")));
                // every table the model maps is readable through EF (names and columns agree with the scripts)
                foreach (var set in typeof(NorveNex.NorveNexContext).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.Name.StartsWith("DbSet")))
                    Assert.Empty(((IQueryable<object>)set.GetValue(context)).ToList());
            }

            var policy = new PolicyTable { name = "Brute force", logic_uuid = Guid.NewGuid(), repository = "{default}", threshold = 5,
                policyparams = new List<PolicyParamTable> { new PolicyParamTable { uuid = Guid.NewGuid(), name = "EVENT_ID", value = "4625" } } };
            Assert.True(PelvatraSIEM_COPIA.Add(policy) > 0);
            Assert.True(PelvatraSIEM_COPIA.Add(new ArchiveRepositoryTable { name = "Repo1", retain_days = 30, sql_server = "{default}", lta_retain_days = 90 }) > 0);

            var readPolicy = PelvatraSIEM_COPIA.Query<PolicyTable>(p => p.name == "Brute force").Single();
            Assert.Equal(5, readPolicy.threshold);
            var param = Assert.Single(readPolicy.policyparams);
            Assert.Equal("4625", param.value);
            var repo = PelvatraSIEM_COPIA.Get<ArchiveRepositoryTable>(r => r.name == "Repo1");
            Assert.Equal(30, repo.retain_days);
            Assert.Equal(repo.calculateCheckSum(), repo.record_header.md5_checksum);
        }
    

        // ZenriZo's field map turns a raw Windows logon event (4624) into the columns of VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF.
        // ZenriZo (with 187 ObleDor's RawWinEvent) is loaded from out/: no test project references ObleDor (see RTCoreTests).
        [Fact]
        public void LogonEventParsedByFieldMapLandsInComplianceTable()
        {
            NewSiemDb(dir);
            Assembly zenriZo = Assembly.LoadFrom(Path.Combine(Run.Out, "ZenriZo.dll"));
            Type rawType = Assembly.LoadFrom(Path.Combine(Run.Out, "ObleDor.dll")).GetType("ObleDor.RawWinEvent");
            object raw = Activator.CreateInstance(rawType);
            rawType.GetProperty("EventId").SetValue(raw, 4624);
            rawType.GetProperty("EventTimeUtc").SetValue(raw, new DateTime(2026, 3, 1, 8, 30, 0));
            rawType.GetProperty("EventSource").SetValue(raw, "Microsoft-Windows-Security-Auditing");
            var data = new[] { "S-1-5-18", "DC01$", "CORP", "0x3e7", "S-1-5-21-1-2-3-1104", "alice", "CORP", "0x1a2b3c", "10",
                "User32", "Negotiate", "WS042", "{00000000-0000-0000-0000-000000000000}", "-", "-", "0", "0x5c8", @"C:\Windows\System32\svchost.exe", "10.0.0.42", "51234" };
            foreach (var (value, i) in data.Select((v, i) => (v, i)))
                rawType.GetMethod("AddUserData").Invoke(raw, new object[] { "Data" + i, value });

            var mapType = zenriZo.GetType("ZenriZo.AuditEventFieldMap");
            var maps = (System.Collections.IDictionary)zenriZo.GetType("ZenriZo.GlobalVariables").GetMethod("GetParsingLogic").Invoke(null, null);
            var map = (Array)maps[4624];
            var row = new ComplianceLogonLogoffTable { MACHINE_VC256 = "DC01" };
            for (int i = 0; i < map.Length; i++)
            {
                string column = (string)mapType.GetField("szDBColumnName").GetValue(map.GetValue(i));
                var args = new object[] { map, "LOGON_LOGOFF", column, raw, i, null };
                PropertyInfo property = typeof(ComplianceLogonLogoffTable).GetProperty(column);
                if (!(bool)mapType.GetMethod("GetEventFieldValue").Invoke(null, args) || property == null || args[5] == null) continue;
                Type target = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                property.SetValue(row, Convert.ChangeType(args[5], target));
            }
            Assert.True(PelvatraSIEM_COPIA.Add(row) > 0);

            var read = PelvatraSIEM_COPIA.Query<ComplianceLogonLogoffTable>(r => r.USERNAME_VC256 == "alice").Single();
            Assert.Equal(4624, read.EVENT_ID_INT);
            Assert.Equal(new DateTime(2026, 3, 1, 8, 30, 0), read.EVENT_TIME_UTC);
            Assert.Equal("CORP", read.DOMAIN_VC256);
            Assert.Equal("0x1a2b3c", read.LOGON_ID_VC256);
            Assert.Equal("RemoteInteractive", read.LOGON_TYPE_VC256);
            Assert.Equal("10.0.0.42", read.CLIENT_HOST_NAME_VC256);
            Assert.Equal("DC01$", read.CALLER_USER_NAME_VC256);
            Assert.Equal(1, read.LOGON_STATUS_INT);
        }

        // A logoff (4634) closes the latest logon with its logon ID on that machine, not an older one from before a reboot.
        [Fact]
        public void LogoffClosesTheLatestLogonWithItsLogonId()
        {
            NewSiemDb(dir);
            var before = new ComplianceLogonLogoffTable { MACHINE_VC256 = "DC01", EVENT_ID_INT = 4624, LOGON_ID_VC256 = "0x3e7a", USERNAME_VC256 = "alice", LOGON_TYPE_VC256 = "Interactive", EVENT_TIME_UTC = new DateTime(2026, 3, 1, 8, 0, 0) };
            var after = new ComplianceLogonLogoffTable { MACHINE_VC256 = "DC01", EVENT_ID_INT = 4624, LOGON_ID_VC256 = "0x3e7a", USERNAME_VC256 = "bob", LOGON_TYPE_VC256 = "Interactive", EVENT_TIME_UTC = new DateTime(2026, 3, 2, 8, 0, 0) };
            Assert.True(PelvatraSIEM_COPIA.Add(before) > 0);
            Assert.True(PelvatraSIEM_COPIA.Add(after) > 0);

            Assembly zenriZo = Assembly.LoadFrom(Path.Combine(Run.Out, "ZenriZo.dll"));
            Type rawType = Assembly.LoadFrom(Path.Combine(Run.Out, "ObleDor.dll")).GetType("ObleDor.RawWinEvent");
            object raw = Activator.CreateInstance(rawType);
            rawType.GetProperty("EventId").SetValue(raw, 4634);
            rawType.GetProperty("EventTimeUtc").SetValue(raw, new DateTime(2026, 3, 2, 9, 0, 0));
            foreach (var (value, i) in new[] { "S-1-5-21-1-2-3-1105", "bob", "CORP", "0x3e7a", "2" }.Select((v, i) => (v, i)))
                rawType.GetMethod("AddUserData").Invoke(raw, new object[] { "Data" + i, value });
            using (var conn = new System.Data.SQLite.SQLiteConnection(PelvatraSIEM_COPIA.GetConnectionString()))
            {
                conn.Open();
                zenriZo.GetType("ZenriZo.LogonLogoffEventExtension").GetMethod("DoCorrelateOneLogoffEvent").Invoke(null, new object[] { raw, "DC01", null, "VALNEVO_COMPLIANCE_", "", conn });
            }

            Assert.Equal(new DateTime(2026, 3, 2, 9, 0, 0), PelvatraSIEM_COPIA.Query<ComplianceLogonLogoffTable>(r => r.USERNAME_VC256 == "bob").Single().LOGOFF_EVENT_TIME_UTC);
            Assert.Null(PelvatraSIEM_COPIA.Query<ComplianceLogonLogoffTable>(r => r.USERNAME_VC256 == "alice").Single().LOGOFF_EVENT_TIME_UTC);
        }
            // A failed Kerberos pre-authentication (4771) through its ZenriZo map into VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH:
        // the user data land in the columns the map names, and @KERBEROSCODE turns the status into its text.
        [Fact]
        public void KerberosPreAuthFailureParsedByFieldMapLandsInComplianceTable()
        {
            NewSiemDb(dir);
            Assembly zenriZo = Assembly.LoadFrom(Path.Combine(Run.Out, "ZenriZo.dll"));
            Type rawType = Assembly.LoadFrom(Path.Combine(Run.Out, "ObleDor.dll")).GetType("ObleDor.RawWinEvent");
            object raw = Activator.CreateInstance(rawType);
            rawType.GetProperty("EventId").SetValue(raw, 4771);
            rawType.GetProperty("EventTimeUtc").SetValue(raw, new DateTime(2026, 3, 2, 9, 0, 0));
            rawType.GetProperty("EventSource").SetValue(raw, "Microsoft-Windows-Security-Auditing");
            var data = new[] { "bob", "S-1-5-21-1-2-3-1105", "krbtgt/CORP.LOCAL", "0x40810010", "0x18", "2", "::ffff:10.0.0.7", "49711", "", "", "" };
            foreach (var (value, i) in data.Select((v, i) => (v, i)))
                rawType.GetMethod("AddUserData").Invoke(raw, new object[] { "Data" + i, value });

            var mapType = zenriZo.GetType("ZenriZo.AuditEventFieldMap");
            var map = (Array)((System.Collections.IDictionary)zenriZo.GetType("ZenriZo.GlobalVariables").GetMethod("GetParsingLogic").Invoke(null, null))[4771];
            var row = new ComplianceKerberosAuthTable { MACHINE_VC256 = "DC01" };
            for (int i = 0; i < map.Length; i++)
            {
                string column = (string)mapType.GetField("szDBColumnName").GetValue(map.GetValue(i));
                var args = new object[] { map, "KERBEROS_AUTH", column, raw, i, null };
                PropertyInfo property = typeof(ComplianceKerberosAuthTable).GetProperty(column);
                if (!(bool)mapType.GetMethod("GetEventFieldValue").Invoke(null, args) || property == null || args[5] == null) continue;
                Type target = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                property.SetValue(row, Convert.ChangeType(args[5], target));
            }
            Assert.True(PelvatraSIEM_COPIA.Add(row) > 0);

            var read = PelvatraSIEM_COPIA.Query<ComplianceKerberosAuthTable>(r => r.USERNAME_VC256 == "bob").Single();
            Assert.Equal(4771, read.EVENT_ID_INT);
            Assert.Equal("S-1-5-21-1-2-3-1105", read.USER_ID_VC256);
            Assert.Equal("krbtgt/CORP.LOCAL", read.SERVICE_NAME_VC256);
            Assert.Equal("0x18", read.RESULT_CODE_VC256);
            Assert.Equal("Pre-authentication information was invalid. Usually means bad password", read.RESULT_CODE_TEXT_VC256);
            Assert.Equal("::ffff:10.0.0.7", read.CLIENT_ADDRESS_VC256);
            Assert.Equal("49711", read.CLIENT_PORT_VC256);
            Assert.Null(read.CERT_ISSUER_VC256);
            Assert.StartsWith("Kerberos Pre-Authentication Failed", read.REMARKS_TX1024);
        }
    }
}
