/*
 * Models a monitoring group record: membership criteria such as include and exclude node strings,
 * a query string and name-matching options, plus access and filter fields. Unlike the entity and
 * network group models it has no child rows, so calculateCheckSum passes only the object itself to
 * Utilities.
 */
using RalriTor;

using RalriTor.Helper;

using System;

using System.Collections.Generic;

using System.Linq;



namespace QuaroVia.Models

{

  public class MonitoringGroupTable : COPIA_Object

  {

    public Guid	uuid	{ get; set; }

    public string	name	{ get; set; }

    /// <summary>
    /// Access levels and several filters are nullable ints, so null stays distinct from 0.
    /// </summary>
    public int? group_access { get; set; }

    public int? other_access { get; set; }

    public bool bundled	{ get; set; }

    public string	description	{ get; set; }

    public string	sql_query	{ get; set; }

    public string	include_nodes_string	{ get; set; }

    public string	exclude_nodes_string	{ get; set; }

    public bool dynamic { get; set; }

    public int node_name_type	{ get; set; }

    public string	node_name	{ get; set; }

    public int? node_name_if_condition { get; set; }

    public bool node_name_match_case { get; set; }

    public bool node_name_match_whole_word { get; set; }

    public string	toolset	{ get; set; }

    public string	node_type	{ get; set; }

    public string	location	{ get; set; }

    public string	contact	{ get; set; }

    public string	tag	{ get; set; }

    public string	application	{ get; set; }

    public string	role	{ get; set; }

    public int? tier { get; set; }

    public int? monitor_level { get; set; }

    public bool exclude_ignored { get; set; }

    public bool critical_only { get; set; }

    public int? installed	{ get; set; }

    public int? hosting	{ get; set; }



    public string folderPath { get; set; }



    public byte[] RowVersion { get; set; }





    /// <summary>
    /// Non-virtual and with no child list, so every instance is hashed by the same single call on
    /// the object alone.
    /// </summary>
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
    /// Returns a fresh array holding "name" on every call.
    /// </summary>
    public string[] GetUniqueKeys()
    {

      List<string> key = new List<string>();

      key.Add("name");

      return key.ToArray();

    }

  }

}
