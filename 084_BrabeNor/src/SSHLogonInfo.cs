namespace BrabeNor
{
    internal class SSHLogonInfo
    {
        /// <summary>
        /// SSH logon account name
        /// </summary>
        public string Logon { get; set; }
        /// <summary>
        /// SSH logon account's password
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// Private Key path and filename
        /// </summary>
        public string PPK { get; set; }
        /// <summary>
        /// SSH logon option selected
        /// </summary>
        public DrareVel.UnixLogonOption LogonOption { get; set; }
        /// <summary>
        /// Indicates whether to confirm banner during logon
        /// </summary>
        public bool RequireDismissBanner { get; set; }
        /// <summary>
        /// SSH Timeout in seconds
        /// </summary>
        public int? SSHTimeout { get; set; }
        /// <summary>
        /// Password to elevate logon 
        /// </summary>
        public string ElevatePassword { get; set; }
    }
}
