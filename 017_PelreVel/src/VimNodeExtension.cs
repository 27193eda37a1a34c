/*
 * Turns a node's VMware credential and its type and subtype into the connection settings and
 * object kind that a VMware call needs. The credential is checked first, so a missing one throws
 * before any out value is usable. The object kind is then chosen from the type, falling back to
 * the subtype when the type is "vmware". The object name and id come from the node's own vmware
 * data.
 */
namespace PelreVel
{
    using NorviRa;
    using DrareVel;
    using log4net;
    using System;

    public static class VimNodeExtension
    {
        /// <summary>Gets the vim information.</summary>
        /// <param name="node">The node.</param>
        /// <param name="vCenter">The v center.</param>
        /// <param name="vm_logon">The vm logon.</param>
        /// <param name="vm_password">The vm password.</param>
        /// <param name="VMPort">The vm port.</param>
        /// <param name="bNoHttps">if set to <c>true</c> [b no HTTPS].</param>
        /// <param name="vmobject">The vmobject.</param>
        /// <param name="vmObjectId">The vm object identifier.</param>
        /// <returns></returns>
        /// <exception cref="DrareVel.MyUserException">VMware credential not defined</exception>
        public static VMObjectType GetVimInfo(this NorviRa.OmegaCMDBXEntity node, out string vCenter, out string vm_logon, out string vm_password, out int VMPort, out bool bNoHttps, out string vmobject, out string vmObjectId)
        {
            // Both a missing credential and one without a vmware part raise the same error.
            NorviRa.OmegaCredential credential = node.GetCredential("vmware");
            if (credential == null || (credential.vmware == null))
            {
                throw new MyUserException("VMware credential not defined");
            }
            vm_logon = credential.vmware.vm_logon;
            vm_password = credential.vmware.vm_password;
            VMPort = credential.vmware.VMPort;
            bNoHttps = credential.vmware.bNoHttps;
            vCenter = credential.vmware.VCenter;
            VMObjectType vmObjectType;
            // Windows and unix nodes are treated as virtual machines; only the "vmware" type looks
            // at the subtype.
            switch (node.type)
            {
                case "windows":
                case "unix":
                    vmObjectType = VMObjectType.VM;
                    break;
                case "vmware":
                    switch (node.subtype)
                    {
                        case "vm_datacenter":
                            vmObjectType = VMObjectType.DataCenter;
                            break;
                        case "vm_cluster":
                            vmObjectType = VMObjectType.Cluster;
                            break;
                        case "vm_rspl":
                            vmObjectType = VMObjectType.ResourcePool;
                            break;
                        case "esx":
                        // Any subtype not listed, including null, is classed as ESX.
                        default:
                            vmObjectType = VMObjectType.ESX;
                            break;
                    }
                    break;
                default:
                    // Every other node type throws, even though all the out values except vmobject
                    // and vmObjectId are already set.
                    throw new MyUserException("Object '{0}' is a supported VMware object", node.name);
            }
            // An empty or null internal name falls back to the node name, so with internal_name ""
            // and name "host01" the result is "host01".
            vmobject = String.IsNullOrEmpty(node.vmware.internal_name) ? node.name : node.vmware.internal_name;
            vmObjectId = node.vmware.VMObjectId;
            return vmObjectType;
        }
    }
}
