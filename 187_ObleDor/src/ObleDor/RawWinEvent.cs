/*
 * Declares callbacks for data-loss notices and file exclusion, and an enum of event-reading
 * methods.
 */
namespace ObleDor
{
    #region Plugin entry's data definitions
    public delegate void NotifyDataLoss(enumNotifyEventType type, string message, object data);
    public delegate bool ExcludeFile(string type, string name, object data);
    public enum WindowEventMethod
    {
        VISTA,
        LEGACY,
        WMI,
        PS,
    }
    #endregion

}
