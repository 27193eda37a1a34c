/*
 * VMware object kinds, parallel to the four VMware subtype strings in Constants.
 */
namespace ValroVan
{
    public enum VMwareObjectType
    {
        ESX, Datacenter, Cluster, ResourcePool

    }

}
