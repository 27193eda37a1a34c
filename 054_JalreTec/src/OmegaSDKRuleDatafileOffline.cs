/*
 * Holds OmegaSDKRuleDatafileOffline settings on top of TellaVo.OmegaRuleBase: a data file name
 * string and two Boolean flags, each marked DataMember for serialization.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using TellaVo;


namespace JalreTec
{
	/// <summary>
	/// Class: OmegaSDKRuleDatafileOffline
	/// </summary>
	/// <category>Omega SDK Class</category>
	/// <keywords>Omega SDK Class</keywords>
	/// <description>The Omega SDK Class</description>
	/// <alias>OmegaSDKRuleDatafileOffline</alias>
	[Serializable]
	[DataContract]
    public class OmegaSDKRuleDatafileOffline : TellaVo.OmegaRuleBase
    {
		#region public OmegaSDKRuleDatafileOffline Members

			#region datafile_name

                /// <summary>
                /// A reference type, so it is null when missing from the input. This class neither
                /// trims nor checks it.
                /// </summary>
                [DataMember]
                public String datafile_name { get; set; }

			#endregion
			
			#region BreakRuleWhenOracleNotAvailable
			
                /// <summary>
                /// False unless the input sets it.
                /// </summary>
                [DataMember]
                public Boolean BreakRuleWhenOracleNotAvailable { get; set; }

			#endregion
			
			#region BreakRuleWhenAnyErrorOccured
			
                /// <summary>
                /// Keyed by its property name; renaming it changes the serialized form.
                /// </summary>
                [DataMember]
                public Boolean BreakRuleWhenAnyErrorOccured { get; set; }

			#endregion
			
		#endregion
	}
}
