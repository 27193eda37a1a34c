/*
 * Holds the applied license: its status and message, the licensed domain, server, package and
 * tier, the expiry time, several feature flags, contact and address details, and the license text.
 * It also carries a collection of per-product rows in omegalicenseproducts. calculateCheckSum
 * walks that collection, collects each product's own checksum, and hands the list with the license
 * object to calculateCheckSumHelper. The license checksum is therefore computed over the product
 * checksums as well as its own object. The license has a standard header but no lock, no big
 * integer id and no unique key.
 */
using System;
using System.Collections.Generic;
using RalriTor;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor.Helper;

namespace TorsaTor.Models
{
    /// <summary>
    /// Several feature flags are Boolean? so a row can leave them unset. is_lite_license,
    /// is_production_license and disable_callback are plain Boolean and start as false on a new
    /// object. apply_license_time_utc and expiration_utc are non-nullable DateTime, so both hold
    /// DateTime.MinValue until set.
    /// </summary>
    public class OmegaLicenseTable : COPIA_Object
    {
        //	id	
        public Guid uuid { get; set; }
        //	license_status	
        public Int32? license_status { get; set; }
        //	licensed_message	
        public String licensed_message { get; set; }
        //	apply_license_time_utc	
        public DateTime apply_license_time_utc { get; set; }
        //	license_file_name	
        public String license_file_name { get; set; }
        //	licensed_domain	
        public String licensed_domain { get; set; }
        //	licensed_server
        public String licensed_server { get; set; }
        //	expiration_utc
        public DateTime expiration_utc { get; set; }
        //	licensed_package
        public String licensed_package { get; set; }
        //	licensed_tier
        public String licensed_tier { get; set; }
        //	is_lite_license
        public Boolean is_lite_license { get; set; }
        //	is_production_license
        public Boolean is_production_license { get; set; }
        //	is_pelvatra_reporter_licensed
        public Boolean? is_pelvatra_reporter_licensed { get; set; }
        //	is_pelvatra_siem_complete_licensed
        public Boolean? is_pelvatra_siem_complete_licensed { get; set; }
        //	is_total_application_assurance_licensed
        public Boolean? is_total_application_assurance_licensed { get; set; }
        //	cloud_subscription_size
        public String cloud_subscription_size { get; set; }
        //	disable_callback
        public Boolean disable_callback { get; set; }
        //	company
        public String company { get; set; }
        //	contact
        public String contact { get; set; }
        //	email
        public String email { get; set; }
        //	phone
        public String phone { get; set; }
        //	address_1
        public String address_1 { get; set; }
        //	address_2
        public String address_2 { get; set; }
        //	city
        public String city { get; set; }
        //	state
        public String state { get; set; }
        //	zipcode
        public String zipcode { get; set; }
        //	country
        public String country { get; set; }
        //	salerep
        public String salerep { get; set; }
        //	license
        public String license { get; set; }
        //	RowVersion
        public Byte[] RowVersion { get; set; }
        //child table(s)
        public virtual ICollection<OmegaLicenseProductTable> omegalicenseproducts { get; set; }
        /// <summary>
        /// Product rows are visited in the collection's enumeration order. A null or empty
        /// collection yields an empty list, not null, for the helper. With two products the helper
        /// receives two strings, first product first.
        /// </summary>
        public String calculateCheckSum()
        {
            List<String> childCheckSums = new List<String>();
            if (omegalicenseproducts != null)
            {
                foreach (OmegaLicenseProductTable child in omegalicenseproducts)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            return calculateCheckSumHelper(childCheckSums);
        }
        /// <summary>
        /// Virtual so a derived license type can change how the combined checksum is formed while
        /// the product walk stays the same.
        /// </summary>
        protected virtual String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
        public bool UseBigIntId()
        {
            return false;
        }
        public bool StandardHeaderSupported()
        {
            return true;
        }
        public bool LockSupported()
        {
            return false;
        }
        /// <summary>
        /// No unique key is declared, so this returns an empty array.
        /// </summary>
        public String[] GetUniqueKeys()
        {
            List<String> keys = new List<string>();

            return keys.ToArray();
        }

        /// <summary>
        /// Created inline, which matches StandardHeaderSupported returning true.
        /// </summary>
        public STHeader record_header {get;set;} = new STHeader();

    }
    /// <summary>
    /// One product entry of a license, linked to it by mother_uuid and the parent navigation. It
    /// holds a count for each kind of object, and every count is nullable so an unset count stays
    /// distinct from zero. It has no header or key methods, only a checksum taken without children.
    /// </summary>
    public class OmegaLicenseProductTable 
    {
        //	id	
        public Guid uuid { get; set; }
        //	mother_id	
        public Guid mother_uuid { get; set; }
        //	name	
        public String name { get; set; }
        //	abbrev	
        public String abbrev { get; set; }
        //	windows
        public Int32? windows { get; set; }
        //	workstation
        public Int32? workstation { get; set; }
        //	unix
        public Int32? unix { get; set; }
        //	ip
        public Int32? ip { get; set; }
        //	as400
        public Int32? as400 { get; set; }
        //	cluster
        public Int32? cluster { get; set; }
        //	printer
        public Int32? printer { get; set; }
        //	xenhost
        public Int32? xenhost { get; set; }
        //	vmware_object
        public Int32? vmware_object { get; set; }
        //	internet_object
        public Int32? internet_object { get; set; }
        //	office365
        public Int32? office365 { get; set; }
        //	sqlmi
        public Int32? sqlmi { get; set; }
        //	link
        public Int32? link { get; set; }
        //      end_points
        public Int32? eap { get; set; }
        //      generic
        public Int32? generic { get; set; }

        //parent table
        public virtual OmegaLicenseTable parent { get; set; }
        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, null);
        }
    }
}
