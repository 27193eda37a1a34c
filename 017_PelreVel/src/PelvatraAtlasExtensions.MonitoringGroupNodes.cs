/*
 * Resolves a monitoring group name into a list of node names, and creates SNMP credential rows for
 * scanned items. GetNodesOfMonitoringGroup starts the walk at level 0. The first helper expands a
 * 'SUPERCONSOLE:' folder reference into the groups in that folder. The second helper loads one
 * group, takes its members from the dynamic entity filter, its stored include list or its SQL
 * query, and recurses into nested '&MG_' or folder references up to level 10. The usedGroups
 * dictionary, the dynamic and bad-SQL flags and the exception text are shared by reference across
 * the whole walk.
 */
using QuaroVia;
using QuaroVia.Models;
using JalroRio;
using ValroVan;
using NorviRa;
using DrareVel;
using BrireVia;
using GarroLia;
using RalriTor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Concurrent;
using LinqKit;
using LinqKit.Core;
using ATMCommon;

namespace PelreVel
{
	public static partial class PelvatraAtlasExtensions
	{
		/// <summary>
		/// Runs the entity predicate in the database ordered by name, then applies the node-name
		/// filter in memory to the projected rows. The result holds entity names whichever field
		/// was tested. Entities with no network group are tested as 'First Network Group'.
		/// </summary>
		public static List<string> GetNodesOfDynamicMGroup(this QuaroVia.QuaroViaContext context, OmegaCMDBXMonitoringGroup mgroup)
		{
			var ePredicate = GetDynamicPredicate(mgroup);

			var list = (from b in context.entitys.AsExpandable().Where(ePredicate) orderby b.name select new { b.name, b.alias, b.domain, b.alternative_ipaddress, b.FQDN, b.OS, network_group = string.IsNullOrEmpty(b.network_group) ? "First Network Group" : b.network_group }).ToList();

			// This name type applies no text filter, so every entity that passes the predicate is
			// returned.
			if (mgroup.node_name_type == (int)FilterNode4.NameFqdnIp)       // Name, FQDN or IP Address
			{
				return list.Select(m => m.name).ToList();
			}

			var filter = new StringFilter(mgroup.node_name, mgroup.node_name_if_condition.IntOrNull2Enum(TextCondition.MATCH), mgroup.node_name_match_case, mgroup.node_name_match_whole_word);

			// The name, alias and FQDN tests skip entities whose tested field is empty. The
			// network group, OS and fallback branches test every row.
			if (mgroup.node_name_type == (int) FilterNode4.Name)			// Name
				return list.Where(m => !string.IsNullOrEmpty(m.name) && filter.Test(m.name)).Select(m => m.name).ToList();
			else if (mgroup.node_name_type == (int) FilterNode4.Alias)      // Alias
				return list.Where(m => !string.IsNullOrEmpty(m.alias) && filter.Test(m.alias)).Select(m => m.name).ToList();
			else if (mgroup.node_name_type == (int) FilterNode4.FQDN)       // FQDN
				return list.Where(m => !string.IsNullOrEmpty(m.FQDN) && filter.Test(m.FQDN)).Select(m => m.name).ToList();
			else if (mgroup.node_name_type == (int) FilterNode4.IPAddress)  // IP Address
			{
				Regex regStr = new Regex(@"\b((25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)(\.|$)){4}\b");
				var conditionX = (TextCondition?)mgroup.node_name_if_condition;
				IPFilter filterIP;
				// The segment-based IPFilter is built only for MATCH and NOT_MATCH. Other
				// conditions rely on the plain text filter alone.
				if (conditionX == TextCondition.MATCH || conditionX == TextCondition.NOT_MATCH)
				{
					filterIP = new IPFilter(mgroup.node_name);
				}
				else
				{
					filterIP = null;
				}

				List<string> items = new List<string>();
				foreach (var item in list)
				{
					var ip = item.alternative_ipaddress;

					if (string.IsNullOrEmpty(ip) && regStr.IsMatch(item.name))
					{
						ip = item.name;
					}
					if (!string.IsNullOrEmpty(ip))
					{
						// A plain text match adds the node first. Otherwise the IP filter decides,
						// and for NOT_MATCH a node is added when its address falls outside the
						// given segments.
						if (filter.Test(ip))
						{
							items.Add(item.name);
						}
						else if (filterIP?.segments.Count > 0)
						{
							var match = filterIP.Test(ip);
							if ((conditionX == TextCondition.MATCH && match) || (conditionX == TextCondition.NOT_MATCH && !match))
							{
								items.Add(item.name);
							}
						}
					}
				}
				return items;
			}
			else if (mgroup.node_name_type == (int) FilterNode4.NetworkGroup)   // Network Group
				return list.Where(m => filter.Test(m.network_group)).Select(m => m.name).ToList();
			else if (mgroup.node_name_type == (int) FilterNode4.OS)             // OS
				return list.Where(m => filter.Test(m.OS)).Select(m => m.name).ToList();
			else	// 9. Node(Hostname)
				return list.Where(m => filter.Test(m.name)).Select(m => m.name).ToList();
		}

