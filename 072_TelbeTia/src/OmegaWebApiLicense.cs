/*
 * License details held as plain properties without data-contract attributes, plus a product list
 * that SortProducts puts in display order. Each OmegaWebApiLicenseProduct holds one
 * OmegaWebApiLicenseUsage pair of licensed and used counts per category. A category left unset
 * stays null.
 */
using System;
using System.Collections.Generic;

namespace TelbeTia
{
	public class OmegaWebApiLicense
	{
		public string license { get; set; }
		public DateTime apply_license_time_utc { get; set; }
		public string licensed_domain { get; set; }
		public string licensed_server { get; set; }
		public string licensed_package { get; set; }
		public string licensed_tier { get; set; }
		public DateTime expiration { get; set; }
		public bool is_lite_license { get; set; }
		public bool is_production_license { get; set; }
		public bool disable_callback { get; set; }
		public bool is_pelvatra_reporter_licensed { get; set; }
		public bool is_pelvatra_siem_complete_licensed { get; set; }
		public bool is_total_application_assurance_licensed { get; set; }

		public string company { get; set; }
		public string contact { get; set; }
		public string email { get; set; }
		public string phone { get; set; }
		public string address_1 { get; set; }
		public string address_2 { get; set; }
		public string city { get; set; }
		public string state { get; set; }
		public string zipcode { get; set; }
		public string country { get; set; }
		public string salerep { get; set; }

		/// <summary>
		/// Starts as an empty list rather than null, so SortProducts and Add work on a freshly
		/// constructed instance.
		/// </summary>
		public List<OmegaWebApiLicenseProduct> products { get; set; } = new List<OmegaWebApiLicenseProduct>();

		/// <summary>
		/// Sorts products in place and returns nothing.
		/// </summary>
		public void SortProducts()
		{
			products.Sort((p1, p2) =>
			{
				// The product named "Pelvatra Omega Baseline" (case-insensitive) sorts first, two
				// such names compare equal, and all others use culture-aware, case-sensitive
				// string.CompareTo. For example, ["b", "pelvatra omega baseline", "a"] becomes
				// ["pelvatra omega baseline", "a", "b"]. A null name reaching the last branch as
				// p1 throws. List.Sort is unstable, so the order of equal items is not kept.
				return string.Compare(p1.name, "Pelvatra Omega Baseline", true) == 0 ? (string.Compare(p2.name, "Pelvatra Omega Baseline", true) == 0 ? 0 : -1) : (string.Compare(p2.name, "Pelvatra Omega Baseline", true) == 0 ? 1 : p1.name.CompareTo(p2.name));
			});
		}
	}

	public class OmegaWebApiLicenseProduct
	{
		public string name { get; set; }
		public string abbrev { get; set; }
		public OmegaWebApiLicenseUsage windows { get; set; }
		public OmegaWebApiLicenseUsage workstation { get; set; }
		public OmegaWebApiLicenseUsage unix { get; set; }
		public OmegaWebApiLicenseUsage ip { get; set; }
		public OmegaWebApiLicenseUsage as400 { get; set; }
		public OmegaWebApiLicenseUsage cluster { get; set; }
		public OmegaWebApiLicenseUsage printer { get; set; }
		public OmegaWebApiLicenseUsage xenhost { get; set; }
		public OmegaWebApiLicenseUsage vmware_object { get; set; }
		public OmegaWebApiLicenseUsage internet_object { get; set; }
		public OmegaWebApiLicenseUsage office365 { get; set; }
		public OmegaWebApiLicenseUsage sqlmi { get; set; }
		public OmegaWebApiLicenseUsage link { get; set; }
		public OmegaWebApiLicenseUsage eap { get; set; }
		public OmegaWebApiLicenseUsage generic { get; set; }
	}

	/// <summary>
	/// A licensed/used pair; both default to 0 and no bound between them is enforced here.
	/// </summary>
	public class OmegaWebApiLicenseUsage
	{
		public int licensed { get; set; }
		public int used { get; set; }
	}
}
