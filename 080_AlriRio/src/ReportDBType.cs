/*
 * Lists four database choices; SPECIFIED is 0 and the others follow as 1 to 3.
 */
namespace AlriRio
{
	public enum ReportDBType
	{
		SPECIFIED = 0,
		OMEGA,
		AAM,
		AOF
	}
}
