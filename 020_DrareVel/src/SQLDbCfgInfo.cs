/*
 * Holds the settings needed to reach a SQL database. Clone copies another instance's values into
 * this one.
 */
using Microsoft.Win32;
using System.Linq;
using System.Security.Cryptography;

namespace DrareVel
{
    // These values would be coming from INSTALLDIR\config.txt, DOTNET_CONFIG registry key, OMEGACONFIG environment variable
    public class SQLDbCfgInfo
    {
        public SQLType SqlType { get; set; }

        public string SqlServer { get; set; }
        public string SqlDatabase { get; set; }
        public string SqlLogon { get; set; }
        public string SqlPassword { get; set; }
        /// <summary>
        /// Nullable, so an unset logon option stays distinct from every SQLMILogonOption value.
        /// </summary>
        public SQLMILogonOption? LogonOption { get; set; }

        // These values would be coming from INSTALLDIR\database\dbsettings.config
        public bool TrustServerCertificate { get; set; }
        public bool Encrypt { get; set; }

        /// <summary>
        /// Overwrites every property of this instance with cfg's values instead of returning a new
        /// object; cfg must not be null.
        /// </summary>
        public void Clone(SQLDbCfgInfo cfg)
        {
            SqlType = cfg.SqlType;
            SqlServer = cfg.SqlServer;
            SqlDatabase = cfg.SqlDatabase;
            SqlLogon = cfg.SqlLogon;
            SqlPassword = cfg.SqlPassword;
            LogonOption = cfg.LogonOption;
            TrustServerCertificate = cfg.TrustServerCertificate;
            Encrypt = cfg.Encrypt;
        }
    }
}
