/*
 * Named time granularities, ordered from NONE (zero) up to YEAR.
 */
namespace TelbeTia
{
    public enum AGGREGATE_TIME { NONE, HOUR, DAY, WEEK, MONTH, QUARTER, YEAR };
}