		/// <summary>
		/// The prefix is checked without regard to case, the rest is trimmed, and an empty folder
		/// yields an empty list. Every group found in the folder is expanded at the same level and
		/// the union is de-duplicated. Any other name goes straight to the single-group helper.
		/// </summary>
		public static List<string> GetNodesOfMonitoringGroupHelper(this QuaroVia.QuaroViaContext context, string name, int level, ref Dictionary<string, DateTime> usedGroups, 
																	ref bool bDynamic, ref bool bBadSQL, ref string exception)
		{
			if (name.ToUpper().StartsWith("SUPERCONSOLE:"))
			{
				List<string> listX = new List<string>();

				string superconsole = name.Substring("SUPERCONSOLE:".Length).Trim();
				if (string.IsNullOrEmpty(superconsole))
					return listX;

				List<string> list;
				// With * or ? the pattern is matched in memory against each group's folder path
				// after loading names and paths. Otherwise the query requires the folder path to
				// equal the text exactly.
				if (superconsole.IndexOfAny(new char[] { '*', '?' }) >= 0)
				{
					var regex = Utilities.IsLikeRegEx(superconsole);
					list = context.monitoringgroups.Select(m => new { name = m.name, folderPath = m.folderPath }).ToList().Where(m => regex.IsMatch(m.folderPath)).Select(m => m.name).ToList();
				}
				else
				{
					list = context.monitoringgroups.Where(m => m.folderPath == superconsole).Select(m => m.name).ToList();
				}

				foreach (var item in list)
				{
					var listN = GetNodesOfMonitoringGroupHelper2(context, item, level, ref usedGroups, ref bDynamic, ref bBadSQL, ref exception);
					listX.AddRange(listN);
				}

				listX = listX.Distinct().ToList();

				return listX;
			}
			else
			{
				return GetNodesOfMonitoringGroupHelper2(context, name, level, ref usedGroups, ref bDynamic, ref bBadSQL, ref exception);
			}
		}

