/*
 * Lists three account macro kinds with fixed values; an unset value is zero, which is USER.
 */
namespace AAMWebApiData
{
    public enum AccountMacroType
    {
        USER = 0,
        GROUP = 1,
        OU = 2,
    }
}
