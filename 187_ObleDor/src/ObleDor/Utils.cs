/*
 * Holds the event record type, its serializable read-state types, and lookup of security parameter
 * text. RawWinEvent carries one event and formats it into summaries, full descriptions and
 * comparison keys. TranslateParameterText replaces "%%nnnn" tokens with text taken from an
 * embedded resource. GetSecParamText loads that resource lazily, once per OS generation, into the
 * static GlobalVariables dictionaries. Only then does it look tokens up, and every failure falls
 * back to the token itself. RawWinEventState keeps one RawWinOneEventState per log name, and
 * PurgeObsolete drops entries untouched for seven days.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Linq;
using System.IO;
using System.Reflection;

#region Utility classes, enums, etc
/// <summary>
/// Same numbers as the EVENTLOG_* constants, but it has no member for 0 (Success).
/// </summary>
public enum EventSeverity
{
    SeverityInformational = 1,
    SeverityWarning = 2,
    SeverityError = 4,
    SeverityAuditSuccess = 8,
    SeverityAuditFailure = 16,
    SeverityCritical = 32
}
#endregion

namespace ObleDor
{
    #region Global variables
    class GlobalVariables
    {
        public static Dictionary<string, string> g_dictSecParam2003;
        public static Dictionary<string, string> g_dictSecParam2008;
        public static Dictionary<string, string> g_dictSecParam2016;
        /// <summary>
        /// Only the text before the first dot is parsed: "6.1" gives 6, so W2008; "5.2" gives
        /// W2003; "10.0" gives W2016. Null, empty or non-numeric input such as "abc" defaults to
        /// W2016.
        /// </summary>
        public static RawWinEventOsVer DetermineOSVer(string osver)
        {
            if (string.IsNullOrEmpty(osver) || int.TryParse(osver.Split('.').First(), out var ver_num) != true)
                return RawWinEventOsVer.W2016;

            if (ver_num < 6) return RawWinEventOsVer.W2003;

            else if (ver_num >= 10) return RawWinEventOsVer.W2016;

            return RawWinEventOsVer.W2008;
        }
        static string GetSecParamContent(RawWinEventOsVer osver)
        {
            // Preset to the 2016 file so every enum value resolves to a name, even one outside the
            // switch.
            var filename = "sec_param_w2016.txt";
            switch (osver)
            {
                case RawWinEventOsVer.W2003:
                    filename = "sec_param_w2003.txt";
                    break;
                case RawWinEventOsVer.W2008:
                    filename = "sec_param_w2008.txt";
                    break;
                case RawWinEventOsVer.W2016:
                    filename = "sec_param_w2016.txt";
                    break;
            }

            var _assembly = Assembly.GetExecutingAssembly();
            // The resource name is "ObleDor.SecParams." plus the file name. If no such resource
            // exists the stream is null, the StreamReader constructor throws, and the private
            // GetSecParamText catch turns that into returning the raw token.
            using (var stream = _assembly.GetManifestResourceStream("ObleDor.SecParams." + filename))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
        /// <summary>
        /// Parses blocks in which an "Event ID: n" line is followed by its text line, producing
        /// keys shaped like "%%n" so they match the tokens TranslateParameterText finds. For
        /// example, "Event ID: 1537" followed by "Delete" stores "%%1537" mapped to "Delete". A
        /// later block with the same ID overwrites the earlier one.
        /// </summary>
        public static Dictionary<string, string> LoadSecParams(RawWinEventOsVer osver)
        {
            // sec_param_w2016.txt
            var dict = new Dictionary<string, string>();

            var lines = Array
                .ConvertAll<string, string>(GetSecParamContent(osver).Split('\n'), p => p.Trim())
                .ToList();

            var curr_key = string.Empty;

            foreach (var raw_line in lines)
            {
                if (string.IsNullOrEmpty(raw_line)) continue;

                if (raw_line.StartsWith("---"))
                {
                    // A "---" separator cancels a pending key, so an ID with no text line before
                    // the separator is dropped.
                    curr_key = string.Empty; continue;
                }
                else if (raw_line.StartsWith("Event ID:"))
                {
                    var eventid = raw_line.Substring("Event ID:".Length).Trim();
                    // A non-numeric ID leaves curr_key as it was instead of starting a new entry.
                    if (!string.IsNullOrEmpty(eventid) && int.TryParse(eventid, out var _))
                    {
                        curr_key = "%%" + eventid;
                    }
                    continue;
                }
                else if (!string.IsNullOrEmpty(curr_key))
                {
                    // Only the first non-empty line after an ID is kept; clearing the key makes
                    // the following lines ignored until the next "Event ID:".
                    dict[curr_key] = raw_line; curr_key = string.Empty;
                }
            }

            return dict;
        }
    }
    #endregion

    #region RawWinEventArc data container
    /// <summary>
    /// One event record; UserData and UserDataName are parallel arrays in which a name's index
    /// matches its value's index.
    /// </summary>
    public class RawWinEvent
    {
        public DateTime EventTimeUtc { get; set; }
        public int EventId { get; set; }
        public int EventSeverity { get; set; }
        public long EventRecNum { get; set; }
        public string EventCategory { get; set; }
        public string EventSource { get; set; }
        public string EventUser { get; set; }
        public string EventBody { get; set; }
        public string[] UserData { get; set; }
        public string[] UserDataName { get; set; }
        public string[] Keywords { get; set; }
        public DateTime? LogoffEventUtc { get; set; }
        /// <summary>
        /// Rebuilds both arrays on every call, costing time linear in their size. The two stay
        /// index-aligned only if they had equal lengths beforehand.
        /// </summary>
        public void AddUserData(string name, string value)
        {
            var dataElements = UserData == null ? new List<string>() : UserData.ToList();
            var dataNames = UserDataName == null ? new List<string>() : UserDataName.ToList();

            dataElements.Add(value);
            UserData = dataElements.ToArray();

            dataNames.Add(name);
            UserDataName = dataNames.ToArray();
        }
        public void AddKeyword(string value)
        {
            var keywords = Keywords == null ? new List<string>() : Keywords.ToList();

            keywords.Add(value);
            Keywords = keywords.ToArray();
        }
        /// <summary>
        /// A non-empty value set through the setter wins. Otherwise the XML is rebuilt from
        /// UserData on each read, not cached. For example, UserData ["a","b"] with UserDataName
        /// ["x"] gives a NAME="x" element holding "a", then an unnamed element holding "b". A null
        /// datum gives an empty element, and no user data gives null.
        /// </summary>
        public string xmlUserData
        {
            get
            {
                if (!string.IsNullOrEmpty(_xmlUserData))
                {
                    return _xmlUserData;
                }
                else if (UserData?.Length > 0)
                {
                    var root = new XElement("USER_DATA_LIST");
                    var idx = 0;

                    foreach (var datum in UserData)
                    {
                        var dataelement = new XElement("USER_DATA");
                        if (UserDataName?.Length > 0 && idx < UserDataName.Length)
                        {
                            dataelement.SetAttributeValue("NAME", UserDataName[idx]);
                        }
                        dataelement.SetValue(datum ?? string.Empty);
                        root.Add(dataelement);
                        idx += 1;
                    }

                    return root.ToString();
                }
                else
                {
                    return null;
                }
            }
            set
            {
                _xmlUserData = value;
            }
        }
        private string _xmlUserData { get; set; }
        public Guid CoreUUID { get; set; }

        /// <summary>
        /// Metadata fields must match exactly, using ordinal string equality. Body and UserData are
        /// compared only when both sides have them, and UserDataName is not compared. Timestamps
        /// may differ in either direction by up to allowedLapses seconds, inclusive: 10:00:00
        /// against 10:01:00 is 60 seconds, which passes with the default.
        /// </summary>
        public bool IsSameEvent(RawWinEvent evt, int allowedLapses = 60)
        {
            #region same event critieria for metadata
            if (this.EventId != evt.EventId) return false;
            if (this.EventSeverity != evt.EventSeverity) return false;
            if (this.EventCategory != evt.EventCategory) return false;
            if (this.EventSource != evt.EventSource) return false;
            if (this.EventUser != evt.EventUser) return false;
            #endregion

            if (string.IsNullOrEmpty(this.EventBody) == false &&
                string.IsNullOrEmpty(evt.EventBody) == false &&
                this.EventBody != evt.EventBody)
            {
                //
                // Warning (string.IsNullOrEmpty(...) == false):
                //
                // - Ignore empty EventBody to handle the condition where Application has
                //   logged messages of same event but for some reason some of its even body text
                //   is not available. So, need to compare those with avaialble even body to prevent it
                //   from getting dropped out from the event stream.
                //

                return false;
            }

            #region same event critieria for user data
            // If either side has no user data, this check is skipped, so an event missing its data
            // still counts as the same as one that has it.
            if (this.UserData?.Length > 0 &&
                evt.UserData?.Length > 0)
            {
                if (this.UserData.Length != evt.UserData.Length) return false;
                for (int i = 0; i < this.UserData.Length; i++)
                {
                    if (this.UserData[i] != evt.UserData[i]) return false;
                }
            }

            return Math.Abs(evt.EventTimeUtc.Subtract(this.EventTimeUtc).TotalSeconds) <= allowedLapses;
            #endregion
        }
        /// <summary>
        /// Maps the EVENTLOG_* severity codes; 4 and any unknown code both read "Informational".
        /// </summary>
        public string EventSeverityText
        {
            get
            {
                switch (EventSeverity)
                {
                    case 0:
                        return "Success";
                    case 1:
                        return "Error";
                    case 2:
                        return "Warning";
                    case 8:
                        return "Audit Success";
                    case 16:
                        return "Audit Failure";
                    case 32:
                        return "Critical";
                    case 4:
                    default:
                        return "Informational";
                }
            }
        }
        /// <summary>
        /// Loads the dictionary for the given OS generation on first use, then reads it under a
        /// lock on that dictionary. A missing key raises KeyNotFoundException, which the inner
        /// catch turns into the token itself. A failed load is caught by the outer catch; because
        /// the field stays null, the next call tries to load again.
        /// </summary>
        private static string GetSecParamText(string Id, RawWinEventOsVer ver)
        {
            try
            {
                switch (ver)
                {
                    case RawWinEventOsVer.W2003:

                        if (GlobalVariables.g_dictSecParam2003 == null)
                        {
                            GlobalVariables.g_dictSecParam2003 = GlobalVariables.LoadSecParams(ver);
                        }
                        lock (GlobalVariables.g_dictSecParam2003)
                        {
                            try
                            {
                                return GlobalVariables.g_dictSecParam2003[Id];
                            }
                            catch
                            {
                                return Id;
                            }
                        }

                    case RawWinEventOsVer.W2008:

                        if (GlobalVariables.g_dictSecParam2008 == null)
                        {
                            GlobalVariables.g_dictSecParam2008 = GlobalVariables.LoadSecParams(ver);
                        }
                        lock (GlobalVariables.g_dictSecParam2008)
                        {
                            try
                            {
                                return GlobalVariables.g_dictSecParam2008[Id];
                            }
                            catch
                            {
                                return Id;
                            }
                        }
                    // W2016 and any other value share the 2016 table.
                    default:

                        if (GlobalVariables.g_dictSecParam2016 == null)
                        {
                            GlobalVariables.g_dictSecParam2016 = GlobalVariables.LoadSecParams(ver);
                        }
                        lock (GlobalVariables.g_dictSecParam2016)
                        {
                            try
                            {
                                return GlobalVariables.g_dictSecParam2016[Id];
                            }
                            catch
                            {
                                return Id;
                            }
                        }
                }
            }
            catch
            {
                return Id;
            }
        }
        /// <summary>
        /// Each "%%" followed by digits is looked up, and when it resolves every occurrence is
        /// replaced. For example, "Access %%1537" becomes "Access Delete" if the table maps
        /// "%%1537" to "Delete". Unknown tokens come back unchanged, so they stay in the text.
        /// </summary>
        private static string TranslateParameterText(string text, RawWinEventOsVer ver)
        {
            // "%%vvvv "
            var regex = new System.Text.RegularExpressions.Regex("%%\\d+");
            var matches = regex.Matches(text);
            if (matches?.Count > 0)
            {
                foreach (var match in matches)
                {
                    var Id = ((System.Text.RegularExpressions.Match)match).Value;
                    var s = GetSecParamText(Id, ver);
                    if (Id != s)
                    {
                        text = text.Replace(Id, s);
                    }
                }
            }
            return text;
        }
        /// <summary>
        /// The whole Id is the dictionary key, so it must be exactly "%%nnnn"; text around the
        /// token means no match and Id is returned. The quick check avoids loading any table for
        /// plain text, and a null Id throws at IndexOf.
        /// </summary>
        public static string GetSecParamText(string Id, string osver)
        {
            if (Id.IndexOf("%%") < 0)
                return Id;
            var ver = GlobalVariables.DetermineOSVer(osver);

            return GetSecParamText(Id, ver);
        }
        /// <summary>
        /// Skips OS detection and table loading when the text holds no "%%" marker; a null text
        /// throws at IndexOf.
        /// </summary>
        public static string TranslateParameterText(string text, string osver)
        {
            if (text.IndexOf("%%") < 0)
                return text;
            var ver = GlobalVariables.DetermineOSVer(osver);

            return TranslateParameterText(text, ver);
        }
        /// <summary>
        /// Produces "log,id,source", for example "App,1000,MyApp". With bIncludeTime it appends the
        /// UTC time to the second, formatted yyyy-MM-dd HH:mm:ss with no zone.
        /// </summary>
        public string GetCompare(string log_name, bool bIncludeTime = false)
        {
            var backString = $"{log_name},{this.EventId},{this.EventSource}";
            if (bIncludeTime) backString += $",{this.EventTimeUtc.ToString("yyyy-MM-dd HH:mm:ss")}";

            return backString;
        }
        /// <summary>
        /// The "n0" format adds the current culture's group separators, so 4624 can render as
        /// "4,624". For "VIMEvent" the first UserData entry takes the place of the event ID, and it
        /// is null when there is no user data.
        /// </summary>
        public string GetSummary(string log_name)
        {
            string backString;
            if (log_name == "VIMEvent")
            {
                string eventType = UserData?.FirstOrDefault();
                backString = $"{log_name} Log, Event Type: {eventType}, Source: {this.EventSource}, Severity: ";
            }
            else
            {
                backString = $"{log_name} Log, Event Id: {this.EventId:n0}, Source: {this.EventSource}, Severity: ";
            }

            // The default label's position does not matter in C#: 4 and any unlisted code produce
            // "Info.".
            switch (this.EventSeverity)
            {
                case 1:
                    backString += "Err.";
                    break;
                case 2:
                    backString += "Warn.";
                    break;
                default:
                    backString += "Info.";
                    break;
                case 8:
                    backString += "Audit(S)";
                    break;
                case 16:
                    backString += "Audit(F)";
                    break;
                case 32:
                    backString += "Critical";
                    break;
                case 0:
                    backString += "Success";
                    break;
            }

            return backString;
        }
        /// <summary>
        /// A supplied EventTime is printed as given; otherwise EventTimeUtc is converted to local
        /// time. TZ is appended as plain text and never used for conversion.
        /// </summary>
        public string GetFullDescription(string log_name, DateTime? EventTime, string TZ)
        {
            DateTime timestamp;
            if (EventTime.HasValue)
                timestamp = EventTime.Value;
            else
                timestamp = this.EventTimeUtc.ToLocalTime();
            if (log_name == "VIMEvent")
            { // { eventType, key }
                // The VIMEvent branch needs at least two UserData entries, the event type followed
                // by the key; fewer throws IndexOutOfRangeException, and null UserData throws
                // NullReferenceException.
                var eventType = UserData[0];
                var key = UserData[1];
                return
$@"Log: {log_name}
Event Key: {key}
Event Type: {eventType}
Event Time: {timestamp.ToString("yyyy-MM-dd HH:mm:ss")} {TZ}
Event Category: {EventCategory?.Trim()}
Event Severity: {EventSeverityText}
Event User: {EventUser}
Event Source: {EventSource}
Event Detail: {EventBody}
";
            }
            else
            {
                return
$@"Log: {log_name}
Event Rec#: {this.EventRecNum:n0}
Event ID: {this.EventId:n0}
Event Time: {timestamp.ToString("yyyy-MM-dd HH:mm:ss")} {TZ}
Event Category: {EventCategory?.Trim()}
Event Severity: {EventSeverityText}
Event User: {EventUser}
Event Source: {EventSource}
Event Detail: {EventBody}
";
            }
        }
        /// <summary>
        /// With treat_same_events the key is only "ID,SOURCE", so user and severity differences
        /// merge. Otherwise those fields are added as well. For example, ID 1000, source "app",
        /// null user and severity 4 give "1000,APP" or "1000,APP,,INFORMATIONAL". Uppercasing makes
        /// the key case-insensitive.
        /// </summary>
        public string GetKeyString(bool treat_same_events)
        {
            var backString = treat_same_events ?
                this.EventId.ToString() + "," + this.EventSource :
                this.EventId.ToString() + "," + this.EventSource + "," + this.EventUser + "," + this.EventSeverityText;

            return backString.ToUpper();
        }
    }
    /// <summary>
    /// Groups one log's events with the source machine's OS version and inventory lists.
    /// </summary>
    public class RawWinEventArc
    {
        public string machine { get; set; }
        public string log_name { get; set; }
        public string log_type { get; set; }
        public string osver { get; set; }                           // "6.1" Windows 7, "6.2" Windows 8, etc
        public string datastore { get; set; }
        public List<RawWinEvent> events { get; set; }
        //
        // for join with other information
        //
        public List<HotFixInfo> installed_hotfixes { get; set; }
        public List<MSIInstalledInfo> installed_software { get; set; }
        public List<NetworkShareInfo> shares { get; set; }
    }
    /// <summary>
    /// Per-log resume point; only the [DataMember] properties are serialized, so LastReadEventTime
    /// is never stored itself.
    /// </summary>
    [DataContract()]
    [Serializable]
    public class RawWinOneEventState
    {
        [DataMember()]
        public string logname { get; set; }                         // record context ID match
        [DataMember()]
        public long? LastReadEventId { get; set; }                  // the last observed event Id
        /// <summary>
        /// A local-time view of LastReadEventTimeUtc. Setting a value whose Kind is Unspecified
        /// treats it as local before converting it to UTC.
        /// </summary>
        public DateTime? LastReadEventTime
        {
            get { return this.LastReadEventTimeUtc?.ToLocalTime(); }
            set { this.LastReadEventTimeUtc = value?.ToUniversalTime(); }
        }
        [DataMember()]
        public DateTime? LastReadEventTimeUtc { get; set; }         // the last observed event timestamp
        [DataMember()]
        public DateTime? LastFireEventTimeUtc { get; set; }         // the last event we fired Alert
        [DataMember()]
        public string LogHashIdentifier { get; set; }               // a sentinel to see if the same log has been removed and re-created
        [DataMember()]
        public DateTime LastTouchTimeUtc { get; set; }              // meant for the caller to ditch the record that's not in active used over a certain period
    }
    [DataContract()]
    [Serializable]
    public class RawWinEventState
    {
        [DataMember()]
        public DateTime ThisRunTimeUtc { get; set; }
        /// <summary>
        /// In case the agent was stopped for a very long time, DON'T purge all the entries that were last touched over a predefined period (7 days).
        /// Ensure that there is one entry remaining: the most recently touched one is retained.
        /// </summary>
        public void PurgeObsolete()
        {
            // Keys are collected and removed after the loop, because a Dictionary cannot be
            // changed while it is being enumerated.
            var purge_list = new List<string>();

            string longest_lastupdate_key = null;
            RawWinOneEventState longest_lastupdate_state = null;

            // One pass finds the most recently touched entry (the first one wins ties) and marks
            // every entry aged seven days or more. For example, with ThisRunTimeUtc exactly 7.0
            // days after an entry's LastTouchTimeUtc, that entry is marked. If ThisRunTimeUtc was
            // never set it stays DateTime.MinValue, every age is negative, and nothing is purged.
            foreach (var pair in this.log2state)
            {
                if (longest_lastupdate_state == null)
                {
                    longest_lastupdate_key = pair.Key;
                    longest_lastupdate_state = pair.Value;
                }
                else if (longest_lastupdate_state.LastTouchTimeUtc < pair.Value.LastTouchTimeUtc)
                {
                    longest_lastupdate_key = pair.Key;
                    longest_lastupdate_state = pair.Value;
                }

                if (this.ThisRunTimeUtc.Subtract(pair.Value.LastTouchTimeUtc).TotalDays >= 7)
                {
                    purge_list.Add(pair.Key);
                }
            }

            if (longest_lastupdate_state != null)
            {
                foreach (var purge_key in purge_list)
                {
                    // The newest entry survives even when it is stale itself, so a populated
                    // dictionary never ends up empty.
                    if (purge_key != longest_lastupdate_key)
                        this.log2state.Remove(purge_key);
                }
            }
        }
        /// <summary>
        /// Keyed by log name; the initializer means a newly constructed state starts empty rather
        /// than null.
        /// </summary>
        [DataMember()]
        public Dictionary<string, RawWinOneEventState> log2state { get; set; } = new Dictionary<string, RawWinOneEventState>();
    }
    #endregion

    #region others
    #region CTrustee
    public class TrusteeInfo
    {
        public string Domain { get; set; }
        public string Name { get; set; }
        public uint AccessMask { get; set; }
        public uint AceFlags { get; set; }
        public uint AceType { get; set; }

        public string AccountName
        {
            get
            {
                // The comparison ignores case. An empty Domain or "BUILTIN" yields only Name;
                // otherwise the result is "Domain\Name", for example "CORP\svc".
                if (string.IsNullOrEmpty(Domain) || string.Compare(Domain, "BUILTIN", true) == 0)
                {
                    return Name;
                }
                return $@"{Domain}\{Name}";
            }
        }
    }
    #endregion

    public class NetworkShareInfo
    {
        public string name { get; set; }
        public string path { get; set; }
        public string status { get; set; }
        public bool AllowMaximum { get; set; }
        public uint? MaximumAllowed { get; set; }
        public string sAllowMaximum { get; set; }
        public string Description { get; set; }

        #region Constructor of Object
        /// <summary>
        /// Creating both ACL lists here lets callers add trustees without checking for null first.
        /// </summary>
        public NetworkShareInfo()
        {
            #region Field
            ShareDACL = new List<TrusteeInfo>();
            DirectoryDACL = new List<TrusteeInfo>();
            #endregion
        }
        #endregion

        public List<TrusteeInfo> ShareDACL { get; set; }
        public List<TrusteeInfo> DirectoryDACL { get; set; }
    }
    /// <summary>
    /// One installed update; utcInstalledOn is null when no install time is known.
    /// </summary>
    public class HotFixInfo
    {
        public string HotFixID { get; set; }
        public string InstalledBy { get; set; }
        public DateTime? utcInstalledOn { get; set; }
        public string Description { get; set; }
    }
    /// <summary>
    /// One installed product entry; bNonMSI marks entries that are not MSI installs.
    /// </summary>
    public class MSIInstalledInfo
    {
        public string DisplayName { get; set; }
        public string DisplayVersion { get; set; }
        public string Installation { get; set; }           // in yyyyMMdd format
        public string Publisher { get; set; }
        public DateTime? utcInstalledOn { get; set; }
        public bool bNonMSI { get; set; }
    }
    #endregion
}
