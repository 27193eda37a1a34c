/*
 * Keeps one isolated AppDomain per assembly prefix, each hosting a WebApi plug-in set up for
 * logging and a SQL backend, plus a Marshal plug-in created on first use. OmegaDomainPool looks
 * entries up by upper-cased prefix: Get reuses and counts an entry or builds one through
 * OmegaDomain.Get, Release lowers the count, and RemoveUnused unloads entries that are unused and
 * idle long enough. GetNoPool builds a domain the pool never tracks, so unloading it is left to
 * the caller. The log path is fetched on first creation and then shared by later domains.
 */
namespace CyleDex
{
    using System;
    using System.Collections.Generic;
	using DrareVel;
	using TellaVo;
	using PelvatraRTCore;
	using RalriTor;

	public class OmegaDomainPool
    {
        /// <summary>
        /// Keys are upper-cased prefixes, so "abc" and "ABC" share one entry, while the stored
        /// OmegaDomain keeps the prefix as first passed.
        /// </summary>
        Dictionary<string, OmegaDomain> domains = new Dictionary<string, OmegaDomain>();
		string logPath = String.Empty;

        /// <summary>
        /// Get the pooled OmegaDomain for the assembly prefix or a new OmegaDomain instance.
        /// </summary>
		public OmegaDomain Get(string assemblyPrefix, SQLDbCfgInfo sqlDbCfgInfo, string engineName, bool bSqlLog)
        {
			OmegaDomain result;

			string assemblyPrefixUpper = assemblyPrefix.ToUpper();

            // A hit counts as one more user, so each Get should be paired with a Release for the
            // entry to become removable.
            if (domains.ContainsKey(assemblyPrefixUpper))
            {
                result = domains[assemblyPrefixUpper];
                result.tLastUsed = DateTime.Now;
                result.usedCount++;
                return result;
            }

			if( String.IsNullOrEmpty( logPath ) )
				logPath = Utilities.GetLogFilePath();

			// A new domain starts with usedCount 1, which already counts this caller.
			result = OmegaDomain.Get(assemblyPrefix, sqlDbCfgInfo, logPath, String.Empty, engineName, bSqlLog);

			domains[assemblyPrefixUpper] = result;

	        return result;
        }

        /// <summary>
        /// Decrement the usedCount of the given OmegaDomain.
        /// </summary>
        public void Release(string assemblyPrefix)
        {
            // An unknown prefix makes the indexer throw KeyNotFoundException, which the empty
            // catch swallows, so releasing it does nothing.
            try
            {
                OmegaDomain omegaDomain = domains[assemblyPrefix.ToUpper()];
                --omegaDomain.usedCount;
                omegaDomain.tLastUsed = DateTime.Now;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Create an unshared OmegaDomain.
        /// </summary>
		public OmegaDomain GetNoPool( string assemblyPrefix, SQLDbCfgInfo sqlDbCfgInfo, string engineName, bool bSqlLog)
		{
			if( String.IsNullOrEmpty( logPath ) )
				logPath = Utilities.GetLogFilePath();

			return OmegaDomain.Get(assemblyPrefix, sqlDbCfgInfo, logPath, String.Empty, engineName, bSqlLog);
		}

		/// <summary>
		/// lapse is in seconds: with the default 300, a domain released 299 seconds ago stays
		/// loaded and one released 300 seconds ago is unloaded.
		/// </summary>
		public void RemoveUnused(int lapse = 300)
		{
            DateTime tNow = DateTime.Now;
            // Keys are gathered first and removed after the loop, because removing from the
            // dictionary while enumerating its Values would throw.
            List<string> key2remove = new List<string>();

            foreach ( OmegaDomain omega in domains.Values)
			{
                if (omega.usedCount <= 0)
                {
                    if ((tNow - omega.tLastUsed).TotalSeconds >= lapse)
                    {
                        AppDomain.Unload(omega.domain);
                        // Upper-casing here rebuilds the same key that Get stored.
                        key2remove.Add(omega.assemblyPrefix.ToUpper());
                    }
				}
			}

            foreach (string key in key2remove)
			{
                domains.Remove(key);
			}
		}
	}

    public class OmegaDomain
    {
        public AppDomain domain { get; set; }
        public OmegaWebApiInterface api { get; set; }
        private OmegaRuleMarshalInterface _marshal;
        public OmegaRuleMarshalInterface marshal
        {
            get
            {
                // If the created object does not implement the interface, the exception leaves
                // _marshal null, so the next access tries again.
                if (null == _marshal)
                {
                    _marshal = PlugInFactory.Create(domain, assemblyPrefix + "Marshal", "Marshal", null) as OmegaRuleMarshalInterface;
                    if (null == _marshal)
                    {
                        throw new MyUserException("Missing interface implementation (OmegaRuleMarshalInterface) in {0}", assemblyPrefix + "Marshal.dll");
                    }
                }

                return _marshal;
            }
        }

        public string assemblyPrefix { get; set; }

        public DateTime tLastUsed { get; set; }
        public int usedCount { get; set; }

		public static OmegaDomain Get( string assemblyPrefix, SQLDbCfgInfo sqlDbCfgInfo, string logPath, string apiPath, 
										string engineName, bool bSqlLog, bool logImportant = false, bool bUnicodeLog = false ) 
        {
            OmegaDomain returnValue = new OmegaDomain()
            {
                assemblyPrefix = assemblyPrefix,
                tLastUsed = DateTime.Now,
                usedCount = 1
            };
            returnValue.domain = AppDomain.CreateDomain(assemblyPrefix.ToUpper());
            // Any failure after the domain exists unloads it before rethrowing, so a half-built
            // domain is not left loaded.
            try
            {
            MyResolveAssembly.HookAssemblyResolveEvent(returnValue.domain);   // enable loading DLLs in appdomain

            returnValue.api = PlugInFactory.Create(returnValue.domain, assemblyPrefix + "WebApi", "OmegaWebApi", apiPath) as OmegaWebApiInterface;
            if (null == returnValue.api)
            {
                throw new MyUserException("Missing interface implementation (OmegaWebApiInterface) in {0}", assemblyPrefix + "WebApi.dll");
            }

			// With logImportant true the logger is not configured here at all.
			if( !logImportant)
            	returnValue.api.ConfigureLogger(logPath, engineName, bUnicodeLog);

			// A SqlType other than these three leaves the API without database initialization and
			// raises no error.
			switch( sqlDbCfgInfo.SqlType )
			{
				case SQLType.SQLServer:
					returnValue.api.InitializeCOPIASqlServer(sqlDbCfgInfo.SqlServer, sqlDbCfgInfo.SqlDatabase, 
															sqlDbCfgInfo.LogonOption, sqlDbCfgInfo.SqlLogon, 
															sqlDbCfgInfo.SqlPassword, sqlDbCfgInfo.TrustServerCertificate, sqlDbCfgInfo.Encrypt, bSqlLog, DbConfigurationUsingModelStore.bDisabled);
					break;

				case SQLType.SQLServerCompact:
					returnValue.api.InitializeCOPIASce(sqlDbCfgInfo.SqlDatabase, bSqlLog, DbConfigurationUsingModelStore.bDisabled);
					break;

				case SQLType.SQLite:
					returnValue.api.InitializeCOPIASqlite(sqlDbCfgInfo.SqlDatabase, bSqlLog, DbConfigurationUsingModelStore.bDisabled);
					break;
			}
            }
            catch
            {
                AppDomain.Unload(returnValue.domain);
                throw;
            }

            return returnValue;
        }

    }
}
