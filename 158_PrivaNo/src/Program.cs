/*
 * Entry point for a retention purge run. It parses switches into GlobalVariables, sets up logging,
 * loads SQL settings and default archive settings from the SIEM config table, then purges. With no
 * repository selected it purges only the default datastore; "*" purges that and then every
 * repository that has a retention period; a wildcard or exact name purges only the matching
 * repositories. Returns 0 on success, on help or when nothing matches, and 1 when an exception
 * reaches MainHelper.
 */
namespace PrivaNo
{ 
   using System;
   using System.Text.RegularExpressions;
   using System.IO;
   using System.Data.SqlClient;
   using System.Linq;
   using System.Reflection;
   using System.Configuration;
   using DrareVel;
   using log4net;
   using MivoVio;
   using NorveNex;
   using NorveNex.Models;
   using ElsaLia;

   class Program
   {
      #region Private Fields

      static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

      #endregion Private Fields

      #region Private Methods

      /// <summary>
      /// Any exception during setup gives false, so MainHelper later prints errors to the console
      /// instead of the log.
      /// </summary>
      static bool ConfigureLogger()
      {
         try
         {
            Log4NetWrapper log4net = new Log4NetWrapper();
            return log4net.ConfigureLog4Net(false, null, false, true, false);
         }
         catch (Exception)
         { }
         return false;
      }

