/*
 * Wraps one SFTP session that is opened in the constructor, logging in with a password,
 * keyboard-interactive prompts or a PPK key, and offers single-file download and upload plus a
 * depth-limited directory walk. The walk works through state kept on the MySftp instance.
 * QueryFileInfoList sets RemotePath and RemoteFile and calls ListDirectory. The OnDirList handler
 * then appends each entry to fileInfoList and each directory to folders, and the walker recurses
 * into a copy of folders. fileInfoList only grows, so a caller clears it between walks; Dispose
 * releases the component and leaves ftp null.
 */
using AAMCommon;
using DrareVel;
using log4net;
using nsoftware.IPWorksSSH;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Management.Automation;
using TalbeVo;


namespace BrabeNor
{
    internal class SFTPContext : IDisposable
    {

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// One listed entry: its full remote path, size, modification time and whether it is a
        /// directory.
        /// </summary>
        public class SftpFileInfo
        {
            public string path { get; set; }
            public long size { get; set; }
            public DateTime mtime { get; set; }
            public bool isDir { get; set; }
        }

        public class MySftp : nsoftware.IPWorksSSH.Sftp
        {
            /// <summary>
            /// Results of every listing made through this instance accumulate here, and nothing in
            /// this class clears them.
            /// </summary>
            public List<SftpFileInfo> fileInfoList { get; set; } = new List<SftpFileInfo>();
            /// <summary>
            /// Directories found by the listing in progress; QueryFileInfoList clears this before
            /// each listing and reads it right after.
            /// </summary>
            public List<string> folders { get; set; } = new List<string>();

            /// <summary>
            /// Answers each keyboard-interactive prompt whose text contains "password", in any
            /// case, with the configured SSH password; other prompts get no response set.
            /// </summary>
            public void Ssh_OnSSHKeyboardInteractive(object sender, SftpSSHKeyboardInteractiveEventArgs e)
            {
                if (e.Prompt.ToLower().IndexOf("password") >= 0)
                {
                    e.Response = base.SSHPassword;
                }

            }
        }

        public MySftp ftp { get; set; }
        public SSHLogonInfo logonInfo { get; set; }
        /// <summary>
        /// Depth cap for QueryFileInfoList: with the default of 10 and a first call at level 0,
        /// levels 0 through 9 are listed.
        /// </summary>
        public int maxLevel { get; set; } = 10;
        public bool ignoreNew { get; set; }
        public bool ignoreDeleted { get; set; }
        public bool ignoreChanged { get; set; }
        public bool ignoreFolder { get; set; } = true;
        public bool fireEach { get; set; }

        public SFTPContext(string host, SSHLogonInfo logonInfo, int? port, int? timeout)
        {
            this.logonInfo = logonInfo;
            ftp = new MySftp()
            {
                RuntimeLicense = "YOUR_IPWORKS_SSH_RUNTIME_LICENSE"
            };
            ftp.Config("SSHAcceptAnyServerHostKey=true");
            // Ftp_OnDirList parses FileTime with exactly this pattern, so the two strings must
            // stay in step or every entry fails to parse.
            ftp.Config("FiletimeFormat=yyyy-MM-dd HH:mm:ss");
            // A null or non-positive SSHTimeout falls back to 30.
            ftp.Timeout = logonInfo.SSHTimeout > 0 ? logonInfo.SSHTimeout.Value : 30;    // default to try 30s
            ftp.SSHUser = logonInfo.Logon;
            // A null port compares false here, so the component keeps its default port.
            if (port>0)
            {
                ftp.SSHPort = port.Value;
            }
            // With no PPK file the password is used, answered through keyboard-interactive prompts
            // when that option is chosen; otherwise the PPK file is loaded with Password as its
            // passphrase.
            if (string.IsNullOrEmpty(logonInfo.PPK))
            {
                if (logonInfo.LogonOption == UnixLogonOption.KB_INTERACTIVE)
                {
                    // also known as Keyboard-Interactive
                    ftp.SSHAuthMode = SftpSSHAuthModes.amKeyboardInteractive;
                    ftp.OnSSHKeyboardInteractive += ftp.Ssh_OnSSHKeyboardInteractive;
                }
                ftp.SSHPassword = logonInfo.Password;
            }
            else
            {
                ftp.SSHAuthMode = SftpSSHAuthModes.amPublicKey;
                ftp.SSHCert = new nsoftware.IPWorksSSH.Certificate(CertStoreTypes.cstPPKFile, logonInfo.PPK, logonInfo.Password, "*");
            }
            // Connection and login happen here, so an unreachable host or a rejected login
            // surfaces as an exception from the constructor.
            ftp.SSHLogon(host, ftp.SSHPort);
            ftp.OnDirList += new nsoftware.IPWorksSSH.Sftp.OnDirListHandler(Ftp_OnDirList);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ftp?.Dispose();
                ftp = null;
            }
        }