		/// <summary>
		/// Loads one group by exact name, and returns an empty list if none is found. It records
		/// the group in usedGroups under its upper-case name with its modify time, then builds the
		/// member list. Exclusions are resolved first so they also filter members of nested groups.
		/// The output keeps first-seen order with no duplicates. Any exception other than a SQL
		/// error handled below is stored in exception, and the names gathered so far are returned.
		/// </summary>
		public static List<string> GetNodesOfMonitoringGroupHelper2(this QuaroVia.QuaroViaContext context, string name, int level, ref Dictionary<string, DateTime> usedGroups, 
																	ref bool bDynamic, ref bool bBadSQL, ref string exception)
		{
			List<string> listX = new List<string>();
			try
			{
				MonitoringGroupTable mgroup = context.monitoringgroups.Where(m => m.name == name).FirstOrDefault();
				if (mgroup == null)
					return listX;

				if (mgroup.dynamic || mgroup.UseSqlQuery())
				{
					bDynamic = true;
				}
				usedGroups[mgroup.name.ToUpper()] = mgroup.record_header.modify_time_utc;
				List<string> excludeNodes = mgroup.GetExcludeNodes();
				if(excludeNodes!=null)
				{
					List<string> excludeTNodesX = new List<string>();
					foreach (var item in excludeNodes)
					{
						// Nested exclusion references are expanded with their own dictionary, so
						// groups reached here are not recorded in the caller's usedGroups. At
						// level 10 or more such a reference is dropped.
						if (item.StartsWith("&MG_") || item.ToUpper().StartsWith("SUPERCONSOLE:"))
						{
							if (level < 10)
							{
								var usedGroups2 = new Dictionary<string, DateTime>();
								var itemX = GetNodesOfMonitoringGroupHelper(context, item, level + 1, ref usedGroups2, ref bDynamic, ref bBadSQL, ref exception);
								if (itemX != null)
								{
									excludeTNodesX.AddRange(itemX);
								}
							}
						}
						else
						{
							excludeTNodesX.Add(item);
						}
					}
					excludeNodes = excludeTNodesX;
				}
				List<string> list;
				// A dynamic group uses the entity filter even when sql_query is also set. Its
				// filter fields are copied into the model type that GetDynamicPredicate takes.
				if (mgroup.dynamic)
				{
					var mgroup2 = new OmegaCMDBXMonitoringGroup
					{
						name = mgroup.name,
						dynamic = mgroup.dynamic,
						node_name_type = mgroup.node_name_type,
						node_name = mgroup.node_name,
						node_name_if_condition = mgroup.node_name_if_condition,
						node_name_match_case = mgroup.node_name_match_case,
						node_name_match_whole_word = mgroup.node_name_match_whole_word,
						toolset = mgroup.toolset,
						node_type = mgroup.node_type,
						location = mgroup.location,
						contact = mgroup.contact,
						tag = mgroup.tag,
						application = mgroup.application,
						role = mgroup.role,
						tier = mgroup.tier,
						monitor_level = mgroup.monitor_level,
						installed = mgroup.installed,
						hosting = mgroup.hosting,
						exclude_ignored = mgroup.exclude_ignored,
						critical_only = mgroup.critical_only,
					};

					list = GetNodesOfDynamicMGroup(context, mgroup2);
				}
				else if (!mgroup.UseSqlQuery())
				{
					list = mgroup.GetIncludeNodes() ?? new List<string>();
				}
				else
				{
					// A failing query does not abort the walk. It sets bBadSQL, keeps the
					// simplified exception text and contributes no members.
					try
					{
						list = context.Database.SqlQuery<string>(mgroup.sql_query).ToList();
					}
					catch (Exception ex)
					{
						list = new List<string>();

						bBadSQL = true;
						exception = ex.ExceptionSimpleToString();
					}
				}
				foreach (var item in list)
				{
					if (item.StartsWith("&MG_") || item.ToUpper().StartsWith("SUPERCONSOLE:"))
					{
						// A reference is expanded only if its exact text is not already a key in
						// usedGroups and level is below 10, so nesting is cut off at depth 10.
						if (!usedGroups.ContainsKey(item) && level < 10)
						{
							var listN = GetNodesOfMonitoringGroupHelper(context, item, level + 1, ref usedGroups, ref bDynamic, ref bBadSQL, ref exception);
							foreach (var nodeItem in listN)
							{
								if (!listX.Contains(nodeItem))
								{
									if (excludeNodes == null || !excludeNodes.Contains(nodeItem))
									{
										listX.Add(nodeItem);
									}
								}
							}
						}
					}
					else if (!listX.Contains(item))
					{
						if (excludeNodes == null || !excludeNodes.Contains(item))
						{
							listX.Add(item);
						}
					}
				}
			}
			catch(Exception ex)
			{
				exception = ex.ExceptionSimpleToString();
			}
			return listX;
		}

		/// <summary>
		/// Starts a fresh walk at level 0 with an empty usedGroups. bDynamic is gathered but not
		/// returned by this overload.
		/// </summary>
		public static List<string> GetNodesOfMonitoringGroup(this QuaroVia.QuaroViaContext context, string name, out bool bBadSQL, out string exception)
		{
            var usedGroups = new Dictionary<string, DateTime>();
			var bDynamic = false;
			bBadSQL = false;
			exception = string.Empty;
			var list = GetNodesOfMonitoringGroupHelper(context, name, 0, ref usedGroups, ref bDynamic, ref bBadSQL, ref exception);

			return list;
		}

		public static List<string> GetNodesOfMonitoringGroup(this QuaroVia.QuaroViaContext context, string name)
		{
			bool bBadSQL;
			string exception = string.Empty;
			return GetNodesOfMonitoringGroup(context, name, out bBadSQL, out exception);
		}

		/// <summary>
		/// The string overloads open their own context and dispose of it once the list is built.
		/// </summary>
		public static List<string> GetNodesOfMonitoringGroup(this string name, out bool bBadSQL, out string exception)
		{
			using (var context = PelvatraAtlas_COPIA.GetDbContext())
			{
				return GetNodesOfMonitoringGroup(context, name, out bBadSQL, out exception);
			}
		}

		public static List<string> GetNodesOfMonitoringGroup(this string name)
		{
			using (var context = PelvatraAtlas_COPIA.GetDbContext())
			{
				bool bBadSQL;
				string exception = string.Empty;
				return GetNodesOfMonitoringGroup(context, name, out bBadSQL, out exception);
			}
		}

