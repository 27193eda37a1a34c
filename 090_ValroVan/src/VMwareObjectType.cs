/*
 * VMware object kinds, parallel to the four VMware subtype strings in Constants.
 */
namespace ValroVan
{
    public enum VMwareObjectType
    {
        ESX, Datacenter, Cluster, ResourcePool,
        VM, vCenter // a virtual machine and its vCenter server (018 AldeZo test connect)

    }

}
