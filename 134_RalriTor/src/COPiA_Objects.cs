/*
 * Sets up Entity Framework 6 for three database providers and caches the compiled model as edmx
 * files on disk. Each provider configuration derives from DbConfigurationUsingModelStore. Unless
 * bDisabled is set, that base registers a MyDbModelStore rooted at the assembly folder, and EF
 * calls its TryLoad for each context type. TryLoad locks each edmx file with a named system mutex,
 * shared across processes. Inside the lock it deletes the cached edmx when this assembly was
 * written after it, so the model is built again. The SQLite configuration adds its own dependency
 * resolver, which hands out the provider name, factory and factory-resolver singletons.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

using log4net;
using System.Reflection;

using System.ComponentModel.DataAnnotations;

using System.Data.Entity.Infrastructure;

using System.IO;

using System.Data.SqlServerCe;
using System.Data.SQLite.EF6;
using System.Data.Entity.SqlServer;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.SQLite;
using System.Data.Entity.SqlServerCompact;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure.DependencyResolution;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using System.Threading;
using DrareVel;
using RalriTor.Helper;

namespace RalriTor
{
    public class MyDbModelStore : DefaultDbModelStore
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// location is the folder where edmx files are read and written; GetFilePath in TryLoad
        /// builds each file path under it.
        /// </summary>
        public MyDbModelStore(String location)
            : base(location) { }

        static readonly String mutexDbModel = @"Global\OmegaDbModel"; //used lock database so apu instance don't trash each other
        /// <summary>
        /// Opens the named mutex, or creates it when none exists, then blocks with no timeout until
        /// this thread owns it. Example: a path ending in Ctx.edmx gives mutexDbModel + ".CTX".
        /// Each context's model file has its own lock, and every process using that file name waits
        /// on the same one. The caller must release it.
        /// </summary>
        private Mutex AquireMutex(String path)
        {
            Mutex mutex = null;

            String mutexName = mutexDbModel + "." + Path.GetFileNameWithoutExtension(path).ToUpper();
            // OpenExisting throws when the mutex does not exist yet; creating it with
            // initiallyOwned false leaves ownership to the WaitOne below, so both branches reach
            // the wait in the same state.
            try { mutex = Mutex.OpenExisting(mutexName); } catch { mutex = new Mutex(false, mutexName); }
            try { mutex.WaitOne(); } catch (AbandonedMutexException) { } // the process that held it ended: it is ours now
            return mutex;
        }

        /// <summary>
        /// Runs the staleness check and the base load while holding the mutex, so two processes
        /// cannot both check, delete and load the same edmx at once.
        /// </summary>
        public override DbCompiledModel TryLoad(Type contextType)
        {
            var path = GetFilePath(contextType); //note - path includes the edmx file name itself
            using (Mutex mutex = AquireMutex(path))
            {
                try
                {
                    //There is bug in .NET/EF6 framework where DbModel not re-generated when Object (say DbContext) is changed so we need to
                    //check to see if model was created after our assembly or not, if not delete and re-generate model
                    if (File.Exists(path))
                    {
                        // Write times are compared in UTC so a time-zone or daylight change cannot
                        // swap their order. The assembly is the one holding
                        // SqlServerDbConfiguration, which is this file's own. If that build is
                        // newer than the cached model, the edmx may not match the current classes.
                        DateTime fileEdmxTimeUTC = File.GetLastWriteTimeUtc(path);
                        DateTime fileAssemblyTimeUTC = File.GetLastWriteTimeUtc(typeof(SqlServerDbConfiguration).Assembly.Location);
                        if (fileAssemblyTimeUTC > fileEdmxTimeUTC)
                        {
                            // With the file gone the base store has no cached copy to load, so the
                            // model is built afresh.
                            File.Delete(path);
                            log.InfoFormat("{0}: Cached db model obsolete. Re-creating cached db model edmx.", contextType.Name);
                        }
                    }
                    else { log.InfoFormat("{0}: No cached db model found. Creating cached db model edmx.", contextType.Name); } // hasnt cached edmx this means this is likely first time run and will slow down load time  
                    // The value is computed still inside the mutex; the release in finally runs
                    // only after it.
                    return base.TryLoad(contextType);
                }
                finally
                {
                    // ReleaseMutex throws if this thread does not own the mutex; after this the
                    // using block disposes the handle.
                    try { mutex.ReleaseMutex(); } catch (Exception mex) { log.ErrorFormat("ReleaseMuex (MyDbModelStore) Exception: {0}", mex.ExceptionSimpleToString()); } // harmless error so don't make app appear in error state
                }
            }
        }

        /// <summary>
        /// Deletes every edmx in installPath. A file that cannot be deleted is logged as a warning
        /// and the loop goes on with the rest. GetFiles is outside the try, so a missing folder
        /// throws to the caller.
        /// </summary>
        public static void RemoveEdmx(String installPath) //we must remove edmx on install/upgrade as might point to different database provider e.g. SQLCE
        {
            foreach (String file in System.IO.Directory.GetFiles(installPath, "*.edmx"))
            {
                try
                {
                    // The existence check covers a file removed between the listing and the
                    // delete.
                    if (File.Exists(file)) { File.Delete(file); };
                }
                catch (Exception ex) { log.WarnFormat("Could not delete file: {0} ({1})", file, ex.ExceptionSimpleToString()); }
            }
        }
    }




    #region database specific configurations

    /// <summary>
    /// Base of the provider configurations: its constructor runs before theirs, so the model store
    /// resolver is added first.
    /// </summary>
    public class DbConfigurationUsingModelStore : DbConfiguration
    {
        /// <summary>
        /// Read only in the constructor, so setting it after EF has created the configuration
        /// changes nothing; when true no MyDbModelStore is registered.
        /// </summary>
        public static bool bDisabled = false;

        public DbConfigurationUsingModelStore()
        {
            if (!bDisabled)
            {
                // One store instance answers every DbModelStore request. GetType() returns the
                // concrete derived configuration, so the folder is the directory of that class's
                // assembly.
                var resolver = new SingletonDependencyResolver<DbModelStore>(
                    new MyDbModelStore(
                        Path.GetDirectoryName(GetType().Assembly.Location)));
                AddDependencyResolver(resolver);
            }
        }
    }

    /// <summary>
    /// Registers SqlClient under the invariant name "System.Data.SqlClient": execution strategy,
    /// provider factory, provider services and default connection factory. DefaultExecutionStrategy
    /// runs each operation once, without retrying.
    /// </summary>
    public class SqlServerDbConfiguration : DbConfigurationUsingModelStore
    {
        public SqlServerDbConfiguration()
            : base()
        {
            SetExecutionStrategy("System.Data.SqlClient", () => new DefaultExecutionStrategy());
            SetProviderFactory("System.Data.SqlClient", SqlClientFactory.Instance);
            SetProviderServices("System.Data.SqlClient", SqlProviderServices.Instance);
            SetDefaultConnectionFactory(new SqlConnectionFactory("System.Data.SqlClient"));
        }
    }

    /// <summary>
    /// Makes the same four registrations as the SQL Server configuration, keyed by
    /// "System.Data.SqlServerCe.4.0", and also calls SQLITE.TSqlFunctions.Register() each time it
    /// is constructed.
    /// </summary>
    public class SqlServerCeDbConfiguration : DbConfigurationUsingModelStore
    {
        public SqlServerCeDbConfiguration()
            : base()
        {
            SetExecutionStrategy("System.Data.SqlServerCe.4.0", () => new DefaultExecutionStrategy());
            SetProviderFactory("System.Data.SqlServerCe.4.0", new SqlCeProviderFactory());
            SetProviderServices("System.Data.SqlServerCe.4.0", SqlCeProviderServices.Instance);
            SetDefaultConnectionFactory(new SqlCeConnectionFactory("System.Data.SqlServerCe.4.0"));
            SQLITE.TSqlFunctions.Register();   // the stand-in runs on SQLite
        }
    }

    /// <summary>
    /// Gives EF the invariant name of the SQLite provider; the private constructor leaves Instance
    /// as the only object.
    /// </summary>
    public class SQLiteProviderInvariantName : IProviderInvariantName
    {
        public const string ProviderName = @"System.Data.SQLite.EF6";

        /// <summary>
        /// Singleton instance of SQLiteProviderInvariantName.
        /// </summary>
        public static readonly SQLiteProviderInvariantName Instance = new SQLiteProviderInvariantName();

        private SQLiteProviderInvariantName() { }

        public string Name
        {
            get { return ProviderName; }
        }
    }

    /// <summary>
    /// Provides an application with the ability to customize how to resolve provider services used by Entity Framework.
    /// </summary>
    internal class SQLiteDbDependencyResolver : IDbDependencyResolver
    {
        /// <summary>
        /// Answers three service types with SQLite singletons and passes any other type on to
        /// SQLiteProviderFactory's own GetService. The key is ignored, so every key gets the same
        /// answer.
        /// </summary>
        public object GetService(Type type, object key)
        {
            if (type == typeof(IProviderInvariantName))
            {
                return SQLiteProviderInvariantName.Instance;
            }
            if (type == typeof(DbProviderFactory))
            {
                return System.Data.SQLite.EF6.SQLiteProviderFactory.Instance;
            }
            if (type == typeof(IDbProviderFactoryResolver))
            {
                return SQLiteDbProviderFactoryResolver.Instance;
            }
            return System.Data.SQLite.EF6.SQLiteProviderFactory.Instance.GetService(type);
        }

        /// <summary>
        /// Yields the single service from GetService, or nothing when it is null, so the sequence
        /// has zero or one item.
        /// </summary>
        public IEnumerable<object> GetServices(Type type, object key)
        {
            var service = this.GetService(type, key);
            if (service != null)
            {
                yield return service;
            }
        }
    }

    /// <summary>
    /// DbProviderFactory resolver implementation for Entity Framework runtime.
    /// </summary>
    internal class SQLiteDbProviderFactoryResolver : IDbProviderFactoryResolver
    {
        public static readonly SQLiteDbProviderFactoryResolver Instance = new SQLiteDbProviderFactoryResolver();

        private SQLiteDbProviderFactoryResolver() { }

        /// <summary>
        /// SQLite connections map to the SQLite factory and EntityConnection to EF's entity
        /// factory; any other connection type gets null.
        /// </summary>
        public DbProviderFactory ResolveProviderFactory(DbConnection connection)
        {
            if (connection is SQLiteConnection)
            {
                return SQLiteProviderFactory.Instance;
            }
            if (connection is EntityConnection)
            {
                return EntityProviderFactory.Instance;
            }
            return null;
        }
    }

    /// <summary>
    /// The implicit base() call adds the model store resolver before the SQLite resolver is added
    /// here.
    /// </summary>
    public class SqliteDbConfiguration : DbConfigurationUsingModelStore
    {
        public SqliteDbConfiguration()
        {
            AddDependencyResolver(new SQLiteDbDependencyResolver());
            SQLITE.TSqlFunctions.Register();
        }
    }
    #endregion
}
