/*
 * Checks helpers in DrareVel.Utilities and DrasaRex.CoreHelper by calling them with literal inputs
 * and asserting on the strings, parsed parts, counts or exceptions they return. No fact touches a
 * field or another fact's result, so the facts can run in any order. Most facts only compute
 * values. The maintenance-job fact starts a real /bin/sh child and times it. The token facts build
 * expiry times from the current UTC clock.
 */
using System;
using DrareVel;
using DrasaRex;
using Xunit;

namespace Backend.Tests
{
    // DrareVel.Utilities and extensions that the services, plug-ins and setup rest on; DrasaRex.CoreHelper auth tokens.
    public class DrareVelTests
    {
        [Fact]
        public void PairValuesPadsTheNameWithDotsToTheColumn()
        {
            // The name is followed by a space, a run of dots and a space before the value; the
            // third argument sets how long that padded name gets.
            Assert.Equal("SQL Server ....... DB1", Utilities.PairValues("SQL Server", "DB1", 17));
            // A 19-character name is already past a column of 5, so no dots are added and two
            // spaces separate name and value.
            Assert.Equal("A long setting name  x", Utilities.PairValues("A long setting name", "x", 5));
        }

        [Fact]
        public void StoredPasswordRoundTripsWithItsLogonOnly()
        {
            // The logon is passed with the value, and only the same logon reads it back.
            string stored = Utilities.EncryptOrDecryptPassword("DOMAIN\\svc", "S3cret;pwd", true);

            Assert.DoesNotContain("S3cret", stored);
            Assert.Equal("S3cret;pwd", Utilities.EncryptOrDecryptPassword("DOMAIN\\svc", stored, false));
            // A value that is already in the stored form comes back unchanged on a second
            // encryption.
            Assert.Equal(stored, Utilities.EncryptOrDecryptPassword("DOMAIN\\svc", stored, true)); // not encrypted twice
            string other;
            // A wrong logon may either throw CryptographicException or yield other text; the fact
            // accepts both and only requires that the clear password is not recovered.
            try { other = Utilities.EncryptOrDecryptPassword("other", stored, false); }
            catch (System.Security.Cryptography.CryptographicException) { other = null; }
            Assert.NotEqual("S3cret;pwd", other);
        }

        [Fact]
        public void PlainPasswordAndEmptyValuesPassDecryptionUnchanged()
        {
            // The two-argument call returns a value that is not in the stored form as it was
            // typed.
            Assert.Equal("typed-in", Utilities.EncryptOrDecryptPassword("sa", "typed-in"));
            // Null and empty inputs are passed through rather than encrypted or decrypted.
            Assert.Null(Utilities.EncryptOrDecryptPassword("sa", null, true));
            Assert.Equal("", Utilities.EncryptOrDecryptPassword("sa", "", false));
        }

        [Fact]
        public void RawEncryptionWithSeedNeedsTheSameSeed()
        {
            // Here the logon is null and the key comes from the seed string, with the last flag
            // set as the fact name calls raw.
            string raw = CoreHelper.EncryptOrDecryptPassword(null, "{\"json\":1}", true, "seed@Lite", true);

            Assert.Equal("{\"json\":1}", CoreHelper.EncryptOrDecryptPassword(null, raw, false, "seed@Lite", true));
            string other;
            // As with the logon, a different seed either throws or gives back text other than the
            // original.
            try { other = CoreHelper.EncryptOrDecryptPassword(null, raw, false, "other", true); }
            catch (System.Security.Cryptography.CryptographicException) { other = null; }
            Assert.NotEqual("{\"json\":1}", other);
        }

        [Fact]
        public void ConnectionStringFollowsTheLogonOption()
        {
            // The result is parsed with SqlConnectionStringBuilder so each key is checked by
            // meaning, which also proves that the ';' in the password was quoted rather than
            // splitting the string.
            var sql = new System.Data.SqlClient.SqlConnectionStringBuilder(
                Utilities.MakeConnectionString(SQLType.SQLServer, "SRV\\INST", "OMEGA", null, "sa", "p;w", true, false));
            Assert.Equal("SRV\\INST", sql.DataSource);
            Assert.Equal("OMEGA", sql.InitialCatalog);
            Assert.Equal("sa", sql.UserID);
            Assert.Equal("p;w", sql.Password);
            // A user and password were given, so integrated security stays off.
            Assert.False(sql.IntegratedSecurity);
            // With the two trailing flags given here, the builder reports TrustServerCertificate
            // as set.
            Assert.True(sql.TrustServerCertificate);

            // With no user, no password and no database, the string uses integrated security and
            // has no Initial Catalog key.
            string windows = Utilities.MakeConnectionString(SQLType.SQLServer, "SRV", null, null, null, null);
            Assert.True(new System.Data.SqlClient.SqlConnectionStringBuilder(windows).IntegratedSecurity);
            Assert.DoesNotContain("Initial Catalog", windows);

            // SQLMILogonOption.ADPASS puts an Authentication key at the end of the string.
            Assert.EndsWith("Authentication=\"Active Directory Password\"",
                Utilities.MakeConnectionString(SQLType.SQLServer, "mi.example", "DB", SQLMILogonOption.ADPASS, "u@x", "p"));
            // For SQLite the server argument is the file path, and it becomes the only key.
            Assert.Equal("Data Source=/data/omega.db", Utilities.MakeConnectionString(SQLType.SQLite, "/data/omega.db", null, null, null, null));
        }

