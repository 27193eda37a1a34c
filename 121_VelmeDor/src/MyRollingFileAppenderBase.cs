using System;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using DrareVel;
using log4net.Appender;

namespace VelmeDor
{
    /// <summary>
    /// MyRollingFileAppenderBase
    /// </summary>
    public abstract class MyRollingFileAppenderBase : RollingFileAppender
    {
        #region Protected abstract Functions

        /// <summary>
        /// Gets the name of the product.
        /// </summary>
        protected abstract string GetProductName();

        /// <summary>
        /// Gets the product version.
        /// </summary>
        protected abstract string GetProductVersion();

        /// <summary>
        /// Gets the log interface.
        /// </summary>
        protected abstract ILog GetLogInterface();

        #endregion

        #region Protected Functions

        /// <summary>
        /// Opens the file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="append">if set to <c>true</c> [append].</param>
        protected override void OpenFile(string fileName, bool append)
        {
            FileInfo fi = new FileInfo(fileName);
            if (!append || !fi.Exists || fi.Length <= 0)
            {
                string dir = Path.GetDirectoryName(fileName);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                string[] headers = GetLogHeaders(GetProductName(), GetProductVersion(), IsServiceCode());
                System.IO.File.WriteAllLines(fileName, headers);
            }

            base.OpenFile(fileName, true);
        }

        protected virtual bool IsServiceCode()
        {
            return false;
        }

        public static bool PrepareLogDirectory()
        {
            try
            {
                var directory = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
                directory += @"\LOGS";
                if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the log headers.
        /// </summary>
        /// <param name="product">Name of product.</param>
        /// <param name="version">>Version of product.</param>
        /// <returns>Array of strings of headers..</returns>
        public virtual string[] GetLogHeaders(string product, string version, bool bService)
        {
            System.Collections.Generic.List<string> headers = new System.Collections.Generic.List<string>() { "", "Copyright (c) 2022 Pelvatra Software", "", "This product is protected by one or more of the following U.S. Patents:", "", "511346, 511167, 530335, 562836, 562835, 562837, 543551, 553630,", "553629, 553628, 553627, 553626, 553143, 553142, 553144, 553631,", "553636, 553635, 553637, 6483813, 511346, 511167.", "", "Pelvatra Technical Support can be reached at support@vendor.example", "", "", "********************************************************************************", "" };
            headers.Insert(0, product + " " + version + " " + (bService ? "Service Log File" : "Log File"));
            headers.Add("*** Platform Information ***");
            headers.Add("");
            string OSVersion = Environment.OSVersion.VersionString;
            string ServicePack = string.Empty, DisplayVersion = string.Empty, ReleaseId = string.Empty;
            Utilities.GetOSVerWindows(ref OSVersion, ref ServicePack, ref DisplayVersion, ref ReleaseId);
            if (!string.IsNullOrEmpty(DisplayVersion))
                OSVersion += string.Format(" ({0})", DisplayVersion);

            Microsoft.VisualBasic.Devices.ComputerInfo ci = new Microsoft.VisualBasic.Devices.ComputerInfo();
            headers.Add(string.Format("Machine Name:             {0}", Environment.MachineName));
            headers.Add(string.Format("OS Full Name              {0}", ci.OSFullName));
            headers.Add(string.Format("OS Version:               {0}", OSVersion));
            if (!string.IsNullOrEmpty(ReleaseId))
                headers.Add(string.Format("Release Id:               {0}", ReleaseId));
            headers.Add(string.Format("Application Type:         {0}", (Environment.Is64BitProcess ? "x64" : "x86")));
            headers.Add(string.Format("Processor:                {0}", Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER")));
            headers.Add(string.Format("Logical Core Count:       {0}", Environment.ProcessorCount));
            headers.Add(string.Format("Physical Memory:          {0:n2} MB", (Convert.ToDouble(ci.TotalPhysicalMemory) / 1024 / 1024)));
            headers.Add(string.Format("Time Zone:                {0}", TimeZoneInfo.Local.DisplayName));
            if (TimeZoneInfo.Local.SupportsDaylightSavingTime)
                headers.Add(string.Format("Daylight Saving Time:     {0}", (TimeZoneInfo.Local.IsDaylightSavingTime(System.DateTime.Now) ? "Yes" : "No")));
            string netversion = System.Reflection.Assembly.GetExecutingAssembly().GetReferencedAssemblies().Where(x => x.Name == "System.Core").First().Version.ToString();
            headers.Add(string.Format(".NET Framework Version:   {0}", netversion));
            headers.Add(string.Format("Security Protocols:       {0}", Utilities.GetSecurityProtocols()));

            headers.Add("");
            headers.Add("********************************************************************************");
            headers.Add("");
            headers.Add("");
            return headers.ToArray();
        }

        /// <summary>
        /// Gets the log arc path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="filename">The filename.</param>
        /// <param name="log">The log.</param>
        private static string GetLogArcPath(string path, string filename, log4net.ILog log)
        {
            try
            {
                string filenameonly = Path.GetFileNameWithoutExtension(filename);
                string extension = Path.GetExtension(filename);

                //	Create today file name
                DateTime dateToday = DateTime.Now;
                string sToday = filenameonly + "_" + dateToday.ToString("dd_MMM_yyyy").ToUpper() + "_";

                //	How many files are there for today
                string[] files = Directory.GetFiles(path, sToday + "*.zip");

                int iFile = 0;
                foreach (string f in files)
                {
                    string rest = Path.GetFileNameWithoutExtension(f).Substring(sToday.Length);    //	Remove name so all that is left is numbers
                    try
                    {
                        int iRest = Convert.ToInt32(rest);
                        if (iFile < iRest)
                            iFile = iRest;
                    }
                    catch (Exception) { }
                }

                //	Increment next file cycle
                iFile++;

                //	Return full path
                return string.Format(@"{0}\{1}{2}.zip", path, sToday, iFile);
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
                return null;
            }
        }

        #endregion
    }
}
