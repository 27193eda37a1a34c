/*
 * Runs the database page of the setup wizard. The constructor loads the stored SQL settings into
 * the shared GlobalVariables and shows them in the controls, and EnableControls then shows only
 * the fields that the chosen database type needs. The Install handler checks the entries, writes
 * them back to GlobalVariables, runs the OmegaSetupCore tests and opens the Progress form. The
 * database list fetched from a drop-down or Refresh is built after UpdateSQLLogonPassword copies
 * the typed credentials into the globals that the connection string is made from. Code throughout
 * compares cboType.SelectedIndex with MySQLType values cast to int, so the combo's item order must
 * match the enum's numbers.
 */
using System;
using System.Windows.Forms;
using CalneNia;
using DrareVel;
using NorriTix;
using System.Data.SqlClient;
using System.Data;
using System.Data.Sql;
using System.Data.OleDb;
using TellaVo;
using GlobalVariables = CalneNia.GlobalVariables;

using log4net;
using System.Reflection;

namespace SETUP
{
    public partial class SQLConfig : Form
    {
        /// <summary>
        /// Tells Setup_FormClosed that this form is closing to hand over to another wizard form.
        /// Left false, closing the form ends the whole application.
        /// </summary>
        private bool bNotExitApp = false;
        /// <summary>
        /// One logger per class, named after SQLConfig through reflection on the running
        /// constructor's declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public SQLConfig()
        {
            InitializeComponent();
            // Title is built from the product name, display version and build version; an engine
            // alias, if any, is appended further down.
            Text = String.Format("{0} ({1} Build Version: {2}) - Database", GlobalVariables.ProductName, GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion);
            BackColor = Program.g_setupBkColor;

            // These three boxes are read-only and show only the identity the setup runs under, for
            // the user's reference.
            txAccount.Text = Environment.UserName;
            txDomain.Text = Environment.UserDomainName;
            txMachine.Text = Environment.MachineName;

            // Stored settings are looked up only when no server is in the globals yet, so values
            // already entered earlier in this run are not overwritten by stored ones.
            if( string.IsNullOrEmpty(GlobalVariables.g_SqlServer) )
            {
                string sqlRegKey = @"Software\Pelvatra\PELVATRA_OMEGA";
                if( GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR )
                {
                    // A secondary generator reads a suffixed key and, unlike the other engine
                    // types, gets no fallback when that lookup fails.
                    sqlRegKey += "@DAUGHTER";

                    OmegaSetupHelper.GetSqlSettings(sqlRegKey);
                }
                else
                {

					// For other engine types a second key is tried only when the first lookup
					// returns false.
					if( !OmegaSetupHelper.GetSqlSettings(sqlRegKey) )
                    {
                        OmegaSetupHelper.GetSqlSettings(@"Software\Pelvatra\PELVATRA_ALERT_MECHANISM");
                    }
                }
            }

            // Setting cboType.SelectedIndex raises cboType_SelectedIndexChanged, which resets
            // chkUseTrust or cboSMIAuth to a default. Each case therefore sets the type first and
            // its own values after, so the stored values win.
            switch( GlobalVariables.g_SqlType )
            {
                case MySQLType.SQLServer:
                    cboType.SelectedIndex = 0;
                    // An empty stored logon means Windows authentication, so the trusted box is
                    // ticked and all three credential boxes are blanked. Otherwise the stored
                    // password fills both the password and confirmation boxes so that the match
                    // check in btnNext_Click passes unchanged.
                    if( String.IsNullOrEmpty(GlobalVariables.g_SqlLogon) )
                    {
                        chkUseTrust.Checked = true;
                        txSqlAcct.Text = String.Empty;
                        txSqlPass.Text = String.Empty;
                        txSqlConfirm.Text = String.Empty;
                    }
                    else
                    {
                        chkUseTrust.Checked = false;
                        txSqlAcct.Text = GlobalVariables.g_SqlLogon;
                        txSqlPass.Text = GlobalVariables.g_SqlPassword;
                        txSqlConfirm.Text = GlobalVariables.g_SqlPassword;
                    }

                    chkTrustServerCertificate.Checked = GlobalVariables.g_TrustServerCertificate;
                    chkEncrypt.Checked = GlobalVariables.g_Encrypt;

                    // With no known server, a default server name is shown and no connection is
                    // tried here; the database list then fills on the first drop-down. A known
                    // server is queried at once, which can delay the form or show an error box
                    // before it appears.
                    if (String.IsNullOrEmpty(GlobalVariables.g_SqlServer))
                    {
						GlobalVariables.g_SqlServer = OmegaSetupCore.GetDefaultSQLServer();
                    }
                    else
                    {
                        FillDatabases(GlobalVariables.g_SqlServer, GlobalVariables.g_SqlDatabase);
                    }
                    cboSqlServer.Text = GlobalVariables.g_SqlServer;
                    break;

                case MySQLType.SQLServerCompact:
                    cboType.SelectedIndex = 1;
                    break;

                case MySQLType.SQLite:
                    cboType.SelectedIndex = 2;
                    break;

                // Maps the stored logon option onto the cboSMIAuth order used everywhere else: 0
                // SQL Server Authentication, 1 AD Password, 2 AD Integrated. Any other value,
                // including null, falls to 0.
                case MySQLType.SQLMI:
                    cboType.SelectedIndex = 3;
                    if(GlobalVariables.g_SMILogonOption == SQLMILogonOption.ADPASS)
                    {
                        cboSMIAuth.SelectedIndex = 1;
                    }
                    else if (GlobalVariables.g_SMILogonOption == SQLMILogonOption.ADINTEGRATE)
                    {
                        cboSMIAuth.SelectedIndex = 2;
                    }
                    else
                    {
                        cboSMIAuth.SelectedIndex = 0;
                    }
                    txSqlAcct.Text = GlobalVariables.g_SqlLogon;
                    txSqlPass.Text = GlobalVariables.g_SqlPassword;
                    txSqlConfirm.Text = GlobalVariables.g_SqlPassword;
                    cboSqlServer.Text = GlobalVariables.g_SqlServer;
                    cboDatabase.Text = GlobalVariables.g_SqlDatabase;
                    break;
            }

            // Needed even after the type handler ran, because changing chkUseTrust.Checked in code
            // does not raise its Click handler, so the controls would still reflect the handler's
            // default.
            EnableControls();

            if( !String.IsNullOrEmpty(GlobalVariables.g_EngineAlias) )
            {
                Text += " (" + GlobalVariables.g_EngineAlias + ")";
            }

            StartPosition = FormStartPosition.CenterScreen;

            // Subscribed last, after all setup in the constructor, so closing the form is the only
            // thing that triggers the exit logic.
            FormClosed += new FormClosedEventHandler(Setup_FormClosed);
        }

