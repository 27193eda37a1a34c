/*
 * One account entry: a name string and an AccountMacroType value, both written as data members.
 */
using System;
using System.Runtime;
using System.Runtime.Serialization;
using DrareVel;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApiAccountMacroEntity
	{
		[DataMember]
		public string name { get; set; }
		[DataMember]
		public AccountMacroType type { get; set; }
	}
}
