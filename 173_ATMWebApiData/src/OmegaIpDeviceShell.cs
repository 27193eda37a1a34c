using DrareVel;
using System.Runtime.Serialization;

namespace ATMWebApiData
{
    ///<summary>
    /// This is a class that is not serialized with WebApi.
    /// Some Omega IP device definition in DB and ManageDevice table have a lot of common fields.
    /// Having this class makes it easier to deal with managing logic.
    /// Of courses, this class is not for eveything. For example, the username and password fields
    /// can be null due NULL can be specified as None to indicate each device's own logon.
    ///</summary>
    public class OmegaIpDeviceShell
    {
        [System.Runtime.Serialization.DataMember]
        public string Logon { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Password { get; set; }
        [System.Runtime.Serialization.DataMember]
        public DeviceCommOption CommunicationOpiton { get; set; }

        [System.Runtime.Serialization.IgnoreDataMember]
        public bool bTelnet { 
            get { return this.CommunicationOpiton == DeviceCommOption.TELNET; } 
        }
        [System.Runtime.Serialization.IgnoreDataMember]
        public bool bUsePLink { 
            get { return this.CommunicationOpiton == DeviceCommOption.PLINK; } 
        }

        [System.Runtime.Serialization.DataMember]
        public int? Port { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? StepTimeout { get; set; }
        [System.Runtime.Serialization.DataMember]
        public UnixLogonOption LogonOption { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int SSHTimeout { get; set; } //SSH protocl might need longer time to process, or we got connection problem
        [System.Runtime.Serialization.DataMember]
        public string PPK { get; set; }       //PPK file used for plink connection
        [System.Runtime.Serialization.DataMember]
        public string PlinkOtherParameters { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string LogonPrompt { get; set;}
        [System.Runtime.Serialization.DataMember]
        public string PasswordPrompt { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool RequireElevate { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ElevateCommand { get; set; }      /* for example, (sudo -s), if ditto, no need to set */
        [System.Runtime.Serialization.DataMember]
        public string TerminalCommand { get; set; }     /* sometimes we will need following example: su login, then export TERM=xterm-color */
        [System.Runtime.Serialization.DataMember]
        public string TerminalPrompt { get; set; }      /* any prompt we can see after setting TERM */
        [System.Runtime.Serialization.DataMember]
        public string ElevatePassword { get; set; }     /* for example your-password, no need to set if ditto */
        [System.Runtime.Serialization.DataMember]
        public bool RequireDismissBanner { get; set; }   /* sometimes, banner could time out, especially Telnet. Send an ENTER to dismiss */

        [System.Runtime.Serialization.DataMember]
        public string ShowMacAddressTable { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? ShowMacAddressMacColumn { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? ShowMacAddressPortColumn { get; set; }  /* some devices only report interface index */

        [System.Runtime.Serialization.DataMember]
        public string ShowARPTable { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? ShowARPMacColumn { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? ShowARPIPColumn { get; set; }

        public int GetStepTimeout(bool bMainCommand = false, int? iMainCommandTimeout = null)
        {
            if (bMainCommand)
            {
                int iMainCommandTimeoutToUse = iMainCommandTimeout ?? this.StepTimeout ?? 3;
                if (iMainCommandTimeoutToUse < 30) iMainCommandTimeoutToUse = 30;
                return iMainCommandTimeoutToUse;
            }
            return (this.StepTimeout ?? 3);
        }
    }
}
