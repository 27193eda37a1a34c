/*
 * Three extension methods on RSCache read rule-definition text from the cache's RULE_DEF_1,
 * RULE_DEF_2 and RULE_DEF_3 columns and copy the parsed settings onto a rule entity the caller has
 * already created. Each method handles one rule type: a performance-counter rule, a service rule
 * or a script rule. Each casts the rule to its concrete table type and optionally sets folderPath.
 * Where the rule has a child collection, existing children are marked Deleted in the given
 * DbContext and new children with fresh uuids are added. No method saves the context, and any
 * exception is logged with the rule name and reported as false.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Data.Entity;
using log4net;
using DrareVel;
using DrasaRex;
using RalriTor;


namespace TellaVo
{
	public static class ImportATEx
	{
		/// <summary>
		/// Written to only by the catch blocks, which log a warning naming the rule that failed to
		/// parse.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// RULE_DEF_1 holds one row per counter in the form
		/// "path&lt;TAB&gt;aggregation&lt;TAB&gt;include&lt;TAB&gt;instance&lt;TAB&gt;condition@calc[,interval]",
		/// optionally followed by \x01 and more text. A single row fills the rule itself. Any other
		/// row count builds child counter rows instead. In the single-row form a malformed row
		/// throws MyUserException, so the method returns false. In the multi-row form a bad row is
		/// only skipped.
		/// </summary>
		public static bool ImportPerf(this RSCache rc, OmegaSDKRuleTable rule, DbContext context, string folder = null)
		{
			int n;
			string s;
			string tag;
			string[] arr;

			try 
			{
				OmegaSDKRulePerfTable m = rule as OmegaSDKRulePerfTable;

				if (!string.IsNullOrEmpty(folder))
				{
					m.folderPath = folder;
				}
                // The fallback to an empty string keeps the newline split from running on null
                // when the column is missing.
                s = rc.dictCol2Val.GetStringValue("RULE_DEF_1") ?? string.Empty;
				string[] rows = s.ParseStringByNewLine(true, false);
				// Exactly one row selects the single-counter form. Zero rows fall into the
				// multi-counter branch, which then only deletes the old children and adds none.
				if (rows.Length == 1)
				{
					m.rule_option = 0;
					s = rows.First();
					// Everything from the first \x01 onward is dropped before the '@' and tab
					// parsing, so an '@' inside that tail is never seen.
					n = s.IndexOf('\x01');
					if (n >= 0)
					{
						var cc = Array.ConvertAll(s.Substring(n + 1).Split(new Char[] { ',' }), p => p.Trim()).ToArray();
						s = s.Substring(0, n);
					}
					// The '@' suffix holds the calculation and an optional interval. For example,
					// "@2,5" sets calculation 2 and delta_interval 5. Three or more values are
					// ignored entirely.
					n = s.IndexOf('@');
					if (n >= 0)
					{
                        arr = Array.ConvertAll(s.Substring(n + 1).Split(new Char[] { ',' }), p => p.Trim()).ToArray();
                        if (arr.Length == 1)
                        {
                            // A parse failure leaves the existing calculation unchanged, and a
                            // null value becomes 0.
                            try { m.calculation = arr.GetIntValue(0) ?? 0; }
                            catch { }
                            // With only one value given, a period-over-period calculation gets a
                            // default delta_interval of 10.
                            if (m.calculation == (int)OmegaSDKRuleCalculation.PERIOD_OVER_PERIOD)
                            {
                                m.delta_interval = 10;
                            }
                        }
                        else if (arr.Length == 2)
                        {
                            // Both values share one try block, so if the first fails to parse,
                            // delta_interval is not read.
                            try
                            {
                                m.calculation = arr.GetIntValue(0) ?? 0;
                                m.delta_interval = arr.GetIntValue(1) ?? 0;
                            }
                            catch { }
                        }
						s = s.Substring(0, n);
					}
					// A row with no tab has no counter path and is rejected.
					n = s.IndexOf('\t');
					if (n < 0)
					{
						throw new MyUserException();
					}
					string counterPath = s.Substring(0, n);
					// The counter fields are filled only when the path is not of the form
					// EXPR...(...), with the prefix matched case-insensitively. An expression path
					// in the single-row form sets nothing more here, and the method still returns
					// true.
					if (!counterPath.ToUpper().StartsWith("EXPR") || !counterPath.EndsWith(")"))
					{
						string o;
						string c;
						string i;
						counterPath.ParseCounterPath(out o, out c, out i);
						m.perf_object = o;
						m.perf_counter = c;
						m.perf_instance = i;
						s = s.Substring(n + 1);
						// After the path there must be at least four tab fields: aggregation,
						// include flag, instance and condition.
						arr = Array.ConvertAll(s.Split(new Char[] { '\t' }), p => p.Trim()).ToArray();
						if (arr.Length <= 3)
						{
							throw new MyUserException();
						}
						// The aggregation name matters only for the wildcard instance "*". It maps
						// AVER, MAX, MIN, SUM and ALL to 1 through 5, and any other text maps to
						// 0.
						if (i != "*")
						{
							m.algorithm = 0;
						}
						else
						{
                            switch (arr.GetStringValue(0)?.ToUpper())
							{
                                case "AVER": 
                                    m.algorithm = 1;
                                    break;
                                case "MAX": 
                                    m.algorithm = 2;
                                    break;
                                case "MIN": 
                                    m.algorithm = 3;
                                    break;
                                case "SUM": 
                                    m.algorithm = 4;
                                    break;
                                case "ALL": 
                                    m.algorithm = 5;
                                    break;
                                default:
                                    m.algorithm = 0;
                                    break;
							}
						}
						// The include flag is true when the field is 0, false for any other
						// number, and true if parsing throws.
						try { m.perf_instance_include = arr.GetIntValue(1) == 0; }
						catch { m.perf_instance_include = true; }
                        // For the wildcard instance, the third field supplies the actual instance
                        // text.
                        m.perf_instance = i == "*" ? arr.GetStringValue(2) : i;
                        // The keyword "Predictor", matched case-insensitively, replaces a
                        // threshold condition, so no comparison or value is parsed.
                        if (string.Compare(arr.GetStringValue(3), "Predictor", true) == 0)
						{
							m.save_prd_only = true;
						}
						else
						{
                            // The condition must yield a comparison token followed by a threshold
                            // token. "AS" naming is rejected in the single-row form.
                            ATStringTokens tks = new ATStringTokens(arr.GetStringValue(3));
							if (!tks.GetNextToken(out tag)) 
							{
								throw new MyUserException();
							}
							if (tag.ToUpper() == "AS")
							{
								throw new MyUserException();
							}
                            // The "or equal" variants collapse to the same GT or LT code, and an
                            // unrecognised comparison defaults to GT.
                            switch (tag.ToUpper())
							{
                                case "GREATER THAN":
                                case "GREATER THAN OR EQUAL":
                                    m.compare = (int)OmegaSDKRuleOneFactor.OPT_COMPARE.GT;
                                    break;
                                case "LESS THAN":
                                case "LESS THAN OR EQUAL":
                                    m.compare = (int)OmegaSDKRuleOneFactor.OPT_COMPARE.LT;
                                    break;
                                default:
                                    m.compare = (int)OmegaSDKRuleOneFactor.OPT_COMPARE.GT;
                                    break;
							}
							if (!tks.GetNextToken(out tag))
							{
								throw new MyUserException();
							}
							try
							{
								// Commas are removed and the text is parsed as an
								// invariant-culture double, then truncated by the int cast. For
								// example, "1,234.7" becomes 1234.7 and then 1234.
								m.value_1 = (int?)double.Parse(tag.Replace(",", ""), CultureInfo.InvariantCulture);
							}
							catch
							{
                                throw new MyUserException();
							}
						}
					}
				}
				else
				{
					// The default logic is AND. A row consisting only of "OR" switches the whole
					// rule to OR and adds no child.
					m.rule_option = (int)OmegaSDKRuleOption.MULTIPLE_COUNTER;
					m.subrule_logic = (int)OmegaSDKRuleLogic.AND;
					int nFactor;
					// Old children are marked Deleted rather than removed from the list. The loop
					// iterates a ToList copy, so it is unaffected if changing entity state alters
					// the collection.
					if (m.omegasdkruleonecounters == null)
					{
						m.omegasdkruleonecounters = new List<OmegaSDKRuleOneCounterTable>();
					}
					else
					{
						foreach (var j in m.omegasdkruleonecounters.ToList())
						{
							context.Entry(j).State = System.Data.Entity.EntityState.Deleted;
						}
					}
					// Counts only the children actually added, so rank is 1-based and has no gaps
					// for skipped rows.
					nFactor = 0;
					foreach (string row in rows)
					{
						OmegaSDKRuleOneCounterTable m2 = new OmegaSDKRuleOneCounterTable();
						m2.uuid = Guid.NewGuid();
						m2.mother_uuid = m.uuid;
						s = row;
						if (string.Compare(s, "OR", true) == 0)
						{
							m.subrule_logic = (int)OmegaSDKRuleLogic.OR;
						}
						else
						{
							// Same \x01 and '@' handling as the single-row form, but applied to
							// the child row.
							n = s.IndexOf('\x01');
							if (n >= 0)
							{
                                var cc = Array.ConvertAll(s.Substring(n + 1).Split(new Char[] { ',' }), p => p.Trim()).ToArray();

                                s = s.Substring(0, n);
							}
							n = s.IndexOf('@');
							string counterOrExpr;
							if (n >= 0)
							{
                                arr = Array.ConvertAll(s.Substring(n + 1).Split(new Char[] { ',' }), p => p.Trim()).ToArray();
                                if (arr.Length == 1)
                                {
                                    try { m2.calculation = arr.GetIntValue(0) ?? 0; }
                                    catch { }
                                    if (m2.calculation == (int)OmegaSDKRuleCalculation.PERIOD_OVER_PERIOD)
                                    {
                                        m2.delta_interval = 10;
                                    }
                                }
                                else if (arr.Length == 2)
                                {
                                    try
                                    {
                                        m2.calculation = arr.GetIntValue(0) ?? 0;
                                        m2.delta_interval = arr.GetIntValue(1) ?? 0;
                                    }
                                    catch { }
                                }
                                s = s.Substring(0, n);
							}
							// A row with no tab produces no child and raises no error.
							n = s.IndexOf('\t');
							if (n >= 0)
							{
								counterOrExpr = s.Substring(0, n);
								s = s.Substring(n + 1);
								// An expression row such as "EXPR_cpu(a+b)<TAB>...": the "(" sits
								// at index 8, so formula becomes "a+b" once the closing ")" is
								// dropped. The name before "(" is "EXPR_cpu", so var_name becomes
								// "cpu".
								if (counterOrExpr.ToUpper().StartsWith("EXPR") && counterOrExpr.EndsWith(")"))
								{
									m2.subrule_type = (int)OmegaSDKRuleOneCounterTable.OPT_SUBRULE_TYPE.FORMULA;
									n = counterOrExpr.IndexOf("(");
									if (n < 0)
									{
										continue;
									}
									m2.formula = counterOrExpr.Substring(n + 1);
									m2.formula = m2.formula.Substring(0, m2.formula.Length - 1).Trim();
									counterOrExpr = counterOrExpr.Substring(0, n);
									if (counterOrExpr.ToUpper().StartsWith("EXPR_"))
									{
										m2.var_name = counterOrExpr.Substring(5);
									}
									// A formula row whose condition is "Predictor" is skipped and
									// not added. A counter row with "Predictor" is handled
									// differently, further down.
									if (string.Compare(s, "Predictor", true) == 0)
									{
										continue;
									}
									var tks = new ATStringTokens(s);
									if (!tks.GetNextToken(out tag))
									{
										continue;
									}
									// "AS name" overrides any var_name taken from the EXPR_ prefix
									// and sets no comparison.
									if (tag.ToUpper() == "AS")
									{
										if (!tks.GetNextToken(out tag))
										{
											continue;
										}
										m2.var_name = tag;
									}
									else
									{
                                        switch (tag.ToUpper())
										{
                                            case "GREATER THAN":
                                            case "GREATER THAN OR EQUAL":
                                                m2.compare = (int)OmegaSDKRuleOneFactor.OPT_COMPARE.GT;
                                                break;
                                            case "LESS THAN":
                                            case "LESS THAN OR EQUAL":
                                                m2.compare = (int)OmegaSDKRuleOneFactor.OPT_COMPARE.LT;
                                                break;
                                            default:
                                                m2.compare = (int)OmegaSDKRuleOneFactor.OPT_COMPARE.GT;
                                                break;
										}
										// A missing or unparsable threshold drops the whole row
										// instead of adding it without a value.
										if (!tks.GetNextToken(out tag))
										{
											continue;
										}
										try
										{
											m2.value_1 = (int?)double.Parse(tag.Replace(",", ""), CultureInfo.InvariantCulture);
										}
										catch
										{
                                            continue;
										}
									}
								}
								else
								{
									// Counter rows use the same four-field layout as the
									// single-row form. Rows with too few fields are skipped
									// instead of failing the rule.
									m2.subrule_type = (int)OmegaSDKRuleOneCounterTable.OPT_SUBRULE_TYPE.COUNTER;
									string perfObject, perfCounter, perfInstance;
									counterOrExpr.ParseCounterPath(out perfObject, out perfCounter, out perfInstance);
									m2.perf_object = perfObject;
									m2.perf_counter = perfCounter;
									m2.perf_instance = perfInstance;
									string[] strArray2 = Array.ConvertAll(s.Split(new Char[] { '\t' }), p => p.Trim()).ToArray();
									if (strArray2.Length <= 3)
									{
										continue;
									}
									if (perfInstance != "*")
									{
										m2.algorithm = 0;
									}
									else
									{
										switch (strArray2.GetStringValue(0)?.ToUpper())
										{
                                            case "AVER": 
                                                m2.algorithm = 1;
                                                break;
                                            case "MAX": 
                                                m2.algorithm = 2;
                                                break;
                                            case "MIN": 
                                                m2.algorithm = 3;
                                                break;
                                            case "SUM": 
                                                m2.algorithm = 4;
                                                break;
                                            case "ALL": 
                                                m2.algorithm = 5;
                                                break;
                                            default:
                                                m2.algorithm = 0;
                                                break;
										}
									}
									try { m2.perf_instance_include = strArray2.GetIntValue(1) == 0; }
									catch { m2.perf_instance_include = true; }
                                    m2.perf_instance = (perfInstance == "*") ? strArray2.GetStringValue(2) : perfInstance;
                                    // "Predictor" on a counter row sets save_prd_only on the
                                    // parent rule, and the row is still added as a child.
                                    if (string.Compare(strArray2.GetStringValue(3), "Predictor", true) == 0)
                                    {
                                        m.save_prd_only = true;
                                    }
                                    else
                                    {
                                        ATStringTokens tks = new ATStringTokens(strArray2.GetStringValue(3));
                                        if (!tks.GetNextToken(out tag))
										{
											continue;
										}
										if (tag.ToUpper() == "AS")
										{
											if (!tks.GetNextToken(out tag))
											{
												continue;
											}
											m2.var_name = tag;
										}
										else
										{
											switch (tag.ToUpper())
											{
												case "GREATER THAN":
												case "GREATER THAN OR EQUAL":
													m2.compare = (int) OmegaSDKRuleOneFactor.OPT_COMPARE.GT;
													break;

												case "LESS THAN":
												case "LESS THAN OR EQUAL":
													m2.compare = (int) OmegaSDKRuleOneFactor.OPT_COMPARE.LT;
													break;

												default:
													m2.compare = (int) OmegaSDKRuleOneFactor.OPT_COMPARE.GT;
													break;
											}
											if (!tks.GetNextToken(out tag)) 
											{
												continue;
											}
											try
											{
												m2.value_1 = (int?) double.Parse(tag.Replace(",", ""), CultureInfo.InvariantCulture);
											}
											catch
											{
                                                continue;
											}
										}
										
									}
								}
								// The rank is assigned only after the row has parsed completely,
								// immediately before the row is added.
								m2.rank = ++nFactor;
								m.omegasdkruleonecounters.Add(m2);
							}
						}
					}
				}
                // RULE_DEF_2 is applied only when it has exactly two tab fields: continue_check
                // and fire_individual. Each field is parsed independently, so one bad value does
                // not block the other.
                s = rc.dictCol2Val.GetStringValue("RULE_DEF_2");
				if (!string.IsNullOrEmpty(s))
				{
                    arr = Array.ConvertAll(s.Split(new Char[] { '\t' }), p => p.Trim()).ToArray();
                    if (arr.Length == 2)
					{
                        try { m.continue_check = arr.GetIntValue(0); }
                        catch { }
                        try { m.fire_individual = arr.GetBoolValue(1) ?? false; }
						catch {}
					}
				}
                // Any non-zero integer turns match_instance on. Non-numeric text leaves it
                // unchanged.
                s = rc.dictCol2Val.GetStringValue("RULE_DEF_3");
				if (!string.IsNullOrEmpty(s))
				{
					try
					{
						m.match_instance = (int.Parse(s) != 0);
					}
					catch {}
				}
				return true;
			}
			catch
			{
				// Also reached when the rule is not a perf rule, because the cast yields null and
				// the first member access throws.
				log.WarnFormat("*** Bad Rule definition: {0}", rule.name);
			}
	    
			return false;
		}

		/// <summary>
		/// RULE_DEF_1's first row is a header of rule options. Each later row describes one
		/// service. An empty or missing RULE_DEF_1 changes nothing, keeps the existing children,
		/// and still returns true.
		/// </summary>
		public static bool ImportService(this RSCache rc, OmegaSDKRuleTable rule, DbContext context, string folder = null)
		{
			try
			{
				OmegaSDKRuleServiceTable m = rule as OmegaSDKRuleServiceTable;
				if (!string.IsNullOrEmpty(folder))
				{
					m.folderPath = folder;
				}
				string s = rc.dictCol2Val.GetStringValue("RULE_DEF_1");

				if (!string.IsNullOrEmpty(s))
				{
					var rows = s.ParseStringByNewLine(true, false).ToList();
					if (rows.Count >= 1)
					{
						s = rows.First();
						rows.RemoveAt(0);
						var cols = Array.ConvertAll(s.Split(new Char[] { '\t' }), p => p.Trim()).ToArray();
						// A header needs at least six columns to be read. It also resets stopped,
						// so the first service row can set it again. Columns 7 and 8, when
						// present, add fire_individual and fina.
						if (cols.Length >= 6)
						{
                            m.fire_even_corrected = cols.GetBoolValue(1) ?? false;
							m.stopped = false;
                            try { m.action = cols.GetIntValue(4) ?? 0; }  catch { }
						}
                        if (cols.Length >= 7)
						{
                            try { m.fire_individual = cols.GetBoolValue(6) ?? false; } catch { }
						}
                        if (cols.Length >= 8)
						{
                            try { m.fina = cols.GetBoolValue(7) ?? false; }
							catch {}
						}
					}

					if (m.omegasdkruleoneservices == null)
					{
						m.omegasdkruleoneservices = new List<OmegaSDKRuleOneServiceTable>();
					}
					else
					{
						foreach (var j in m.omegasdkruleoneservices.ToList())
						{
							context.Entry(j).State = System.Data.Entity.EntityState.Deleted;
						}
					}
					// Only the first service row with seven or more columns supplies the rule's
					// state flags, action and ignore_disabled.
					bool fAssigned = true;
					// Rows with fewer than seven columns are skipped without error.
					foreach (var row in rows)
					{
						var cols = Array.ConvertAll(row.Split(new Char[] { '\t' }), p => p.Trim()).ToArray();
						if (cols.Length >= 7)
						{
							OmegaSDKRuleOneServiceTable mx = new OmegaSDKRuleOneServiceTable();
							mx.uuid = Guid.NewGuid();
							mx.mother_uuid = m.uuid;
							mx.display_name = cols.GetStringValue(0);
							mx.service_name = cols.GetStringValue(1);

                            if (fAssigned)
                            {
                                fAssigned = false;
                                // These flags are only ever set to true here, never cleared. Apart
                                // from stopped, values left over from earlier imports persist.
                                if (cols.GetBoolValue(2) == true) m.stopped = true;
                                if (cols.GetBoolValue(3) == true) m.running = true;
                                if (cols.GetBoolValue(4) == true) m.stalled = true;
                                if (cols.GetBoolValue(5) == true) m.not_installed = true;
                                // This overwrites the action taken from the header row.
                                m.action = cols.GetIntValue(6) ?? 0;
                                m.ignore_disabled = cols.GetBoolValue(7) ?? false;

                                // Column 8 holds a comma-separated list of pending or paused
                                // states, each matched case-insensitively as whole text.
                                string s1 = cols.GetStringValue(8);
                                if (!string.IsNullOrEmpty(s1))
                                {
                                    var cols1 = Array.ConvertAll(s1.Split(new Char[] { ',' }), p => p.Trim()).ToArray();
                                    if (cols1.Any(m2 => string.Compare(m2, "Paused", true) == 0))
                                    {
                                        m.paused = true;
                                    }
                                    if (cols1.Any(m2 => string.Compare(m2, "Start Pending", true) == 0))
                                    {
                                        m.start_pending = true;
                                    }
                                    if (cols1.Any(m2 => string.Compare(m2, "Stop Pending", true) == 0))
                                    {
                                        m.stop_pending = true;
                                    }
                                    if (cols1.Any(m2 => string.Compare(m2, "Continue Pending", true) == 0))
                                    {
                                        m.continue_pending = true;
                                    }
                                    if (cols1.Any(m2 => string.Compare(m2, "Pause Pending", true) == 0))
                                    {
                                        m.pause_pending = true;
                                    }
                                }
                            }
							m.omegasdkruleoneservices.Add(mx);
						}
					}
				}
				return true;
			}
			catch 
			{
				log.WarnFormat("*** Bad Rule definition: {0}", rule.name);
			}
    
			return false;
		}
		/// <summary>
		/// RULE_DEF_1 is stored verbatim as the script. RULE_DEF_2 holds the timeout options, and
		/// RULE_DEF_3 holds script parameters as alternating tab-separated names and values.
		/// </summary>
		public static bool ImportPS(this RSCache rc, OmegaSDKRuleTable rule, DbContext context, string folder = null)
		{
			try
			{
				OmegaSDKRulePSTable m = rule as OmegaSDKRulePSTable;
				if (!string.IsNullOrEmpty(folder))
				{
					m.folderPath = folder;
				}
				m.script = rc.dictCol2Val.GetStringValue("RULE_DEF_1");
                string s = rc.dictCol2Val.GetStringValue("RULE_DEF_2");
				if (!string.IsNullOrEmpty(s))
				{
					var cols = Array.ConvertAll(s.Split(new Char[] { '\t' }), p => p.Trim()).ToArray();
					// At least three columns are required, but only the first two are read:
					// timeout and broken_if_timeout.
					if (cols.Length >= 3)
					{
                        try { m.timeout = cols.GetIntValue(0); } 
                        catch { }
                        try { m.broken_if_timeout = cols.GetBoolValue(1) ?? false; }
						catch {}
					}
				}
                s = rc.dictCol2Val.GetStringValue("RULE_DEF_3");
				if (!string.IsNullOrEmpty(s))
				{
					// The parameter fields are not trimmed, unlike the other columns in this
					// class.
					var cols = s.Split(new Char[] { '\t' }).ToList() ;
					if (m.omegasdkrulepsparams == null)
					{
						m.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();
					}
					else
					{
						foreach (var j in m.omegasdkrulepsparams.ToList())
						{
							context.Entry(j).State = System.Data.Entity.EntityState.Deleted;
						}
					}
					// Fields are consumed in pairs. For example, "a<TAB>1<TAB>b" yields one
					// parameter a=1, and the unpaired trailing "b" is dropped.
					for (int i = 0; i < cols.Count; i += 2)
					{
						if (i + 1 < cols.Count)
						{
							OmegaSDKRulePSParamTable mx = new OmegaSDKRulePSParamTable();
							mx.uuid = Guid.NewGuid();
							mx.mother_uuid = m.uuid;
							// These second assignments are the ones that take effect. The uuid is
							// regenerated, and mother_uuid is parsed from the cache's UUID column
							// rather than taken from m.uuid. A UUID value that cannot be parsed
							// throws, so the method returns false.
							mx.uuid = Guid.NewGuid();
							mx.mother_uuid = new Guid(rc.GetStringValue("UUID"));
							mx.name = cols[i];
							mx.value = cols[i + 1];
							// Every imported parameter is typed as a string, whatever its text.
							mx.type = (int) OmegaSDKRulePSParamTable.OPT_PARAM_TYPE.STRING;
							m.omegasdkrulepsparams.Add(mx);
						}
					}
				}
				return true;
			}
			catch 
			{
				log.WarnFormat("*** Bad Rule definition: {0}", rule.name);
			}
    
			return false;
        }
    }
}