      static void DetermineEngineAlias()
      {
         try
         {
            if (!string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
               return;

            // when in dev environment, the engine folder name carries the alias after '@'
            string currDir = Path.GetFileName(Utilities.GetCurrentAssemblyDirectory());
            Console.WriteLine(currDir);
            // Text after the first '@' becomes the alias, e.g. a folder named Engine@East gives
            // East; a name without '@' leaves the alias unset.
            int iAlias = currDir.IndexOf('@');
            if (iAlias >= 0)
               GlobalVariables.g_EngineAlias = currDir.Substring(iAlias + 1);
         }
         finally
         {
            // Runs even when reading the folder throws, so the engine name is logged before the
            // exception reaches MainHelper.
            log.Info(Utilities.PairValues("Pelvatra Omega Generator", GlobalVariables.EngineName));
         }
      }

      static void ShowUsage()
      {
         string exeName = Path.GetFileName(Assembly.GetEntryAssembly().Location);
         Console.WriteLine("Usage: {0} [/help | /?]", exeName);
         Console.WriteLine("Usage: {0} [/repository:xxxx] [/batch:nnnn]", exeName);
      }

      static int Main(string[] args)
      {
         // Always hook on PelvatraSoftware Assembly Loola
         PelvatraRTCore.MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);
         // The resolver is registered before MainHelper is entered, so assemblies that MainHelper
         // refers to can be found through the hook when the runtime loads them.
         return MainHelper(args);
      }
      static int MainHelper(string[] args)
      {
         bool bLoggerinitialized = false;
         try
         {
            // Arguments are read before the logger exists, so an unknown switch or a non-numeric
            // value throws into the catch below and is printed to the console with exit code 1.
            // Switch names are case-insensitive, and a later switch overwrites an earlier one.
            foreach (string argv in args)
            {
               if (argv == "/?" || argv.ToLower() == "/help")
               {
                  ShowUsage();
                  return 0;
               }
               else if (argv.ToLower().StartsWith("/repository:"))
               {
                  GlobalVariables.g_repository = argv.Substring("/repository:".Length);
               }
               else if (argv.ToLower().StartsWith("/batch:"))
               {
                  GlobalVariables.g_PurgeBatchSize = int.Parse(argv.Substring("/batch:".Length));

                  // /batch:500 becomes 1000, while /batch:5000 stays 5000.
                  if(GlobalVariables.g_PurgeBatchSize <= 1000)
                     GlobalVariables.g_PurgeBatchSize = 1000;  // lower limit
               }
               else if (argv.ToLower() == "/slow")
               {
                  // The exact /slow test runs before the /slow: prefix test. Bare /slow means a
                  // one-minute pause before every DELETE batch, and /slow:0 adds no pause because
                  // GetPurgeSql only pauses for values above zero.
                  GlobalVariables.g_iSlowMinutes = 1;
               }
               else if (argv.ToLower().StartsWith("/slow:"))
               {
                  string minutes = argv.Substring("/slow:".Length);
                  GlobalVariables.g_iSlowMinutes = int.Parse(minutes);
               }
               else
               {
                  throw new MyUserException("Unknown Argument: {0}", argv);
               }
            }

            bLoggerinitialized = ConfigureLogger();

            DetermineEngineAlias();

            log.Info(Utilities.PairValues("AppDomain", AppDomain.CurrentDomain.FriendlyName));
            log.Info(Utilities.PairValues("Product Name", GlobalVariables.ProductName));
            log.Info(Utilities.PairValues("Product Version", string.Format("{0} (Build Version: {1})", GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion)));
            // An alias is kept only when it differs from the machine name, ignoring case;
            // otherwise it is cleared, so EngineName reports the machine name alone.
            if (!string.IsNullOrEmpty(GlobalVariables.g_EngineAlias) && string.Compare(GlobalVariables.g_EngineAlias, System.Environment.MachineName, true) != 0)
            {
               log.Info(Utilities.PairValues("Generator Machine Name", System.Environment.MachineName));
               log.Info(Utilities.PairValues("Generator Alias", GlobalVariables.g_EngineAlias));
            }
            else
            {
               GlobalVariables.g_EngineAlias = string.Empty;
            }

            string szLogSql = ConfigurationManager.AppSettings["log_sql_to_console"];
            // A missing setting, or a value that bool.TryParse rejects, leaves SQL logging off.
            if (!string.IsNullOrEmpty(szLogSql) && !bool.TryParse(szLogSql, out GlobalVariables.g_bSqlLog))
               GlobalVariables.g_bSqlLog = false;

            // The shared SQL settings are passed by ref so the call can fill them.
            // PurgeExtension.GetConnectionString compares repository servers and databases against
            // these settings, so this call must come before any repository purge.
            Link.GetSIEMSqlSettings(false, ref GlobalVariables.g_SQLDbCfgInfo, GlobalVariables.g_bSqlLog, Utilities.GetCurrentAssemblyDirectory());

            log.Info(Utilities.PairValues("SQL Connection String", PelvatraSIEM_COPIA.GetConnectionString().MaskConnectionString()));

            if(!string.IsNullOrEmpty(GlobalVariables.g_repository))
               log.Info(Utilities.PairValues("Archive Repository", GlobalVariables.g_repository));

            log.Info(Utilities.PairValues("Batch Size", GlobalVariables.g_PurgeBatchSize.ToString("n0")));

            using (NorveNexContext siemDbContext = PelvatraSIEM_COPIA.GetDbContext())
            {
               ConfigTable cfgRepo = siemDbContext.configs.Where(m => m.key_name == "DEFAULT_REPOSITORY").FirstOrDefault();
               // DEFAULT_REPOSITORY applies only when /repository was not given and IsEmptyString
               // with "{default}" does not report the stored value.
               if (string.IsNullOrEmpty(GlobalVariables.g_repository) && cfgRepo != null && cfgRepo.key_value != null && !cfgRepo.key_value.IsEmptyString("{default}"))
               {
                  GlobalVariables.g_repository = cfgRepo.key_value;
                  log.Info(Utilities.PairValues("Default Archive Repository", GlobalVariables.g_repository));
               }

               ConfigTable cfgLtaDays = siemDbContext.configs.Where(m => m.key_name == "DEFAULT_LTA").FirstOrDefault();
               // "{Disabled}" (an exact, case-sensitive match) leaves no default folder, and any
               // other value is used as the folder path. A missing row or placeholder falls back
               // to LONG_TERM_ARCHIVE beside the assembly.
               if (cfgLtaDays != null && cfgLtaDays.key_value != null && !cfgLtaDays.key_value.IsEmptyString("{default}"))
               {
                  if (cfgLtaDays.key_value == "{Disabled}")
                     GlobalVariables.g_DefaultLTA = null;
                  else
                     GlobalVariables.g_DefaultLTA = cfgLtaDays.key_value;
               }
               else
               {
                  GlobalVariables.g_DefaultLTA = Path.Combine(Utilities.GetCurrentAssemblyDirectory(), "LONG_TERM_ARCHIVE");
               }
               log.Info(Utilities.PairValues("Default Long Term Storage Folder", GlobalVariables.g_DefaultLTA));

               ConfigTable cfgLtaRetainDays = siemDbContext.configs.Where(m => m.key_name == "DEFAULT_LTA_RETAIN_DAYS").FirstOrDefault();

               // A missing row makes key_value throw and a non-numeric value makes int.Parse
               // throw; both end at 0, which is logged as Never and skips the default folder
               // purge.
               try { GlobalVariables.g_DefaultLTA_Retain_Days = int.Parse(cfgLtaRetainDays.key_value); }
               catch { GlobalVariables.g_DefaultLTA_Retain_Days = 0; }

               log.Info(Utilities.PairValues("Default Long Term Data Retaining Days", GlobalVariables.g_DefaultLTA_Retain_Days > 0 ? GlobalVariables.g_DefaultLTA_Retain_Days.ToString("n0") : "Never"));
            }

            string defaultConnectionString = PelvatraSIEM_COPIA.GetConnectionString();
            if (string.IsNullOrEmpty(GlobalVariables.g_repository))
            {
               // purge default datastore
               if (!string.IsNullOrEmpty(GlobalVariables.g_DefaultLTA) && GlobalVariables.g_DefaultLTA_Retain_Days > 0)
                  GlobalVariables.g_DefaultLTA.PurgeLongTermArchive(GlobalVariables.g_DefaultLTA_Retain_Days, "{default}");

               defaultConnectionString.PurgeBaseCompliance();
            }
            else
            {
               using (NorveNexContext siemDbContext = PelvatraSIEM_COPIA.GetDbContext())
               {
                  ArchiveRepositoryTable[] repos;
                  bool bTestLastUsed = true;

                  // With "*" the default datastore is purged as well, and the query keeps only
                  // repositories whose retain_days is above zero.
                  if (GlobalVariables.g_repository == "*") // all known repositories under VALNEVO_ARCHIVE_REPOSITORY
                  {
                     // purge default datastore
                     if (!string.IsNullOrEmpty(GlobalVariables.g_DefaultLTA) && GlobalVariables.g_DefaultLTA_Retain_Days > 0)
                        GlobalVariables.g_DefaultLTA.PurgeLongTermArchive(GlobalVariables.g_DefaultLTA_Retain_Days, "{default}");

                     defaultConnectionString.PurgeBaseCompliance();

                     repos = siemDbContext.archiverepositorys.Where(m => m.retain_days > 0).ToArray();
                  }
                  else if (GlobalVariables.g_repository.IndexOfAny(new char[] { '*', '?' }) >= 0) // contains wildcard
                  {
                     Regex regExLike = GlobalVariables.g_repository.IsLikeRegEx();
                     // All rows are loaded first because the Regex match runs in memory and cannot
                     // be translated into a database query.
                     repos = siemDbContext.archiverepositorys.ToArray();
                     repos = repos.Where(m => regExLike.IsMatch(m.name)).ToArray();
                  }
                  else
                  {
                     repos = siemDbContext.archiverepositorys.Where(m => m.name == GlobalVariables.g_repository).ToArray();
                     // A repository named exactly is purged even when it has not been used
                     // recently; "*" and wildcard runs skip repositories that have been idle for
                     // more than 24 hours.
                     bTestLastUsed = false;
                  }

                  // "*" never stops here because the default datastore has already been purged; an
                  // unmatched name or pattern ends the run with 0.
                  if (GlobalVariables.g_repository != "*" && repos.Length == 0)
                  {
                     log.InfoFormat("*** No Matching *** Archive Repository: {0}", GlobalVariables.g_repository);
                     return 0;
                  }


                  foreach (ArchiveRepositoryTable repo in repos)
                  {
                     // A wildcard match can include repositories without a retention period; these
                     // are logged and skipped.
                     if (repo.retain_days <= 0)
                     {
                        log.InfoFormat("*** No Purge *** Archive Repository: {0}", repo.name);
                        continue;
                     }

                     repo.PurgeRepoCompliance(bTestLastUsed);

                     // The folder purge depends only on lta_retain_days, so it still runs when
                     // PurgeRepoCompliance skipped the tables for lack of recent use.
                     if (repo.lta_retain_days > 0)
                     {
                        string ltaPath;
                        // Empty, or "{Disabled}" in any case, turns the folder purge off.
                        // "{default}" uses g_DefaultLTA, which may be null, and any other value is
                        // a path.
                        if (string.IsNullOrEmpty(repo.long_term_archive) || string.Compare(repo.long_term_archive, "{Disabled}", true) == 0)
                           ltaPath = "{Disabled}";
                        else if (string.Compare(repo.long_term_archive, "{default}", true) == 0)
                           ltaPath = GlobalVariables.g_DefaultLTA;
                        else
                           ltaPath = repo.long_term_archive;

                        if (ltaPath != null && !ltaPath.IsEmptyString("{Disabled}"))
                           ltaPath.PurgeLongTermArchive(repo.lta_retain_days, repo.name);
                     }
                  }
               }
            }

            return 0;
         }
         catch (Exception ex)
         {
            // Errors are logged once the logger is ready and printed to the console otherwise;
            // either way the method returns 1.
            if (bLoggerinitialized)
               log.Error(ex.ExceptionSimpleToString());
            else
               Console.WriteLine(ex.ExceptionSimpleToString());
         }
         return 1;
      }

      #endregion Private Methods
   }
}
