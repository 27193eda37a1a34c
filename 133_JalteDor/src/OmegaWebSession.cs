using System;
using System.Linq;
using System.Runtime.Serialization;

namespace JalteDor
{
	// Summary:
	//     Web session info
	[Serializable]
	[DataContract]
	public class OmegaWebSession
	{
		public OmegaWebSession()
        {
        }

        #region Web session OmegaWebSession

        //
        // Summary:
        //     Status of the web session
        [DataMember]
		public Omega_Test_Status status { get; set; }
		//
		// Summary:
		//     Application name required for application monitor
		[DataMember]
		public string name { get; set; }
		//
		// Summary:
		//     entry URL for web monitor
		[DataMember]
		public string home_url { get; set; }
		//
		// Omega Web Rule
		[DataMember]
		public string rtp { get; set; }
		//
		// Summary:
		//     VB Script
		[DataMember]
		public string vbscript { get; set; }
		//
		// Summary:
		//     computed param from rule
		[DataMember]
		public string parameters { get; set; }
		//
		// Summary:
		//     Automatically close the session and report error if Java script opens a new
		//     window
		[DataMember]
		public bool disable_new_window { get; set; }
		//
		// Summary:
		//     Skip session and log success if external URL is attempeted
		[DataMember]
		public bool no_external_url { get; set; }
		//
		// Summary:
		//     Puppeteer slow motion speed.
		[DataMember]
		public int? slow_mo { get; set; }
		//
		// Summary:
		//     Puppeteer incognito mode, for clean session
		[DataMember]
		public bool incognito { get; set; }
		//
		// Summary:
		//     Puppeteer command line parameteres to Chrome
		[DataMember]
		public string extra_arguments { get; set; }
		//
		// Summary:
		//     Last update UTC to make sure the same session does not update the session twice
		[DataMember]
		public DateTime? last_update_utc { get; set; }

        #endregion
    }
}
