/*
 * Two serializable discovery settings types, each extending OmegaScanNetwork with the connection
 * fields for its own target, with no logic of their own.
 */
using System;
using System.Runtime.Serialization;

namespace TelbeTia
{
	/// <summary>
	/// This is for Microsoft Azure Network discovery
	/// </summary>
	[Serializable()]
	[DataContract()]
	public class OmegaScanNetworkAzure : OmegaScanNetwork
	{
		[DataMember]
		public string applicationId { get; set; }

		[DataMember]
		public string tenantId { get; set; }

		[DataMember]
		public string thumbprint { get; set; }

		[DataMember]
		public string region { get; set; }

		[DataMember]
		public string resource_group { get; set; }
	}

	/// <summary>
	/// This is for VMware vCenter network discovery
	/// </summary>
	[Serializable()]
	[DataContract()]
	public class OmegaScanNetworkVim : OmegaScanNetwork
	{
		[DataMember]
		public string user { get; set; }

		[DataMember]
		public string password { get; set; }

		/// <summary>
		/// A plain int, so it reads 0 when absent from the data; whatever consumes it has to treat
		/// 0 specially.
		/// </summary>
		[DataMember]
		public int port { get; set; }

		[DataMember]
		public bool no_https { get; set; }

		[DataMember]
		public string vcenter { get; set; }

		/// <summary>
		/// The include_ flags are independent booleans; nothing here requires any of them to be
		/// set.
		/// </summary>
		[DataMember]
		public bool include_vm { get; set; }

		[DataMember]
		public bool include_esx { get; set; }

		[DataMember]
		public bool include_datacenter { get; set; }

		[DataMember]
		public bool include_cluster { get; set; }

		[DataMember]
		public bool include_resource_pool { get; set; }
	}
}
