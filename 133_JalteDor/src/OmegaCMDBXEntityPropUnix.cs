/*
 * Data contract for Unix entity properties: address, domain, OS and version, credentials,
 * communication and logon options, relay hosts, PLink and SSH settings, prompt and terminal
 * strings, an initial script and a directory listing command with its column.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropUnix
	{
		[DataMember]
		public string alternative_ipaddress { get; set; }

		[DataMember]
		public string Domain { get; set; }

		[DataMember]
		public string os { get; set; }

		[DataMember]
		public string version { get; set; }

		/// <summary>
		/// Nullable members such as b64Bit, Port and DirColumn stay null when not supplied, while
		/// plain bools and ints such as bUsePLink and SSHTimeout default to false and 0.
		/// </summary>
		[DataMember]
		public bool? b64Bit { get; set; }

		[DataMember]
		public string Logon { get; set; }

		[DataMember]
		public string Password { get; set; }

		[DataMember]
		public UnixCommOption CommOption { get; set; }

		[DataMember]
		public int? Port { get; set; }

		[DataMember]
		public string UnixRuleEngine { get; set; }

		[DataMember]
		public string RelayHosts { get; set; }

		[DataMember]
		public bool bUseRelaySequential { get; set; }

		[DataMember]
		public UnixLogonOption LogonOption { get; set; }

		[DataMember]
		public bool bUsePLink { get; set; }

		[DataMember]
		public int SSHTimeout { get; set; }

		[DataMember]
		public string PPK { get; set; }

		[DataMember]
		public string PlinkOtherParameters { get; set; }

		[DataMember]
		public string LogonPrompt { get; set; }

		[DataMember]
		public string PasswordPrompt { get; set; }

		[DataMember]
		public string ShellPrompt { get; set; }

		[DataMember]
		public string TerminalType { get; set; }

		[DataMember]
		public string ExtraAfterPassword { get; set; }

		/// <summary>
		/// The property name as written, InititalScript, is also the serialized member name, so
		/// renaming it changes the data contract.
		/// </summary>
		[DataMember]
		public string InititalScript { get; set; }

		[DataMember]
		public string DirCommand { get; set; }

		[DataMember]
		public int? DirColumn { get; set; }
	}
}
