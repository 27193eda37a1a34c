// Stand-in for the nsoftware IPWorks Zip component (library not served here): only the members that 020_DrareVel
// calls (compress a list of files into an archive), done by System.IO.Compression.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace nsoftware.IPWorksZip
{
    public class ZIPFile
    {
        public string CompressedName { get; set; }
        public string DecompressedName { get; set; }
    }

    public class Zip : IDisposable
    {
        private readonly List<ZIPFile> files = new List<ZIPFile>();

        public string RuntimeLicense { get; set; }
        public string ArchiveFile { get; set; }
        public List<ZIPFile> Files { get { return files; } }

        // Adds the files that a path with a wildcard file name (dir\*.txt) matches, under their file names.
        public void IncludeFiles(string files)
        {
            string path = files.Replace('\\', Path.DirectorySeparatorChar);
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileName(path)))
                this.files.Add(new ZIPFile { DecompressedName = file, CompressedName = Path.GetFileName(file) });
        }

        // Writes every entry of Files into ArchiveFile (a new archive).
        public void Compress()
        {
            using (var archive = ZipFile.Open(ArchiveFile, ZipArchiveMode.Create))
            {
                foreach (ZIPFile file in files)
                {
                    string name = String.IsNullOrEmpty(file.CompressedName) ? Path.GetFileName(file.DecompressedName) : file.CompressedName;
                    archive.CreateEntryFromFile(file.DecompressedName, name);
                }
            }
        }

        // Added for 085_QuameVio (unpacking MIB archives): an archive read from a stream instead of ArchiveFile,
        // the folder ExtractAll writes to, and Scan, which lists the archive's entries in Files.
        private Stream archiveInput;
        public string ExtractToPath { get; set; }

        public void SetArchiveInputStream(Stream stream)
        {
            archiveInput = stream;
        }

        public void Scan()
        {
            files.Clear();
            using (ZipArchive archive = OpenArchive())
                foreach (ZipArchiveEntry entry in archive.Entries)
                    files.Add(new ZIPFile { CompressedName = entry.FullName, DecompressedName = entry.FullName });
        }

        // Writes every file entry under ExtractToPath, keeping the archive's folders; existing files are replaced.
        public void ExtractAll()
        {
            using (ZipArchive archive = OpenArchive())
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    if (String.IsNullOrEmpty(entry.Name))
                        continue;
                    string target = Path.Combine(ExtractToPath, entry.FullName.Replace('/', Path.DirectorySeparatorChar));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
        }

        private ZipArchive OpenArchive()
        {
            return archiveInput != null ? new ZipArchive(archiveInput, ZipArchiveMode.Read, true) : ZipFile.OpenRead(ArchiveFile);
        }

        public void Dispose()
        {
        }
    }
}
