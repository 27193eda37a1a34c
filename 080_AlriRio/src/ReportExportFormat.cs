/*
 * Lists four export formats, numbered 0 to 3 in declared order, starting with PDF.
 */
namespace AlriRio
{
	public enum ReportExportFormat
	{
		PDF = 0,
		WORD,
		EXCEL,
		IMAGE
	}
}
