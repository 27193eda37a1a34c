using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TellaVo;

namespace PeltaZo
{
    /// <summary>
    /// This class is the footer of the SNMP Rule with Data Contract attributes for transmission across the web service.
    /// </summary>	
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleOneObject
    {
        #region Data Elements

        /// <summary>
        /// The rank order the subrule should be executed.
        /// </summary>		
        [DataMember]
        public Int32 rank { get; set; }

        /// <summary>
        /// The type of subrule step - 1 = SNMP Get, 2 = OID transformation, 3 = Text comparison, 4 = OID comparison,
        /// 5 = calculation, 6 = Derivation by regular expression.
        /// </summary>		
        [DataMember]
        public Int32 subrule_type { get; set; }

        /// <summary>
        /// The formula to be calculated (for Formula and OID Change By Formula rules.
        /// </summary>
        [DataMember]
        public string formula { get; set; }

        /// <summary>
        /// The OID to be used in this step.
        /// </summary>
		[DataMember]
        public string oid { get; set; }

        /// <summary>
        /// The MIB object name corresponding to the OID.
        /// </summary>
     	[DataMember]
        public string object_name { get; set; }

        /// <summary>
        /// The ASN.1 syntax of the OID variable.
        /// </summary>
         [DataMember]
        public string syntax { get; set; }

        /// <summary>
        /// The expected type of OID.
        /// </summary>		
        [DataMember]
        public Nullable<Int32> oid_type { get; set; }

        /// <summary>
        /// The instance OID to walk through looking for all available instances.
        /// </summary>
        [DataMember]
        public string instance_oid { get; set; }

        /// <summary>
        /// The instance object name to walk through looking for all available instances.
        /// </summary>
        [DataMember]
        public string instance_object_name { get; set; }

        /// <summary>
        /// The regular expression to derive instances from column values.
        /// </summary>
        [DataMember]
        public string instance_value_regex { get; set; }

        /// <summary>
        /// Method of calculation (Omega defined codes) for SNMP Gets.
        /// </summary>		
        [DataMember]
        public Int32 calculation { get; set; }

        /// <summary>
        /// The delta SNMP polling interval not to exceed when collecting OIDs corresponding to counters.
        /// </summary>	
        [DataMember]
        public Nullable<Int32> delta_interval { get; set; }

        /// <summary>
        /// the multiplier for scaling calculated numbers.
        /// </summary>		
        [DataMember]
        public Nullable<Int32> scale { get; set; }

        /// <summary>
        /// The type of text comparison between column and supplied value (for text comparisons).
        /// </summary>		
        [DataMember]
        public Int32 text_compare { get; set; }

        /// <summary>
        /// The value to compare with the text of the column (for text comparisons).
        /// </summary>	
        [DataMember]
        public string text_value { get; set; }

        /// <summary>
        /// The type of OID value comparison between the column end ther value_1.
        /// </summary>
        [DataMember]
        public Int32 compare { get; set; }

        /// <summary>
        /// First statistical comparison value for basic OID comparisons (required).
        /// </summary>
        [DataMember]
        public Nullable<Int32> value_1 { get; set; }

        /// <summary>
        /// Second statistical comparison value for OID value comparisons.
        /// </summary>	
        [DataMember]
        public Nullable<Int32> value_2 { get; set; }

        /// <summary>
        /// The variable name to assign the resulting OID value to.
        /// </summary>
        [DataMember]
        public string var_name { get; set; }
        #endregion      
    }