        /// <summary>
        /// Yields null unless the selected type is the managed-instance entry, so plain SQL Server
        /// connection strings carry no AD logon option. Index 1 gives ADPASS, 2 gives ADINTEGRATE,
        /// and 0 or -1 gives SQLSERVER.
        /// </summary>
        private SQLMILogonOption? GetSMILogonOption()
        {
            if( cboType.SelectedIndex != (int)MySQLType.SQLMI ) return null;
            switch (cboSMIAuth.SelectedIndex)
            {
                case 1:
                    return SQLMILogonOption.ADPASS;
                case 2:
                    return SQLMILogonOption.ADINTEGRATE;
            }
            return SQLMILogonOption.SQLSERVER;
        }

        /// <summary>
        /// Rebuilds cboDatabase from the server's "Databases" schema, using the credential and
        /// encryption globals rather than the text boxes, then reselects sql_database. An empty
        /// server leaves the list empty and only sets the text.
        /// </summary>
        private void FillDatabases(string sql_server, string sql_database)
        {
            try
            {
                cboDatabase.Items.Clear();
                
                if (!string.IsNullOrEmpty(sql_server))
                {
                    // Connection details come from GlobalVariables, so callers run
                    // UpdateSQLLogonPassword first when the boxes may differ from the stored
                    // values.
                    string conn_str = Utilities.MakeConnectionString(SQLType.SQLServer, sql_server, null, GetSMILogonOption(), GlobalVariables.g_SqlLogon, GlobalVariables.g_SqlPassword, GlobalVariables.g_TrustServerCertificate, GlobalVariables.g_Encrypt);

                    Cursor.Current = Cursors.WaitCursor;

                    try
                    {
                        using (SqlConnection conn = new SqlConnection(conn_str))
                        {
                            conn.Open();

                            foreach (DataRow db in conn.GetSchema("Databases").Rows)
                            {
                                string db_name = db.Field<string>("database_name");
                                cboDatabase.Items.Add(db_name);
                            }
                        }
                    }
                    catch (SqlException ex)
                    {
                        // A SqlException logs the error, shows it and returns before the text is
                        // restored; the cleared list then makes the next cboDatabase drop-down try
                        // again.
                        log.Error(ex.ToString());

                        MessageBox.Show(@"Could not retrieve available databases" + "\r\n" + ex.ExceptionToString() , GlobalVariables.ProductName);

                        return;
                    }
                }

                if (String.IsNullOrEmpty(sql_database))
                {
                    cboDatabase.Text = string.Empty;
                }
                else
                {
                    // FindStringExact ignores case, so a stored "sales" selects a listed "Sales".
                    // A name not on the server is kept as typed text, for example one not yet
                    // created.
                    int index = cboDatabase.FindStringExact(sql_database);
                    if (index >= 0)
                    {
                        cboDatabase.SelectedIndex = index;
                    }
                    else
                    {
                        cboDatabase.Text = sql_database;
                    }
                }
            }
            catch (Exception e)
            {
                // Any other exception is logged as fatal and swallowed; the finally block still
                // resets the cursor in every path.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Unless Back or Install set bNotExitApp beforehand, closing this form by any route,
        /// including Exit Setup or the title bar, ends the application.
        /// </summary>
        void Setup_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (!this.bNotExitApp)
            {
                Application.Exit();
            }
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();            
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // Must be set before Close, because FormClosed fires during Close and would otherwise
            // exit the application before the previous form could be shown.
            bNotExitApp = true;

            Close();

            // Goes back to the configuration form that matches the engine type; primary and any
            // unlisted type share the main configuration form.
            switch( GlobalVariables.g_eOmegaServiceType )
            {
                case EngineType.SECONDARY_GENERATOR:
                    {
                        DaughterConfiguration form = new DaughterConfiguration();
                        form.Show();
                        break;
                    }
                case EngineType.OFFLOAD_GENERATOR:
                    {
                        TrustedEngineConfiguration form = new TrustedEngineConfiguration();
                        form.Show();
                        break;
                    }
                case EngineType.PRIMARY_GENERATOR:
                default:
                    {
                        MainConfiguration form = new MainConfiguration();
                        form.Show();
                        break;
                    }
            }
        }

        /// <summary>
        /// Checks the entries for the selected type, stores them in GlobalVariables, runs the
        /// product SQL tests, and on success closes this form and opens Progress. Every failed
        /// check shows a message and returns with the form still open.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            string strError;

            switch (cboType.SelectedIndex)
            {
                case (int)MySQLType.SQLServer:
                case (int)MySQLType.SQLMI:
                {
                    if (string.IsNullOrEmpty(cboSqlServer.Text))
                    {
                        MessageBox.Show("Please specify SQL server", GlobalVariables.ProductName);
                        return;
                    }
                    
                    if (string.IsNullOrEmpty(cboDatabase.Text))
                    {
                        MessageBox.Show("Please specify SQL database", GlobalVariables.ProductName);
                        return;
                    }
                    
                    // Passwords are compared only where typed credentials are used: with SQL
                    // Server when the trusted box is clear, and with the managed instance unless
                    // AD Integrated (index 2) is chosen. For example, trusted SQL Server with
                    // mismatched boxes passes, because the boxes are ignored.
                    if ((cboType.SelectedIndex == (int)MySQLType.SQLMI ? cboSMIAuth.SelectedIndex != 2 : !chkUseTrust.Checked) && (txSqlPass.Text != txSqlConfirm.Text))
                    {
                        MessageBox.Show("Confirm password does not match SQL logon password", GlobalVariables.ProductName);
                        return;
                    }

                    // Globals are written before the tests below, which are called without
                    // arguments and run after this point.
                    GlobalVariables.g_SqlType = cboType.SelectedIndex == (int)MySQLType.SQLServer ? MySQLType.SQLServer : MySQLType.SQLMI;
                    GlobalVariables.g_SqlServer = cboSqlServer.Text;
                    GlobalVariables.g_SqlDatabase = cboDatabase.Text;
                    // True when an explicit logon and password are to be stored: managed instance
                    // with SQL or AD Password authentication, or SQL Server without a trusted
                    // connection.
                    bool b_YesCheck = false;

                    if( GlobalVariables.g_SqlType == MySQLType.SQLMI)
                    {
                        switch(cboSMIAuth.SelectedIndex)
                        {
                            case 1:
                                GlobalVariables.g_SMILogonOption = SQLMILogonOption.ADPASS;
                                b_YesCheck = true;
                                break;
                            case 2:
                                GlobalVariables.g_SMILogonOption = SQLMILogonOption.ADINTEGRATE;
                                break;
                            default:
                                GlobalVariables.g_SMILogonOption = SQLMILogonOption.SQLSERVER;
                                b_YesCheck = true;
                                break;
                        }
                    }
                    else
                    {
                        b_YesCheck = !chkUseTrust.Checked;
                        GlobalVariables.g_SMILogonOption = null;
                    }

                    if ( !b_YesCheck )
                    {
                        // Without explicit credentials the connection would run as the service
                        // account, which is refused when the local system account is selected.
                        // This refusal happens after the server, database and logon option globals
                        // have already been updated.
                        if (GlobalVariables.g_bUseLocalServiceAccount)
                        {
                            MessageBox.Show("Explicit SQL Logon must be used when Local System Account is used as service account", GlobalVariables.ProductName);
                            return;
                        }

                        GlobalVariables.g_SqlLogon = string.Empty;
                        GlobalVariables.g_SqlPassword = string.Empty;
                    }
                    else
                    {
                        GlobalVariables.g_SqlLogon = txSqlAcct.Text;
                        GlobalVariables.g_SqlPassword = txSqlPass.Text;
                    }

                    GlobalVariables.g_TrustServerCertificate = chkTrustServerCertificate.Checked;
                    GlobalVariables.g_Encrypt = chkEncrypt.Checked;

                    // The collation test runs first; any exception it throws is shown in its
                    // simple form and stops the install.
                    try
                    {
                        OmegaSetupCore.TestSqlCollation();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ExceptionSimpleToString(), GlobalVariables.ProductName);
                        return;
                    }

                    try
                    {
                        // A database that already holds the product's data is refused rather than
                        // overwritten. Any exception from this test is reported as a connection
                        // failure, whatever its cause.
                        if( OmegaSetupCore.TestSqlDatabaseUsed() )
                        {
                            MessageBox.Show(String.Format("SQL Database '{0}' contains TorsaTor already. Double check to make sure not overwriting existing data.", GlobalVariables.g_SqlDatabase), GlobalVariables.ProductName);
                            return;
                        }
                    }
                    catch
                    {
                        MessageBox.Show(String.Format("Could not connect to SQL Database '{0}'. Double check to make sure SQL Server information is specified correctly.", GlobalVariables.g_SqlDatabase), GlobalVariables.ProductName);
                        return;
                    }
                    break;
                }

                case (int)MySQLType.SQLServerCompact:
                    // If the Compact runtime is missing, the user may start its installation. On
                    // success the form closes with bNotExitApp still false, so Setup_FormClosed
                    // exits the application; a cancel or a failure keeps the form open.
                    if( !OmegaSetupCore.TestSqlCEV40Installed() )
                    {
                        if (MessageBox.Show("SQL Server Compact 4.0 must be installed first. Would you like to install?", GlobalVariables.ProductName, MessageBoxButtons.OKCancel) == DialogResult.OK)
                        {
                            if (OmegaSetupCore.InstallSqlCEV40(out strError))
                            {
                                log.Info(@"!!! Start installing SQL Server Compact 4.0");

                                Close();
                            }
                            else
                            {
                                MessageBox.Show(strError, GlobalVariables.ProductName);
                            }
                        }
                        
                        return;
                    }

                    // File-based types need no server, database or credentials, so these globals
                    // are blanked to keep stale SQL Server values from being used later.
                    GlobalVariables.g_SqlType = MySQLType.SQLServerCompact;
                    GlobalVariables.g_SqlServer = string.Empty;
                    GlobalVariables.g_SqlDatabase = string.Empty;
                    GlobalVariables.g_SqlLogon = string.Empty;
                    GlobalVariables.g_SqlPassword = string.Empty;
                    break;

                case (int)MySQLType.SQLite:
                    GlobalVariables.g_SqlType = MySQLType.SQLite;
                    GlobalVariables.g_SqlServer = string.Empty;
                    GlobalVariables.g_SqlDatabase = string.Empty;
                    GlobalVariables.g_SqlLogon = string.Empty;
                    GlobalVariables.g_SqlPassword = string.Empty;
                    break;
            }

