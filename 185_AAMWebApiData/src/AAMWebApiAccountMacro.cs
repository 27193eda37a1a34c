/*
 * Groups account entries under a BrireVia.OmegaDbObject base.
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
	public class AAMWebApiAccountMacro : BrireVia.OmegaDbObject
	{
		/// <summary>
		/// Starts as an empty list so entries can be appended at once, though the setter still
		/// accepts null.
		/// </summary>
		[DataMember]
		public List<AAMWebApiAccountMacroEntity> AccountList { get; set; } = new List<AAMWebApiAccountMacroEntity>();
	}
}