    /// <summary>
    /// This class is the data contract trap rule for the web service.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleSNMPTrap : OmegaRuleBase
    {
        #region Data Elements

        /// <summary>
        /// Name of the MIB the trap is included in.
        /// </summary>
        [DataMember]
        public string mib { get; set; }

        /// <summary>
        /// OID of the enterprise for the trap.
        /// </summary>
        [DataMember]
        public string enterprise_oid { get; set; }

        /// <summary>
        /// The MIB name of the enterprise in the trap.
        /// </summary>
        [DataMember]
        public string enterprise_id_name { get; set; }

        /// <summary>
        /// The Alert trap name.
        /// </summary>
        [DataMember]
        public string trap_name { get; set; }

        /// <summary>
        /// The type of trap received (Omega defined codes).
        /// </summary>		
        [DataMember]
        public Int32 generic_type { get; set; }

        /// <summary>
        /// The specific trap received for type 6 traps - 1-255 and 992-1023 available for use.
        /// </summary>		
        [DataMember]
        public Nullable<Int32> specific_type { get; set; }

        /// <summary>
        /// Logic used to select subrules - 1 = AND, 0 = OR.
        /// </summary>		
        [DataMember]
        public Nullable<Int32> subrule_logic { get; set; }

        /// <summary>
        /// The resolving Alert trap name.
        /// </summary>
        [DataMember]
        public string resolve_trap_name { get; set; }

        /// <summary>
        /// The type of trap received (Omega defined codes).
        /// </summary>		
        [DataMember]
        public Nullable<Int32> resolve_generic_type { get; set; }

        /// <summary>
        /// Logic used to select resolving subrules - 1 = AND, 0 = OR.
        /// </summary>		
        [DataMember]
        public Nullable<Int32> resolve_subrule_logic { get; set; }

        /// <summary>
        /// The resolving specific trap received for type 6 traps - 1-255 and 992-1023 available for use.
        /// </summary>		
        [DataMember]
        public Nullable<Int32> resolve_specific_type { get; set; }

        /// <summary>
        /// The variable used to identify the device sending the trap by MIB name.
        /// </summary>
        [DataMember]
        public string id_variable_name { get; set; }

        /// <summary>
        /// The variable used to identify the device sending the trap by OID - formatted.
        /// </summary>
        [DataMember]
        public string id_variable_oid { get; set; }

        /// <summary>
        /// Option for message generation - 1 = Standard message, 2 = Custom message, 3 = Custom message request.
        /// </summary>		
        [DataMember]
        public Int32 message_option { get; set; }

        /// <summary>
        /// Format to present the trap message in - 1 = HTML, 2 = Text.
        /// </summary>		
        [DataMember]
        public Int32 format_option { get; set; }

        /// <summary>
        /// The list of custom variables in the trap header and the variables section.
        /// </summary>
        [DataMember]
        public string trap_variables { get; set; }

        /// <summary>
        /// The list of custom resolving variables in the trap header and the variables section.
        /// </summary>
        [DataMember]
        public string resolve_trap_variables { get; set; }

        /// <summary>
        /// The detail information on the parameters to extract from the trap.
        /// </summary>
        [DataMember]
        public List<OmegaSDKRuleOneTrapVar> omegasdkruleonetrapvars { get; set; }

        #endregion
    }

    /// <summary>
    /// This class is the footer of the SNMP Trap Rule with Data Contract attributes for transmission across the web service.
    /// </summary>	
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleOneTrapVar
    {
        #region Data Elements

        /// <summary>
        /// Parameter is for resolution.
        /// </summary>		
        [DataMember]
        public bool resolve { get; set; }

        /// <summary>
        /// The rank order the subrule should be executed.
        /// </summary>		
        [DataMember]
        public Int32 rank { get; set; }

        /// <summary>
        /// The type of subrule step - 1 = SNMP Get, 2 = OID transformation, 3 = Text comparison, 4 = OID comparison,
        /// 5 = calculation, 6 = derivation by regular expression.
        /// </summary>		
        [DataMember]
        public Int32 subrule_type { get; set; }

        /// <summary>
        /// The formula to be calculated (for Formula and OID Change By Formula rules.
        /// </summary>
        [DataMember]
        public string formula { get; set; }

        /// <summary>
        /// The OID to be used in this step.
        /// </summary>
		[DataMember]
        public string oid { get; set; }

        /// <summary>
        /// The MIB object name corresponding to the OID.
        /// </summary>
     	[DataMember]
        public string object_name { get; set; }

        /// <summary>
        /// The ASN.1 syntax of the OID variable.
        /// </summary>
         [DataMember]
        public string syntax { get; set; }

        /// <summary>
        /// The expected type of OID.
        /// </summary>		
        [DataMember]
        public Nullable<Int32> oid_type { get; set; }

        /// <summary>
        /// The multiplier for dividing the calculated value.
        /// </summary>
        [DataMember]
        public Nullable<Int32> scale { get; set; }

        /// <summary>
        /// The type of text comparison between column and supplied value (for text comparisons).
        /// </summary>		
        [DataMember]
        public Int32 text_compare { get; set; }

        /// <summary>
        /// The value to compare with the text of the column (for text comparisons).
        /// </summary>	
        [DataMember]
        public string text_value { get; set; }

        /// <summary>
        /// The type of OID comparison between the column end ther value_1.
        /// </summary>
        [DataMember]
        public Int32 compare { get; set; }

        /// <summary>
        /// First statistical comparison value for basic OID comparisons (required).
        /// </summary>
        [DataMember]
        public Nullable<Int32> value_1 { get; set; }

        /// <summary>
        /// Second statistical comparison value for OID comparisons.
        /// </summary>	
        [DataMember]
        public Nullable<Int32> value_2 { get; set; }

        /// <summary>
        /// The variable name to assign the resulting OID value to.
        /// </summary>
        [DataMember]
        public string var_name { get; set; }
        #endregion      
    }

