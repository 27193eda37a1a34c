/*
 * Names the virtual or cloud platform hosting a machine, or NONE.
 */
namespace ValroVan
{
    public enum HostingEnvironment
    {
        NONE,
        VMWARE,
        XENSERVER,
        HYPERV,
        AZURE,
        IAAS        // a cloud machine of another provider (033 TorlaTix)
    }
}
