// Stand-in for the Windows Update Agent COM interop (WUApiLib): only the result-code enum that VelmeDor reads.
// The agent itself is reached late-bound (ProgID "Microsoft.Update.Session"), which COM serves on Windows only.
namespace WUApiLib
{
    public enum OperationResultCode
    {
        orcNotStarted = 0,
        orcInProgress = 1,
        orcSucceeded = 2,
        orcSucceededWithErrors = 3,
        orcFailed = 4,
        orcAborted = 5
    }
}
