/*
 * Routes rule saves to type-specific methods, moves and renames rule folders, seeds sample rules
 * from JSON, and hands import and export of the rule table to OmegaXferDataJson. Bulk folder and
 * tag renames run as direct SQL against VALNEVO_OMEGA_SNMP_RULE. Single-rule changes go through
 * the entity context and refresh the record header and checksum before saving. The transfer
 * methods share one pattern: a dictionary keyed by the upper-cased meta key is filled only when
 * rowCount is positive, passed to the transfer call, and then read back to report to _host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TellaVo;
using PeltaZo;
using DrareVel;
using GarraTo;
using SynoRa;
using PelriMex;
using RalriTor;
using System.Xml;
using System.Reflection;

namespace VelroVex
{
	public partial class OmegaWebApi : DrareVel.MyMarshalByRefObject, OmegaWebApiInterface
	{
		#region --- Supporting database-specific serialization overrides ---
		public Guid Save(OmegaRuleBase rule, bool insert, OmegaDbAuditUser auditUser)
		{
			// Dispatch is by runtime type, tested in order, and the first match wins, so if one
			// listed type derived from another, the earlier test would take it. A null rule or an
			// unlisted type falls through to MyUserException.
			if (rule is OmegaBaselineRulePS) { return SavePSRule(rule as OmegaBaselineRulePS, insert, auditUser); }

			if (rule is OmegaSDKRuleDeviceMagicPort) { return SaveDeviceMagicPortRule(rule as OmegaSDKRuleDeviceMagicPort, insert, auditUser); }

			if (rule is OmegaSDKRuleCISCORemoteAccessVPNActivity) { return SaveCISCORemoteAccessVPNActivityRule(rule as OmegaSDKRuleCISCORemoteAccessVPNActivity, insert, auditUser); }
			if (rule is OmegaSDKRuleCISCORemoteAccessVPNGlobalStatistics) { return SaveCISCORemoteAccessVPNGlobalStatisticsRule(rule as OmegaSDKRuleCISCORemoteAccessVPNGlobalStatistics, insert, auditUser); }
			if (rule is OmegaSDKRuleCISCORemoteAccessVPNLogonFailure) { return SaveCISCORemoteAccessVPNLogonFailureRule(rule as OmegaSDKRuleCISCORemoteAccessVPNLogonFailure, insert, auditUser); }

			if (rule is OmegaSDKRuleCISCOVPNTunnelGlobalStatistics) { return SaveCISCOVPNTunnelGlobalStatisticsRule(rule as OmegaSDKRuleCISCOVPNTunnelGlobalStatistics, insert, auditUser); }
			if (rule is OmegaSDKRuleCISCOVPNTunnelPeerLost) { return SaveCISCOVPNTunnelPeerLostRule(rule as OmegaSDKRuleCISCOVPNTunnelPeerLost, insert, auditUser); }
			if (rule is OmegaSDKRuleCISCOVPNTunnelActivity) { return SaveCISCOVPNTunnelActivityRule(rule as OmegaSDKRuleCISCOVPNTunnelActivity, insert, auditUser); }

			if (rule is OmegaSDKRuleGenericVPN) { return SaveGenericVPNRule(rule as OmegaSDKRuleGenericVPN, insert, auditUser); }

			if (rule is OmegaSDKRuleSNMP) { return SaveSNMPRule(rule as OmegaSDKRuleSNMP, insert, auditUser); }
			if (rule is OmegaSDKRuleSNMPTrap) { return SaveSNMPTrapRule(rule as OmegaSDKRuleSNMPTrap, insert, auditUser); }

			if (rule is OmegaSDKRuleDeviceConfiguration) { return SaveDeviceConfigurationRule(rule as OmegaSDKRuleDeviceConfiguration, insert, auditUser); }

			if (rule is OmegaSDKRuleLINKConnectivity) { return SaveLINKConnectivityRule(rule as OmegaSDKRuleLINKConnectivity, insert, auditUser); }

			throw new MyUserException("Not implemented");
		}
		#endregion


		#region --- Supporting generic OmegaWebApiInterface overrides ---
		public Guid MoveGroup(string name, string group, OmegaDbAuditUser auditUser)
		{
			using (SynoRaContext dbContext = PelvatraOmegaforSNMP_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
			{
				OmegaSDKRuleTable rule = dbContext.GetRuleByName(name);
				if (rule == null)
					throw new MyUserException("Could not find Rule definition ({0})", name);

				// A group that IsEmptyFolderPath accepts is stored as null, and a null group is
				// also stored as null through the else branch.
				if ((group != null) && (group.IsEmptyFolderPath()))
					rule.folderPath = null;
				else
					rule.folderPath = group;

				rule.record_header.Initialize(false, GetDbAuditUser(auditUser));
				rule.record_header.md5_checksum = rule.calculateCheckSum();
				dbContext.SaveChanges();

				return rule.uuid;
			}
		}

		public void RenameGroup(string old_group, string new_group, string prefix, OmegaDbAuditUser auditUser)
		{
			using (SynoRaContext dbContext = PelvatraOmegaforSNMP_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
			{
				string sql;

				// Parameters are @p0 new_group, @p1 old_group, @p2 old_group plus a backslash and
				// %, and @p3 prefix plus %. The first branch moves rows with no folder, an empty
				// folder or '_Default' into new_group. The second clears the folder of old_group
				// and its subfolders. The third swaps the leading part: with old "A\B" and new
				// "X", STUFF replaces the first 3 characters, so "A\B\C" becomes "X\C", while
				// "A\BC" is left alone because it matches neither condition.
				if ((old_group == null) || old_group.IsEmptyFolderPath())
					sql = string.Format("UPDATE {0} SET FOLDER_PATH=@p0 WHERE (FOLDER_PATH IS NULL OR FOLDER_PATH = '' OR FOLDER_PATH = '_Default') AND NAME LIKE @p3", "VALNEVO_OMEGA_SNMP_RULE");
				else if (string.IsNullOrEmpty(new_group))
					sql = string.Format("UPDATE {0} SET FOLDER_PATH = null WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) AND NAME LIKE @p3", "VALNEVO_OMEGA_SNMP_RULE");
				else
					sql = string.Format("UPDATE {0} SET FOLDER_PATH=STUFF(FOLDER_PATH, 1, LEN(@p1), @p0) WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) AND NAME LIKE @p3", "VALNEVO_OMEGA_SNMP_RULE");

				// The statement runs immediately with no SaveChanges. A null prefix gives the
				// pattern "%", which matches every name.
				dbContext.Database.ExecuteSqlCommand(sql, new_group, old_group, old_group + "\\%", prefix + "%");
			}
		}

		/// <summary>
		/// A file in a section folder beside the executing assembly takes precedence over the
		/// embedded resource named section + "WebAPI.JSON." + json.
		/// </summary>
		static StreamReader GetJsonStreamReader(string section, string json)
		{
			Assembly a = System.Reflection.Assembly.GetExecutingAssembly();

			string path = Path.GetDirectoryName(a.Location) + string.Format(@"\{0}\{1}", section, json);
			if (File.Exists(path))
				return new StreamReader(path);
			else
				return new StreamReader(a.GetManifestResourceStream(string.Format("{0}WebAPI.JSON.{1}", section, json)));
		}

		/// <summary>
		/// Any exception at any stage, including a failure inside the refresh transaction, ends in
		/// the outer catch and is logged only as a read failure.
		/// </summary>
		void SeedOneTable<T>(string name, bool bRefresh) where T : OmegaSDKRuleTable
		{
			try
			{
				List<T> entries;
				using (StreamReader sr = GetJsonStreamReader("PelvatraOmegaforSNMP", name.ToLower() + ".json"))
					entries = Newtonsoft.Json.JsonConvert.DeserializeObject<List<T>>(sr.ReadToEnd());
				// Header and checksum are prepared once, before either branch touches the
				// database.
				entries.ForEach(m => { m.record_header.Initialize(true, null); m.record_header.md5_checksum = m.calculateCheckSum(); });
				
				if (bRefresh)
				{
					// With bRefresh, all existing rows of type T are removed and the sample list
					// is inserted inside one transaction. If anything fails before Commit,
					// disposing the transaction rolls it back and the old rows stay.
					using (SynoRaContext dbContext = PelvatraOmegaforSNMP_COPIA.GetDbContext(null))
					using (var transaction = dbContext.Database.BeginTransaction())
					{
						List<T> old_entries = dbContext.omegasdkrules.OfType<T>().ToList();
						dbContext.omegasdkrules.RemoveRange(old_entries);
						dbContext.SaveChanges();

						dbContext.omegasdkrules.AddRange(entries);
						dbContext.SaveChanges();
						transaction.Commit();

						if (_host != null)
							_host.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted sample {0} Rules (record count: {1})", name, entries.Count()));
					}
				}
				else
				{
					foreach (var entry in entries)
					{
						using (SynoRaContext dbContext = PelvatraOmegaforSNMP_COPIA.GetDbContext(null))
						{
							// A match on either uuid or name counts as the same rule, so a row
							// with the same uuid but a different name is still found.
							OmegaSDKRuleTable rule = dbContext.omegasdkrules.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
							if (rule == null)
							{
								dbContext.omegasdkrules.Add(entry);

								// A failed save is swallowed and leaves nCount at 0, which is what
								// sends the entry to the error log instead of the success log.
								int nCount = 0;
								try
								{
									nCount = dbContext.SaveChanges();
								}
								catch { }

								if (nCount > 0)
								{
									if (_host != null)
										_host.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Added sample Rule: {0}", entry.name));
								}
								else
								{
									if (_host != null)
										_host.DoLogWebApiMessage(OmegaErrLevel.ERROR, string.Format("Failed to add sample Rule: {0}", entry.name));
								}
							}
							else if (rule.bundled == false)
							{
								// An existing row not yet marked bundled is only flagged, and its
								// other columns keep their stored values.
								rule.bundled = true;
								dbContext.SaveChanges();

								if (_host != null)
									_host.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Flagged sample Rule: {0}", entry.name));

							}
							else
							{
								if (_host != null)
									_host.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("SKIPPED sample Rule: {0}", entry.name));
							}
						}
					}
				}
			}
			catch 
			{ 
				if(_host != null)
					_host.DoLogWebApiMessage(OmegaErrLevel.ERROR, string.Format("Failed to read sample Rules: {0}", name));
			}
		}

		public bool ImportControlInfo(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC, string folder, bool bForced,
												OmegaRestoreOption option, Guid taskUuid, bool bNoClear, bool bSimulate)
		{
			Dictionary<string, OmegaXferDataInfo> xferInfos = new Dictionary<string, OmegaXferDataInfo>();
			// With rowCount 0 or less the dictionary stays empty, so the transfer call gets no
			// entry for this key.
			if (rowCount > 0)
			{
				xferInfos[meta_key.ToUpper()] = new OmegaXferDataInfo()
				{
					SqlTableName = SqlTableName,
					rowCount = rowCount,
					lastModifyUTC = lastModifyUTC
				};
			}

			OmegaXferLogger logger = null;
			if (_host != null)
				logger = _host.DoXferLogger;

			bool bRC = OmegaXferDataJson.ImportOneSqlTable<OmegaRuleXferDataJson>(folder, bForced, option, logger,
				taskUuid, bNoClear, bSimulate, _host?.subtype, _host?.names_to_restore, xferInfos, meta_key);

			try
			{
				// The read-back reports whatever the dictionary holds after the transfer. If the
				// key is still absent, the lookup throws and the empty catch discards it, so
				// nothing is reported.
				var info = xferInfos[meta_key.ToUpper()];
				_host?.DoSetXferDataInfo(info.SqlTableName, info.rowCount, info.lastModifyUTC);
			}
			catch { }
			return bRC;
		}

		public bool ExportControlInfo(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC, string workFolder, bool bForced, string subtype, string folderPath)
		{
			Dictionary<string, OmegaXferDataInfo> xferInfos = new Dictionary<string, OmegaXferDataInfo>();
			if (rowCount > 0)
			{
				xferInfos[meta_key.ToUpper()] = new OmegaXferDataInfo()
				{
					SqlTableName = SqlTableName,
					rowCount = rowCount,
					lastModifyUTC = lastModifyUTC
				};
			}

			bool bRC = OmegaXferDataJson.ExportOneSqlTable<OmegaRuleXferDataJson>(workFolder, bForced, xferInfos, meta_key, subtype, folderPath);

			try
			{
				var info = xferInfos[meta_key.ToUpper()];
				// A null _host or a missing key throws here and is absorbed by the empty catch, so
				// the export result is returned either way.
				_host.DoSetXferDataInfo(info.SqlTableName, info.rowCount, info.lastModifyUTC);
			}
			catch { }
			return bRC;
		}

		public RalriTor.ImportSelection ReadImportZIP(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC, string workFolder, string subtype)
		{
			Dictionary<string, OmegaXferDataInfo> xferInfos = new Dictionary<string, OmegaXferDataInfo>();
			if (rowCount > 0)
			{
				xferInfos[meta_key.ToUpper()] = new OmegaXferDataInfo()
				{
					SqlTableName = SqlTableName,
					rowCount = rowCount,
					lastModifyUTC = lastModifyUTC
				};
			}

			// The key is upper-cased to match how the dictionary entry was stored.
			return OmegaXferDataJson.ReadImportZIP<OmegaRuleXferDataJson>(workFolder, subtype, xferInfos, meta_key.ToUpper());
		}

		public void UpdateTag(string old_name, string new_name)
		{
			using (SynoRaContext dbContext = PelvatraOmegaforSNMP_COPIA.GetDbContext(null))
			{
				string sql;

				// The same rename runs separately on tag_1, tag_2 and tag_3, so a tag value
				// changes in whichever column holds it. A null or empty new_name clears the
				// matching columns to null.
				if (string.IsNullOrEmpty(new_name))
				{
					sql = string.Format(
						"update {0} set tag_1 = null where tag_1 = @p0", "VALNEVO_OMEGA_SNMP_RULE");
					dbContext.Database.ExecuteSqlCommand(sql, new object[] { old_name });
				}
				else
				{
					sql = string.Format(
						"update {0} set tag_1 = @p0 where tag_1 = @p1", "VALNEVO_OMEGA_SNMP_RULE");
					dbContext.Database.ExecuteSqlCommand(sql, new_name, old_name);
				}

				if (string.IsNullOrEmpty(new_name))
				{
					sql = string.Format(
						"update {0} set tag_2 = null where tag_2 = @p0", "VALNEVO_OMEGA_SNMP_RULE");
					dbContext.Database.ExecuteSqlCommand(sql, new object[] { old_name });
				}
				else
				{
					sql = string.Format(
						"update {0} set tag_2 = @p0 where tag_2 = @p1", "VALNEVO_OMEGA_SNMP_RULE");
					dbContext.Database.ExecuteSqlCommand(sql, new_name, old_name);
				}

				if (string.IsNullOrEmpty(new_name))
				{
					sql = string.Format(
						"update {0} set tag_3 = null where tag_3 = @p0", "VALNEVO_OMEGA_SNMP_RULE");
					dbContext.Database.ExecuteSqlCommand(sql, new object[] { old_name });
				}
				else
				{
					sql = string.Format(
						"update {0} set tag_3 = @p0 where tag_3 = @p1", "VALNEVO_OMEGA_SNMP_RULE");
					dbContext.Database.ExecuteSqlCommand(sql, new_name, old_name);
				}
			}
		}
		#endregion

		#region --- From Windows Event API ---
		public bool ImportWindowsEventRules(string xmlPath, bool bOverwrite, bool bSimulate, List<string> names)
		{
			return true;
		}
		#endregion


		#region --- From Product API ---
		public static string GetATFolderName(Guid uuid_AT, ref Dictionary<Guid, string> dictCache)
		{
			// Only a cache hit returns without reading the resource; on a miss the embedded XML is
			// loaded and scanned.
			if (dictCache.ContainsKey(uuid_AT))
				return dictCache[uuid_AT];

			using (StreamReader sr = new StreamReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("VelroVex.JSON.PRODUCT.PELVATRA_FOR_SNMP.XML")))
			{
				XmlDocument doc = new XmlDocument();
				// With no resolver, loading does not fetch external entities or DTDs.
				doc.XmlResolver = null;
				doc.Load(sr);

				foreach (XmlNode node in doc.DocumentElement.SelectNodes("/PRODUCT/RULES/RULE"))
				{
					Guid temp;
					// Nodes whose uuid does not parse as a Guid are skipped, and the first node
					// with a matching uuid decides the result.
					if (!Guid.TryParse(node.Attributes["uuid"].Value, out temp)) continue;
					if (temp != uuid_AT) continue;

					// Path is optional: a rule with path "Net" and name "Ping" yields "Net\Ping",
					// and one without a path yields "Ping".
					string path = node.Attributes["path"]?.Value;
					string name = node.Attributes["name"].Value;
					if (string.IsNullOrEmpty(path))
						return name;
					else
						return path + @"\" + name;
				}
			}

			// Null means no rule in the resource carries this uuid.
			return null;
		}
		#endregion
	}
}
