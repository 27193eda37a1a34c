/*
 * Shared settings: a queue limit and two machine-wide kernel object names.
 */
namespace PELSALOR
{
    static class Constants
    {
        public const int DefaultLongQueueLimit = 100;
        public const string SmsShareMutex = @"Global\AT_SMS_MUTEX";
        public const string SmsReleaseEvent = @"Global\AT_SMS_REQ_EVENT";
    }
}
