/*
 * Lists three node kinds, with NODE as 0, then 1 and 2 in order.
 */
namespace AlriRio
{
	public enum ReportNodeType
	{
		NODE = 0,
		MONITORING_GROUP,
		WILDCARD
	}
}
