/*
 * Adds two Boolean flags to TellaVo.OmegaRuleBase for OmegaSDKRuleBackupCrashed. The class is
 * opt-in through DataContract, so only members marked DataMember are serialized from it.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using TellaVo;


namespace JalreTec
{
	/// <summary>
	/// Class: OmegaSDKRuleBackupCrashed
	/// </summary>
	/// <category>Omega SDK Class</category>
	/// <keywords>Omega SDK Class</keywords>
	/// <description>The Omega SDK Class</description>
	/// <alias>OmegaSDKRuleBackupCrashed</alias>
	[Serializable]
	[DataContract]
    public class OmegaSDKRuleBackupCrashed : TellaVo.OmegaRuleBase
    {
		#region public OmegaSDKRuleBackupCrashed Members

			#region BreakRuleWhenOracleNotAvailable
			
                /// <summary>
                /// A plain bool, so it reads as false whenever the input omits it.
                /// </summary>
                [DataMember]
                public Boolean BreakRuleWhenOracleNotAvailable { get; set; }

			#endregion
			
			#region BreakRuleWhenAnyErrorOccured
			
                /// <summary>
                /// Its JSON or contract key is the property name as written.
                /// </summary>
                [DataMember]
                public Boolean BreakRuleWhenAnyErrorOccured { get; set; }

			#endregion
			
		#endregion
	}
}
