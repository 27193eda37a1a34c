/*
 * Picks, by table name, the object that holds that table's schema and asks it to test the table,
 * reporting progress through the callback given at construction. TestSqlTable is the only entry
 * point: each call builds a fresh Prepare object from the connection string and returns that
 * object's answer, so nothing is kept between calls. The class imposes no order between tables;
 * where a child table's foreign key points at a parent, any ordering of the two is left to the
 * caller.
 */
using RalriTor;
using RalriTor.SQLITE;
using log4net;
using AAM_DB_SQLITE.ADO;

namespace AAM_DB_SQLITE
{  
    /// <summary>
    /// Supplies the per-table check that SQLITE_COPIA leaves to its subclasses, as one switch over
    /// the table names this database knows.
    /// </summary>
    public class AAM_SQLITE_COPIA : SQLITE_COPIA
    {
        /// <summary>
        /// One logger for this type, obtained once through reflection when the class is first used;
        /// only the default branch of TestSqlTable writes to it.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Hands the progress callback to the base class; TestSqlTable reads it back as the
        /// inherited updateProgressMessage and passes it to each table object it builds.
        /// </summary>
        public AAM_SQLITE_COPIA(UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage) { }

        /// <summary>
        /// Returns the result of the matching table object's own TestSqlTable, or false when the
        /// name matches no case. The connection string goes unchanged into that object's
        /// constructor; this method does nothing else with it.
        /// </summary>
        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // The match is exact and case-sensitive, as C# string switches are: "valnevo_aam_map",
            // or a name with a trailing space, falls to the default branch. A null name matches no
            // case either and ends there too.
            switch (sqlTable)
            {
                // Although written first, default runs only when no case label matches; where a
                // label sits has no effect on which branch is taken. The name is logged as an
                // error and false returned, so to the caller an unknown table looks the same as a
                // failed test.
                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
                // Every case follows one pattern. For each Prepare class whose code is shown, the
                // label is the same string the class passes to its base constructor as the table
                // name; a new table needs both a case here and such a class, with the two names
                // kept equal.
                case "VALNEVO_AAM_RUNTIME_STAT":
                    var aamRuntimeStatTable = new PrepareAAMRuntimeStatTable(connectionString);
                    return aamRuntimeStatTable.TestSqlTable(updateProgressMessage);
                case "VALNEVO_AAM_ALERT":
                    var alertTable = new PrepareAlertTable(connectionString);
                    return alertTable.TestSqlTable(updateProgressMessage);
                // Parent of VALNEVO_AAM_CONSOLE_USER_MEMO, whose MOTHER_UUID references this
                // table's UUID with cascading delete.
                case "VALNEVO_AAM_CONSOLE":
                    var eventConsoleTable = new PrepareEventConsoleTable(connectionString);
                    return eventConsoleTable.TestSqlTable(updateProgressMessage);
                case "VALNEVO_AAM_CONSOLE_KEYWORD":
                    var eventKeywordTable = new PrepareEventKeywordTable(connectionString);
                    return eventKeywordTable.TestSqlTable(updateProgressMessage);
                // Parent of VALNEVO_AAM_CONSOLE_DELAY_ALERT: delay alert rows hang off instances,
                // not off console rows directly.
                case "VALNEVO_AAM_CONSOLE_INSTANCE":
                    var eventInstaneTable = new PrepareEventInstanceTable(connectionString);
                    return eventInstaneTable.TestSqlTable(updateProgressMessage);
                case "VALNEVO_AAM_CONSOLE_EAP_MEMO":
                    var eventEAPMemoTable = new PrepareEventEAPMemoTable(connectionString);
                    return eventEAPMemoTable.TestSqlTable(updateProgressMessage);
                case "VALNEVO_AAM_CONSOLE_ALERT_MEMO":
                    var eventAlertMemoTable = new PrepareEventAlertMemoTable(connectionString);
                    return eventAlertMemoTable.TestSqlTable(updateProgressMessage);
                case "VALNEVO_AAM_CONSOLE_ESCALATION_ENVIRONMENT":
                    var escalationEnvironmentTable = new PrepareEscalationEnvironmentTable(connectionString);
                    return escalationEnvironmentTable.TestSqlTable(updateProgressMessage);
                case "VALNEVO_AAM_CONSOLE_ESCALATION_USER":
                    var escalationUserTable = new PrepareEscalationUserTable(connectionString);
                    return escalationUserTable.TestSqlTable(updateProgressMessage);
                case "VALNEVO_AAM_CONSOLE_ESCALATION_ALERT":
                    var escalationAlertTable = new PrepareEscalationAlertTable(connectionString);
                    return escalationAlertTable.TestSqlTable(updateProgressMessage);
                case "VALNEVO_AAM_CONSOLE_DELAY_ALERT":
                    var eventDelayAlertTable = new PrepareEventDelayAlertTable(connectionString);
                    return eventDelayAlertTable.TestSqlTable(updateProgressMessage);
                case "VALNEVO_AAM_CONSOLE_USER_MEMO":
                    var eventUserMemoTable = new PrepareEventUserMemoTable(connectionString);
                    return eventUserMemoTable.TestSqlTable(updateProgressMessage);
                // Macro tables come in parent and item pairs; for the alert, e-mail, SMS and
                // service pairs whose schemas are shown, the item table's MOTHER_UUID references
                // the parent's UUID and deleting a parent deletes its items.
                case "VALNEVO_AAM_MACRO_ALERT":
                    var macroAlertTable = new PrepareMacroAlertTable(connectionString);
                    return macroAlertTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_MACRO_ALERT_ITEM":
                    var macroAlertItemTable = new PrepareMacroAlertItemTable(connectionString);
                    return macroAlertItemTable.TestSqlTable(updateProgressMessage);
                
                case "VALNEVO_AAM_MACRO_EMAIL":
                    var macroEmailTable = new PrepareMacroEmailTable(connectionString);
                    return macroEmailTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_MACRO_EMAIL_ITEM":
                    var macroEmailItemTable = new PrepareMacroEmailItemTable(connectionString);
                    return macroEmailItemTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_MACRO_SMS":
                    var macroSMSTable = new PrepareMacroSMSTable(connectionString);
                    return macroSMSTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_MACRO_SMS_ITEM":
                    var macroSMSItemTable = new PrepareMacroSMSItemTable(connectionString);
                    return macroSMSItemTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_MACRO_SERVICE":
                    var macroServiceTable = new PrepareMacroServiceTable(connectionString);
                    return macroServiceTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_MACRO_SERVICE_ITEM":
                    var macroServiceItemTable = new PrepareMacroServiceItemTable(connectionString);
                    return macroServiceItemTable.TestSqlTable(updateProgressMessage);

                // VALNEVO_AAM_MAP is the parent of both MAP_DOT and MAP_LINK, and MAP_DOT in turn
                // of MAP_DOT_RULE, so this group spans three levels of foreign keys.
                case "VALNEVO_AAM_MAP":
                    var mapTable = new PrepareMapTable(connectionString);
                    return mapTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_MAP_DOT":
                    var mapDotTable = new PrepareMapDotTable(connectionString);
                    return mapDotTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_MAP_DOT_RULE":
                    var mapDotRuleTable = new PrepareMapDotRuleTable(connectionString);
                    return mapDotRuleTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_MAP_LINK":
                    var mapLinkTable = new PrepareMapLinkTable(connectionString);
                    return mapLinkTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_MAP_STICKER":
                    var mapStickerTable = new PrepareMapStickerTable(connectionString);
                    return mapStickerTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_CONFIGURATION":
                    var configTable = new PrepareConfigTable(connectionString);
                    return configTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_CONSOLE_ARCHIVE":
                    var eventArchiveTable = new PrepareEventArchiveTable(connectionString);
                    return eventArchiveTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_EVENT_FIRED":
                    var eventFiredTable = new PrepareEventFiredTable(connectionString);
                    return eventFiredTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_KB":
                    var kbTable = new PrepareKBTable(connectionString);
                    return kbTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_MACRO_PROGRAM":
                    var macroProgramTable = new PrepareMacroProgramTable(connectionString);
                    return macroProgramTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_MACRO_PROGRAM_ITEM":
                    var macroProgramItemTable = new PrepareMacroProgramItemTable(connectionString);
                    return macroProgramItemTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_MACRO_ACCOUNT":
                    var macroAccountTable = new PrepareMacroAccountTable(connectionString);
                    return macroAccountTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_MACRO_ACCOUNT_ITEM":
                    var macroAccountItemTable = new PrepareMacroAccountItemTable(connectionString);
                    return macroAccountItemTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_MACRO_USER":
                    var macroUserTable = new PrepareMacroUserTable(connectionString);
                    return macroUserTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_AAM_MACRO_EVENT_ID":
                    var macroEventIDTable = new PrepareMacroEventIDTable(connectionString);
                    return macroEventIDTable.TestSqlTable(updateProgressMessage);
                    
                // Last case; a table name with no case of its own reaches the default branch and
                // comes back as false.
                case "VALNEVO_AAM_OCCUR":
                    var eventOccurTable = new PrepareEventOccurTable(connectionString);
                    return eventOccurTable.TestSqlTable(updateProgressMessage);
            }
        }

    }
}
