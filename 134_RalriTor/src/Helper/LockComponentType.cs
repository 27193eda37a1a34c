/*
 * Enumerates two lock component kinds, a GUI one and a service one.
 */
namespace RalriTor.Helper
{
    public enum LockComponentType
    {
        LOCK_COMPONENT_GUI,
        LOCK_COMPONENT_SERVICE
    }
}
