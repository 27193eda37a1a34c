using System;

namespace JalteDor
{
    // Summary:
    //     delegate to insert log entry
    public delegate void LogLineCallback(OmegaErrLevel severity, string message, object data);


    // Summary:
    //     Delegate to stop monitor cycle
    public delegate bool IsShuttingDownCallback(int sleep);

}
