/*
 * Runs a one-shot environment diagnosis and writes the findings to log4net, mostly at Warn level
 * with empty Info lines as separators. Main hooks assembly resolution and then calls MainHelper.
 * MainHelper configures logging through Log4NetWrapper and runs the checks in a fixed order: temp
 * folders, user profile, LocalAppData, Desktop, default printer, GDI+, fonts folder, installed
 * fonts. Each check except TestUserProfile catches and logs its own exceptions, so the exit code
 * is 0 unless something escapes to MainHelper's handler, which yields 1.
 */
using System;
using System.IO;
using log4net;
using DrareVel;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using System.Drawing;

namespace ArgentReporterTestGDI
{
    class Program
    {
        /// <summary>
        /// Shared by every method. It is named for Program through reflection because the static
        /// initializer has no instance to ask.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Windows spooler call; with SetLastError set, the Win32 error code after a false return
        /// is available through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetDefaultPrinter(string Name);

        public static bool TestDefaultPrinter()
        {
            try
            {
                // A new PrinterSettings starts with the default printer's name. Assigning that
                // name to a second instance and checking IsValid tests whether that printer really
                // exists.
                PrinterSettings settings = new PrinterSettings();
                string printer = settings.PrinterName;
                PrinterSettings settings2 = new PrinterSettings();
                settings2.PrinterName = printer;
                if (settings2.IsValid)
                {
                    log.WarnFormat("Found Default Printer: {0}", printer);
                    return true;
                }
                else
                {
                    log.Warn("No Default Printer is found. It is required for PDF and image format");
                    // Fallback that makes the built-in PDF printer the default; whether this call
                    // succeeds becomes the method's result.
                    bool success = SetDefaultPrinter("Microsoft Print to PDF");
                    if (!success)
                    {
                        log.ErrorFormat("Failed to set default printer: Microsoft Print to PDF");
                    }
                    else
                    {
                        log.WarnFormat("Set default printer: Microsoft Print to PDF");
                    }
                    return success;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                // Return false.
            }
            // Reached only after an exception, so any thrown error reports false.
            return false;
        }
        public static void ListInstalledFonts()
        {
            try
            {
                string fonts = "Found Following Installed Fonts:";
                System.Drawing.Text.InstalledFontCollection installedFontCollection = new System.Drawing.Text.InstalledFontCollection();
                // Get the array of FontFamily objects.
                System.Drawing.FontFamily[] fontFamilies = installedFontCollection.Families;
                foreach (System.Drawing.FontFamily font in fontFamilies)
                {
                    // Builds one font family name per line under the heading line.
                    fonts = fonts + System.Environment.NewLine + font.Name;
                }
                log.Warn(fonts);
                // Writes the same list to a fixed file. If this throws, the catch logs it, and the
                // list has already been logged.
                using (var outputFile = new StreamWriter(@"C:\\temp\\fonts.txt"))
                {
                    outputFile.Write(fonts);
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }
        public static void ListUsedFonts(string rdlc)
        {
            try
            {
                string fonts = "Following Fonts Are Used In Report:";
                // Loads the RDLC report as XML and takes the root element's namespace, so
                // FontFamily elements match whatever report schema namespace the file declares.
                XDocument xdoc = XDocument.Load(rdlc);
                XNamespace ns = xdoc.Root.Name.Namespace;
                // Every FontFamily element anywhere in the tree is listed, so a font appears once
                // per occurrence and an empty element adds a blank line.
                foreach (XElement ff in xdoc.Descendants(ns + "FontFamily"))
                {
                    fonts = fonts + System.Environment.NewLine + ff.Value;
                }
                log.Warn(fonts);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }
        //Diagnosis method.
        public static void TestFontAccess()
        {
            try
            {
                // Listing the Windows fonts folder tests read access; the count includes every
                // file there, not only font files.
                string[] fonts =
                    System.IO.Directory.GetFiles(@"C:\Windows\Fonts");
                log.Warn("Fonts folder accessible.");
                log.Warn("Font count: " + fonts.Length);
            }
            catch (Exception ex)
            {
                log.Error("Cannot access fonts folder.");
                log.Error(ex.ToString());
            }
        }
        public static void TestFolderAccess(string folder)
        {
            try
            {
                // A null or missing path takes the else branch, because Directory.Exists returns
                // false rather than throwing.
                if (Directory.Exists(folder))
                {
                    log.Warn("Directory Exists");

                    // Listing is done only to provoke an access exception; the result is
                    // discarded.
                    Directory.GetFiles(folder);
                    log.Warn("Directory Readable");


                    // A GUID in the name keeps the probe from overwriting an existing file, and
                    // the file is deleted at once.
                    string testFile = Path.Combine(folder, $"write_test_{Guid.NewGuid()}.tmp");
                    File.WriteAllText(testFile, "test");
                    File.Delete(testFile);

                    // Each Warn line appears only if every earlier step succeeded, so the last
                    // line logged shows how far access went.
                    log.Warn("Directory Writable");
                }
                else
                {
                    log.Warn("*** Directory Does Not Exist ***");
                }
            }
            catch (Exception ex)
            {
                log.Error("Cannot access folder.");
                log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Has no try/catch, so an exception here propagates to MainHelper, which then skips the
        /// remaining checks and returns 1.
        /// </summary>
        public static void TestUserProfile()
        {
            // Logs the resolved special-folder path next to the raw environment variable, because
            // the two can differ.
            string userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string env = Environment.GetEnvironmentVariable("USERPROFILE");

            log.Warn("SpecialFolder.UserProfile: " + userProfile);
            log.Warn("USERPROFILE env: " + env);

            if (!string.IsNullOrEmpty(userProfile) &&
                Directory.Exists(userProfile))
            {
                log.Warn("User profile directory exists.");
            }
            else
            {
                log.Warn("*** User profile directory NOT found ***");
            }

            // A path such as C:\Windows\System32\config\systemprofile means the process uses the
            // system account's profile. The Contains match is case-sensitive.
            if (userProfile != null && userProfile.Contains("systemprofile"))
            {
                log.Warn("*** WARNING: using systemprofile fallback.");
            }
            else
            {
                log.Warn("User profile appears loaded.");
            }
        }
        public static void TestGDIPlus()
        {
            try
            {
                // Exercises GDI+ end to end: bitmap allocation, a Graphics context, font creation
                // and text rendering. The using blocks dispose these in reverse order.
                using (Bitmap bmp = new Bitmap(10, 10))
                using (Graphics g = Graphics.FromImage(bmp))
                using (Font font = new Font("Arial", 10))
                {
                    g.DrawString(
                        "test",
                        font,
                        Brushes.Black,
                        0,
                        0
                    );
                }

                // Logged only if no step above threw.
                log.Warn("GDI OK");
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GDI Error: {0}", ex.ExceptionSimpleToString());
            }
        }

        private static int MainHelper(string[] args)
        {
            try
            {
                Log4NetWrapper logWrapper = new Log4NetWrapper();
                // Configured before the first diagnostic line below. The five flags are passed
                // positionally to the base class's ConfigureLog4Net.
                logWrapper.ConfigureLog4Net(false, null, false, true, false);

                log.Warn("**** Diagnosis Information ***");
                log.Info(string.Empty);

                log.WarnFormat("Machine: {0}", System.Environment.MachineName);
                log.Info(string.Empty);

                log.WarnFormat("User: {0}\\{1}",
                System.Environment.UserDomainName,
                System.Environment.UserName);
                log.Info(string.Empty);

                log.WarnFormat("TEMP: {0}",
                System.Environment.GetEnvironmentVariable("TEMP"));
                // TEMP, TMP and Path.GetTempPath are each tested because the effective temp path
                // is derived from these variables and can differ from either one. An unset
                // variable arrives as null and is reported as a missing directory.
                TestFolderAccess(System.Environment.GetEnvironmentVariable("TEMP"));
                log.Info(string.Empty);

                log.WarnFormat("TMP: {0}",
                System.Environment.GetEnvironmentVariable("TMP"));
                Program.TestFolderAccess(System.Environment.GetEnvironmentVariable("TMP"));
                log.Info(string.Empty);


                log.WarnFormat("Actual Temp Path: {0}",
                System.IO.Path.GetTempPath());
                Program.TestFolderAccess(System.IO.Path.GetTempPath());
                log.Info(string.Empty);

                TestUserProfile();
                log.Info(string.Empty);

                log.WarnFormat("LocalAppData: {0}",
                    System.Environment.GetFolderPath(
                        Environment.SpecialFolder.LocalApplicationData));
                Program.TestFolderAccess(
                    System.Environment.GetFolderPath(
                        Environment.SpecialFolder.LocalApplicationData));
                log.Info(string.Empty);

                log.WarnFormat("Desktop: {0}",
                    System.Environment.GetFolderPath(
                      Environment.SpecialFolder.Desktop));
                Program.TestFolderAccess(
                    System.Environment.GetFolderPath(
                      Environment.SpecialFolder.Desktop));
                log.Info(string.Empty);

                Program.TestDefaultPrinter();
                log.Info(string.Empty);

                Program.TestGDIPlus();
                log.Info(string.Empty);

                Program.TestFontAccess();
                log.Info(string.Empty);

                ListInstalledFonts();
         
                // Returns 0 even when individual checks logged failures, since those checks handle
                // their own exceptions.
                return 0;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                // Error return.
            }
            // Reached only when an exception escaped a check, so the process exits with 1.
            return 1;
        }

        static int Main(string[] args)
        {
            // Registered before MainHelper runs, so assembly loads during MainHelper's compilation
            // and execution reach this handler; Main itself references little beyond this call.
            PelvatraRTCore.MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);
            return MainHelper(args);
        }
    }
}
