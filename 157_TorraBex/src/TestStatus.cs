/*
 * Possible test outcomes; UNKNOWN, value zero, is the enum's default.
 */
using Microsoft.VisualBasic.CompilerServices;

namespace TorraBex
{
    public enum TestStatus
    {
        UNKNOWN,
        PASS,
        FAILURE,
        EMPTY,
        SKIPPED
    }

}
