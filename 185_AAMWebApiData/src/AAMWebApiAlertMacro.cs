/*
 * Groups alert actions under a BrireVia.OmegaDbObject, keeping them in list order.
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
	public class AAMWebApiAlertMacro : BrireVia.OmegaDbObject
	{
		/// <summary>
		/// Initialized empty so callers can append without a null check.
		/// </summary>
		[DataMember]
		public List<AAMWebApiAlertMacroAction> ActionList { get; set; } = new List<AAMWebApiAlertMacroAction>();
	}
}