        public void Download(string remoteFile, string saveAs, string remotePath)
        {
            ftp.RemotePath = remotePath;
            ftp.RemoteFile = remoteFile;
            ftp.LocalFile = saveAs;
            // Overwrite is set so an existing local file at saveAs is replaced rather than causing
            // a failure.
            ftp.Overwrite = true;
            ftp.Download();
        }

        public void Upload(string localFile, string remoteFile, string remotePath)
        {
            ftp.RemotePath = remotePath;
            ftp.RemoteFile = remoteFile;
            ftp.LocalFile = localFile;
            // Overwrite is set so an existing remote file of the same name is replaced.
            ftp.Overwrite = true;
            ftp.Upload();
        }

        /// <summary>
        /// Lists path with pattern and, when bRecursive is set, every subdirectory found, one level
        /// deeper per call. Each call has its own try, so a folder that fails to list is logged and
        /// its siblings are still walked.
        /// </summary>
        public void QueryFileInfoList(string path, string pattern, bool bRecursive, int level)
        {
            try
            {
                if (level >= maxLevel)
                {
                    return;
                }

                ftp.RemotePath = path;
                ftp.RemoteFile = pattern;
                ftp.folders.Clear();
                ftp.ListDirectory();
                if (bRecursive)
                {
                    // The list is copied and then cleared because each recursive call clears and
                    // refills the shared folders list while this loop is still running.
                    List<string> folderList = ftp.folders.ToList<string>();
                    ftp.folders.Clear();                   
                    foreach (string name in folderList)
                    {
                        QueryFileInfoList(name, pattern, bRecursive, level + 1);
                    }
                }
            }
            catch(Exception ex)
            {
                log.WarnFormat("Could not list folder '{0}'. Exception: {1}",
                    path ?? string.Empty, 
                    ex.ExceptionSimpleToString());                
            }
        }
        /// <summary>
        /// Turns each listing entry into an SftpFileInfo with a full path: RemotePath "/var/log"
        /// and name "app.log" give "/var/log/app.log", and "/" with "app.log" gives "/app.log". "."
        /// and ".." are skipped so the walk never revisits a folder, and an entry whose time fails
        /// to parse is left out of both lists.
        /// </summary>
        private void Ftp_OnDirList(object sender, SftpDirListEventArgs e)
        {
            MySftp ftp = sender as MySftp;
            try
            {
                if (e.FileName == ".." || e.FileName == ".")
                {
                    return;
                }
                string path = ftp.RemotePath;
                if (!path.EndsWith("/"))
                {
                    path += "/";
                }
                path += e.FileName;
                DateTime fileTime = DateTime.ParseExact(e.FileTime, "yyyy-MM-dd HH:mm:ss", null);
                ftp.fileInfoList.Add(new SFTPContext.SftpFileInfo()
                {
                    path = path,
                    size = e.FileSize,
                    mtime = fileTime,
                    isDir = e.IsDir
                });
                if (e.IsDir)
                {
                    ftp.folders.Add(path);
                }
            }
            catch
            {
            }
        }
    }

}
