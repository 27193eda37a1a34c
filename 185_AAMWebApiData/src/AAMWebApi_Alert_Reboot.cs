/*
 * Reboot alert settings: a message, force and reboot-after-shutdown flags, and an integer timeout;
 * flags left unset are false.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApi_Alert_Reboot : BrireVia.OmegaDbObject
	{
		[DataMember]
		public string Message { get; set; }
		[DataMember]
		public bool bForceReboot { get; set; }
		[DataMember]
		public bool bRebootAfterShutdown { get; set; }
		[DataMember]
		public int Timeout { get; set; }
	}
}
