/*
 * Names the columns to compare; NOT_USED is zero, so a default value selects none.
 */
namespace TelbeTia
{
    public enum XREF_COMPARE_COLUMN { NOT_USED, RELATOR, RULE, ALERT, NODE, MGROUP, EMAIL, SMS };
}
