public enum enumMethodAPI
{
    METHOD_EMPTY = -1,
    METHOD_API = 0,   // from WINAPI - READEVENTLOG
    METHOD_WMI = 1    // from remote machine using WMI, also used in local machine specified ""
}