		/// <summary>
		/// Tries the name, then name_1, name_2 and so on, comparing without regard to case.
		/// Example: with 'X' and 'x_1' taken, the result is 'X_2'. The result is not added to
		/// credNames here.
		/// </summary>
		public static string GetUniqueCredName(this string credName, List<string> credNames)
		{
			int i = 0;
			for (; ; )
			{
				string credNameX;
				if (i == 0)
					credNameX = credName;
				else
					credNameX = credName + "_" + i.ToString();

				if (credNames.Any(m => string.Compare(m, credNameX, true) == 0))
				{
					++i;
				}
				else
				{
					return credNameX;
				}
			}
		}

		/// <summary>
		/// Finds or creates the SNMP credential matching a scanned item and returns its name, or an
		/// empty string when the item carries no SNMP credential. New rows are added to context,
		/// snmps and credNames so that later calls in the same batch reuse them. This method does
		/// not call SaveChanges.
		/// </summary>
		public static string GetSnmpCredName(this OmegaCMDBXNetworkScanFoundItem found, List<OmegaCredentialSnmpTable> snmps, List<string> credNames, QuaroViaContext context, DbAuditUser auditUser)
		{
			var credName = string.Empty;

			if (found.SnmpCredential != null)
			{
				if (found.SnmpCredential.snmpver == 3)
				{
					OmegaCredentialSnmpTable snmpFound = null;
					foreach (var snmpItem in snmps.Where(m => m.version == found.SnmpCredential.snmpver).ToList())
					{
						// Version 3 credentials match on the user and on both stored passwords.
						// Each password is passed with the user name through
						// EncryptOrDecryptPassword with false before being compared with the
						// scanned value.
						if (found.SnmpCredential.authenticate_password == Utilities.EncryptOrDecryptPassword(snmpItem.SnmpUser, snmpItem.SnmpAuthPassword, false)
							&& found.SnmpCredential.encrypt_password == Utilities.EncryptOrDecryptPassword(snmpItem.SnmpUser, snmpItem.SnmpEncryptPassword, false)
							&& found.SnmpCredential.user == snmpItem.SnmpUser)
						{
							snmpFound = snmpItem;
							break;
						}
					}
					if (snmpFound == null)
					{
						// The name is built from the upper-cased user, so user 'ops' gives
						// &CRED_SNMP_V3_OPS, and a suffix is added if that name is already taken.
						credName = "&CRED_SNMP_V3_" + found.SnmpCredential.user.ToUpper();
						credName = credName.GetUniqueCredName(credNames);
						credNames.Add(credName);
						snmpFound = new OmegaCredentialSnmpTable
						{
							uuid = Guid.NewGuid(),
							name = credName,
							version = found.SnmpCredential.snmpver,
							SnmpUser = found.SnmpCredential.user,
							AuthenticationProtocol = found.SnmpCredential.authenticate_protocol,
							SnmpAuthPassword = Utilities.EncryptOrDecryptPassword(found.SnmpCredential.user, found.SnmpCredential.authenticate_password),
							EncryptionAlgorithm = found.SnmpCredential.encrypt_algorithm,
							SnmpEncryptPassword = Utilities.EncryptOrDecryptPassword(found.SnmpCredential.user, found.SnmpCredential.encrypt_password),
						};

						// The checksum is computed after the header is initialised and every field
						// is set, so it covers the final row.
						snmpFound.record_header.Initialize(true, auditUser, bNoUpdateMTime: false);
						snmpFound.record_header.md5_checksum = snmpFound.calculateCheckSum();
						context.omegacredentials.Add(snmpFound);
						snmps.Add(snmpFound);
					}
					else
						credName = snmpFound.name;
				}
				else
				{
					// Versions 1 and 2c match on version and community string only.
					var snmpFound = snmps.Where(m => m.version == found.SnmpCredential.snmpver && m.Community == found.SnmpCredential.community).FirstOrDefault();
					if (snmpFound == null)
					{
						// Version 2 is labelled V2C and every other non-3 version V1. For example,
						// community 'public' at version 2 gives &CRED_SNMP_V2C_PUBLIC.
						credName = "&CRED_SNMP_" + (found.SnmpCredential.snmpver == 2 ? "V2C" : "V1") + "_" + found.SnmpCredential.community.ToUpper();
						credName = credName.GetUniqueCredName(credNames);
						credNames.Add(credName);
						snmpFound = new OmegaCredentialSnmpTable
						{
							uuid = Guid.NewGuid(),
							name = credName,
							version = found.SnmpCredential.snmpver,
							Community = found.SnmpCredential.community,
						};

						snmpFound.record_header.Initialize(true, auditUser, bNoUpdateMTime: false);
						snmpFound.record_header.md5_checksum = snmpFound.calculateCheckSum();
						context.omegacredentials.Add(snmpFound);
						snmps.Add(snmpFound);
					}
					else
						credName = snmpFound.name;
				}
			}
			return credName;
		}
	}
}
