/*
 * Lists three e-mail macro options; an unset value is zero, which is NORMAL.
 */
namespace AAMWebApiData
{
    public enum EmailMacroOption
    {
        NORMAL = 0,
        SQL = 1,
        PS = 2,
    }
}
