/*
 * Holds OmegaSDKRuleSequence settings: three nullable thresholds and two Boolean flags added to
 * TellaVo.OmegaRuleBase, each marked DataMember.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using TellaVo;


namespace JalreTec
{
	/// <summary>
	/// Class: OmegaSDKRuleSequence
	/// </summary>
	/// <category>Omega SDK Class</category>
	/// <keywords>Omega SDK Class</keywords>
	/// <description>The Omega SDK Class</description>
	/// <alias>OmegaSDKRuleSequence</alias>
	[Serializable]
	[DataContract]
    public class OmegaSDKRuleSequence : TellaVo.OmegaRuleBase
    {
		#region public OmegaSDKRuleSequence Members

			#region low

                /// <summary>
                /// Null when no low level is given. This class applies no range or order check.
                /// </summary>
                [DataMember]
                public Nullable<int> low { get; set; }

			#endregion
			
			#region medium

                /// <summary>
                /// Stays null when unset.
                /// </summary>
                [DataMember]
                public Nullable<int> medium { get; set; }

			#endregion
			
			#region critical

                /// <summary>
                /// Any int is accepted here.
                /// </summary>
                [DataMember]
                public Nullable<int> critical { get; set; }

			#endregion
			
			#region BreakRuleWhenOracleNotAvailable
			
                /// <summary>
                /// Reads as false if omitted.
                /// </summary>
                [DataMember]
                public Boolean BreakRuleWhenOracleNotAvailable { get; set; }

			#endregion
			
			#region BreakRuleWhenAnyErrorOccured
			
                /// <summary>
                /// Serialized under its exact property name.
                /// </summary>
                [DataMember]
                public Boolean BreakRuleWhenAnyErrorOccured { get; set; }

			#endregion
			
		#endregion
	}
}
