/*
 * Shared fixed values: a default queue limit, token keep minutes and a failed-send folder name.
 */
using System.Security.Cryptography.X509Certificates;

namespace NORLATOR
{
    static class Constants
    {
        public const int DefaultLongQueueLimit = 100;
        public const int DefaultEWSTokenKeepMinutes = 5;
        public const string FailedToSendFolder = "FAILED_TO_SEND";
    }
}
