/*
 * Turns a timestamp pattern made of tokens such as yyyy, MM, dd, HH, mm and ss into a regular
 * expression, then uses it to pull a timestamp out of a line of text. The constructor splits the
 * pattern into typed elements (fmtArray) and their source text (tokArray). It builds regexString
 * with exactly one capturing group per element, and Test relies on that pairing by reading group
 * i+1 for element i. Test fills the year, month, day, time, milliseconds and UTC offset from the
 * groups, takes any missing date parts from a reference time, and builds a local DateTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.ServiceProcess;
using System.Management;
using System.Net.NetworkInformation;
using System.Globalization;
using DrasaRex;
using log4net;

namespace DrareVel
{
	/// <summary>
	/// TSFormat class that implements Timestamp formatting intelligently.
	/// </summary>
	public class TSFormat
	{
		static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Month and day names are in calendar order, so in Test a month's index plus one is its
		/// month number; the regex is matched with IgnoreCase, so "jan" or "JANUARY" also match.
		/// </summary>
		string[] FullMonthNames = new string[] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
		string[] AbrevMonthNames = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
		/// <summary>
		/// Day names only feed the regex for dddd and ddd; Test reads no value from those groups,
		/// so a weekday is matched but never checked against the date.
		/// </summary>
		string[] FullDayNames = new string[] { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
		string[] AbrevDayNames = new string[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };

		/// <summary>
		/// fmtArray[i] is the element type and tokArray[i] the pattern text it came from;
		/// regexString holds one capturing group per index, in the same order.
		/// </summary>
		public TSFormatElementType[] fmtArray;
		public string[] tokArray;
		public string regexString;


		/// <summary>
		/// Tokenizes TString greedily from left to right, then builds regexString; for example
		/// "yyyy-MM-dd HH:mm" becomes yyyy, "-", MM, "-", dd, " ", HH, ":", mm. Any character that
		/// starts no known token becomes literal text, so no pattern is rejected.
		/// </summary>
		public TSFormat(string TString)
		{
			var tempFmt = new List<TSFormatElementType>();
			var tempTok = new List<string>();
			var tokenDict = new Dictionary<string, TSFormatElementType>
			{
				{"yyyy", TSFormatElementType.TSFMT_yyyy },
				{"MMMM", TSFormatElementType.TSFMT_MMMM },
				{"dddd", TSFormatElementType.TSFMT_dddd },
				{"MMM", TSFormatElementType.TSFMT_MMM },
				{"ddd", TSFormatElementType.TSFMT_ddd },
				{"mms", TSFormatElementType.TSFMT_mms },
				{"hh", TSFormatElementType.TSFMT_hh },
				{"HH", TSFormatElementType.TSFMT_HH },
				{"#h", TSFormatElementType.TSFMT_sh },
				{"#H", TSFormatElementType.TSFMT_sH },
				{"mm", TSFormatElementType.TSFMT_mm },
				{"ss", TSFormatElementType.TSFMT_ss },
				{"nn", TSFormatElementType.TSFMT_nn },
				{"tt", TSFormatElementType.TSFMT_tt },
				{"dd", TSFormatElementType.TSFMT_dd },
				{"#d", TSFormatElementType.TSFMT_sd },
				{"MM", TSFormatElementType.TSFMT_MM },
				{"yy", TSFormatElementType.TSFMT_yy },
				{"gg", TSFormatElementType.TSFMT_NONE },	// skippable
				{"h", TSFormatElementType.TSFMT_h },
				{"H", TSFormatElementType.TSFMT_H },
				{"m", TSFormatElementType.TSFMT_m },
				{"s", TSFormatElementType.TSFMT_s },
				{"t", TSFormatElementType.TSFMT_t },
				{"d", TSFormatElementType.TSFMT_d },
				{"M", TSFormatElementType.TSFMT_M },
				{"y", TSFormatElementType.TSFMT_y },
				{"TZ", TSFormatElementType.TSFMT_TZ },
				{"?", TSFormatElementType.TSFMT_Wildcard },
			};

			int i = 0;
			while (i < TString.Length)
			{
				bool match = false;
				// Keys are tried longest first so that "yyyy" is taken before "yy" or "y", and
				// "MMMM" before "MMM", "MM" or "M".
				var order = tokenDict.Keys.ToList();
				order.Sort((m1, m2) => { return m1.Length > m2.Length ? -1 : 1; });
				foreach (string t in order)
				{
					int len = t.Length;
					// The bounds check keeps Substring from running past the end of the pattern
					// when a long key is tried near its last characters.
					if (i + len <= TString.Length && TString.Substring(i, len) == t)
					{
						tempFmt.Add(tokenDict[t]);
						tempTok.Add(t);
						i += len;
						match = true;
						break;
					}
				}
				// Consecutive unmatched characters are merged into one literal token, so ", " or
				// the "T" in "ddTHH" become a single element and a single capture group.
				if (!match)
				{
					int idx = tempFmt.Count - 1;
					if (idx >= 0 && tempFmt[idx] == TSFormatElementType.TSFMT_const)
					{
						tempTok[idx] += TString.Substring(i, 1);
					}
					else
					{
						tempFmt.Add(TSFormatElementType.TSFMT_const);
						tempTok.Add(TString.Substring(i, 1));
					}
					++i;
				}
			}

			// Each case appends exactly one parenthesized group, and the alternations inside it
			// are not captured separately, which keeps the group count equal to the element count
			// that Test checks.
			regexString = String.Empty;
			for (int idx = 0; idx < tempFmt.Count; idx++)
			{
				TSFormatElementType v = tempFmt[idx];
				string t = tempTok[idx];
				switch (v)
				{
					case TSFormatElementType.TSFMT_const:
						// Only a literal that is exactly one space or one tab becomes \s, which
						// matches any single whitespace character; longer literals containing
						// spaces are matched as written.
						if (t == " " || t == "\t")
						{
							regexString += @"(\s)";
						}
						else if (Constants.regexReserved.Contains(t))
						{
							// Tokens listed in Constants.regexReserved are escaped by prefixing a
							// backslash; any other literal goes through Regex.Escape.
							regexString += @"(\" + t + ")";
						}
						else
						{
							regexString += @"(" + Regex.Escape(t) + ")";
						}
						break;

					case TSFormatElementType.TSFMT_MMMM:
						regexString += @"(" + String.Join("|", FullMonthNames) + ")";
						break;

					case TSFormatElementType.TSFMT_dddd:
						regexString += @"(" + String.Join("|", FullDayNames) + ")";
						break;

					case TSFormatElementType.TSFMT_MMM:
						regexString += @"(" + String.Join("|", AbrevMonthNames) + ")";
						break;

					case TSFormatElementType.TSFMT_ddd:
						regexString += @"(" + String.Join("|", AbrevDayNames) + ")";
						break;

					case TSFormatElementType.TSFMT_mms:
						regexString += @"(\d\d\d)";		// if this occurs, it must be exactly 3 digits
						break;

					case TSFormatElementType.TSFMT_nn:
						regexString += @"(\d\d)";		// 2-digit ms
						break;

					case TSFormatElementType.TSFMT_yyyy:
						regexString += @"(\d\d\d\d)";	// 4-digit year
						break;

					case TSFormatElementType.TSFMT_yy:
						regexString += @"(\d\d)";		// 2-digit year
						break;

					case TSFormatElementType.TSFMT_y:
						regexString += @"(\d\d|\d)";	// 1-2 digit year
						break;

					case TSFormatElementType.TSFMT_MM:
						regexString += @"(0[1-9]|1[0-2])";		// 2-digit month
						break;

					case TSFormatElementType.TSFMT_M:
						regexString += @"(1[0-2]|[1-9])";		// 1-2 digit month
						break;

					case TSFormatElementType.TSFMT_dd:
						regexString += @"(0[1-9]|[1-2]\d|3[0-1])";	// 2-digit day
						break;

					case TSFormatElementType.TSFMT_sd:
						regexString += @"([0|\s][1-9]|[1-2]\d|3[0-1])";	// 2-digit day with space or zero padding
						break;

					case TSFormatElementType.TSFMT_d:
						regexString += @"(3[0-1]|[1-2]\d|[1-9])";		// 1-2 digit day
						break;

					case TSFormatElementType.TSFMT_hh:
						regexString += @"(0\d|1[0-2])";	// 12-hr, 2-digit hour
						break;

					case TSFormatElementType.TSFMT_sh:
						regexString += @"([0|\s]\d|1[0-2])";	// 12-hr 2-digit hour with space or zero padding
						break;

					case TSFormatElementType.TSFMT_h:
						regexString += @"(1[0-2]|\d)";	// 12-hr, 1-2 digit hour
						break;

					case TSFormatElementType.TSFMT_HH:
						regexString += @"(0\d|1\d|2[0-3])";	// 24-hr, 2-digit hour
						break;

					case TSFormatElementType.TSFMT_sH:
						regexString += @"([0|\s]\d|1\d|2[0-3])";	// 24-hr, 2-digit hour with space or zero padding
						break;

					case TSFormatElementType.TSFMT_H:
						regexString += @"(2[0-3]|1\d|\d)";	// 24-hr, 1-2 digit hour
						break;

					case TSFormatElementType.TSFMT_mm:
					case TSFormatElementType.TSFMT_ss:
						regexString += @"([0-5]\d)";	// 2-digit minute/second
						break;

					case TSFormatElementType.TSFMT_m:
					case TSFormatElementType.TSFMT_s:
						regexString += @"([1-5]\d|\d)";	// 1-2 digit minute/second
						break;

					case TSFormatElementType.TSFMT_tt:
						regexString += @"(AM|PM)";		// 12-hr hour AM/PM specifier
						break;

					case TSFormatElementType.TSFMT_t:
						regexString += @"(A|P)";		// 12-hr hour A/P specifier
						break;

					case TSFormatElementType.TSFMT_TZ:
						regexString += @"(Z|[+|-][0-2]\d:[0-5]\d|[+|-]\d+)";	// timezone UTC, +/-hh:mm, or +/- minutes
						break;

					case TSFormatElementType.TSFMT_Wildcard:
						regexString += @"(.)";			// wildcard character
						break;

					case TSFormatElementType.TSFMT_NONE:	// skippable
						// gg matches one or more of any character and is greedy, so it takes as
						// much of the line as still lets the following elements match; Test
						// ignores its value.
						regexString += @"(.+)";
						break;
				}
			}
			this.fmtArray = tempFmt.ToArray();
			this.tokArray = tempTok.ToArray();
		}

		/// <summary>
		/// Returns true and sets t when strLine contains a match whose fields form a valid date;
		/// ftime is the reference used to fill a missing year, month or day. utcBias is set only
		/// for a TZ element, in minutes with the sign as written. Every failure, including
		/// exceptions, returns false with t null, but matchedValue keeps the matched text once the
		/// regex has matched.
		/// </summary>
		public bool Test(string strLine, DateTime ftime, out DateTime? t, out int? utcBias, out string matchedValue)
		{
			t = null;
			matchedValue = null;
			utcBias = null;
			try
			{
				int? yr = null;
				int? mo = null;
				int? dy = null;
				int hr = 0;
				int mn = 0;
				int sc = 0;
				int ms = 0;
				bool? pm = null;

				// The regex is not anchored, so the first match anywhere in the line is used, and
				// IgnoreCase lets names and AM/PM match in any case.
				var match = Regex.Match(strLine, this.regexString, RegexOptions.IgnoreCase);
				if (match != null && match.Success)
				{
					matchedValue = match.Value;
					GroupCollection groups = match.Groups;
					// Guards the one-group-per-element pairing; the exception is caught below and
					// becomes a false return.
					if (groups.Count != fmtArray.Length + 1)
						throw new MyUserException("Unexpected Regular Expression Result");

					for (int i = 0; i < fmtArray.Length; i++)
					{
						Group g = groups[i + 1];
						switch (fmtArray[i])
						{
							case TSFormatElementType.TSFMT_const:
								break;
							case TSFormatElementType.TSFMT_yyyy:
								yr = Int32.Parse(g.Value);
								break;
							case TSFormatElementType.TSFMT_MMMM:
								// Finds the name that contains the matched text, ignoring case;
								// since the regex only matches listed names, this gives the
								// month's position, e.g. "march" gives index 2, month 3.
								int idx = Array.FindIndex(FullMonthNames, m => (m.IndexOf(g.Value, StringComparison.InvariantCultureIgnoreCase) >= 0));
								if (idx < 0) return false;
								mo = idx + 1;
								break;
							case TSFormatElementType.TSFMT_MMM:
								int jdx = Array.FindIndex(AbrevMonthNames, m => (m.IndexOf(g.Value, StringComparison.InvariantCultureIgnoreCase) >= 0));
								if (jdx < 0) return false;
								mo = jdx + 1;
								break;
							case TSFormatElementType.TSFMT_mms:
								if (!Int32.TryParse(g.Value, out ms))
									return false;
								break;
							case TSFormatElementType.TSFMT_nn:
								// Two digits are hundredths, so "45" gives 450 ms; three digits
								// (mms) are taken as milliseconds as they stand.
								ms = Int32.Parse(g.Value) * 10;
								break;
							case TSFormatElementType.TSFMT_tt:
								switch (g.Value.ToUpper())
								{
									case "AM": pm = false; break;
									case "PM": pm = true; break;
									default: return false;
								}
								break;
							case TSFormatElementType.TSFMT_t:
								switch (g.Value.ToUpper())
								{
									case "A": pm = false; break;
									case "P": pm = true; break;
									default: return false;
								}
								break;
							case TSFormatElementType.TSFMT_TZ:
								// Z gives 0. A signed value is read first as hh:mm, e.g. "-05:30"
								// gives -330 minutes, and failing that as plain minutes, e.g.
								// "+90" gives 90. If both fail, as with "+25:00", Test returns
								// false.
								var gu = g.Value.ToUpper();
								if (gu == "Z")	// UTC
								{
									utcBias = 0;
								}
								else if(g.Value.StartsWith("+") || g.Value.StartsWith("-"))	// hh:mm
								{
									try
									{
										DateTime utc = DateTime.ParseExact(g.Value.Substring(1), "HH:mm", CultureInfo.InvariantCulture);
										utcBias = utc.Hour * 60 + utc.Minute;
										if (g.Value.StartsWith("-")) utcBias = -utcBias;
									}
									catch
									{
										try
										{
											utcBias = Int32.Parse(g.Value.Substring(1));		// +/- minutes
											if (g.Value.StartsWith("-")) utcBias = -utcBias;
										}
										catch	// timezone parse went nuclear
										{
											return false;
										}
									}
								}
								break;
							case TSFormatElementType.TSFMT_hh:
							case TSFormatElementType.TSFMT_HH:
							case TSFormatElementType.TSFMT_h:
							case TSFormatElementType.TSFMT_H:
							case TSFormatElementType.TSFMT_sh:
							case TSFormatElementType.TSFMT_sH:
								// TrimStart removes the leading space allowed by the padded #h, #H
								// and #d forms, e.g. " 9" gives 9.
								hr = Int32.Parse(g.Value.TrimStart());
								break;
							case TSFormatElementType.TSFMT_mm:
							case TSFormatElementType.TSFMT_m:
								mn = Int32.Parse(g.Value.TrimStart());
								break;
							case TSFormatElementType.TSFMT_ss:
							case TSFormatElementType.TSFMT_s:
								sc = Int32.Parse(g.Value.TrimStart());
								break;
							case TSFormatElementType.TSFMT_yy:
							case TSFormatElementType.TSFMT_y:
								yr = Int32.Parse(g.Value.TrimStart());		// year-2000
								break;
							case TSFormatElementType.TSFMT_MM:
							case TSFormatElementType.TSFMT_M:
								mo = Int32.Parse(g.Value.TrimStart());
								break;
							case TSFormatElementType.TSFMT_dd:
							case TSFormatElementType.TSFMT_sd:
							case TSFormatElementType.TSFMT_d:
								dy = Int32.Parse(g.Value.TrimStart());
								break;
						}
					}
					// Two-digit years use a window: 31 to 99 become 1931 to 1999, and 0 to 30
					// become 2000 to 2030, e.g. "98" gives 1998 and "17" gives 2017. A null year
					// compares false and is left alone.
					if (yr < 100)
					{
						if (yr > 30)
							yr += 1900;
						else
							yr += 2000;
					}
					// These range checks also compare false for null, so a missing month or day
					// passes through to the inference below.
					if (mo <= 0 || mo>12)
						return false;
					if (dy <= 0 || dy>31)
						return false;

					// Converts to 24-hour time only when an AM/PM element matched: 3 PM gives 15,
					// 12 PM stays 12, and 12 AM gives 0; without one, hr is used as read.
					if(pm==true)
					{
						if (hr < 12)
							hr += 12;
					}
					else if (pm == false && hr == 12)
					{
						hr = 0;
					}

					// Partial timestamp - infer date from current timestamp ftime
					if (yr == null || mo == null || dy == null)
					{
						// tmp is midnight of the reference day, so an inferred date may equal that
						// day but never fall after it.
						var tmp = new DateTime(ftime.Year, ftime.Month, ftime.Day, 0, 0, 0);
						// Only three cases are filled: no date at all, day only, and month with
						// day; any other mix, such as a year alone or a month without a day,
						// returns false.
						if (yr == null && mo == null && dy == null)
						{
							yr = ftime.Year;
							mo = ftime.Month;
							dy = ftime.Day;
						}
						else if (yr == null && mo == null && dy != null)
						{
							yr = ftime.Year;
							mo = ftime.Month;
							// Steps back one month at a time until the day fits the month and is
							// not after the reference day. With a reference of 27 May 2017 and day
							// 31, May 31 is later and April has only 30 days, so March 31 2017 is
							// chosen.
							while (dy > DateTime.DaysInMonth((int)yr, (int)mo) || new DateTime((int)yr, (int)mo, (int)dy, 0, 0, 0) > tmp)      // e.g. 5/31/2017 > 5/27/2017
							{
								if (mo > 1)
									mo -= 1;						// last month, same year
								else
								{
									yr -= 1;						// e.g. 1/31/2017 > 12/31/2016
									mo = 12;
								}
							}
						}
						else if (yr == null && mo != null && dy != null)
						{
							yr = ftime.Year;
							// Only the year is inferred here, so Feb 29 read in a non-leap
							// reference year makes the DateTime constructor throw, and Test
							// returns false.
							if (new DateTime((int)yr, (int)mo, (int)dy, 0, 0, 0) > tmp)      // e.g. Sun 12/31/2017 > 12/10/2017 (Sun)
							{
								yr -= 1;
							}
						}
						else
							return false;
					}
					// Build timestamp
					t = (new DateTime((int)yr, (int)mo, (int)dy, hr, mn, sc, DateTimeKind.Local)).AddMilliseconds(ms);
					// The result has Local kind with milliseconds added afterwards; any UTC offset
					// is returned separately in utcBias and is not applied to t.
					return true;
				}
				return false;
			}
			catch(Exception x)
			{
				// Parse failures and impossible dates such as 31 April, which make the DateTime
				// constructor throw, end here as a false return with a debug log entry.
				log.DebugFormat("Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
				return false;
			}
		}

	}
}
