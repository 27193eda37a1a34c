/*
 * Windows cluster object kinds, parallel to the five cluster subtype strings in Constants.
 */
namespace ValroVan
{
    public  enum WindowsClusterObjectType
    {
        ClusterNode, 
        ClusterGroup ,
	     ClusterNetwork ,
	     ClusterNetworkInterface  ,
         ClusterResource,
        windows, enterprise, exchange, appfabric, CONCRETE_SERVER  // CMDB-X cluster kinds, and a server member of a cluster
    }
}
