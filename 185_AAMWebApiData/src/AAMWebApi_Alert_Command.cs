/*
 * Command alert settings: the command, its arguments, an integer timeout and the bNoLog flag, on a
 * BrireVia.OmegaDbObject base.
 */
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	public class AAMWebApi_Alert_Command : BrireVia.OmegaDbObject
	{
		[DataMember]
		public string Command { get; set; }
		[DataMember]
		public string Arguments { get; set; }
		[DataMember]
		public int Timeout { get; set; }
		[DataMember]
		public bool bNoLog { get; set; }
	}
}
