/*
 * Waits for the given parent process to exit, then recursively deletes each listed directory whose
 * folder name starts with one of three prefixes, printing skipped and failed paths.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace OmegaPostUninstall {
  class Program {
    static void Main(string[] args) {
      if (args.Length != 2)
        return;
      // A relative list path is resolved against this executable's own directory.
      var pathOfDirsList = Path.IsPathRooted(args[0]) ? args[0] : Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\" + args[0];
      var parentPid = Int32.Parse(args[1]);

      var timer = 0;
      // Polls once a second for at most 60 seconds, then continues even if the parent is still
      // running.
      while (timer++ < 60) {
        Thread.Sleep(1000);
        if (!Process.GetProcesses().Any(x => x.Id == parentPid))
          break;
      }

      var lines = File.ReadAllLines(pathOfDirsList);
      foreach (var line in lines) {
        if (String.IsNullOrEmpty(line))
          continue;

        if (!Directory.Exists(line))
          continue;

        // A path ending in a separator yields an empty name here, so that directory is reported
        // and not deleted.
        var dirName = Path.GetFileName(line).ToUpperInvariant();
        if (!dirName.StartsWith("PELVATRAOMEGA") &&
          !dirName.StartsWith("PELVATRAFORECASTER") &&
          !dirName.StartsWith("PELVATRAALERTMECHANISM")) {
          Console.WriteLine("NOT DELETED: {0}", line);
          continue;
        }

        try {
          Directory.Delete(line, recursive: true);
        }
        catch {
          Console.WriteLine("COULD NOT DELETE: {0}", line);
        }
      }
    }
  }
}
