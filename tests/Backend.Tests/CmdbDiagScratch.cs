using System;
using System.IO;
using JalroRio;
using Xunit;
namespace Backend.Tests {
  [Collection("PelvatraAtlas_COPIA")]
  public class CmdbDiagScratch {
    [Fact] public void Diag() {
      var sw = new StringWriter();
      var app = new log4net.Appender.TextWriterAppender { Writer = sw, Layout = new log4net.Layout.PatternLayout("%level %logger %message%newline") };
      log4net.Config.BasicConfigurator.Configure(app);
      string d = Path.Combine(Path.GetTempPath(), "cmdbdiag" + Guid.NewGuid().ToString("N")); Directory.CreateDirectory(d);
      bool i = PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLite, PelvatraAtlas_COPIA.GetSqliteJson(Path.Combine(d, "x.db")), null, m => sw.WriteLine("MSG " + m));
      bool c = PelvatraAtlas_COPIA.CheckDatabase();
      File.WriteAllText("/tmp/cmdbdiag.txt", i + " " + c + "\n" + sw);
    }
  }
}
