/*
 * Declares the clusapi.dll calls that open a cluster, open an enumeration on it and read its
 * entries by index, along with the two return codes that end that loop.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace DalbeVel
{
    // The clusapi.dll entry points of the cluster scan (the handles' Close* calls stand in PrivateActiveDirectorySvr.Cluster.cs).
    internal static class SafeNativeMethods
    {
        [DllImport("clusapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern SafeHCluster OpenCluster(string lpszClusterName);

        [DllImport("clusapi.dll", SetLastError = true)]
        internal static extern SafeHClusEnum ClusterOpenEnum(SafeHCluster hCluster, ClusterEnum dwType);

        /// <summary>
        /// ClusterEnum returns its result code directly. lpcchName passes in the buffer size in
        /// characters and comes back with the name length.
        /// </summary>
        [DllImport("clusapi.dll", CharSet = CharSet.Unicode)]
        internal static extern uint ClusterEnum(SafeHClusEnum hEnum, uint dwIndex, out uint lpdwType, StringBuilder lpszName, ref uint lpcchName);
    }

    internal enum Win32ErrorCode : uint
    {
        NO_ERROR = 0,
        ERROR_NO_MORE_ITEMS = 259
    }
}
