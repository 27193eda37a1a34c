/*
 * Static helpers turn the tab-separated text in a row's RULE_DEF_1 field, read through an RSCache,
 * into settings on a rule object passed by ref. Each one returns true only after its fields are
 * written. Columns are read by fixed position, and every column parse has its own try/catch, so a
 * missing or non-numeric column falls back to a default instead of rejecting the row. Three
 * layouts appear. Two are gated on column 1 (0 in one case, 4 in the other) and take critical from
 * column 0 and flags from columns 8 and 6; the third is ungated and takes flags from columns 2 and
 * 1. The methods share only the log member and need no call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DrareVel;
using WellaFen.Models;

namespace DrateVo
{
	public partial class OmegaWebApi : DrareVel.MyMarshalByRefObject, TellaVo.OmegaWebApiInterface
	{
		/// <summary>
		/// Accepts the row only when column 1 parses to 0, or cannot be read at all; it then fills
		/// critical and both flags. For example, "2\t0\tx\tx\tx\tx\t1\tx\t0" gives critical 2,
		/// BreakRuleWhenOracleNotAvailable true and BreakRuleWhenAnyErrorOccured false, and returns
		/// true. "2\t3" returns false and writes nothing.
		/// </summary>
		public static bool FillSystemGlobalAreaDBBufferRuleInfo(TellaVo.RSCache IN_RS, ref OmegaSDKRuleSystemGlobalAreaDBBufferTable OUT_objRule)
		{
			// Stays false on every early return and in the outer catch; only the last step of the
			// try sets it to true.
			bool bResult = false;
			try
			{
				// An exception thrown while reading the row is handled by the outer catch, which
				// logs it and returns false.
				string sRULE_DEF_1 = IN_RS.GetStringValue("RULE_DEF_1");
				// Null or empty text means there is no definition, so the method returns before
				// any field of the rule object is written.
				if (string.IsNullOrEmpty(sRULE_DEF_1))
					return (bResult);

				// Split keeps empty entries, so "1\t\t0" gives three columns with an empty middle
				// one, and positions stay aligned with the stored layout.
				List<string> psRULE_DEF_1 = sRULE_DEF_1.Split('\t').ToList();
				if (psRULE_DEF_1.Count <= 0)
					return (bResult);

				int rule_def1_testmode = 0;
				// Text with no tab has no column 1, and the list indexer throws
				// ArgumentOutOfRangeException; text such as "abc" throws FormatException. Both
				// fall into the bare catch and count as 0, so "7" alone is accepted, with critical
				// 7 and both flags false.
				try { rule_def1_testmode = int.Parse(psRULE_DEF_1[1]); } catch { rule_def1_testmode = 0; }
				// Any other parsed value, such as 1 or 4, rejects the row before anything is
				// written.
				if (rule_def1_testmode != 0)
					return (bResult);

				// Defaults to 0 when column 0 does not parse.
				try { OUT_objRule.critical = int.Parse(psRULE_DEF_1[0]); } catch { OUT_objRule.critical = 0; }
				// Only a parsed value of 1 sets the flag. "2" and "-1" read as false, while "01"
				// and " 1 " parse to 1 and read as true, because int.Parse allows surrounding
				// white space and leading zeros.
				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(psRULE_DEF_1[8]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
				// Each field is parsed on its own, so the order of these three lines does not
				// change the result.
				try { OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(psRULE_DEF_1[6]) == 1; } catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }

				// Reached only after all three fields have been assigned, either parsed or
				// defaulted.
				bResult = true;
			}
			catch (Exception exp)
			{
				// Reflection supplies the method name, so this shared log text still identifies
				// which Fill method failed. The exception is not rethrown.
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
			}
			return (bResult);
		}

		/// <summary>
		/// Uses the same layout and the same column-1 gate of 0 as the database buffer method:
		/// critical comes from column 0, BreakRuleWhenOracleNotAvailable from column 6 and
		/// BreakRuleWhenAnyErrorOccured from column 8.
		/// </summary>
		public static bool FillSystemGlobalAreaRedoBufferRuleInfo(TellaVo.RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleSystemGlobalAreaRedoBufferTable OUT_objRule)
		{
			bool bResult = false;
			try
			{
				string sRULE_DEF_1 = IN_RS.GetStringValue("RULE_DEF_1");
				if (string.IsNullOrEmpty(sRULE_DEF_1))
					return (bResult);

				List<string> psRULE_DEF_1 = sRULE_DEF_1.Split('\t').ToList();
				if (psRULE_DEF_1.Count <= 0)
					return (bResult);

				int rule_def1_testmode = 0;
				// A missing or unparsable column 1 again defaults to 0, so a row holding only "5"
				// is accepted with critical 5.
				try { rule_def1_testmode = int.Parse(psRULE_DEF_1[1]); } catch { rule_def1_testmode = 0; }
				if (rule_def1_testmode != 0)
					return (bResult);

				try { OUT_objRule.critical = int.Parse(psRULE_DEF_1[0]); } catch { OUT_objRule.critical = 0; }
				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(psRULE_DEF_1[8]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
				// Column 6 must parse to exactly 1, so an empty column 6 in "5\t0\t\t\t\t\t\t\t1"
				// leaves this flag false while column 8 sets the other flag.
				try { OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(psRULE_DEF_1[6]) == 1; } catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }

				bResult = true;
			}
			catch (Exception exp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
			}
			return (bResult);
		}

		/// <summary>
		/// Gated on column 1 equal to 4, unlike the two buffer methods above. "3\t4" is accepted
		/// with critical 3, "3\t0" is rejected, and "3" is accepted because the missing column 1
		/// falls back to 4.
		/// </summary>
		public static bool FillSystemGlobalAreaVariableRuleInfo(TellaVo.RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleSystemGlobalAreaVariableTable OUT_objRule)
		{
			bool bResult = false;
			try
			{
				string sRULE_DEF_1 = IN_RS.GetStringValue("RULE_DEF_1");
				if (string.IsNullOrEmpty(sRULE_DEF_1))
					return (bResult);

				List<string> psRULE_DEF_1 = sRULE_DEF_1.Split('\t').ToList();
				if (psRULE_DEF_1.Count <= 0)
					return (bResult);

				int rule_def1_testmode = 0;
				// The fallback here is 4, not 0, so an unreadable column 1 still passes the check
				// below. Changing either this default or the compared value alone would start
				// rejecting rows with no column 1.
				try { rule_def1_testmode = int.Parse(psRULE_DEF_1[1]); } catch { rule_def1_testmode = 4; }
				if (rule_def1_testmode != 4)
					return (bResult);

				// Columns 0, 6 and 8 have the same meaning as in the 0-gated methods; only the
				// gate value differs.
				try { OUT_objRule.critical = int.Parse(psRULE_DEF_1[0]); } catch { OUT_objRule.critical = 0; }
				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(psRULE_DEF_1[8]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
				try { OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(psRULE_DEF_1[6]) == 1; } catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }

				bResult = true;
			}
			catch (Exception exp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
			}
			return (bResult);
		}

		/// <summary>
		/// Same 4-gated layout. For "1\t4\t\t\t\t\t1\t\t1" it sets critical 1 and both flags true,
		/// and returns true.
		/// </summary>
		public static bool FillExcessiveCPUUsageRuleInfo(TellaVo.RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleExcessiveCPUUsageTable OUT_objRule)
		{
			bool bResult = false;
			try
			{
				string sRULE_DEF_1 = IN_RS.GetStringValue("RULE_DEF_1");
				if (string.IsNullOrEmpty(sRULE_DEF_1))
					return (bResult);

				List<string> psRULE_DEF_1 = sRULE_DEF_1.Split('\t').ToList();
				if (psRULE_DEF_1.Count <= 0)
					return (bResult);

				int rule_def1_testmode = 0;
				// Non-numeric text in column 1, such as "x", defaults to 4 and is accepted, while
				// a numeric 0 is rejected.
				try { rule_def1_testmode = int.Parse(psRULE_DEF_1[1]); } catch { rule_def1_testmode = 4; }
				if (rule_def1_testmode != 4)
					return (bResult);

				try { OUT_objRule.critical = int.Parse(psRULE_DEF_1[0]); } catch { OUT_objRule.critical = 0; }
				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(psRULE_DEF_1[8]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
				try { OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(psRULE_DEF_1[6]) == 1; } catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }

				bResult = true;
			}
			catch (Exception exp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
			}
			return (bResult);
		}

		/// <summary>
		/// Ungated layout with no critical field: column 2 sets BreakRuleWhenAnyErrorOccured and
		/// column 1 sets BreakRuleWhenOracleNotAvailable. Any non-empty text is accepted, so
		/// "x\t1\t0" returns true with the first of these flags false and the second true.
		/// </summary>
		public static bool FillParallelProcessingRuleInfo(TellaVo.RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleParallelProcessingTable OUT_objRule)
		{
			bool bResult = false;
			try
			{
				string sRULE_DEF_1 = IN_RS.GetStringValue("RULE_DEF_1");
				if (string.IsNullOrEmpty(sRULE_DEF_1))
					return (bResult);

				List<string> psRULE_DEF_1 = sRULE_DEF_1.Split('\t').ToList();
				if (psRULE_DEF_1.Count <= 0)
					return (bResult);

				// Column 0 is not read here, so whatever it holds has no effect.
				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(psRULE_DEF_1[2]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
				try { OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(psRULE_DEF_1[1]) == 1; } catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }

				bResult = true;
			}
			catch (Exception exp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
			}
			return (bResult);
		}

		/// <summary>
		/// Same ungated layout. Column 1 is a flag here, whereas the gated methods compare it
		/// against a gate value, so "0\t4" leaves BreakRuleWhenOracleNotAvailable false because 4
		/// is not 1.
		/// </summary>
		public static bool FillBadFileCountRuleInfo(TellaVo.RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleBadFileCountTable OUT_objRule)
		{
			bool bResult = false;
			try
			{
				string sRULE_DEF_1 = IN_RS.GetStringValue("RULE_DEF_1");
				if (string.IsNullOrEmpty(sRULE_DEF_1))
					return (bResult);

				List<string> psRULE_DEF_1 = sRULE_DEF_1.Split('\t').ToList();
				if (psRULE_DEF_1.Count <= 0)
					return (bResult);

				// A missing column 2 throws ArgumentOutOfRangeException inside this try, which
				// only clears the flag and does not reject the row.
				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(psRULE_DEF_1[2]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
				try { OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(psRULE_DEF_1[1]) == 1; } catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }

				bResult = true;
			}
			catch (Exception exp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
			}
			return (bResult);
		}

		/// <summary>
		/// Same ungated layout. A single-column text such as "9" still returns true, with both
		/// flags false because columns 1 and 2 are missing.
		/// </summary>
		public static bool FillDatabaseModeRuleInfo(TellaVo.RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleDatabaseModeTable OUT_objRule)
		{
			bool bResult = false;
			try
			{
				string sRULE_DEF_1 = IN_RS.GetStringValue("RULE_DEF_1");
				if (string.IsNullOrEmpty(sRULE_DEF_1))
					return (bResult);

				List<string> psRULE_DEF_1 = sRULE_DEF_1.Split('\t').ToList();
				if (psRULE_DEF_1.Count <= 0)
					return (bResult);

				// The flag is assigned on every path through this line, either from the parse or
				// from the catch, so any earlier value in the rule object is overwritten.
				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(psRULE_DEF_1[2]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
				try { OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(psRULE_DEF_1[1]) == 1; } catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }

				bResult = true;
			}
			catch (Exception exp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
			}
			return (bResult);
		}

		/// <summary>
		/// Same ungated layout. For "\t\t1" the empty column 1 throws FormatException and gives
		/// false, while column 2 gives BreakRuleWhenAnyErrorOccured true.
		/// </summary>
		public static bool FillLogonTriggerStatusRuleInfo(TellaVo.RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleLogonTriggerStatusTable OUT_objRule)
		{
			bool bResult = false;
			try
			{
				string sRULE_DEF_1 = IN_RS.GetStringValue("RULE_DEF_1");
				if (string.IsNullOrEmpty(sRULE_DEF_1))
					return (bResult);

				List<string> psRULE_DEF_1 = sRULE_DEF_1.Split('\t').ToList();
				if (psRULE_DEF_1.Count <= 0)
					return (bResult);

				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(psRULE_DEF_1[2]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
				try { OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(psRULE_DEF_1[1]) == 1; } catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }

				bResult = true;
			}
			catch (Exception exp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
			}
			return (bResult);
		}

		/// <summary>
		/// Same ungated layout, reading only columns 1 and 2 as flags.
		/// </summary>
		public static bool FillObjectNameRuleInfo(TellaVo.RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleObjectNameTable OUT_objRule)
		{
			bool bResult = false;
			try
			{
				string sRULE_DEF_1 = IN_RS.GetStringValue("RULE_DEF_1");
				if (string.IsNullOrEmpty(sRULE_DEF_1))
					return (bResult);

				List<string> psRULE_DEF_1 = sRULE_DEF_1.Split('\t').ToList();
				if (psRULE_DEF_1.Count <= 0)
					return (bResult);

				// Columns past index 2 are ignored, so "0\t1\t1\t99" gives the same result as
				// "0\t1\t1".
				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(psRULE_DEF_1[2]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
				try { OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(psRULE_DEF_1[1]) == 1; } catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }

				bResult = true;
			}
			catch (Exception exp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
			}
			return (bResult);
		}

		/// <summary>
		/// Same ungated layout with flags from columns 2 and 1.
		/// </summary>
		public static bool FillBackupCrashedRuleInfo(TellaVo.RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleBackupCrashedTable OUT_objRule)
		{
			bool bResult = false;
			try
			{
				string sRULE_DEF_1 = IN_RS.GetStringValue("RULE_DEF_1");
				if (string.IsNullOrEmpty(sRULE_DEF_1))
					return (bResult);

				List<string> psRULE_DEF_1 = sRULE_DEF_1.Split('\t').ToList();
				if (psRULE_DEF_1.Count <= 0)
					return (bResult);

				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(psRULE_DEF_1[2]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
				try { OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(psRULE_DEF_1[1]) == 1; } catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }

				bResult = true;
			}
			catch (Exception exp)
			{
				// On an exception, false is returned, and the rule object keeps whatever it held
				// before the call.
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
			}
			return (bResult);
		}

		/// <summary>
		/// 4-gated layout: column 1 must be 4 or unreadable, then columns 0, 8 and 6 fill critical
		/// and the two flags.
		/// </summary>
		public static bool FillOwnerCountRuleInfo(TellaVo.RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleOwnerCountTable OUT_objRule)
		{
			bool bResult = false;
			try
			{
				string sRULE_DEF_1 = IN_RS.GetStringValue("RULE_DEF_1");
				if (string.IsNullOrEmpty(sRULE_DEF_1))
					return (bResult);

				List<string> psRULE_DEF_1 = sRULE_DEF_1.Split('\t').ToList();
				if (psRULE_DEF_1.Count <= 0)
					return (bResult);

				int rule_def1_testmode = 0;
				// "4 " with a trailing space still parses to 4 and is accepted.
				try { rule_def1_testmode = int.Parse(psRULE_DEF_1[1]); } catch { rule_def1_testmode = 4; }
				if (rule_def1_testmode != 4)
					return (bResult);

				try { OUT_objRule.critical = int.Parse(psRULE_DEF_1[0]); } catch { OUT_objRule.critical = 0; }
				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(psRULE_DEF_1[8]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
				try { OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(psRULE_DEF_1[6]) == 1; } catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }

				bResult = true;
			}
			catch (Exception exp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
			}
			return (bResult);
		}

		/// <summary>
		/// 4-gated layout, identical in columns and defaults to the owner count method.
		/// </summary>
		public static bool FillBackupPendingRuleInfo(TellaVo.RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleBackupPendingTable OUT_objRule)
		{
			bool bResult = false;
			try
			{
				string sRULE_DEF_1 = IN_RS.GetStringValue("RULE_DEF_1");
				if (string.IsNullOrEmpty(sRULE_DEF_1))
					return (bResult);

				List<string> psRULE_DEF_1 = sRULE_DEF_1.Split('\t').ToList();
				if (psRULE_DEF_1.Count <= 0)
					return (bResult);

				int rule_def1_testmode = 0;
				try { rule_def1_testmode = int.Parse(psRULE_DEF_1[1]); } catch { rule_def1_testmode = 4; }
				if (rule_def1_testmode != 4)
					return (bResult);

				// A value above int.MaxValue throws OverflowException, which the bare catch turns
				// into critical 0.
				try { OUT_objRule.critical = int.Parse(psRULE_DEF_1[0]); } catch { OUT_objRule.critical = 0; }
				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(psRULE_DEF_1[8]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
				try { OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(psRULE_DEF_1[6]) == 1; } catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }

				bResult = true;
			}
			catch (Exception exp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
			}
			return (bResult);
		}

		/// <summary>
		/// 4-gated layout. "10\t4" gives critical 10 with both flags false, because columns 6 and 8
		/// are absent.
		/// </summary>
		public static bool FillTableCountRuleInfo(TellaVo.RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleTableCountTable OUT_objRule)
		{
			bool bResult = false;
			try
			{
				string sRULE_DEF_1 = IN_RS.GetStringValue("RULE_DEF_1");
				if (string.IsNullOrEmpty(sRULE_DEF_1))
					return (bResult);

				List<string> psRULE_DEF_1 = sRULE_DEF_1.Split('\t').ToList();
				if (psRULE_DEF_1.Count <= 0)
					return (bResult);

				int rule_def1_testmode = 0;
				try { rule_def1_testmode = int.Parse(psRULE_DEF_1[1]); } catch { rule_def1_testmode = 4; }
				if (rule_def1_testmode != 4)
					return (bResult);

				try { OUT_objRule.critical = int.Parse(psRULE_DEF_1[0]); } catch { OUT_objRule.critical = 0; }
				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(psRULE_DEF_1[8]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
				try { OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(psRULE_DEF_1[6]) == 1; } catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }

				bResult = true;
			}
			catch (Exception exp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
			}
			return (bResult);
		}

		/// <summary>
		/// 4-gated layout; "10\t5" is rejected before critical is written.
		/// </summary>
		public static bool FillProcessCountRuleInfo(TellaVo.RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleProcessCountTable OUT_objRule)
		{
			bool bResult = false;
			try
			{
				string sRULE_DEF_1 = IN_RS.GetStringValue("RULE_DEF_1");
				if (string.IsNullOrEmpty(sRULE_DEF_1))
					return (bResult);

				List<string> psRULE_DEF_1 = sRULE_DEF_1.Split('\t').ToList();
				if (psRULE_DEF_1.Count <= 0)
					return (bResult);

				int rule_def1_testmode = 0;
				// Negative values parse, so "-4" in column 1 is rejected, while an unparsable
				// column 1 is accepted.
				try { rule_def1_testmode = int.Parse(psRULE_DEF_1[1]); } catch { rule_def1_testmode = 4; }
				if (rule_def1_testmode != 4)
					return (bResult);

				try { OUT_objRule.critical = int.Parse(psRULE_DEF_1[0]); } catch { OUT_objRule.critical = 0; }
				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(psRULE_DEF_1[8]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
				try { OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(psRULE_DEF_1[6]) == 1; } catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }

				bResult = true;
			}
			catch (Exception exp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
			}
			return (bResult);
		}

		/// <summary>
		/// Ungated layout, plus datafile_name taken from column 4. For "0\t1\t0\tx\tf1" it sets
		/// datafile_name "f1", BreakRuleWhenOracleNotAvailable true and
		/// BreakRuleWhenAnyErrorOccured false.
		/// </summary>
		public static bool FillDatafileOfflineRuleInfo(TellaVo.RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleDatafileOfflineTable OUT_objRule)
		{
			bool bResult = false;
			try
			{
				string sRULE_DEF_1 = IN_RS.GetStringValue("RULE_DEF_1");
				if (string.IsNullOrEmpty(sRULE_DEF_1))
					return (bResult);

				List<string> psRULE_DEF_1 = sRULE_DEF_1.Split('\t').ToList();
				if (psRULE_DEF_1.Count <= 0)
					return (bResult);

				// Column 4 is copied as it is, with no trimming or parsing. A missing column 4
				// gives string.Empty, the same result as an empty one such as in "a\tb\tc\td\t".
				try { OUT_objRule.datafile_name = psRULE_DEF_1[4]; } catch { OUT_objRule.datafile_name = string.Empty; }
				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(psRULE_DEF_1[2]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
				try { OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(psRULE_DEF_1[1]) == 1; } catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }

				bResult = true;
			}
			catch (Exception exp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
			}
			return (bResult);
		}

		/// <summary>
		/// 4-gated layout with critical from column 0 and flags from columns 8 and 6.
		/// </summary>
		public static bool FillSortToDiskRatioRuleInfo(TellaVo.RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleSortToDiskRatioTable OUT_objRule)
		{
			bool bResult = false;
			try
			{
				string sRULE_DEF_1 = IN_RS.GetStringValue("RULE_DEF_1");
				if (string.IsNullOrEmpty(sRULE_DEF_1))
					return (bResult);

				List<string> psRULE_DEF_1 = sRULE_DEF_1.Split('\t').ToList();
				if (psRULE_DEF_1.Count <= 0)
					return (bResult);

				int rule_def1_testmode = 0;
				// Same fallback of 4 as the other 4-gated methods, so rows without column 1 are
				// accepted.
				try { rule_def1_testmode = int.Parse(psRULE_DEF_1[1]); } catch { rule_def1_testmode = 4; }
				if (rule_def1_testmode != 4)
					return (bResult);

				try { OUT_objRule.critical = int.Parse(psRULE_DEF_1[0]); } catch { OUT_objRule.critical = 0; }
				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(psRULE_DEF_1[8]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
				try { OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(psRULE_DEF_1[6]) == 1; } catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }

				bResult = true;
			}
			catch (Exception exp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
			}
			return (bResult);
		}

		/// <summary>
		/// Ungated layout; accepted whenever the text is non-empty and reading the row does not
		/// throw.
		/// </summary>
		public static bool FillControlFileCountRuleInfo(TellaVo.RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleControlFileCountTable OUT_objRule)
		{
			bool bResult = false;
			try
			{
				string sRULE_DEF_1 = IN_RS.GetStringValue("RULE_DEF_1");
				if (string.IsNullOrEmpty(sRULE_DEF_1))
					return (bResult);

				List<string> psRULE_DEF_1 = sRULE_DEF_1.Split('\t').ToList();
				if (psRULE_DEF_1.Count <= 0)
					return (bResult);

				// An unparsable column 2 clears this flag but leaves the other flag's result
				// unaffected.
				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(psRULE_DEF_1[2]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
				try { OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(psRULE_DEF_1[1]) == 1; } catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }

				bResult = true;
			}
			catch (Exception exp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
			}
			return (bResult);
		}

		/// <summary>
		/// Ungated layout with flags from columns 2 and 1, and no critical or name field.
		/// </summary>
		public static bool FillBlockedSessionRuleInfo(TellaVo.RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleBlockedSessionTable OUT_objRule)
		{
			bool bResult = false;
			try
			{
				string sRULE_DEF_1 = IN_RS.GetStringValue("RULE_DEF_1");
				if (string.IsNullOrEmpty(sRULE_DEF_1))
					return (bResult);

				List<string> psRULE_DEF_1 = sRULE_DEF_1.Split('\t').ToList();
				if (psRULE_DEF_1.Count <= 0)
					return (bResult);

				// "0\t0\t1" gives BreakRuleWhenAnyErrorOccured true and
				// BreakRuleWhenOracleNotAvailable false.
				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(psRULE_DEF_1[2]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
				try { OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(psRULE_DEF_1[1]) == 1; } catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }

				bResult = true;
			}
			catch (Exception exp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
			}
			return (bResult);
		}

		/// <summary>
		/// 4-gated layout. "6\t4\t\t\t\t\t0\t\t1" gives critical 6, BreakRuleWhenOracleNotAvailable
		/// false and BreakRuleWhenAnyErrorOccured true.
		/// </summary>
		public static bool FillLongestBlockedSessionRuleInfo(TellaVo.RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleLongestBlockedSessionTable OUT_objRule)
		{
			bool bResult = false;
			try
			{
				string sRULE_DEF_1 = IN_RS.GetStringValue("RULE_DEF_1");
				if (string.IsNullOrEmpty(sRULE_DEF_1))
					return (bResult);

				List<string> psRULE_DEF_1 = sRULE_DEF_1.Split('\t').ToList();
				if (psRULE_DEF_1.Count <= 0)
					return (bResult);

				int rule_def1_testmode = 0;
				// Column 1 here is the gate value (rule_def1_testmode), not a flag as in the
				// ungated methods, so the same column carries a different meaning depending on the
				// method.
				try { rule_def1_testmode = int.Parse(psRULE_DEF_1[1]); } catch { rule_def1_testmode = 4; }
				if (rule_def1_testmode != 4)
					return (bResult);

				try { OUT_objRule.critical = int.Parse(psRULE_DEF_1[0]); } catch { OUT_objRule.critical = 0; }
				try { OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(psRULE_DEF_1[8]) == 1; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
				// Column 6 is read only after the gate has passed, so a rejected row leaves this
				// flag at its earlier value.
				try { OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(psRULE_DEF_1[6]) == 1; } catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }

				bResult = true;
			}
			catch (Exception exp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
				// The stack trace is logged separately from the exception text, so each failure
				// writes two fatal entries.
				log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
			}
			return (bResult);
		}
	} //end of OmegaWebApi : OmegaWebApiInterface
} //end of namespace DrateVo
