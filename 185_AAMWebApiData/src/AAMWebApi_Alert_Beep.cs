/*
 * Beep alert settings: an integer repeat count and a WaveFile string; an unset count is 0.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApi_Alert_Beep : BrireVia.OmegaDbObject
	{
		[DataMember]
		public int RepeatBeep { get; set; }
		[DataMember]
		public string WaveFile { get; set; }
	}
}
