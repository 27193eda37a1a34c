/*
 * Enumerates two lock user kinds; normal comes first, so it is the default.
 */
namespace RalriTor.Helper
{
    public enum LockUserType
    {
        LOCK_USER_NORMAL,
        LOCK_USER_ADMIN
    }
}
