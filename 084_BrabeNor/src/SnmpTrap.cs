/*
 * Sends one SNMP trap per FireAlert call through an IPWorks SNMP agent, built from this object's
 * properties. Version picks the v1, v2c or v3 settings on a fresh agent. Variable bindings are
 * then added in a fixed order: the three standard v2 header bindings (skipped for v1), any
 * TrapVarBinds, and six octet-string objects under EnterpriseOID. The trap type string comes from
 * GenericTrap and EnterpriseSpecific, the destination defaults to broadcast, and v3 is sent as a
 * secure trap with the user credentials. FireAlert writes defaults back into EnterpriseOID and
 * EnterpriseSpecific, so those values stay on the object for later calls.
 */
using AAMCommon;
using DrareVel;
using log4net;
using nsoftware.IPWorksSNMP;
using System;
using System.Reflection;

namespace BrabeNor
{
    /// <summary>
    /// Alert action configured only through its public properties before FireAlert runs. Each call
    /// builds and disposes its own agent, so no connection state carries over between calls.
    /// </summary>
    public class SnmpTrap : PelvatraAlert
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);       // Logging

        #region SNMPv2 Standard
        // http://www.ietf.org/rfc/rfc1907.txt
        // http://www.ietf.org/rfc/rfc1215.txt

        private const string SNMPV2_OID_SYSUPTIME = "1.3.6.1.2.1.1.3";
        private const string SNMPV2_OID_TRAPOID = "1.3.6.1.6.3.1.1.4.1";
        private const string SNMPV2_OID_ENTERPRISE = "1.3.6.1.6.3.1.1.4.3";
        private const string DEFAULT_ENTERPRISE_OID = "1.3.6.1.4.1.2940.1"; // Pelvatra OID 

        private const string OID_TRAP_COLDSTART = "1.3.6.1.6.3.1.1.5.1";
        private const string OID_TRAP_WARMSTART = "1.3.6.1.6.3.1.1.5.2";
        private const string OID_TRAP_LINKDOWN = "1.3.6.1.6.3.1.1.5.3";
        private const string OID_TRAP_LINKUP = "1.3.6.1.6.3.1.1.5.4";
        private const string OID_TRAP_AUTHENTICATIONFAILURE = "1.3.6.1.6.3.1.1.5.5";
        private const string OID_TRAP_EGPNEIGHBORLOSS = "1.3.6.1.6.3.1.1.5.6";
        private const string OID_TRAP_ENTERPRISESPECIFIC = "1.3.6.1.6.3.1.1.5.7";
        private const string OID_TRAP_GENERIC_OID = "1.3.6.1.6.3.1.1.5";

        #endregion

        /// <summary>
        /// Values other than SNMPv2c and SNMPv3 get the v1 settings and the v1 trap type format.
        /// </summary>
        public SnmpVersion Version { get; set; }
        public string EnterpriseOID { get; set; }
        /// <summary>
        /// GenericTrap also picks the v2 trap OID. EnterpriseSpecific is kept only when GenericTrap
        /// is enterpriseSpecific; FireAlert resets it to 0 for every other type.
        /// </summary>
        public SSNMPGenericTrap GenericTrap { get; set; }
        public int EnterpriseSpecific { get; set; }
        /// <summary>
        /// Null or empty sends the trap to the broadcast address.
        /// </summary>
        public string ManagerIPAddress { get; set; }
        /// <summary>
        /// These six go out as octet strings at EnterpriseOID suffixes .1.0 to .6.0 in the order
        /// Product, Machine, Rule, Relator, TrapMessage, Application. Rule is .3 and Relator is .4,
        /// which is not their declaration order.
        /// </summary>
        public string Product { get; set; }
        public string Machine { get; set; }
        public string Relator { get; set; }
        public string Rule { get; set; }
        public string TrapMessage { get; set; }
        public string Application { get; set; }
        /// <summary>
        /// Each element's OID, Type and Value become one agent object, in array order. They sit
        /// between the v2 header and the fixed objects. A null array adds nothing.
        /// </summary>
        public TrapVarBind[] TrapVarBinds { get; set; }

        // V1 / V2C
        public string Community { get; set;}

        // V3
        public string LocalEngineId { get; set; }           // SnmpVersion == 3
        /// <summary>
        /// Base time for the SysUpTime value sent with the trap.
        /// </summary>
        public DateTime EngineStartTime { get; set; }       // SnmpVersion == 3
        public string User { get; set; }                    // SnmpVersion == 3
        public string AuthenticationPassword { get; set; }	// SnmpVersion == 3
        public string EncryptionPassword { get; set; }      // SnmpVersion == 3
        public SnmpmgrAuthenticationProtocols AuthenticationProtocol { get; set; }  // SnmpVersion == 3
        public SnmpmgrEncryptionAlgorithms EncryptionAlgorithm { get; set; }        // SnmpVersion == 3

        /// <summary>
        /// Trap sending is reported as short-running.
        /// </summary>
        public bool IsLongRunning()
        {
            return false;
        }

        /// <summary>
        /// Returns true once the send call returns without throwing. Returns false when shutdown is
        /// signalled before sending or when anything throws. The variable lookup callbacks are not
        /// used here.
        /// </summary>
        public bool FireAlert(IsShuttingDownCallback shuttingdown, GetAGVarCallback fnGetAGVar, GetCMDBXVarCallback fnGetCMDBXVar, GetCMDBXExtraVarCallback fnGetCMDBXExtraVar, LogLineCallback logger = null, object data = null)
        {
            try
            {
                using Snmpagent snmpAgent = new Snmpagent();
                snmpAgent.RuntimeLicense = General.IPWorksSNMPRuntimeLicense;

                bool bIgnoreCommunity = false;

                // Unknown enum values fall through to the v1 case because it shares the default
                // label.
                switch (Version)
                {
                    case SnmpVersion.SNMPv1:
                    default:
                        snmpAgent.SNMPVersion = SnmpagentSNMPVersions.snmpverV1;
                        break;

                    case SnmpVersion.SNMPv2c:
                        snmpAgent.SNMPVersion = SnmpagentSNMPVersions.snmpverV2c;
                        break;

                    case SnmpVersion.SNMPv3:
                        // v3 authenticates per user, so the community setup below is skipped.
                        bIgnoreCommunity = true;

                        // Initialize v3 settings
                        snmpAgent.SNMPVersion = SnmpagentSNMPVersions.snmpverV3;
                        snmpAgent.LocalEngineId = LocalEngineId;
                        break;
                }


                // DateTime ticks are 100 ns, so dividing by 100000 gives hundredths of a second.
                // Five seconds after EngineStartTime gives 50,000,000 / 100000 = 500. The modulo
                // keeps the result within the unsigned 32-bit TimeTicks range.
                snmpAgent.SysUpTime = (System.DateTime.Now - this.EngineStartTime).Ticks / 100000 % 0x100000000L; // In hundreds, wrapping as TimeTicks do

                // Open an arbitrary port so that the agent treats itself as active
                if (!snmpAgent.Active)
                {
                    snmpAgent.LocalPort = 0;
                    snmpAgent.Active = true;
                }
                
                // Interrupt this action if the service is shutting down
                if (shuttingdown != null && shuttingdown(0))
                    return false;

                // Set up v1/v2c specific stuff
                if (!bIgnoreCommunity)
                {
                    // A null or empty Community falls back to "public".
                    if (!String.IsNullOrEmpty(this.Community))
                        snmpAgent.Config("TrapCommunity=" + this.Community);
                    else
                        snmpAgent.Config("TrapCommunity=public");
                }

                // The default is written back to the property, so it persists on this object after
                // the call.
                if (String.IsNullOrEmpty(this.EnterpriseOID))
                    this.EnterpriseOID = DEFAULT_ENTERPRISE_OID;

                // Non-enterprise traps always carry specific code 0. This matters both for the v1
                // "generic.specific" string and for the v2 trap OID binding.
                if (this.GenericTrap != SSNMPGenericTrap.enterpriseSpecific)
                    this.EnterpriseSpecific = 0;

                SNMPObject newObject;

                // v1 carries uptime and enterprise in its own PDU fields. Only v2c and v3 get
                // these three header bindings, and they are placed first.
                if (Version != SnmpVersion.SNMPv1)
                {
                    // Generic version 2 props
                    newObject = new SNMPObject(SNMPV2_OID_SYSUPTIME);
                    newObject.ObjectType = SNMPObjectTypes.otTimeTicks;
                    // Sends the same uptime value that was set on the agent above.
                    newObject.Value = snmpAgent.SysUpTime.ToString();
                    snmpAgent.Objects.Add(newObject);

                    newObject = new SNMPObject(SNMPV2_OID_TRAPOID);
                    newObject.ObjectType = SNMPObjectTypes.otObjectID;
                    // This binding is always built in the enterprise-specific form, whatever
                    // GenericTrap is. For example, EnterpriseSpecific 12 gives
                    // "1.3.6.1.6.3.1.1.5.7.0.12".
                    newObject.Value = String.Format("{0}.0.{1}", OID_TRAP_ENTERPRISESPECIFIC, this.EnterpriseSpecific);;
                    snmpAgent.Objects.Add(newObject);

                    newObject = new SNMPObject(SNMPV2_OID_ENTERPRISE);
                    newObject.ObjectType = SNMPObjectTypes.otObjectID;
                    newObject.Value = this.EnterpriseOID;
                    snmpAgent.Objects.Add(newObject);
                }

                // Generic user props
                if (TrapVarBinds != null)
                {
                    // Caller bindings are added after the v2 header and before the fixed objects,
                    // so a receiver sees them in that position.
                    foreach (TrapVarBind vb in TrapVarBinds)
                    {
                        newObject = new SNMPObject(vb.OID);
                        newObject.ObjectType = vb.Type;
                        newObject.Value = vb.Value;
                        snmpAgent.Objects.Add(newObject);
                    }
                }

                // Static props
                newObject = new SNMPObject(this.EnterpriseOID + ".1.0");
                // With the default enterprise OID, Product lands at "1.3.6.1.4.1.2940.1.1.0" and
                // Application at "...2940.1.6.0".
                newObject.ObjectType = SNMPObjectTypes.otOctetString;
                newObject.Value = this.Product;
                snmpAgent.Objects.Add(newObject);
                
                newObject = new SNMPObject(this.EnterpriseOID + ".2.0");
                newObject.ObjectType = SNMPObjectTypes.otOctetString;
                newObject.Value = this.Machine;
                snmpAgent.Objects.Add(newObject);
                
                newObject = new SNMPObject(this.EnterpriseOID + ".3.0");
                newObject.ObjectType = SNMPObjectTypes.otOctetString;
                newObject.Value = this.Rule;
                snmpAgent.Objects.Add(newObject);
                
                newObject = new SNMPObject(this.EnterpriseOID + ".4.0");
                newObject.ObjectType = SNMPObjectTypes.otOctetString;
                newObject.Value = this.Relator;
                snmpAgent.Objects.Add(newObject);
                
                newObject = new SNMPObject(this.EnterpriseOID + ".5.0");
                newObject.ObjectType = SNMPObjectTypes.otOctetString;
                newObject.Value = this.TrapMessage;
                snmpAgent.Objects.Add(newObject);
                
                newObject = new SNMPObject(this.EnterpriseOID + ".6.0");
                newObject.ObjectType = SNMPObjectTypes.otOctetString;
                newObject.Value = this.Application;
                snmpAgent.Objects.Add(newObject);

                // Set up the enterprise to send the trap from
                snmpAgent.Config("TrapEnterprise=" + this.EnterpriseOID);

                // Set up generic options
                string genericTrapType;

                // v1 gets "generic.specific" as integers. A GenericTrap whose integer value is 6
                // with EnterpriseSpecific 12 gives "6.12"; any other type gives "N.0". v2c and v3
                // map the type to its standard trap OID.
                if (Version == SnmpVersion.SNMPv1)
                    genericTrapType = String.Format("{0}.{1}", (int)this.GenericTrap, this.EnterpriseSpecific);
                else
                    switch (this.GenericTrap)
                    {
                        case SSNMPGenericTrap.coldStart:
                            genericTrapType = OID_TRAP_COLDSTART;
                            break;

                        case SSNMPGenericTrap.warmStart:
                            genericTrapType = OID_TRAP_WARMSTART;
                            break;

                        case SSNMPGenericTrap.linkDown:
                            genericTrapType = OID_TRAP_LINKDOWN;
                            break;

                        case SSNMPGenericTrap.linkUp:
                            genericTrapType = OID_TRAP_LINKUP;
                            break;

                        case SSNMPGenericTrap.authenticationFailure:
                            genericTrapType = OID_TRAP_AUTHENTICATIONFAILURE;
                            break;

                        case SSNMPGenericTrap.egpNeighborLoss:
                            genericTrapType = OID_TRAP_EGPNEIGHBORLOSS;
                            break;

                        case SSNMPGenericTrap.enterpriseSpecific:
                        default:
                            // Enterprise-specific and unknown types share the same OID form as the
                            // trap OID binding above.
                            genericTrapType = String.Format("{0}.0.{1}", OID_TRAP_ENTERPRISESPECIFIC, this.EnterpriseSpecific);
                            break;
                    }

                // Get the manager IP, default to broadcast. 
                string mgrIP;
                // The choice is logged after the send, so the log line shows where the trap went.
                if (String.IsNullOrEmpty(this.ManagerIPAddress))
                    mgrIP = "255.255.255.255";      // Broadcast
                else
                    mgrIP = this.ManagerIPAddress;


                // Send the packet finally... 
                // Note: For now assume the same auth and encryption protocol
                if (Version == SnmpVersion.SNMPv3)
                    snmpAgent.SendSecureTrap(mgrIP, genericTrapType, this.User,
                        (int)this.AuthenticationProtocol,
                        this.AuthenticationPassword,
                        (int)this.EncryptionAlgorithm,
                        this.EncryptionPassword);
                else
                    snmpAgent.SendTrap(mgrIP, genericTrapType);


                // Logged only when the send call did not throw.
                Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, String.Format("SENT trap to {0}", mgrIP));

                return true;
            }
            catch (Exception ex)
            {
                // Every failure is written to log4net as fatal, and at CRITICAL to the caller's
                // logger when one is given; the method then returns false.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                if (logger != null)
                    logger(OmegaErrLevel.CRITICAL, ex.ExceptionToString(), data);
            }
            return false;
        }
    }
}
