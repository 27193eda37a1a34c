/*
 * Email alert definition covering recipients, sender and reply-to, subject, body and attachment,
 * importance and format flags. It also holds optional correlation and report sections, each
 * described by a span and a unit. Integer codes such as Importance, CorrelationPastUnit and
 * CorrelationLayout are stored as given, with no range check.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApi_Alert_Email : BrireVia.OmegaDbObject
	{
		[DataMember]
		public AAMCommon.AAM_Alert_Email_Type EmailType { get; set; }
		[DataMember]
		public string To { get; set; }
		[DataMember]
		public string Cc { get; set; }
		[DataMember]
		public string SenderName { get; set; }
		[DataMember]
		public string ReplyTo { get; set; }
		[DataMember]
		public string Subject { get; set; }
		[DataMember]
		public string MessageText { get; set; }
		[DataMember]
		public string AttachFile { get; set; }
		[DataMember]
		public int Importance { get; set; }
		[DataMember]
		public bool bReplaceEscalationRecipients { get; set; }
		[DataMember]
		public bool bUsePlainText { get; set; }
		[DataMember]
		public bool IncludeCorrelation { get; set; }
		[DataMember]
		public int CorrelationPast { get; set; }
		[DataMember]
		public int CorrelationPastUnit { get; set; }
		[DataMember]
		public int CorrelationLayout { get; set; }
		[DataMember]
		public string RunReport { get; set; }
		[DataMember]
		public string RunReportNodes { get; set; }
		/// <summary>
		/// ReportPast is nullable while CorrelationPast is not, so only the report span can be left
		/// absent.
		/// </summary>
		[DataMember]
		public int? ReportPast { get; set; }
		[DataMember]
		public int ReportPastUnit { get; set; }
		[DataMember]
		public bool ReportUntilPastEnd { get; set; }
	}
}
