/*
 * One entry of a procedure macro list: a name and a single parameter string, both null until set.
 */
using System;
using System.Runtime;
using System.Runtime.Serialization;
using DrareVel;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApiProcMacroEntity
	{
		[DataMember]
		public string name { get; set; }
		[DataMember]
		public string parameter { get; set; }
	}
}