        [Fact]
        public void MaskingHidesThePasswordAndOptionallyTheUser()
        {
            string cs = Utilities.MakeConnectionString(SQLType.SQLServer, "SRV", "DB", null, "sa", "TopSecret", null, null);

            // Passing false masks only the password and keeps User ID and Data Source readable.
            string masked = Utilities.MaskConnectionString(cs, false);
            Assert.DoesNotContain("TopSecret", masked);
            Assert.Contains("User ID=sa", masked);
            Assert.Contains("Data Source=SRV", masked);

            // The extension form with its default argument also hides the user name.
            string all = cs.MaskConnectionString();
            Assert.DoesNotContain("TopSecret", all);
            Assert.DoesNotContain("=sa", all);
            // The Pwd key is recognised too, and the three-character password becomes eight
            // asterisks, so the mask does not reveal the length.
            Assert.Equal("Server=x;Pwd=********", Utilities.MaskConnectionString("Server=x;Pwd=abc"));
        }

        [Fact]
        public void WildcardsMatchWholeValuesUnlessPartial()
        {
            // The pattern is anchored to the whole value and compared without case, so "SQL*"
            // matches "sqlserver01".
            Assert.Matches(Utilities.IsLikeRegEx("SQL*"), "sqlserver01");
            // The anchor at the start is why "MYSQL01" fails.
            Assert.DoesNotMatch(Utilities.IsLikeRegEx("SQL*"), "MYSQL01");
            // Each '?' stands for exactly one character: "web??" fits five characters but not six.
            Assert.Matches(Utilities.IsLikeRegEx("web??"), "WEB01");
            Assert.DoesNotMatch(Utilities.IsLikeRegEx("web??"), "WEB001");
            // '.' is matched literally, so "10a0" does not fit "10.0".
            Assert.DoesNotMatch(Utilities.IsLikeRegEx("10.0.0.*"), "10a0.0.1");
            // Parentheses and square brackets in the pattern are escaped and match as plain
            // characters.
            Assert.Matches(Utilities.IsLikeRegEx("Update (KB5034*"), "Update (KB5034122)");
            Assert.Matches(Utilities.IsLikeRegEx("[sudo] password for *:"), "[sudo] password for admin:");
            // A true second argument makes the match case-sensitive, so lowercase "sqlserver" no
            // longer fits "SQL*".
            Assert.DoesNotMatch(Utilities.IsLikeRegEx("SQL*", true), "sqlserver");
            // The third argument allows a match anywhere in the text, and '*' can span spaces.
            Assert.Matches(Utilities.IsLikeRegEx("disk*full", false, true), "Alert: DISK almost FULL");
            // The fourth argument requires whole words, so "err" fails inside "errors" but matches
            // on its own.
            Assert.DoesNotMatch(Utilities.IsLikeRegEx("err", false, true, true), "errors");
            Assert.Matches(Utilities.IsLikeRegEx("err", false, true, true), "an err here");
        }

        [Fact]
        public void WholeWordKeywordsMatchTheirDotsLiterally()
        {
            // With whole-word matching on, the dot in "v1.2" is literal, so "v1x2" is not a match.
            Assert.True(new StringFilter("v1.2", TextCondition.CONTAINS, false, true).Test("upgraded to v1.2 today"));
            Assert.False(new StringFilter("v1.2", TextCondition.CONTAINS, false, true).Test("upgraded to v1x2 today"));
            // NOT_CONTAIN inverts that result for the same keyword.
            Assert.True(new StringFilter("v1.2", TextCondition.NOT_CONTAIN, false, true).Test("upgraded to v1x2 today"));
        }

