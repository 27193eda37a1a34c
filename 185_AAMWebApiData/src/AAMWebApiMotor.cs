/*
 * Pairs a Guid with a name; both are data contract members.
 */
using System;
using System.Runtime;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApiMotor
	{
		[DataMember]
		public Guid uuid { get; set; }
		[DataMember]
		public string name { get; set; }
	}
}
