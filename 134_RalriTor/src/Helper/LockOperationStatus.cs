/*
 * Enumerates six lock operation outcomes, from getting or stealing a lock to errors.
 */
namespace RalriTor.Helper
{
    public enum LockOperationStatus
    {
        GOT_LOCK,
        STOLE_LOCK,
        LOCK_NOT_AVAILABLE,
        LOCK_TIMEOUT,
        LOCK_OBJECT_NOT_EXIST,
        LOCK_OBJECT_DBERR
    }
}