        [Fact]
        public void TimestampsWithLiteralRunsAndDayOnlyParse()
        {
            DateTime? t; int? bias; string matched;
            // ftime supplies the date parts a format leaves out.
            var ftime = new DateTime(2017, 4, 5, 12, 0, 0);
            // Literal parentheses in the format match the text. The text after the timestamp does
            // not stop the match.
            Assert.True(new TSFormat("yyyy-MM-dd (HH:mm)").Test("2017-04-05 (10:30) started", ftime, out t, out bias, out matched));
            Assert.Equal(new DateTime(2017, 4, 5, 10, 30, 0), t);
            // The format has a day but no month or year, so these come from ftime (April 2017).
            // The asserted result lands in March 2017, not April.
            Assert.True(new TSFormat("d HH:mm:ss").Test("31 10:00:00 disk full", ftime, out t, out bias, out matched));
            Assert.Equal(new DateTime(2017, 3, 31, 10, 0, 0), t);   // the last 31st before the file's time
        }

        [Fact]
        public void MaintenanceJobIsEndedAtItsTimeout()
        {
            // The shell prints a line and then sleeps 30 seconds, far past MaxWaitSeconds of 1.
            var job = new MaintenaceJob { CLI = "/bin/sh", Arguments = "-c \"echo begun; exec sleep 30\"", MaxWaitSeconds = 1 };
            bool restart = false;
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // Test still returns true after the wait runs out.
            Assert.True(job.Test(ref restart, null));
            // The 15-second bound is well below the 30-second sleep, so passing shows the child
            // was ended rather than waited for.
            Assert.True(watch.Elapsed.TotalSeconds < 15, "took " + watch.Elapsed);
        }

        [Fact]
        public void EnumDescriptionFallsBackToTheName()
        {
            // A value with a description returns that description; SQLMILogonOption.ADPASS has
            // none and falls back to its name.
            Assert.Equal("Generator", DisplayTimeOption.ENGINE.GetEnumDescription());
            Assert.Equal("ADPASS", Utilities.GetEnumDescription<SQLMILogonOption>(SQLMILogonOption.ADPASS));
            Assert.Equal("SQLite", SQLType.SQLite.GetEnumDescription());
        }

        [Fact]
        public void FilterTextsSplitIntoLinesAndCounterPaths()
        {
            // Each line is trimmed and blank lines are dropped; with one true argument, "B" and
            // "b" both stay.
            Assert.Equal(new[] { "a", "B", "b" }, " a \r\n\r\nB\nb ".ParseStringByNewLine(true));
            // A second true argument drops "b" as a repeat of "B", ignoring case.
            Assert.Equal(new[] { "a", "B" }, "a\nB\nb".ParseStringByNewLine(true, true));

            string o, c, i;
            @"\\SRV01\Process(sqlservr#1)\% Processor Time".ParseCounterPath(out o, out c, out i);
            // The machine name is dropped, and the instance in parentheses is returned apart from
            // the object and counter.
            Assert.Equal(new[] { "Process", "% Processor Time", "sqlservr#1" }, new[] { o, c, i });
            // With no machine and no instance, the composed path parses back with a null instance.
            Utilities.ComposeCounterPath(null, "Memory", "Available MBytes", null).ParseCounterPath(out o, out c, out i);
            Assert.Equal(new[] { "Memory", "Available MBytes", null }, new[] { o, c, i });
        }

        [Fact]
        public void AliasesAndShardSuffixesParseBackToTheirParts()
        {
            string alias;
            // ComposeMotherAlias and ParseMotherAlias round-trip the name and alias.
            Assert.Equal("MOTHER", Utilities.ParseMotherAlias(Utilities.ComposeMotherAlias("MOTHER", "ENG2"), out alias));
            Assert.Equal("ENG2", alias);
            // A plain name has no alias part, so the alias comes back null.
            Assert.Equal("MOTHER", Utilities.ParseMotherAlias("MOTHER", out alias));
            Assert.Null(alias);

            var t = new DateTime(2026, 3, 9, 14, 0, 0);
            DateTime parsed;
            // A day suffix is yyyyMMdd of the time.
            Assert.Equal("20260309", Utilities.GetShardingSufix(t, 1, DS_SHARDING.SHARDING_DAY));
            // An hour suffix parses back to t exactly because t is on the hour.
            Assert.True(Utilities.ParseShardingSufix(Utilities.GetShardingSufix(t, 1, DS_SHARDING.SHARDING_HOUR), out parsed));
            Assert.Equal(t, parsed);
            // A suffix that is not a date gives false.
            Assert.False(Utilities.ParseShardingSufix("LOG", out parsed));
            // From 13:30 to 15:00 in hour units the suffixes come newest first, and the 15:00 end
            // adds no third entry.
            Assert.Equal(new[] { "2026030914", "2026030913" }, new Sharding { sharding = 1, sharding_unit = DS_SHARDING.SHARDING_HOUR }
                .GetShardingSufix(t.AddMinutes(-30), t.AddHours(1)).ToArray());
        }

