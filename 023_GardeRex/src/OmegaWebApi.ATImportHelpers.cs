/*
 * Reads AT rule definitions: token lines parsed with ATStringTokens, and tab-separated RULE_DEF
 * fields from an RSCache row. From them it derives what the compliance rule columns need: event-ID
 * filter strings, time-of-day ranges, repository names, Windows log lists, text option flags and
 * view choices. IsComplianceRule uses GetATEventIds to decide whether a row is a compliance rule.
 * The other helpers each handle one field or one kind of line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;
using DrareVel;
using TellaVo;

namespace GardeRex
{
	public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
	{
		/// <summary>
		/// Builds a comma-separated ID filter from "Event With ID &lt;cmp&gt; &lt;value&gt; [AND
		/// &lt;cmp&gt; &lt;value&gt;]" lines. Entries can be "n", "-n" (exclude n), "a-" (a and
		/// up), "0-b" or "a-b". If no line yields an entry, the result is "1-99999".
		/// </summary>
		private static string GetATEventIds(string[] lines, Dictionary<string, string[]> dictEid, bool bExpandEid)
		{
			List<string> strsEid = new List<string>();

			foreach (string line in lines)
			{
				ATStringTokens atstr = new ATStringTokens(line);
				// The three leading words must come in this order; lines that do not start this
				// way are ignored.
				if (!atstr.IsNextToken("Event", false)) continue;
				if (!atstr.IsNextToken("With", false)) continue;
				if (!atstr.IsNextToken("ID", false)) continue;

				ATTokenCompare mp;
				int nEid;
				string[] strsExpandEid = null;
				string strEid;

				if (!atstr.GetNextToken(out mp)) continue;
				if (mp == ATTokenCompare.NONE) continue;
				if (!atstr.GetNextToken(out strEid)) continue;

				// A value that is not a number must be a key of dictEid; unknown names skip the
				// line.
				if (!int.TryParse(strEid, out nEid))
				{
					if (!dictEid.ContainsKey(strEid)) continue;

					strsExpandEid = dictEid[strEid];
				}

				ATTokenCompare mp2;

				// This branch handles a single comparison. When a second token follows, this
				// switch is skipped and only the AND form below can add an entry.
				if (!atstr.GetNextToken(out mp2))
				{
					switch (mp)
					{
						case ATTokenCompare.TOK_EQ:
							if (strsExpandEid != null)
							{
								// bExpandEid chooses between the names' listed IDs and the name
								// itself.
								if (bExpandEid)
								{
									strsEid.AddRange(strsExpandEid);
								}
								else
								{
									strsEid.Add(strEid);
								}
							}
							else
							{
								strsEid.Add(nEid.ToString());
							}

							break;
						case ATTokenCompare.TOK_NE:
							if (strsExpandEid != null)
							{
								if (bExpandEid)
								{
									// Every expanded ID is excluded. Example: a name that maps to
									// {"4624","4625"} gives "-4624" and "-4625".
									strsEid.AddRange(strsExpandEid.Select<string, string>(m => { return "-" + m; }));
								}
								else
								{
									strsEid.Add("-" + strEid);
								}
							}
							else
							{
								strsEid.Add("-" + nEid.ToString());
							}

							break;
						case ATTokenCompare.TOK_GT:
							// Range comparisons against a named set add nothing.
							if (strsExpandEid != null) break;

							// "> 4624" becomes "4625-", the first ID past the bound.
							strsEid.Add((nEid + 1).ToString() + "-");
							break;
						case ATTokenCompare.TOK_GE:
							if (strsExpandEid != null) break;

							strsEid.Add(nEid.ToString() + "-");
							break;
						case ATTokenCompare.TOK_LT:
							if (strsExpandEid != null) break;

							// "< 10" becomes "0-9".
							strsEid.Add("0-" + (nEid - 1).ToString());

							break;
						case ATTokenCompare.TOK_LE:
							// "<= 10" becomes "0-10".
							if (strsExpandEid == null) strsEid.Add("0-" + nEid.ToString());
							break;
						default:
							// Any other comparison skips the rest of the line.
							continue;
					}
				}

				ATTokenCompare mp3;
				int nEid2;

				// The two-part form applies only to numeric values joined by AND. If the first
				// comparison is = or <>, no inner case matches and nothing is added.
				if ((strsExpandEid == null) && (mp2 == ATTokenCompare.TOK_AND) && atstr.GetNextToken(out mp3) &&
						(mp3 != ATTokenCompare.NONE) && atstr.GetNextToken(out strEid) && int.TryParse(strEid, out nEid2))
				{
					switch (mp)
					{
						case ATTokenCompare.TOK_GT:
							switch (mp3)
							{
								case ATTokenCompare.TOK_EQ:
									// With = or <> as the second comparison, only the second value
									// is used.
									strsEid.Add(nEid2.ToString());
									break;
								case ATTokenCompare.TOK_NE:
									strsEid.Add("-" + nEid2.ToString());
									break;
								case ATTokenCompare.TOK_GT:
									{
										// Both bounds are made inclusive and the larger one wins:
										// "> 10 AND > 20" gives "21-".
										nEid++;
										nEid2++;

										int minEid1 = (nEid > nEid2 ? nEid : nEid2);

										strsEid.Add(minEid1.ToString() + "-");
									}
									break;
								case ATTokenCompare.TOK_GE:
									{
										nEid++;

										int minEid2 = (nEid > nEid2 ? nEid : nEid2);

										strsEid.Add(minEid2.ToString() + "-");
									}
									break;
								case ATTokenCompare.TOK_LT:
									// "> 100 AND < 200" gives "101-199".
									strsEid.Add(string.Format("{0}-{1}", nEid + 1, nEid2 - 1));
									break;
								case ATTokenCompare.TOK_LE:
									{
										nEid++;

										strsEid.Add(string.Format("{0}-{1}", nEid, nEid2));
									}
									break;
							}
							break;
						case ATTokenCompare.TOK_GE:
							switch (mp3)
							{
								case ATTokenCompare.TOK_EQ:
									strsEid.Add(nEid2.ToString());
									break;
								case ATTokenCompare.TOK_NE:
									strsEid.Add("-" + nEid2.ToString());
									break;
								case ATTokenCompare.TOK_GT:
									{
										// ">= 10 AND > 20" gives "21-", the larger inclusive
										// start.
										nEid2++;

										int minEid1 = (nEid > nEid2 ? nEid : nEid2);

										strsEid.Add(minEid1.ToString() + "-");
									}
									break;
								case ATTokenCompare.TOK_GE:
									{
										int minEid2 = (nEid > nEid2 ? nEid : nEid2);

										strsEid.Add(minEid2.ToString() + "-");
									}
									break;
								case ATTokenCompare.TOK_LT:
									{
										// ">= 10 AND < 50" gives "10-49".
										nEid2--;

										strsEid.Add(string.Format("{0}-{1}", nEid, nEid2));
									}
									break;
								case ATTokenCompare.TOK_LE:
									strsEid.Add(string.Format("{0}-{1}", nEid, nEid2));

									break;
							}
							break;
						case ATTokenCompare.TOK_LT:
							switch (mp3)
							{
								case ATTokenCompare.TOK_EQ:
									strsEid.Add(nEid2.ToString());
									break;
								case ATTokenCompare.TOK_NE:
									strsEid.Add("-" + nEid2.ToString());
									break;
								case ATTokenCompare.TOK_GT:
									// The range is written with the second value first: "< 50 AND
									// > 10" gives "11-49".
									nEid--;
									nEid2++;

									strsEid.Add(string.Format("{0}-{1}", nEid2, nEid));

									break;
								case ATTokenCompare.TOK_GE:
									nEid--;

									strsEid.Add(string.Format("{0}-{1}", nEid2, nEid));

									break;
								case ATTokenCompare.TOK_LT:
									// Both upper bounds are made inclusive and the smaller one
									// wins: "< 50 AND < 40" gives "0-39".
									nEid--;
									nEid2--;

									int maxEid1 = (nEid < nEid2 ? nEid : nEid2);

									strsEid.Add(string.Format("0-{0}", maxEid1));

									break;
								case ATTokenCompare.TOK_LE:
									nEid--;

									int maxEid2 = (nEid < nEid2 ? nEid : nEid2);

									strsEid.Add(string.Format("0-{0}", maxEid2));

									break;
							}
							break;
						case ATTokenCompare.TOK_LE:
							switch (mp3)
							{
								case ATTokenCompare.TOK_EQ:
									strsEid.Add(nEid2.ToString());
									break;
								case ATTokenCompare.TOK_NE:
									strsEid.Add("-" + nEid2.ToString());
									break;
								case ATTokenCompare.TOK_GT:
									// "<= 50 AND > 10" gives "11-50".
									nEid2++;

									strsEid.Add(string.Format("{0}-{1}", nEid2, nEid));

									break;
								case ATTokenCompare.TOK_GE:
									strsEid.Add(string.Format("{0}-{1}", nEid2, nEid));

									break;
								case ATTokenCompare.TOK_LT:
									// "<= 50 AND < 40" gives "0-39".
									nEid2--;

									int maxEid = (nEid < nEid2 ? nEid : nEid2);

									strsEid.Add(string.Format("0-{0}", maxEid));

									break;
								case ATTokenCompare.TOK_LE:
									int maxEid2 = (nEid < nEid2 ? nEid : nEid2);

									strsEid.Add(string.Format("0-{0}", maxEid2));

									break;
							}
							break;
					}
				}
			}

			if (strsEid.Count <= 0) return "1-99999";

			// Duplicate entries from several lines collapse to one before joining.
			strsEid = strsEid.Distinct().ToList();

			return string.Join(",", strsEid);
		}

		/// <summary>
		/// Returns whether a row counts as a compliance rule. RULE_DEF_1 field 0 or 1 must be
		/// positive, and field 6 must be positive. Field 5 must not be positive, so by
		/// GetUsedWindowsEventLogs' mapping the rule reads Security and not Application. RULE_DEF_3
		/// field 0 must be positive. Any event-ID filter must only exclude IDs. An empty field
		/// skips its checks.
		/// </summary>
		private bool IsComplianceRule(RSCache rc, Dictionary<string, string[]> dictEid)
		{
			string rd1 = rc.dictCol2Val.GetStringValue("RULE_DEF_1");

			if (!string.IsNullOrEmpty(rd1))
			{
				// Fields are split on tabs and trimmed so that padded numbers still parse.
				string[] toksRd1 = Array.ConvertAll<string, string>(rd1.Split('\t'), new Converter<string, string>(delegate(string p) { return p.Trim(); })).ToArray();

				if (!(toksRd1.GetIntValue(0) > 0))
				{
					if (!(toksRd1.GetIntValue(1) > 0))
					{
						return false;
					}
				}

				if (!(toksRd1.GetIntValue(6) > 0))
				{
					return false;
				}

				if (toksRd1.GetIntValue(5) > 0)
				{
					return false;
				}
			}

			string rd3 = rc.dictCol2Val.GetStringValue("RULE_DEF_3");

			if (!string.IsNullOrEmpty(rd3))
			{
				string[] toksRd3 = Array.ConvertAll<string, string>(rd3.Split('\t'), new Converter<string, string>(delegate(string p) { return p.Trim(); })).ToArray();

				if (!(toksRd3.GetIntValue(0) > 0))
				{
					return false;
				}
			}

			string rd4 = rc.dictCol2Val.GetStringValue("RULE_DEF_4");

			if (string.IsNullOrEmpty(rd4)) return true;

			string strEids = GetATEventIds(rd4.ParseStringByNewLine(true, false), dictEid, true);

			// "1-99999" means no ID lines were found, which counts as no restriction.
			if (strEids == "1-99999") return true;

			IdFilter idf = new IdFilter(strEids);

			// True only when no condition is an inclusion. Example: "-4624,-4625" passes, while
			// "4624" or "4625-" fails.
			return !(idf.Ids.Any(delegate(IdCondition m) { return !m.bExclude; }));
		}

		/// <summary>
		/// Builds a repository name from an archive connection string and table prefix. Example:
		/// address "srv-1" and catalog "Audit" with table "_evt_" give "ARC_SRV_1_AUDIT_EVT". An
		/// empty table gives "ARC_SRV_1_AUDIT_DEFAULT_TABLE_PREFIX".
		/// </summary>
		private string GetRepositoryName(string ArcDBDSN, string ArcTable)
		{
			string strRepName;

			// Only when both inputs are empty is the fixed "{default}" name used.
			if (string.IsNullOrEmpty(ArcDBDSN) && string.IsNullOrEmpty(ArcTable))
			{
				strRepName = "{default}";
			}
			else
			{
				strRepName = "ARC_";

				if (string.IsNullOrEmpty(ArcDBDSN))
				{
					strRepName += "DEFAULT_DB_";
				}
				else
				{
					string strAddress;
					string strCatalog;

					Utilities.ParseConnectionString(ArcDBDSN, out strAddress, out strCatalog);

					// Each run of characters other than letters, digits and '_' becomes one '_',
					// and the result is upper-cased.
					strRepName += (Regex.Replace(strAddress + "_" + strCatalog, @"[^a-zA-Z0-9_]+", "_"). ToUpper() + "_");
				}

				if (string.IsNullOrEmpty(ArcTable))
				{
					strRepName += "DEFAULT_TABLE_PREFIX";
				}
				else
				{
					// Leading and trailing underscores are trimmed so that the joining '_' is not
					// doubled.
					strRepName += ArcTable.Trim('_').ToUpper();
				}
			}

			return strRepName;
		}

		/// <summary>
		/// Reads the first valid "Event Occurring &lt;cmp&gt; HH:mm [AND &lt;cmp&gt; HH:mm]" line
		/// into start and end times of day, and returns true. If no line qualifies, it returns
		/// false and both outputs stay null.
		/// </summary>
		private bool GetRuleTimeRange(string[] lines, out string startTime, out string endTime)
		{
			startTime = null;
			endTime = null;

			foreach (string line in lines)
			{
				ATStringTokens atstr = new ATStringTokens(line);
				if (!atstr.IsNextToken("Event", false)) continue;
				if (!atstr.IsNextToken("Occurring", false)) continue;

				ATTokenCompare mp;

				if (!atstr.GetNextToken(out mp)) continue;
				if (mp == ATTokenCompare.NONE) continue;

				ATTokenCompare mp1 = mp;
				string strTime;

				if (!atstr.GetNextToken(out strTime)) continue;

				DateTime dt;

				try
				{
					// Only two-digit 24-hour "HH:mm" parses; anything else, such as "8:00", skips
					// the line.
					dt = DateTime.ParseExact(strTime, "HH:mm", CultureInfo.InvariantCulture);
				}
				catch
				{
					continue;
				}

				if (!atstr.GetNextToken(out mp) || mp == ATTokenCompare.NONE)
				{
					// With one bound, BEFORE 08:00 gives 00:00:00–08:00:00, and any other
					// comparison at 18:00 gives 18:00:00–23:59:59.
					startTime = (mp1 == ATTokenCompare.BEFORE ? "00:00:00" : dt.ToString("HH:mm:ss"));
					endTime = (mp1 == ATTokenCompare.BEFORE ? dt.ToString("HH:mm:ss") : "23:59:59");
				}
				else
				{
					// A malformed second part drops the whole line, even though its first part was
					// valid.
					if (mp != ATTokenCompare.TOK_AND) continue;
					if (!atstr.GetNextToken(out mp)) continue;
					if (mp == ATTokenCompare.NONE) continue;

					ATTokenCompare mp2 = mp;

					if (!atstr.GetNextToken(out strTime)) continue;

					DateTime dt2;

					try
					{
						dt2 = DateTime.ParseExact(strTime, "HH:mm", CultureInfo.InvariantCulture);
					}
					catch
					{
						continue;
					}

					if (mp1 == ATTokenCompare.BEFORE)
					{
						if (mp2 == ATTokenCompare.BEFORE)
						{
							// Two BEFORE bounds keep the earlier time as the end.
							if (dt < dt2)
							{
								startTime = "00:00:00";
								endTime = dt.ToString("HH:mm:ss");
							}
							else
							{
								startTime = "00:00:00";
								endTime = dt2.ToString("HH:mm:ss");
							}
						}
						else
						{
							// BEFORE t1 with another comparison at t2 gives the range t2–t1; the
							// order of the clauses is not taken into account.
							startTime = dt2.ToString("HH:mm:ss");
							endTime = dt.ToString("HH:mm:ss");
						}
					}
					else
					{
						if (mp2 == ATTokenCompare.BEFORE)
						{
							startTime = dt.ToString("HH:mm:ss");
							endTime = dt2.ToString("HH:mm:ss");
						}
						else
						{
							// Two non-BEFORE bounds keep the later time as the start and run to
							// the end of the day.
							if (dt > dt2)
							{
								startTime = dt.ToString("HH:mm:ss");
								endTime = "23:59:59";
							}
							else
							{
								startTime = dt2.ToString("HH:mm:ss");
								endTime = "23:59:59";
							}
						}
					}
				}

				// The first line that parses decides the result; later lines are not read.
				return true;
			}

			return false;
		}

		/// <summary>
		/// Consumes every remaining token, setting a flag when its token is seen. Unknown tokens
		/// are ignored, and all three flags default to false.
		/// </summary>
		private void ParseOtherTextOptions(ATStringTokens tokens, out bool bMatchCase, out bool bMatchWholeWord, out bool bUseRegex)
		{
			bMatchCase = false;
			bMatchWholeWord = false;
			bUseRegex = false;

			ATTokenCompare tok;
			
			while (tokens.GetNextToken(out tok))
			{
				if (tok == ATTokenCompare.TOK_USE_REGEXP)
				{
					bUseRegex = true;
				}
				else if (tok == ATTokenCompare.TOK_CASE_SENSITIVE)
				{
					bMatchCase = true;
				}
				else if (tok == ATTokenCompare.TOK_MATCH_WHOLE_WORD)
				{
					bMatchWholeWord = true;
				}
			}
		}

		/// <summary>
		/// Returns 0 when RULE_DEF_3 field 0 is not positive or the field is empty. It returns 1
		/// when fields 0 and 3 are both positive, and 2 when only field 0 is.
		/// </summary>
		private int TestWindowsEventLogRuleType(RSCache rc)
		{
			bool bReportSuccess = false;
			bool bReportFail = false;

			string strRd3 = rc.dictCol2Val.GetStringValue("RULE_DEF_3");

			if (!string.IsNullOrEmpty(strRd3))
			{
				string[] toksRd3 = Array.ConvertAll<string, string>(strRd3.Split('\t'), new Converter<string, string>(delegate(string p) { return p.Trim(); })).ToArray();

				bReportSuccess = (toksRd3.GetIntValue(0) > 0);
				bReportFail = (toksRd3.GetIntValue(3) > 0);
			}

			if (!bReportSuccess) return 0;
			if (bReportFail) return 1;

			return 2;
		}

		/// <summary>
		/// Returns true when the lines need the advanced view. That is the case when any line is a
		/// bare "OR" (any case), or when one "Event ... From Event Fields:" line names more than
		/// one location. It is also the case when a location repeats one named on an earlier line.
		/// </summary>
		private bool UseWindowsEventLogAdvancedView(string[] lines)
		{
			if (lines.Any(delegate(string m) { return string.Compare(m, "OR", true) == 0; })) return true;

			List<string> strsExistingLocations = new List<string>();

			foreach (string line in lines)
			{
				ATStringTokens atstr = new ATStringTokens(line);
				if (!atstr.IsNextToken("Event", false)) continue;
				// Lines with "With" next, such as the ID lines, are skipped.
				if (atstr.IsNextToken("With", true)) continue;

				ATTokenCompare mp;

				if (!atstr.GetNextToken(out mp)) continue;
				if (mp == ATTokenCompare.NONE) continue;

				string strValue;

				// EMPTY and NOT_EMPTY take no "String <value>" operand.
				if (mp == ATTokenCompare.EMPTY || mp == ATTokenCompare.NOT_EMPTY)
				{
					strValue = string.Empty;
				}
				else
				{
					if (!atstr.IsNextToken("String", false)) continue;
					if (!atstr.GetNextToken(out strValue)) continue;
				}

				if (!atstr.IsNextToken("From", false)) continue;
				if (!atstr.IsNextToken("Event", false)) continue;
				if (!atstr.IsNextToken("Fields:", false)) continue;
				// The token right after "Fields:" is read and not used as a location.
				if (!atstr.GetNextToken(out strValue)) continue;

				List<string> strsLocations = new List<string>();

				while (true)
				{
					// The position is saved so that a token which is not a location can be put
					// back.
					int nIndexForRewind = atstr.index;

					if (!atstr.GetNextToken(out strValue)) break;

					// Locations are Source, Category, Text or User in any case, or a token of the
					// form UserData(...).
					if ((string.Compare(strValue, "Source", true) != 0) && (string.Compare(strValue, "Category", true) != 0) &&
						(string.Compare(strValue, "Text", true) != 0) && (string.Compare(strValue, "User", true) != 0) &&
						(!strValue.StartsWith("UserData(") || !strValue.EndsWith(")")))
					{
						atstr.index = nIndexForRewind;
						break;
					}

					strsLocations.Add(strValue);
				}

				// Two locations on one line, for example "Source Text", already need the advanced
				// view.
				if (strsLocations.Count > 1) return true;
				if (strsExistingLocations.Any(delegate(string m) { return strsLocations.Contains(m); })) return true;

				strsExistingLocations.AddRange(strsLocations);
				// Locations from all lines so far are kept without duplicates for the repeat test.
				strsExistingLocations = strsExistingLocations.Distinct().ToList();
			}

			return false;
		}

		/// <summary>
		/// Lists the logs that RULE_DEF_1 enables. Fields 5 to 10 map to the six named logs, and
		/// field 15 adds comma-separated extra names. An empty RULE_DEF_1 gives an empty list.
		/// </summary>
		private List<string> GetUsedWindowsEventLogs(RSCache rc)
		{
			List<string> strsLogs = new List<string>();

			string rd1 = rc.dictCol2Val.GetStringValue("RULE_DEF_1");

			if (!string.IsNullOrEmpty(rd1))
			{
				string[] toksRd1 = Array.ConvertAll<string, string>(rd1.Split('\t'), new Converter<string, string>(delegate(string p) { return p.Trim(); })).ToArray();

				string strMachines;

				if (toksRd1.GetIntValue(5) > 0)
				{
					strsLogs.Add("Application");
				}

				if (toksRd1.GetIntValue(6) > 0)
				{
					strsLogs.Add("Security");
				}

				if (toksRd1.GetIntValue(7) > 0)
				{
					strsLogs.Add("System");
				}

				if (toksRd1.GetIntValue(8) > 0)
				{
					strsLogs.Add("File Replication Service");
				}

				if (toksRd1.GetIntValue(9) > 0)
				{
					strsLogs.Add("Directory Service");
				}

				if (toksRd1.GetIntValue(10) > 0)
				{
					strsLogs.Add("DNS Server");
				}

				strMachines = toksRd1.GetStringValue(15);

				if (!string.IsNullOrEmpty(strMachines))
				{
					strsLogs.AddRange(Array.ConvertAll<string, string>(strMachines.Split(','), new Converter<string, string>(delegate(string p) { return p.Trim(); })));
				}

				// Blank entries from a stray or trailing comma in field 15 are dropped.
				strsLogs.RemoveAll(delegate(string m) { return string.IsNullOrEmpty(m); });

				// Sorted so that the same set of logs always gives the same order.
				strsLogs.Sort();
			}

			return strsLogs;
		}
	}
}
