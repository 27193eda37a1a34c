/*
 * Pairs a WEBAPI_WO_Status value with an initially empty message list.
 */
using System.Collections.Generic;
using DrareVel;

namespace AOFCommon
{
	public class TaskResultStatus
	{
		public WEBAPI_WO_Status status { get; set; }
		public List<string> messages { get; set; } = new List<string>();
	}
}