        [Fact]
        public void VersionsCompareNumerically()
        {
            // Versions compare part by part as numbers, so 1300 ranks above 999 even though "1300"
            // sorts below "999" as text.
            Assert.True(Utilities.CompareVersions("13.0.1300.275", "13.0.999") > 0);
            // A missing part counts as zero, so "6" equals "6.0".
            Assert.True(Utilities.CompareVersions("6", "6.0") == 0);
            // CompareOmegaVersion reads the lettered form "2.2A-2607-A" and ranks it above
            // 2.2.2408.1.
            Assert.True(Utilities.CompareOmegaVersion("2.2A-2607-A", "2.2.2408.1") > 0);
        }

        [Fact]
        public void AuthTokenIsAcceptedUntilItExpires()
        {
            OmegaUserType type;
            // The token from GetAWSUser(true) parses to the admin user constant with type SYSTEM.
            Assert.Equal(AWSHttpHeader.PelvatraWebApiAdminUser, CoreHelper.ParseOmegaUserToken(AWSHttpHeader.GetAWSUser(true), out type));
            Assert.Equal(OmegaUserType.SYSTEM, type);

            DateTime expiry = DateTime.UtcNow.AddHours(1);
            // The token joins its fields with '~': alias, user, expiry in round-trip "o" format,
            // the OmegaCheckSumB checksum over those fields and the type, and the type tag.
            string token = "ENG~jdoe~" + expiry.ToString("o") + "~" + CoreHelper.OmegaCheckSumB("ENG", "jdoe", expiry, OmegaUserType.USER) + "~user";
            Assert.Equal("jdoe", CoreHelper.ParseOmegaUserToken(token, out type));
            Assert.Equal(OmegaUserType.USER, type);

            // A changed user no longer matches the checksum, so parsing throws.
            Assert.Throws<Exception>(() => CoreHelper.ParseOmegaUserToken(token.Replace("~jdoe~", "~admin~"), out type));
            DateTime past = DateTime.UtcNow.AddMinutes(-1);
            // This token has a valid checksum for NORMAL and no type tag; only its past expiry is
            // wrong, which gives the expiry message.
            string expired = "ENG~jdoe~" + past.ToString("o") + "~" + CoreHelper.OmegaCheckSumB("ENG", "jdoe", past, OmegaUserType.NORMAL);
            Assert.Equal("Auth Token Expired", Assert.Throws<Exception>(() => CoreHelper.ParseOmegaUserToken(expired, out type)).Message);
        }

        [Fact]
        public void SmtpConfigsDifferOnlyByRealValues()
        {
            var a = new SMTPConfig { Host = "smtp.local", Recipients = "ops@x", SendName = null, Port = 25 };
            var b = new SMTPConfig { Host = "smtp.local", Recipients = "ops@x", SendName = "", Port = 25 };

            // A null SendName and an empty one count as equal.
            Assert.True(a.IsEqual(b));
            b.SendName = "Omega";
            Assert.False(a.IsEqual(b));
        }

        [Fact]
        public void NodeTimeZoneGivesTheUtcDifference()
        {
            // A custom zone with a base offset of one hour and one more hour of daylight saving
            // from March 1 to November 1 of each year.
            var zones = new System.Collections.Generic.List<TimeZoneInfo>
            {
                TimeZoneInfo.CreateCustomTimeZone("Test Summer", TimeSpan.FromHours(1), "Test Summer", "Test Summer", "Test DST",
                    new[] { TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(DateTime.MinValue.Date, DateTime.MaxValue.Date, TimeSpan.FromHours(1),
                        TimeZoneInfo.TransitionTime.CreateFixedDateRule(DateTime.MinValue, 3, 1), TimeZoneInfo.TransitionTime.CreateFixedDateRule(DateTime.MinValue, 11, 1)) })
            };
            DateTime july = new DateTime(2026, 7, 1, 12, 0, 0, DateTimeKind.Utc);

            // In July the daylight hour applies, giving 120 minutes.
            Assert.Equal(120, Utilities.CalcTZUtcDiff("Test Summer", false, july, zones, 0));
            // The true flag leaves daylight saving out, giving the base 60.
            Assert.Equal(60, Utilities.CalcTZUtcDiff("Test Summer", true, july, zones, 0));
            // A name not in the list is read from its "(UTC+05:30)" prefix: 5 × 60 + 30 = 330.
            Assert.Equal(330, Utilities.CalcTZUtcDiff("(UTC+05:30) Chennai", false, july, zones, 0));
            // A name that is neither listed nor has a UTC prefix returns the last argument as the
            // default.
            Assert.Equal(-7, Utilities.CalcTZUtcDiff("Nowhere", false, july, zones, -7));
        }
    }
}
