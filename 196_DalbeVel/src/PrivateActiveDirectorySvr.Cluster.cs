using System;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;

namespace DalbeVel
{
    /// <summary>
    /// Provides access to SafeHandle objects that represent HCLUSTER instances. 
    /// </summary>
    internal class SafeHCluster : SafeClusterHandle
    {
        [DllImport("clusapi.dll"), ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        private static extern bool CloseCluster([In] IntPtr hCluster);

        protected override bool ReleaseHandle()
        {
            return CloseCluster(handle);
        }
    }

    /// <summary>
    /// Provides access to SafeHandle objects that represent HRESOURCE instances. 
    /// </summary>
    internal class SafeHResource : SafeClusterHandle
    {
        [DllImport("clusapi.dll"), ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        private static extern bool CloseClusterResource([In] IntPtr hResource);

        protected override bool ReleaseHandle()
        {
            return CloseClusterResource(handle);
        }
    }

    /// <summary>
    /// Provides access to SafeHandle objects that represent HCLUSENUM instances. 
    /// </summary>
    internal class SafeHClusEnum : SafeClusterHandle
    {
        [DllImport("clusapi.dll"), ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        private static extern uint ClusterCloseEnum([In] IntPtr hEnum);

        protected override bool ReleaseHandle()
        {
            return ClusterCloseEnum(handle) == 0;
        }
    }

    /// <summary>
    /// Provides access to SafeHandle objects that represent HKEY instances.
    /// </summary>
    internal class SafeHKey : SafeClusterHandle
    {
        [DllImport("clusapi.dll"), ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        private static extern int ClusterRegCloseKey([In] IntPtr hEnum);

        protected override bool ReleaseHandle()
        {
            return ClusterRegCloseKey(handle) == 0;
        }
    }

    /// <summary>
    /// 對泛用的 SafeHandle 物件的特殊包裝
    /// </summary>
    internal abstract class SafeClusterHandle : SafeHandle
    {
        [System.Security.SecurityCritical]
        internal SafeClusterHandle() : base(IntPtr.Zero, true) { }
        public override bool IsInvalid
        {
            get { return this.IsClosed || this.handle == IntPtr.Zero; }
        }
    }
}
