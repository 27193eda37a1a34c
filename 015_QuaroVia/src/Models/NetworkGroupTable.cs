/*
 * Models a network group record with two child collections, preferred engines and extended
 * properties. Each child row points back through parent and carries mother_uuid. calculateCheckSum
 * collects the preferred-engine sums first, then the extended-property sums. It passes the list to
 * the virtual calculateCheckSumHelper, mirroring the entity model's pattern.
 */
using System;

using System.Collections.Generic;

using System.Linq;



using RalriTor;

using RalriTor.Helper;



namespace QuaroVia.Models

{
  public class NetworkGroupTable : COPIA_Object

  {

    public Guid	uuid	{ get; set; }

    public string	name	{ get; set; }

    public string	description	{ get; set; }

    public string	location	{ get; set; }

    public string	contact	{ get; set; }

    /// <summary>
    /// Plain per-platform strings, which nothing in this model parses.
    /// </summary>
    public string	vmware	{ get; set; }

    public string	azure	{ get; set; }

    public string	xenserver	{ get; set; }

    public string	hyperv	{ get; set; }

    public string	snmp	{ get; set; }



    public byte[] RowVersion { get; set; }



    /// <summary>
    /// Virtual so Entity Framework can lazy-load them. Null and empty collections both add nothing
    /// to the checksum.
    /// </summary>
    public virtual ICollection<NetworkGroupPreferredEngineTable> networkgrouppreferredengines { get; set; }

    public virtual ICollection<NetworkGroupExtendedPropertyTable> networkgroupextendedpropertys { get; set; }



    /// <summary>
    /// Example: three engines and one property give a four-element list. It holds the engine sums
    /// in enumeration order, then the property sum. Swapping the two loops changes the list order
    /// passed to the helper.
    /// </summary>
    public string calculateCheckSum()
    {

      List<string> childCheckSums = new List<string>();

      if (networkgrouppreferredengines != null)

      {

        foreach(NetworkGroupPreferredEngineTable networkgrouppreferredengines_Item in networkgrouppreferredengines)
        {

          childCheckSums.Add(networkgrouppreferredengines_Item.calculateCheckSum());

        }

      }

      if (networkgroupextendedpropertys != null)

      {

        foreach(NetworkGroupExtendedPropertyTable networkgroupextendedpropertys_Item in networkgroupextendedpropertys)
        {

          childCheckSums.Add(networkgroupextendedpropertys_Item.calculateCheckSum());

        }

      }

      // Goes through the virtual helper so a derived type can change the final call while reusing
      // this child list.
      return calculateCheckSumHelper(childCheckSums);

    }



    // Method calculateCheckSum can call this virtual method to calculate the hash CheckSum. This way, derived object types don't have to override calculateCheckSum, but only this method.

    protected virtual string calculateCheckSumHelper(List<string> childCheckSums)
    {

      return Utilities.calculateCheckSum(this, childCheckSums);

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

      return true;

    }



    public STHeader record_header { get; set; } = new STHeader();



    public STLock record_lock { get; set; } = new STLock();



    public string[] GetUniqueKeys()
    {

      List<string> key = new List<string>();

      key.Add("name");

      return key.ToArray();

    }

  }



  public class NetworkGroupPreferredEngineTable
  {

    public virtual NetworkGroupTable parent { get; set; }



    public Guid	uuid	{ get; set; }

    public Guid	mother_uuid	{ get; set; }

    public string	engine	{ get; set; }

    /// <summary>
    /// rank is stored but not used for ordering by the parent's checksum loop.
    /// </summary>
    public int	rank	{ get; set; }



    public string calculateCheckSum()
    {

      return Utilities.calculateCheckSum(this);

    }

  }



  public class NetworkGroupExtendedPropertyTable
  {

    public virtual NetworkGroupTable parent { get; set; }



    public Guid	uuid	{ get; set; }

    public Guid	mother_uuid	{ get; set; }

    public string	Vendor	{ get; set; }

    public string	Key	{ get; set; }

    public string	Value	{ get; set; }



    public string calculateCheckSum()
    {

      return Utilities.calculateCheckSum(this);

    }

  }

}