    /// <summary>
    /// The configuration rule for running SNMP collection rules - Web Service DataContract class that inherits from rule base.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleDeviceConfiguration : OmegaRuleBase
    {
        /// <summary>
        /// Device configuration should only be gathered for backups not history - flag instead of individually recorded types - optional.
        /// </summary>
        [DataMember]
        public bool backup_only { get; set; }

        /// <summary>
        /// Command completion timeout in seconds (may be null) - optional.
        /// </summary>
        [DataMember]
        public Nullable<Int32> timeout { get; set; }

        /// <summary>
        /// Indicates last rule run in schedule - optional.
        /// </summary>
        [DataMember]
        public bool fina { get; set; }
    }

    /// <summary>
    /// Rule to send emails when network links and neighborship to other network devices is gained or lost.
    /// Compares SNMP routing and neighbor tables with saved results to detect a change.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleLINKConnectivity : OmegaRuleBase
    {
        /// <summary>
        /// Optional comma-separated SNMP context names for locating additional VRF routing tables.
        /// </summary>
        [DataMember]
        public string context_names { get; set; }

        /// <summary>
        /// Indicates an alarm should be sent when a neighbor contact is lost.
        /// </summary>
        [DataMember]
        public bool alert_on_lose_neighbor { get; set; }

        /// <summary>
        /// Indicates an alarm should be sent when a new neighborship is created.
        /// </summary>
        [DataMember]
        public bool alert_on_new_link { get; set; }

        /// <summary>
        /// Last device in the time period, to clean up temporary resources used by the monitor.
        /// </summary>
        [DataMember]
        public bool fina { get; set; }
    }

    public static class Constants
    {
        public const string RuleDeviceMagicPortTypeString = "DEVICEMAGICPORT";

        public const string RuleCISCORemoteAccessVPNActivityTypeString = "CISCOREMOTEACCESSVPNACTIVITY";
        public const string RuleCISCORemoteAccessVPNGlobalStatisticsTypeString = "CISCOREMOTEACCESSVPNGLOBALSTATISTICS";
        public const string RuleCISCORemoteAccessVPNLogonFailureTypeString = "CISCOREMOTEACCESSVPNLOGONFAILURE";
        public const string RuleCISCOVPNTunnelGlobalStatisticsTypeString = "CISCOVPNTUNNELGLOBALSTATISTICS";
        public const string RuleCISCOVPNTunnelPeerLostTypeString = "CISCOVPNTUNNELPEERLOST";
        public const string RuleCISCOVPNTunnelActivityTypeString = "CISCOVPNTUNNELACTIVITY";
        public const string RuleGenericVPNTypeString = "GENERICVPN";

        public const string RuleSNMPTypeString = "SNMP";
        public const string RuleSNMPTrapTypeString = "SNMPTRAP";
        public const string RuleDeviceConfigurationTypeString = "DEVICECONFIGURATION";
        public const string RuleLINKConnectivityTypeString = "LINKCONNECTIVITY";        
    }
}
