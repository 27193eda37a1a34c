/*
 * Reads and writes SQL connection settings kept in an XML file named SQLConfig.xml, whose element
 * names come from the attributes on SQLConfigInfo. GetSqlSettings turns the file into typed out
 * values. When the file is missing or cannot be read, it hands over to
 * Utilities.GetSqlSettingsByReg, provided a registry hive name is given. SaveConfigXml writes a
 * new file from typed values and keeps the CONNECTION_STRING_EXTRA element of any existing file,
 * because no parameter supplies it.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using DrareVel;

namespace RalriTor
{
    [XmlRoot("SQL_SERVER_CONFIGURATION")]
    public class SQLConfigInfo
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        [XmlElement("SQL_TYPE")]
        public string sql_type { get; set; }
        [XmlElement("SQL_SERVER")]
        public string sql_server { get; set; }
        [XmlElement("SQL_DATABASE")]
        public string sql_database { get; set; }
        [XmlElement("SQL_LOGON")]
        public string sql_logon_user { get; set; }
        [XmlIgnore]
        public bool useTrustedConnection 
        { 
            // True when no logon name is set. XmlIgnore keeps this derived value out of the file.
            get { return string.IsNullOrEmpty(sql_logon_user); }
        }
        [XmlElement("SQL_PASSWORD")]
        public string sql_logon_password { get; set; }
        [XmlElement("SQLMI_AUTH")]
        public string sqlmi { get; set; }
        [XmlElement("TRUST_SERVER_CERTIFICATE")]
        public bool TrustServerCertificate { get; set; }
        [XmlElement("ENCRYPT")]
        public bool Encrypt { get; set; }
        [XmlElement("CONNECTION_STRING_EXTRA")]
        public string connection_string_extra { get; set; }

        /// <summary>
        /// Joins with a backslash without checking for one: directory 'cfg' gives
        /// 'cfg\SQLConfig.xml'. A null or empty directory means the current assembly's directory.
        /// </summary>
        public static string GetConfigXml(string dir = null)
        {
            if (string.IsNullOrEmpty(dir))
                dir = Utilities.GetCurrentAssemblyDirectory();
            return dir + @"\SQLConfig.xml";
        }

        public static bool GetSqlSettings(out SQLType sqlType, out string sqlServer, out string sqlDatabase, out SQLMILogonOption? sqlmi, out string sqlLogon, out string sqlPassword, out bool trust_server_certificate, out bool encrypt, out string connectionStringExtra, string regHive, string dir = null, string remoteMachine = null)
        {
            string configXml = GetConfigXml(dir);

            // Every out value gets a default first, so each return path leaves them all set.
            // trust_server_certificate starts true and encrypt starts false.
            sqlType = default(SQLType);
            sqlServer = string.Empty;
            sqlDatabase = string.Empty;
            sqlmi = null;
            sqlLogon = string.Empty;
            sqlPassword = string.Empty;
            trust_server_certificate = true;
            encrypt = false;
            connectionStringExtra = string.Empty;

            try
            {
                if (!File.Exists(configXml))
                {
                    // With no file and no hive name, the defaults above are returned with false.
                    if (string.IsNullOrEmpty(regHive))
                        return false;
                    return Utilities.GetSqlSettingsByReg(regHive, out sqlType, out sqlServer, out sqlDatabase, out sqlmi, out sqlLogon, out sqlPassword, out trust_server_certificate, out encrypt, out connectionStringExtra, remoteMachine);
                }
                // FileShare.ReadWrite allows opening the file while another handle has it open for
                // writing.
                using (FileStream fs = new FileStream(configXml, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(SQLConfigInfo));
                    SQLConfigInfo dllInfo = (SQLConfigInfo)xmlSerializer.Deserialize(fs);
                    sqlType = Utilities.String2SQLType(dllInfo.sql_type);
                    sqlServer = dllInfo.sql_server;
                    sqlDatabase = dllInfo.sql_database;
                    sqlLogon = dllInfo.sql_logon_user;
                    // The stored password goes through EncryptOrDecryptPassword with the logon
                    // name only when a logon is set; otherwise it is empty.
                    if (!string.IsNullOrEmpty(sqlLogon))
                        sqlPassword = Utilities.EncryptOrDecryptPassword(sqlLogon, dllInfo.sql_logon_password);
                    else
                        sqlPassword = string.Empty;
                    if (sqlType == SQLType.SQLServer)
                    {
                        // Matching ignores case: 'adpass' gives ADPASS, 'AdIntegrate' gives
                        // ADINTEGRATE, any other non-empty text gives SQLSERVER, and empty gives
                        // null. Server types other than SQLServer always get null.
                        if (string.IsNullOrEmpty(dllInfo.sqlmi))
                            sqlmi = default(SQLMILogonOption?);
                        else if (dllInfo.sqlmi.ToUpper() == "ADPASS")
                            sqlmi = SQLMILogonOption.ADPASS;
                        else if (dllInfo.sqlmi.ToUpper() == "ADINTEGRATE")
                            sqlmi = SQLMILogonOption.ADINTEGRATE;
                        else
                            sqlmi = SQLMILogonOption.SQLSERVER;
                    }
                    else
                        sqlmi = default(SQLMILogonOption?);
                    trust_server_certificate = dllInfo.TrustServerCertificate;
                    encrypt = dllInfo.Encrypt;
                    connectionStringExtra = dllInfo.connection_string_extra;
                    return true;
                }
            }
            catch (Exception x)
            {
                // Any failure ends here, including malformed XML or a failing conversion. Without
                // a hive name, the out values keep whatever was assigned before the failure and
                // false is returned; otherwise the registry lookup assigns them and supplies the
                // result.
                log.ErrorFormat("Failed to de-serialize SQL configuration xml file: {0} ({1})", configXml, x.Message);
                if (string.IsNullOrEmpty(regHive))
                    return false;
                return Utilities.GetSqlSettingsByReg(regHive, out sqlType, out sqlServer, out sqlDatabase, out sqlmi, out sqlLogon, out sqlPassword, out trust_server_certificate, out encrypt, out connectionStringExtra, remoteMachine);
            }
        }

        /// <summary>
        /// A null or empty path means the default file in the assembly directory. If writing or
        /// replacing the file fails, the error is logged and false is returned.
        /// </summary>
        public static bool SaveConfigXml(string xml, SQLType sqlType, string sqlServer, string sqlDatabase, SQLMILogonOption? sqlmi, string sqlLogon, string sqlPassword, bool trust_server_certificate, bool encrypt)
        {
            if (string.IsNullOrEmpty(xml))
                xml = GetConfigXml();

            try
            {
                // If the existing file cannot be read, a warning is logged and extra stays null,
                // so the new file carries no extra connection text.
                string extra = null;
                if (File.Exists(xml))
                {
                    try
                    {
                        using (FileStream rs = new FileStream(xml, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            extra = ((SQLConfigInfo)new XmlSerializer(typeof(SQLConfigInfo)).Deserialize(rs)).connection_string_extra;
                    }
                    catch (Exception rx)
                    {
                        log.WarnFormat("Could not read existing SQL configuration xml file: {0} ({1})", xml, rx.Message);
                    }
                }

                SQLConfigInfo info = new SQLConfigInfo()
                {
                    connection_string_extra = extra,
                    sql_type = Utilities.SQLType2String(sqlType),
                    sql_server = sqlServer,
                    sql_database = sqlDatabase,
                    sql_logon_user = sqlLogon,
                    TrustServerCertificate = trust_server_certificate,
                    Encrypt = encrypt
                };

                // The password goes to EncryptOrDecryptPassword with the extra true argument only
                // when a logon is given. With no logon, it is stored empty.
                if (!info.useTrustedConnection)
                    info.sql_logon_password = Utilities.EncryptOrDecryptPassword(sqlLogon, sqlPassword, true);
                else
                    info.sql_logon_password = string.Empty;

                // The option is written as the enum description text from GetEnumDescription. A
                // null option leaves SQLMI_AUTH out of the file.
                info.sqlmi = sqlmi.HasValue ? Utilities.GetEnumDescription<SQLMILogonOption>(sqlmi.Value) : null;

                // Serializes to a '.tmp' sibling first, so the existing file is deleted and
                // replaced only after the new content has been fully written.
                using (FileStream fs = new FileStream(xml + ".tmp", FileMode.Create))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SQLConfigInfo));
                    serializer.Serialize(fs, info);
                    fs.Close();
                }

                if (File.Exists(xml))
                    File.Delete(xml);

                File.Move(xml + ".tmp", xml);

                return true;
            }
            catch (Exception x)
            {
                log.WarnFormat("Could not save SQL configuration xml file: {0} ({1})", xml, x.Message);
            }
            
            return false;
        }
    }
}
