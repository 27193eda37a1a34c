/*
 * Lists two query kinds: TEXT is 0 and STORED_PROCEDURE is 1.
 */
namespace AlriRio
{
	public enum ReportQueryType
	{
		TEXT = 0,
		STORED_PROCEDURE
	}
}
