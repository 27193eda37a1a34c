/*
 * Wraps a pooled OmegaDomain for one product, named by its assembly prefix, so callers can use its
 * api and marshal objects and then return the domain to a shared pool. The constructor checks the
 * prefix against the installed vendors. It then gets or creates the domain from the global pool
 * while holding a lock on that pool, and initializes the domain's api. Disposing gives the prefix
 * back to the pool under the same lock.
 */
using System;
using System.Linq;

using DrareVel;
using TellaVo;

using System.Reflection;
using log4net;

using AAM_DATA;
using CyleDex;
using ElsaLia;
using QuaroVia;

namespace PririTra
{
    class OmegaDomainShell : IDisposable
    {
        public OmegaDomain domain;
        public string assemblyPrefix;

        public OmegaDomainShell(string assemblyPrefix)
        {
            this.assemblyPrefix = assemblyPrefix;

            // The prefix match ignores case. If no vendor matches, the constructor throws before
            // it touches the pool, so no domain is taken.
            if (GlobalVariables.g_Vendors.Where(m => string.Compare(m.assemblyPrefix, assemblyPrefix, true) == 0).Count() <= 0)
            {
                throw new MyUserException("Product is not installed (Assembly Prefix: {0})", assemblyPrefix);
            }

            lock (GlobalVariables.g_OmegaDomainPool)
            {   // create or fetch
                domain = GlobalVariables.g_OmegaDomainPool.Get(assemblyPrefix, GlobalVariables.g_SQLDbCfgInfo, GlobalVariables.EngineName, GlobalVariables.g_bSqlLog);

                // This runs on every construction, including when the pool hands back a domain
                // that already exists.
                domain.api.Initialize(new DomainHost(null, null));
            }
        }

        public OmegaWebApiInterface api
        {
            get
            {
                return domain?.api;
            }
        }

        public OmegaRuleMarshalInterface marshal
        {
            get
            {
                return domain?.marshal;
            }
        }

    #region GarbageCollection
        /// <summary>
        /// Main Dispose routine
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose destructor
        /// </summary>
        ~OmegaDomainShell()
        {
            Dispose(false);
        }

        /// <summary>
        /// disposing parameter to enable AppDomain exiting even in the situation when there is unhandled exception
        /// Refer here for more details: http://msdn.microsoft.com/en-us/library/b1yfkh5e.aspx
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The pool is released only on an explicit Dispose() call, never from the finalizer.
            if (disposing)
            {
                lock (GlobalVariables.g_OmegaDomainPool)
                {   // Release the Domain back to the pool
                    // Release is keyed by prefix alone, so each call to Dispose() makes its own
                    // Release call.
                    GlobalVariables.g_OmegaDomainPool.Release(assemblyPrefix);
                }
            }
        }
    #endregion GarbageCollection


    }
}
