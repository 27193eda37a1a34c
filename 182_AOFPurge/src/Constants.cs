/*
 * Compile-time defaults for purge timeout and batch size.
 */
namespace AOFPurge
{
    internal static class Constants
    {
        public const int defaultPurgeTimeout = 5 * 60; // 5 minutes
        public const int defaultPurgeTopCount = 3000;
    }
}
