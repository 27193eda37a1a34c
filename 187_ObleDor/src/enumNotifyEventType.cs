/// <summary>
/// Kinds of data-loss notice passed to the NotifyDataLoss delegate.
/// </summary>
public enum enumNotifyEventType
{
    EVENT_LOG_CLEARED = 0,
    EVENT_LOG_ROLLOVER = 1,
    EVENT_DELETE_FILE = 2
}
