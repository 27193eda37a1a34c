/*
 * Models a known-application record with only a uuid, name, description and row version. Its
 * checksum is Utilities.calculateCheckSum over the object alone, and GetUniqueKeys reports "name".
 */
using System;

using System.Collections.Generic;

using System.Linq;



using RalriTor;

using RalriTor.Helper;



namespace QuaroVia.Models

{
  public class OmegaKnownApplicationTable : COPIA_Object

  {

    public Guid	uuid	{ get; set; }

    public string	name	{ get; set; }

    public string	description	{ get; set; }



    public byte[] RowVersion { get; set; }



    public string calculateCheckSum()
    {

      return Utilities.calculateCheckSum(this);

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



    /// <summary>
    /// A new one-element array per call, so callers may change it freely.
    /// </summary>
    public string[] GetUniqueKeys()
    {

      List<string> key = new List<string>();

      key.Add("name");

      return key.ToArray();

    }

  }

}
