using System;
using System.Collections.Generic;
using DrareVel;
using System.IO;
using nsoftware.IPWorksZip;

namespace BrivaRix
{

    ///<summary>
    /// Represents a generic interface for work order source files
    /// </summary>
    /// <remarks>
    /// All source files need to be compressed into a ZIP file before the data get uploaded to the server. This class
    /// contains necessary methods to help compressing data into a ZIP.
    /// </remarks>
    public static class WorkOrder
    {
        /// <summary>
        /// Creates a path where prepared compressed work order source files can be put.
        /// </summary>
        /// <param name="subdir">Specify a valid <paramref name="subdir"/> under the system Temp folder</param>
        /// <param name="filename">Optional file name; a random ZIP file name is used when it is empty</param>
        /// <returns>A String value containing the full path to a ZIP file.</returns>
        public static String GetTempZipPath(String subdir, String filename = null)
        {
            String tempPath = System.IO.Path.GetTempPath();
            if (tempPath.EndsWith("\\"))
            {
                tempPath = tempPath.Substring(0, tempPath.Length - 1);
            }
            if (!String.IsNullOrEmpty(subdir))
            {
                tempPath = tempPath + "\\" + subdir;
            }
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            if (String.IsNullOrEmpty(filename))
            {
                tempPath = tempPath + "\\" + Guid.NewGuid().ToString() + ".zip";
            }
            else
            {
                tempPath = tempPath + "\\" + filename;
            }

            return tempPath;
        }


        /// <summary>
        /// Compress engine root folder and all site directories under it into a ZIP file
        /// </summary>
        /// <param name="engine">A String value specifying the engine name</param>
        /// <param name="woInputPath">A valid WorkOrder input directory path</param>
        /// <param name="bUserRequest">A Boolean flag indicating whether this compression is for "Send to User"</param>
        /// <param name="extensions">Only files with these extensions will be included</param>
        /// <param name="zipSubFolder">a sub folder name under the system temp folder</param>
        /// <param name="includeFiles">Search result set</param>
        /// <returns>A string contains the full path to a ZIP file containing WorkOrder source files</returns>
        public static String PrepareWOZip(String engine, String woInputPath, Boolean bUserRequest, String[] extensions, String zipSubFolder, out List<String> includeFiles)
        {
            includeFiles = new List<string>();

            try
            {
                String zipPath = GetTempZipPath(zipSubFolder);
                using (Zip zf = new Zip())
                {
                    zf.RuntimeLicense = "<IPWORKS_ZIP_RUNTIME_LICENSE>";
                    zf.ArchiveFile = zipPath;

                    // Collect files for engine root
                    String engineFolder = woInputPath + "\\" + engine;
                    foreach (String p in extensions)
                    {
                        String suffix = p;
                        if (!suffix.StartsWith("."))
                        {
                            suffix = "." + suffix;
                        }
                        suffix = suffix.ToUpper();

                        foreach (String i in Directory.GetFiles(engineFolder, "*" + suffix))
                        {
                            if (i.ToUpper().EndsWith(suffix))
                            {
                                includeFiles.Add(i);

                                ZIPFile zfile = new ZIPFile();
                                zfile.DecompressedName = i;
                                zfile.CompressedName = Path.GetFileName(i);
                                zf.Files.Add(zfile);
                            }
                        }
                    }

                    // bUserRequest is true when we are zipping for sending to user on Send to User.
                    // In that case, only work order inputs from the mother site need to be included.
                    if (!bUserRequest)
                    {
                        // Collect files for site
                        String[] sites = Directory.GetDirectories(woInputPath + "\\" + engine);
                        foreach (String s in sites)
                        {
                            Int32 siteId;
                            if (Int32.TryParse(Path.GetFileName(s), out siteId))
                            {
                                foreach (String p in extensions)
                                {
                                    String suffix = p;
                                    if (!suffix.StartsWith("."))
                                    {
                                        suffix = "." + suffix;
                                    }
                                    suffix = suffix.ToUpper();

                                    foreach (String i in Directory.GetFiles(s, "*" + suffix))
                                    {
                                        if (i.ToUpper().EndsWith(suffix))
                                        {
                                            includeFiles.Add(i);
                                            ZIPFile zfile = new ZIPFile();
                                            zfile.DecompressedName = i;
                                            zfile.CompressedName = siteId.ToString() + "/" + Path.GetFileName(i);
                                            zf.Files.Add(zfile);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (includeFiles.Count > 0)
                    {
                        zf.Compress();
                    }
                }
                return zipPath;
            }
            catch (Exception ex)
            {
                throw new MyUserException(ex.Message);
            }
        }


        /// <summary>
        /// Include all sites that are in the <paramref name="engines"/> array to the ZIP. This
        /// method is called when the Send to User command is given.
        /// </summary>
        /// <param name="mother">Since sites are compressed into the mother site, this is the mother's name</param>
        /// <param name="engine">Current engine name</param>
        /// <param name="engines">Array of site engines to include</param>
        /// <param name="woInputPath">A valid WorkOrder engine input directory path</param>
        /// <param name="extensions">Only files with these extensions will be included</param>
        /// <param name="zipSubFolder">a sub folder name under the system temp folder</param>
        /// <param name="includeFiles">Search result set</param>
        /// <returns>A string contains the full path to a ZIP file containing WorkOrder source files</returns>
        public static String PrepareUserWOZip(String mother, String engine, String[] engines, String woInputPath, String[] extensions, String zipSubFolder, out List<String> includeFiles)
        {
            includeFiles = new List<string>();
            try
            {
                String zipPath = GetTempZipPath(zipSubFolder);
                using (Zip zf = new Zip())
                {
                    zf.RuntimeLicense = "<IPWORKS_ZIP_RUNTIME_LICENSE>";
                    zf.ArchiveFile = zipPath;

                    // Collect engine files
                    foreach (String e in engines)
                    {
                        String engineFolder = woInputPath + "\\" + e;
                        foreach (String p in extensions)
                        {
                            String suffix = p;
                            if (!suffix.StartsWith("."))
                            {
                                suffix = "." + suffix;
                            }
                            suffix = suffix.ToUpper();

                            foreach (String i in Directory.GetFiles(engineFolder, "*" + suffix))
                            {
                                if (i.ToUpper().EndsWith(suffix))
                                {
                                    includeFiles.Add(i);

                                    ZIPFile zfile = new ZIPFile();
                                    zfile.DecompressedName = i;
                                    zfile.CompressedName = ((String.Compare(e, engine, true) == 0) ? mother : e) + "/" + Path.GetFileName(i);
                                    zf.Files.Add(zfile);
                                }
                            }
                        }
                    } // engines

                    if (includeFiles.Count > 0)
                    {
                        zf.Compress();
                    }                    
                }
                return zipPath;
            }
            catch (Exception ex)
            {
                throw new MyUserException(ex.Message);
            }
        }
    }
}
