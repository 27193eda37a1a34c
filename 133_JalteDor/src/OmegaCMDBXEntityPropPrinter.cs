/*
 * Data contract holding a printer entity's internal name string.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropPrinter
	{
		[DataMember]
		public string internal_name { get; set; }
	}
}
