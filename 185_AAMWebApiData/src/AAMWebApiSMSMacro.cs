/*
 * Groups SMS recipient entries under a BrireVia.OmegaDbObject base.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Runtime.Serialization;
using DrareVel;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApiSMSMacro : BrireVia.OmegaDbObject
	{
		/// <summary>
		/// Starts empty, but the setter can still replace it with null.
		/// </summary>
		[DataMember]
		public List<AAMWebApiSMSMacroEntity> ItemList { get; set; } = new List<AAMWebApiSMSMacroEntity>();
	}
}
