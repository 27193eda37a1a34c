using BrireVia;
using DrareVel;
using RalriTor;
using PelvatraOmegaforSQLServer_DATA;
using PelvatraOmegaforSQLServer_DATA.Models;
using System.Reflection;

namespace MelteBex
{
    /// <summary>
    /// This is the implementation of the Omega Web API
    /// for SQL Server
    /// </summary>
    public partial class OmegaWebApi : MyMarshalByRefObject, TellaVo.OmegaWebApiInterface
    {
        #region logging
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Construct the OmegaWebApi class.
        /// </summary>
        public OmegaWebApi()
        {
        }

        #endregion
    }
}
