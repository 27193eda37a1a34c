/*
 * Enumerates three lock states; free comes first, so it is the default value.
 */
namespace RalriTor.Helper
{
    public enum LockStatus
    {
        LOCK_STATUS_FREE,
        LOCK_STATUS_HELD,
        LOCK_STATUS_STOLEN
    }
}
