/*
 * Three named update methods: LEGACY (zero, the default), PS and PS_REMOTING.
 */
namespace TelbeTia
{
    public enum OS_Update_Method { LEGACY, PS, PS_REMOTING };
}
