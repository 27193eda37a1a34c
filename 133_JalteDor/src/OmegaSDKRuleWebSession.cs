using System;
using System.Linq;
using System.Runtime.Serialization;

namespace JalteDor
{
	// Summary:
	//     Web session rule
	[Serializable]
	[DataContract]
	public class OmegaSDKRuleWebSession : OmegaRuleBase
	{
		public OmegaSDKRuleWebSession()
		{
		}

		#region Rule specific parameters

		[DataMember]
		public string rtp { get; set; }
		//
		// Summary:
		//     VB Script
		[DataMember]
		public string vbscript { get; set; }
		//
		// Summary:
		//     command line parameteres to IE
		[DataMember]
		public string parameters { get; set; }
		//
		// Summary:
		//     Automatically close the session and report error if script opens a new window.
		[DataMember]
		public bool disable_new_window { get; set; }
		//
		// Summary:
		//     Re-run the page if element count does not match with the reference
		[DataMember]
		public int re_run_script { get; set; }
		//
		// Summary:
		//     Time limit in seconds for VB Script to run
		[DataMember]
		public int timeout { get; set; }
		//
		// Summary:
		//     No new URLs than homepage are allowed
		[DataMember]
		public bool no_external_url { get; set; }
		//
		// Summary:
		//     Puppeteer slow motion speed.
		[DataMember]
		public int? slow_mo { get; set; }
		//
		// Summary:
		//     Puppeteer headless off, visible window
		[DataMember]
		public bool headless_off { get; set; }
		//
		// Summary:
		//     Puppeteer incognito mode, for clean session
		[DataMember]
		public bool incognito { get; set; }
		//
		// Summary:
		//     Puppeteer viewport size; i.e., 1920x1080
		[DataMember]
		public string viewport { get; set; }
		//
		// Summary:
		//     Puppeteer command line parameteres to Chrome
		[DataMember]
		public string extra_arguments { get; set; }

		#endregion

		#region Additional WEBSESSION parameters

		//
		// Summary:
		//     Ping first to avert DNS spoofing
		[DataMember]
		public bool ping_first { get; set; }
		//
		// Summary:
		//     Page render time warning limit
		[DataMember]
		public int? page_time_limit { get; set; }
		//
		// Summary:
		//     RTP time limit
		[DataMember]
		public int? rtp_time_limit { get; set; }
		//
		// Summary:
		//     Ping round trip time warning limit
		[DataMember]
		public int? ping_limit { get; set; }
		//
		// Summary:
		//     Traceroute RTT warning limit
		[DataMember]
		public int? hop_limit { get; set; }
		//
		// Summary:
		//     DNS resolution time warning limit
		[DataMember]
		public int? dns_limit { get; set; }

		[DataMember]
		public string page_errors { get; set; }

		[DataMember]
		public string exclude_urls { get; set; }
		//
		// Summary:
		//     Attach session log to alert email
		[DataMember]
		public bool attach_session_log { get; set; }
		//
		// Summary:
		//     Ignore send, read timeout errors from external URLs
		[DataMember]
		public bool ignore_external_errors { get; set; }
		//
		// Summary:
		//     Ignore send, read timeout errors generated due to java script exception
		[DataMember]
		public bool ignore_exception_errors { get; set; }
		//
		// Summary:
		//     Ignore send, read timeout errors appeared in Microsoft login popup
		[DataMember]
		public bool ignore_popup_errors { get; set; }
		#endregion
	}
}
