/*
 * Groups procedure entries under a BrireVia.OmegaDbObject base.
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
	public class AAMWebApiProcMacro : BrireVia.OmegaDbObject
	{
		/// <summary>
		/// Empty by default; each entry pairs a name with one parameter string.
		/// </summary>
		[DataMember]
		public List<AAMWebApiProcMacroEntity> ProcList { get; set; } = new List<AAMWebApiProcMacroEntity>();
	}
}
