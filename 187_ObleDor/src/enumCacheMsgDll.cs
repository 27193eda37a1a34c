/// <summary>
/// Three message-DLL caching levels: none, security only, or all.
/// </summary>
public enum enumCacheMsgDll
{
    NO_MSGDLL_CACHE = 0,
    SECURITY_MSGDLL_CACHE = 1,
    ALL_MSGDLL_CACHE = 2,
}
