/*
 * Carries OmegaSDKRuleOracleLogon settings: two Boolean flags on TellaVo.OmegaRuleBase. Only
 * members marked DataMember in this class are serialized.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using TellaVo;


namespace JalreTec
{
	/// <summary>
	/// Class: OmegaSDKRuleOracleLogon
	/// </summary>
	/// <category>Omega SDK Class</category>
	/// <keywords>Omega SDK Class</keywords>
	/// <description>The Omega SDK Class</description>
	/// <alias>OmegaSDKRuleOracleLogon</alias>
	[Serializable]
	[DataContract]
    public class OmegaSDKRuleOracleLogon : TellaVo.OmegaRuleBase
    {
		#region public OmegaSDKRuleOracleLogon Members

			#region BreakRuleWhenOracleNotAvailable
			
                /// <summary>
                /// A plain bool, so it is false whenever the input omits it.
                /// </summary>
                [DataMember]
                public Boolean BreakRuleWhenOracleNotAvailable { get; set; }

			#endregion
			
			#region BreakRuleWhenAnyErrorOccured
			
                /// <summary>
                /// Keyed by its property name, so renaming it changes the stored form.
                /// </summary>
                [DataMember]
                public Boolean BreakRuleWhenAnyErrorOccured { get; set; }

			#endregion
			
		#endregion
	}
}
