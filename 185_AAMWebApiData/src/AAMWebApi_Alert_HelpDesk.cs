/*
 * Help desk alert settings: a log path, raw-log and newline-escape flags, and a custom format
 * string.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApi_Alert_HelpDesk : BrireVia.OmegaDbObject
	{
		[DataMember]
		public string LogPath { get; set; }
		[DataMember]
		public bool bRawLog { get; set; }
		[DataMember]
		public bool bEscapeNewLine { get; set; }
		[DataMember]
		public string CustomFormat { get; set; }
	}
}
