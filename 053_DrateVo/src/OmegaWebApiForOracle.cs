/*
 * Turns stored Oracle query rule definitions into rule objects, and resolves a rule's folder and
 * name from an embedded product XML. FillOracleQueryRuleInfo reads two columns from a record
 * cache. It splits the first column on tabs and maps each field, by its position, onto the output
 * rule, using a default for that field when it is missing or does not parse. GetATFolderName looks
 * up a rule UUID in a caller-supplied dictionary first, and otherwise scans the rule nodes of the
 * embedded XML.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;

using Newtonsoft.Json;
using System.Xml;
using System.IO;

using DrareVel;
using TellaVo;

using log4net;

using RalriTor;
using WellaFen.Models;
using BrireVia;
using JalreTec;

namespace DrateVo
{
	public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
	{
		/// <summary>
		/// Returns true only when every step completes, and false when RULE_DEF_1 is null or empty
		/// or when an exception reaches the outer catch. Fields are read by position, so indexing
		/// past the end of a short line throws inside that field's own catch and gives the default.
		/// Field 10 must be set before field 11, because PerfColumn is parsed only when save_to_apu
		/// is true.
		/// </summary>
		public static bool FillOracleQueryRuleInfo(RSCache IN_RS, ref OmegaSDKRuleOracleQueryTable OUT_objRule)
		{
			bool retVal = false;
			try
			{
				string sRule1 = IN_RS.GetStringValue("RULE_DEF_1");

				if (string.IsNullOrEmpty(sRule1))
					return retVal;

				// For "x\t1\t0\tSELECT 1 FROM DUAL\t60", ExecuteOption becomes 1, the statement
				// and a 60-second timeout are set, and the later fields fall back to defaults such
				// as "Check All Rows".
				var ruleChunks = sRule1.Split('\t').ToList();

				// Both execute flags write ExecuteOption. Field 2 equal to 1 overrides field 1 and
				// gives 2, and an unparsable or missing field 2 sets 1. When both fields parse to
				// values other than 1, the property keeps the value it had on entry.
				if (ruleChunks == null || ruleChunks.Count <= 0)
					return retVal;

				// field[0] is not used

				// field[1] - ExecuteStatementReader
				try { if (int.Parse(ruleChunks[1]) == 1) { OUT_objRule.ExecuteOption = 1; } }
				catch { OUT_objRule.ExecuteOption = 1; }

				// field[2] - ExecuteStatementNonQuery
				try { if (int.Parse(ruleChunks[2]) == 1) { OUT_objRule.ExecuteOption = 2; } }
				catch { OUT_objRule.ExecuteOption = 1; }

				// field[3] - text of the SQL Script to execute
				try { OUT_objRule.StatementToExecute = ruleChunks[3]; } catch { OUT_objRule.StatementToExecute = string.Empty; }

				// field[4] - SQL Command Timeout
				try { OUT_objRule.SQLTimeout = int.Parse(ruleChunks[4]); } catch { OUT_objRule.SQLTimeout = 30; }

				// field[5] - Check Option
				try { OUT_objRule.CheckOption = ruleChunks[5]; } catch { OUT_objRule.CheckOption = "Check All Rows"; }

				// field[6] - Column number for Comparison
				try { OUT_objRule.ComparisonColumn = int.Parse(ruleChunks[6]); } catch { OUT_objRule.ComparisonColumn = 0; }

				// field[7] - not used

				// field[9] - break rule when any error occured
				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(ruleChunks[9]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }

				// field[8] - include query result in collector
				try { OUT_objRule.IncludeCompleteQueryResult = int.Parse(ruleChunks[8]) == 1; } catch { OUT_objRule.IncludeCompleteQueryResult = false; }

				// field[10] - Save result data to the apusage repository
				try { OUT_objRule.save_to_apu = int.Parse(ruleChunks[10]) == 1; } catch { OUT_objRule.save_to_apu = false; }

				// field[11] - performance column, only when saving to the apusage repository
				try { OUT_objRule.PerfColumn = OUT_objRule.save_to_apu ? int.Parse(ruleChunks[11]) : (int?)null; } catch { OUT_objRule.PerfColumn = null; }

				// field[12] - performance object
				try { OUT_objRule.Object = ruleChunks[12]; } catch { OUT_objRule.Object = string.Empty; }

				// field[13] - performance counter
				try { OUT_objRule.Counter = ruleChunks[13]; } catch { OUT_objRule.Counter = string.Empty; }

				// field[14] - performance instance
				try { OUT_objRule.Instance = ruleChunks[14]; } catch { OUT_objRule.Instance = string.Empty; }

				// field[15] - Save first row only
				try { OUT_objRule.SaveFirstRow = int.Parse(ruleChunks[15]) == 1; } catch { OUT_objRule.SaveFirstRow = false; }

				// field[16] - Show query in result
				try { OUT_objRule.ShowQueryInResult = int.Parse(ruleChunks[16]) == 1; } catch { OUT_objRule.ShowQueryInResult = false; }

				// field[17] - Show result in tabular format
				try { OUT_objRule.ShowResultInTabularFormat = int.Parse(ruleChunks[17]) == 1; } catch { OUT_objRule.ShowResultInTabularFormat = false; }

				// The rule condition is copied as is, with null or empty stored as an empty
				// string.
				string sRule2 = IN_RS.GetStringValue("RULE_DEF_2");
				try
				{
					if (string.IsNullOrEmpty(sRule2))
						OUT_objRule.RuleCondition = string.Empty;
					else
						OUT_objRule.RuleCondition = sRule2;
				}
				catch { OUT_objRule.RuleCondition = string.Empty; }

				retVal = true;
			}
			catch (Exception ex)
			{
				// On failure the method returns false, and OUT_objRule may already hold some
				// parsed fields.
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
			}

			return retVal;
		}

		public bool ImportWindowsEventRules(string xmlPath, bool bOverwrite, bool bSimulate, List<string> names)
		{
			return true;
		}

		/// <summary>
		/// A cache hit skips reading the resource. On a miss, the method returns null when no RULE
		/// node's uuid matches.
		/// </summary>
		public static string GetATFolderName(Guid uuid_AT, ref Dictionary<Guid, string> dictCache)
		{
			if (dictCache.ContainsKey(uuid_AT))
			{
				return dictCache[uuid_AT];
			}

			using (StreamReader r = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("DrateVo.JSON.PRODUCT.PELVATRA_FOR_ORACLE.XML")))
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.Load(r);

				XmlNodeList xmlRules = xmlDoc.DocumentElement.SelectNodes("/PRODUCT/RULES/RULE");
				foreach (XmlNode item in xmlRules)
				{
					Guid uuid;
					// Nodes whose uuid attribute does not parse as a GUID are skipped.
					if (Guid.TryParse(item.Attributes["uuid"].Value, out uuid))
					{
						if (uuid == uuid_AT)
						{
							string sFolder = item.Attributes["path"]?.Value;
							string sName = item.Attributes["name"].Value;

							// no folder assigned
							if (string.IsNullOrEmpty(sFolder))
								return sName;
							// With path "A" and name "B" the result is "A\B".
							return sFolder + "\\" + sName;
						}
					}
				}
			}

			return null;
		}
	}
}
