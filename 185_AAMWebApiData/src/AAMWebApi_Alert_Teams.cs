/*
 * Teams alert settings: team and channel ids, a Power Automate URL, an integer message type, an
 * optional importance and the message text.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApi_Alert_Teams : BrireVia.OmegaDbObject
	{
		[DataMember]
		public string TeamId { get; set; }
		[DataMember]
		public string ChannelId { get; set; }
		[DataMember]
		public string PowerAutomateUrl { get; set; }
		[DataMember]
		public int MessageType { get; set; }
		/// <summary>
		/// Nullable here, unlike Importance in the email alert settings, so it can be left unset.
		/// </summary>
		[DataMember]
		public int? Importance { get; set; }
		[DataMember]
		public string MessageText { get; set; }
	}
}
