using System;

namespace DrareVel
{
    /// <summary>
    /// Base of the plug-in classes (WebApi, Marshal) and hosts that are called across AppDomains. Its lease never
    /// expires, so a plug-in stays reachable for as long as its host keeps it (until the host unloads its AppDomain),
    /// however long it stays idle between calls.
    /// </summary>
    public abstract class MyMarshalByRefObject : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
