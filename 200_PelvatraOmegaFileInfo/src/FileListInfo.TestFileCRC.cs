using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;

namespace PelvatraOmegaFileInfo
{
    // Services (AAMSvc, AOFSvc) test the files they start against the package.json stamps of their folder
    public partial class FileListInfo
    {
        // packageJson null: the package.json beside the first file. No package.json: nothing was stamped, nothing to test.
        // A stamped file whose CRC-32 differs throws.
        public static void TestFileCRC(string[] files, string packageJson)
        {
            if (files == null || files.Length == 0) return;
            if (string.IsNullOrEmpty(packageJson))
                packageJson = Path.Combine(Path.GetDirectoryName(files[0].Replace('\\', Path.DirectorySeparatorChar)), "package.json");
            if (!File.Exists(packageJson)) return;

            var stamps = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var list = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(File.ReadAllText(packageJson));
            if (list.TryGetValue("infoList", out object info) && info is IEnumerable items)
            {
                foreach (Dictionary<string, object> item in items)
                    stamps[Path.GetFileName(item["name"] as string ?? string.Empty)] = item["checksum"] as string;
            }

            foreach (string file in files)
            {
                string path = file.Replace('\\', Path.DirectorySeparatorChar);
                if (stamps.TryGetValue(Path.GetFileName(path), out string checksum) && checksum != GetFileCrc(path))
                    throw new InvalidDataException(string.Format("File {0} does not match its stamp in {1}", path, packageJson));
            }
        }
    }
}