            // The product checks run only when at least one of the three product flags is set. The
            // managed-instance type matches no case in the switch below, so it skips the
            // prerequisite check but still gets the product SQL test.
            if (GlobalVariables.g_bDoOmega || GlobalVariables.g_bDoAAM || GlobalVariables.g_bDoAOF)
            {
                switch( GlobalVariables.g_SqlType )
                {
                    case MySQLType.SQLServer:
                        try
                        {
                            Cursor.Current = Cursors.WaitCursor;

                            // The wait cursor is reset in finally so that it does not stay on
                            // after an early return.
                            if (!OmegaSetupCore.TestSqlPrerequisites(out strError))
                            {
                                MessageBox.Show(strError, GlobalVariables.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }
                        break;

                    case MySQLType.SQLServerCompact:
                    case MySQLType.SQLite:
                        // During an install with an engine alias, and without the
                        // relaxed-requirement flag, file-based databases are refused unless this
                        // is the first motor of a secondary generator.
                        if (GlobalVariables.g_operation == SetupOper.SETUP_INSTALL && !string.IsNullOrEmpty(GlobalVariables.g_EngineAlias) && !GlobalVariables.g_relaxRequirement )
                        {
                            if (GlobalVariables.g_eOmegaServiceType != EngineType.SECONDARY_GENERATOR || !GlobalVariables.g_bFirstMotor)
                            {
                                if (GlobalVariables.g_SqlType == MySQLType.SQLServerCompact)
                                {
                                    MessageBox.Show("Argent Advanced Clustering is not supported using SQL Server Compact", GlobalVariables.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return;
                                }
                                else if (GlobalVariables.g_SqlType == MySQLType.SQLite)
                                {
                                    MessageBox.Show("Argent Advanced Clustering is not supported using SQLite", GlobalVariables.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return;
                                }
                            }
                        }
                        break;
                }

                if (GlobalVariables.g_SqlType != MySQLType.SQLServerCompact && GlobalVariables.g_SqlType != MySQLType.SQLite)
                {
                    // Only the first set flag, in the order Omega, AAM, AOF, picks the test that
                    // runs, so with several flags set just one product is tested.
                    if (GlobalVariables.g_bDoOmega)
                    {
                        if (!OmegaSetupCore.TestOmegaSql(out strError))
                        {
                            MessageBox.Show(strError, GlobalVariables.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                    else if (GlobalVariables.g_bDoAAM)
                    {
                        if (!OmegaSetupCore.TestAAMSql(out strError))
                        {
                            MessageBox.Show(strError, GlobalVariables.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                    else if (GlobalVariables.g_bDoAOF )
                    {
                        if (!OmegaSetupCore.TestAOFSql(out strError))
                        {
                            MessageBox.Show(strError, GlobalVariables.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }

                    // Checked after the product test, against whatever g_bFirstMotor holds at that
                    // point. When it is false the install is refused for SQL Server and managed
                    // instance alike.
                    if (!GlobalVariables.g_bFirstMotor)
                    {
                        MessageBox.Show("Database is either used by Argent Advanced Clustering or not clean", GlobalVariables.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
            }

            // Flag set before Close so that the application keeps running while Progress takes
            // over.
            bNotExitApp = true;

            Close();

            Progress p = new Progress();
            p.Show();
        }

        /// <summary>
        /// Static helper that sets the shared Progress message and then asks Progress to refresh
        /// with the value true.
        /// </summary>
        private static void UpdateDatabaseMessage(string message)
        {
            Progress.message = message;
            Progress.UpdateProgess(true);
        }        

        /// <summary>
        /// Copies the credentials on screen into the globals that FillDatabases and
        /// CreateNewDatabase use to build connection strings. Trusted SQL Server, AD Integrated and
        /// file-based types store empty strings. The managed-instance branch leaves the certificate
        /// and encryption globals unchanged.
        /// </summary>
        private void UpdateSQLLogonPassword()
        {
            if (cboType.SelectedIndex == (int)MySQLType.SQLServer )
            {
                if (chkUseTrust.Checked)
                {
                    GlobalVariables.g_SqlLogon = string.Empty;
                    GlobalVariables.g_SqlPassword = string.Empty;
                }
                else
                {
                    GlobalVariables.g_SqlLogon = txSqlAcct.Text;
                    GlobalVariables.g_SqlPassword = txSqlPass.Text;
                }

                GlobalVariables.g_TrustServerCertificate = chkTrustServerCertificate.Checked;
                GlobalVariables.g_Encrypt = chkEncrypt.Checked;
            }
            else if(cboType.SelectedIndex == (int)MySQLType.SQLMI)
            {
                if (cboSMIAuth.SelectedIndex == 2)//Active Directory Integrated needs no username/password
                {
                    GlobalVariables.g_SqlLogon = string.Empty;
                    GlobalVariables.g_SqlPassword = string.Empty;
                }
                else
                {
                    GlobalVariables.g_SqlLogon = txSqlAcct.Text;
                    GlobalVariables.g_SqlPassword = txSqlPass.Text;
                }

            }
            else
            {
                GlobalVariables.g_SqlLogon = string.Empty;
                GlobalVariables.g_SqlPassword = string.Empty;
            }
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            // Refresh works only for the two server types; for file-based types the click does
            // nothing.
            if (cboType.SelectedIndex != (int)MySQLType.SQLServer && cboType.SelectedIndex != (int)MySQLType.SQLMI )
            {
                return;
            }

            UpdateSQLLogonPassword();
            FillDatabases(cboSqlServer.Text, cboDatabase.Text);
        }

        /// <summary>
        /// Shows the server, database and credential controls for the two server types and hides
        /// them for file-based types. It then enables the three credential boxes only when explicit
        /// credentials apply: SQL Server with trust cleared, or managed instance with
        /// authentication other than index 2.
        /// </summary>
        private void EnableControls()
        {
            bool bEnableSQLLogonPassword = false;

            switch (cboType.SelectedIndex)
            {
                case (int)MySQLType.SQLMI:
                case (int)MySQLType.SQLServer:
                    {                        
                        cboSqlServer.Visible = true;
                        cboDatabase.Visible = true;
                        txSqlAcct.Visible = true;
                        txSqlPass.Visible = true;
                        txSqlConfirm.Visible = true;

                        // SQL Server gets the trusted box, database creation and the certificate
                        // and encryption options; the managed instance shows the authentication
                        // combo in their place.
                        if (cboType.SelectedIndex == (int)MySQLType.SQLServer)
                        {
                            chkUseTrust.Visible = true;
                            lbSMAuth.Visible = false;
                            cboSMIAuth.Visible = false;
                            btnCreateDB.Visible = true;
                            bEnableSQLLogonPassword = !chkUseTrust.Checked;

                            chkTrustServerCertificate.Visible = true;
                            chkEncrypt.Visible = true;
                        }
                        else
                        {
                            chkUseTrust.Visible = false;

                            lbSMAuth.Visible = true;
                            cboSMIAuth.Visible = true;
                            btnCreateDB.Visible = false;
                            bEnableSQLLogonPassword = (cboSMIAuth.SelectedIndex != 2);

                            chkTrustServerCertificate.Visible = false;
                            chkEncrypt.Visible = false;
                        }
                        btnRefresh.Visible = true;

                        lbSQLServer.Visible = true;
                        lbDatabase.Visible = true;
                        lbSQLUser.Visible = true;
                        lbSQLPass.Visible = true;
                        lbSQLConfirm.Visible = true;
                                                
                        break;
                    }

                case (int)MySQLType.SQLServerCompact:
                case (int)MySQLType.SQLite:
                    {
                        cboSqlServer.Visible = false;
                        cboDatabase.Visible = false;
                        txSqlAcct.Visible = false;
                        txSqlPass.Visible = false;
                        txSqlConfirm.Visible = false;
                        chkUseTrust.Visible = false;
                        lbSMAuth.Visible = false;
                        cboSMIAuth.Visible = false;
                        btnRefresh.Visible = false;

                        lbSQLServer.Visible = false;
                        lbDatabase.Visible = false;
                        lbSQLUser.Visible = false;
                        lbSQLPass.Visible = false;
                        lbSQLConfirm.Visible = false;

                        btnCreateDB.Visible = false;

                        chkTrustServerCertificate.Visible = false;
                        chkEncrypt.Visible = false;
                        break;
                    }
            }

            // Runs after the switch for every type; hidden boxes are also disabled, because the
            // flag stays false for file-based types.
            txSqlAcct.Enabled = bEnableSQLLogonPassword;
            txSqlPass.Enabled = bEnableSQLLogonPassword;
            txSqlConfirm.Enabled = bEnableSQLLogonPassword;
        }

        private void chkUseTrust_Click(object sender, EventArgs e)
        {
            EnableControls();
        }
        
        /// <summary>
        /// Loads the list only while it is empty, so opening the drop-down repeatedly does not
        /// reconnect; Refresh is the way to reload a list that is already filled.
        /// </summary>
        private void cboDatabase_DropDown(object sender, EventArgs e)
        {
            if (cboDatabase.Items.Count <= 0)
            {
                UpdateSQLLogonPassword();
                FillDatabases(cboSqlServer.Text, cboDatabase.Text);
            }
        }

        /// <summary>
        /// Lists servers and named instances visible on the network as "server" or
        /// "server\instance", at most once per filled list.
        /// </summary>
        private void FillSqlServers()
        {
            if (cboSqlServer.Items.Count > 0) return;

            Cursor.Current = Cursors.WaitCursor;

            // The typed server is saved and restored in finally, so enumeration never replaces
            // what the user entered.
            string sql_server = cboSqlServer.Text;

            cboSqlServer.Items.Clear();

            try
            {
                // An enumeration failure is swallowed and leaves the list empty, so the next
                // drop-down tries again.
                foreach (DataRow row in SqlDataSourceEnumerator.Instance.GetDataSources().Rows)
                {
                    String sInstanceName = row["InstanceName"] as String;
                    String sServerName = row["ServerName"] as String;
                    if (String.IsNullOrEmpty(sInstanceName))
                        cboSqlServer.Items.Add(sServerName);
                    else
                        cboSqlServer.Items.Add(sServerName + @"\" + sInstanceName);
                }            
            }
            catch
            {
            }
            finally
            {
                cboSqlServer.Text = sql_server;
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Picking SQL Server defaults to a trusted connection and picking the managed instance
        /// defaults to SQL Server Authentication. This also runs when the constructor sets the
        /// type, before the stored values are applied.
        /// </summary>
        private void cboType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cboType.SelectedIndex == (int)MySQLType.SQLServer)
            {
                chkUseTrust.Checked = true;
            }
            else if (cboType.SelectedIndex == (int)MySQLType.SQLMI)
            {
                cboSMIAuth.SelectedIndex = 0;
            }
            
            EnableControls();
        }

        private void cboSMIAuth_SelectedIndexChanged(object sender, EventArgs e)
        {

            EnableControls();
        }

        /// <summary>
        /// Only plain SQL Server offers database creation; the button is hidden for the other types
        /// and the check repeats that rule.
        /// </summary>
        private void btnCreateDB_Click(object sender, EventArgs e)
        {
            if (cboType.SelectedIndex != (int)MySQLType.SQLServer )
            {
                return;
            }

            UpdateSQLLogonPassword();

            using (NewDatabase form = new NewDatabase())
            {
                // An OK with an empty name is rejected here, and nothing is created.
                if (form.ShowDialog() == DialogResult.OK)
                {
                    if (string.IsNullOrEmpty(form.DatabaseName))
                    {
                        MessageBox.Show("Database Name required", GlobalVariables.ProductName);
                        return;
                    }

                    CreateNewDatabase(cboSqlServer.Text, form.DatabaseName);
                }
            }
        }

        /// <summary>
        /// Connects to the server with the stored credentials, with no AD option, and checks the
        /// existing names case-insensitively before issuing CREATE DATABASE. On success, or if the
        /// name already exists, the list is refilled and that name is selected.
        /// </summary>
        public void CreateNewDatabase(string sql_server, string db_name)
        {
            string conn_str = Utilities.MakeConnectionString(SQLType.SQLServer, sql_server, null, null, GlobalVariables.g_SqlLogon, GlobalVariables.g_SqlPassword, GlobalVariables.g_TrustServerCertificate, GlobalVariables.g_Encrypt );

            try
            {
                using (SqlConnection conn = new SqlConnection(conn_str))
                {
                    conn.Open();

                    bool bExists = false;

                    foreach (DataRow db in conn.GetSchema("Databases").Rows)
                    {
                        string cur_db_name = db.Field<string>("database_name");

                        if (string.Compare(cur_db_name, db_name, true) == 0)
                        {
                            MessageBox.Show(string.Format("Database '{0}' exists already", db_name), GlobalVariables.ProductName);
                            bExists = true;
                            break;
                        }
                    }

                    if (!bExists)
                    {
                        // The name is bracket-quoted with every "]" doubled, so "a]b" becomes
                        // [a]]b] and stays a single identifier.
                        SqlCommand cmd = new SqlCommand(string.Format("CREATE DATABASE [{0}]", db_name.Replace("]", "]]")), conn);
                        cmd.ExecuteNonQuery();

                        log.InfoFormat("Successfully created database '{0}'", db_name);
                    }
                }

                // Runs after the using block has closed this connection; FillDatabases opens its
                // own connection with the same globals.
                FillDatabases(cboSqlServer.Text, db_name);
            }
            catch (SqlException ex)
            {
                // Only SqlException is caught; it is logged and shown, and the list is left as it
                // was.
                log.Error(ex.ToString());

                MessageBox.Show(@"Could not create database" + "\r\n" + ex.ExceptionToString() , GlobalVariables.ProductName);
                return;
            }
        }

        private void cboSqlServer_DropDown(object sender, EventArgs e)
        {
            // Skips the close and the enumeration once servers are listed, so later drop-downs
            // open normally.
            if (cboSqlServer.Items.Count > 0) return;

            cboSqlServer.DroppedDown = false; //crash if calling FillSqlServers with dropdown expanded
            FillSqlServers();
        }
    }
}
