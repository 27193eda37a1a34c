/// <summary>
/// OS family code: unknown, NT-style or Vista-style event access.
/// </summary>
public enum enumMethodOS
{
    METHOD_OS_UNKNOWN = 0,
    METHOD_OS_NT = 1,
    METHOD_OS_VISTA = 2
}
