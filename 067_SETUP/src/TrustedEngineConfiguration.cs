/*
 * A setup wizard page that collects the install folder, the Windows service logon and the Mother
 * Generator name, checks them, and moves on to the next page. The constructor fills its controls
 * from the shared CalneNia.GlobalVariables state. btnNext_Click validates the input, writes it
 * back into that same state and runs account, path, mother and prerequisite checks. On success it
 * closes this form and opens SQLConfig or Progress. The service logon is either a typed account
 * with a password or a managed service account picked from a list, and chkGMSA switches between
 * them through EnableControls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DrareVel;

namespace SETUP
{
    public class TrustedEngineConfiguration : Form
    {
        /// <summary>
        /// Seeds every control from the globals. Setting chkGMSA.Checked to true raises
        /// chkGMSA_CheckedChanged, which reloads the account list. EnableControls is still called
        /// directly because no event fires when the value stays false.
        /// </summary>
        public TrustedEngineConfiguration()
        {
            InitializeComponent();

            // The title is built from the product name and both version strings; an engine alias
            // may be appended further down.
            this.Text = string.Format("{0} ({1} Build Version: {2}) - Installation",
                                      CalneNia.GlobalVariables.ProductName,
                                      CalneNia.GlobalVariables.ProductDisplayVersion,
                                      CalneNia.GlobalVariables.ProductVersion);

            BackColor = Program.g_setupBkColor;

            txAccount.Text = Environment.UserName;
            txDomain.Text = Environment.UserDomainName;
            txMachine.Text = Environment.MachineName;

            // An empty stored path falls back to the default from OmegaSetupCore; otherwise the
            // stored choice is shown again.
            if (string.IsNullOrEmpty(CalneNia.GlobalVariables.g_InstallPath))
            {
                txInstallPath.Text = CalneNia.OmegaSetupCore.GetDefaultInstallPath();
            }
            else
            {
                txInstallPath.Text = CalneNia.GlobalVariables.g_InstallPath;
            }

            cboSvcAcct.Items.Clear();

            // If managed accounts were requested but none are returned, g_bUseGMSA is cleared so
            // the page falls back to the typed account box, and chkGMSA stays unchecked.
            if (CalneNia.GlobalVariables.g_bUseGMSA)
            {
                List<string> accts = CalneNia.GlobalVariables.GetGMSAList();

                if(accts.Count <= 0)
                {
                    CalneNia.GlobalVariables.g_bUseGMSA = false;
                }
                else
                {
                    accts.ForEach(m => cboSvcAcct.Items.Add(m));

                    if (!string.IsNullOrEmpty(CalneNia.GlobalVariables.g_ServiceAcct))
                    {
                        // IndexOf returns -1 when the stored account is not in the list, which
                        // leaves the combo with no selection.
                        int idx = cboSvcAcct.Items.IndexOf(CalneNia.GlobalVariables.g_ServiceAcct);
                        
                        if(idx >= 0)
                        {
                            cboSvcAcct.SelectedIndex = idx;
                        }
                    }
                }
            }
            else
            {
                if (string.IsNullOrEmpty(CalneNia.GlobalVariables.g_ServiceAcct))
                {
                    txSvcAcct.Text = Environment.UserDomainName + "\\" + Environment.UserName;
                }
                else
                {
                    txSvcAcct.Text = CalneNia.GlobalVariables.g_ServiceAcct;
                }
            }

            chkGMSA.Checked = CalneNia.GlobalVariables.g_bUseGMSA;
            EnableControls();

            // Both password boxes get the stored password, so the confirmation check passes for an
            // unchanged value.
            txPassword.Text = CalneNia.GlobalVariables.g_ServicePassword;
            txConfirm.Text = CalneNia.GlobalVariables.g_ServicePassword;
            // Name and alias are joined into one text here; btnNext_Click splits that text again
            // with ParseMotherAlias.
            txMother.Text = DrareVel.Utilities.ComposeMotherAlias(CalneNia.GlobalVariables.g_Mother, CalneNia.GlobalVariables.g_MotherAlias);
            chkRemote.Checked = CalneNia.GlobalVariables.Remote;

            if (!CalneNia.GlobalVariables.g_bDoOmega)
            {
                chkRemote.Visible = false;
            }

            // g_bRequireSql is read right after this call. The button reads Install when no SQL
            // page follows, because Next then goes straight to Progress.
            CalneNia.OmegaSetupCore.TestRequireSql();

            if (!CalneNia.GlobalVariables.g_bRequireSql)
            {
                btnNext.Text = "Install";
            }

            if (!string.IsNullOrEmpty(CalneNia.GlobalVariables.g_EngineAlias))
            {
                this.Text += " (" + CalneNia.GlobalVariables.g_EngineAlias + ")";
            }

            StartPosition = FormStartPosition.CenterScreen;
            // Closing this form ends the application unless bNotExitApp was set first.
            FormClosed += new FormClosedEventHandler(Setup_FormClosed);
        }

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Both account controls sit at the same position, so only one is visible at a time.
        /// Managed accounts use no password, so both password boxes are disabled in that mode.
        /// </summary>
        private void EnableControls()
        {
            if(chkGMSA.Checked)
            {
                txSvcAcct.Visible = false;
                cboSvcAcct.Visible = true;

                txPassword.Enabled = false;
                txConfirm.Enabled = false;
            }
            else
            {
                txSvcAcct.Visible = true;
                cboSvcAcct.Visible = false;

                txPassword.Enabled = true;
                txConfirm.Enabled = true;
            }
        }

        /// <summary>
        /// This flag is set to true only by Back and by a fully validated Next, just before Close,
        /// so the next page can take over instead of the application exiting.
        /// </summary>
        private bool bNotExitApp = false;

        void Setup_FormClosed(object sender, FormClosedEventArgs e)
        {
            if(bNotExitApp == false)
            {
                Application.Exit();
            }
        }

        /// <summary>
        /// The flag is still false here, so Close leads to Application.Exit through
        /// Setup_FormClosed.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The flag must be set before Close, or Setup_FormClosed would exit the application before
        /// the previous page is shown.
        /// </summary>
        private void btnBack_Click(object sender, EventArgs e)
        {
            bNotExitApp = true;
            Close();

            if (CalneNia.GlobalVariables.IsLicenseRequired())
            {
                License p = new License();
                p.Show();
            }
            else
            {
                Setup s = new Setup();
                s.Show();
            }
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txInstallPath.Text))
            {
                MessageBox.Show("Please specify installation path", CalneNia.GlobalVariables.ProductName);
                return;
            }

            if (string.IsNullOrEmpty(txMother.Text))
            {
                MessageBox.Show("Please specify Mother Generator name", CalneNia.GlobalVariables.ProductName);
                return;
            }

            // The account mode and name are written to the globals before the remaining checks, so
            // they stay updated even when a later check returns early.
            CalneNia.GlobalVariables.g_bUseGMSA = chkGMSA.Checked;

            if (!CalneNia.GlobalVariables.g_bUseGMSA)
            {
                CalneNia.GlobalVariables.g_ServiceAcct = txSvcAcct.Text;
            }
            else
            {
                // Trailing '$' characters are stripped, so "svcEngine$" becomes "svcEngine". The
                // administrator test appends the '$' again.
                CalneNia.GlobalVariables.g_ServiceAcct = cboSvcAcct.Text.TrimEnd(new[] { '$' });
            }

            if (string.IsNullOrEmpty(CalneNia.GlobalVariables.g_ServiceAcct))
            {
                MessageBox.Show("Please specify service account", CalneNia.GlobalVariables.ProductName);
                return;
            }

            // A password and a matching confirmation are required only for a typed account.
            if (!chkGMSA.Checked)
            {
                if (string.IsNullOrEmpty(txPassword.Text))
                {
                    MessageBox.Show("Please specify service logon password", CalneNia.GlobalVariables.ProductName);
                    return;
                }

                if (txPassword.Text != txConfirm.Text)
                {
                    MessageBox.Show("Confirm password does not match service logon password", CalneNia.GlobalVariables.ProductName);
                    return;
                }
            }

            try
            {
                // The finally block restores the cursor even on each early return below.
                Cursor.Current = Cursors.WaitCursor;

                string sRet;

                if (!CalneNia.GlobalVariables.g_bUseGMSA)
                {
                    // A bare name gets the machine name as prefix, so "svc" becomes "MACHINE\svc".
                    // Names holding '\' or '@' are kept as typed.
                    if (CalneNia.GlobalVariables.g_ServiceAcct.IndexOfAny(new[] { '\\', '@' }) < 0)
                    {
                        CalneNia.GlobalVariables.g_ServiceAcct = Environment.MachineName + "\\" + CalneNia.GlobalVariables.g_ServiceAcct;
                    }

                    CalneNia.GlobalVariables.g_ServicePassword = txPassword.Text;

                    uint nRet;
                    List<string> m = null;

                    // A failed password test only warns; answering Yes continues with the stored
                    // account and password.
                    if (!TalbeVo.TestLogonUser.TestPassword(CalneNia.GlobalVariables.g_ServiceAcct, txPassword.Text, ref m, out nRet))
                    {
                        if (MessageBox.Show("Could not validate password for service account. Would you like to continue installation anyway?",
                                            CalneNia.GlobalVariables.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    CalneNia.GlobalVariables.g_ServicePassword = string.Empty;

                    try
                    {
                        // TestGMSA reports a problem by throwing. Its message is shown and the
                        // user may still continue.
                        CalneNia.GlobalVariables.TestGMSA(CalneNia.GlobalVariables.g_ServiceAcct);
                    }
                    catch (Exception ex)
                    {
                        if (MessageBox.Show(string.Format("{0}.\r\n\r\nWould you like to continue installation anyway?", ex.Message),
                                           CalneNia.GlobalVariables.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
                        {
                            return;
                        }
                    }
                }

                if (CalneNia.GlobalVariables.g_ServiceAcct != Environment.UserDomainName + "\\" + Environment.UserName)
                {
                    // For a managed account the '$' is appended for this test, so "svcEngine" is
                    // tested as "svcEngine$".
                    if (!NorriTix.OmegaSetupHelper.TestAdministrator(CalneNia.GlobalVariables.g_ServiceAcct + (CalneNia.GlobalVariables.g_bUseGMSA ? "$" : "")))
                    {
                        MessageBox.Show(string.Format("Specified service logon must be a local administrator"),
                            CalneNia.GlobalVariables.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                        return;
                    }
                }

                // On failure, sRet carries the message that is shown.
                if (!CalneNia.OmegaSetupCore.ConfigureInstallPath(txInstallPath.Text, out sRet))
                {
                    MessageBox.Show(sRet, CalneNia.GlobalVariables.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // ParseMotherAlias returns the machine name and writes the alias straight into the
                // global field through its out parameter.
                CalneNia.GlobalVariables.g_Mother = DrareVel.Utilities.ParseMotherAlias(txMother.Text, out CalneNia.GlobalVariables.g_MotherAlias);
                CalneNia.GlobalVariables.g_bRemote = chkRemote.Checked;

                if (string.IsNullOrEmpty(CalneNia.GlobalVariables.g_Mother))
                {
                    MessageBox.Show("Please specify Mother Generator");
                    return;
                }

                // Only exceptions from these checks offer the choice to continue. The explicit
                // rejections inside, an offload generator or a duplicate engine name, return
                // without asking.
                try
                {
                    if (CalneNia.GlobalVariables.g_bDoOmega)
                    {
                        TellaVo.EngineType engineType;

                        CalneNia.OmegaSetupCore.TestOmegaMotherExist(CalneNia.GlobalVariables.g_Mother, CalneNia.GlobalVariables.g_MotherAlias,
                                                                                  CalneNia.GlobalVariables.Remote, CalneNia.GlobalVariables.UseHttp, out engineType);

                        // A mother that reports the offload generator type is refused.
                        if (engineType == TellaVo.EngineType.OFFLOAD_GENERATOR)
                        {
                            MessageBox.Show(string.Format("Machine '{0}' is not a Mother or Secondary Generator", DrareVel.Utilities.ComposeMotherAlias(CalneNia.GlobalVariables.g_Mother, CalneNia.GlobalVariables.g_MotherAlias)));
                            return;
                        }

                        if (CalneNia.OmegaSetupCore.TestOmegaEngineExist(CalneNia.GlobalVariables.g_Mother, CalneNia.GlobalVariables.g_MotherAlias, CalneNia.GlobalVariables.Remote, CalneNia.GlobalVariables.UseHttp, CalneNia.GlobalVariables.EngineName))
                        {
                            MessageBox.Show(string.Format("Engine with same name '{0}' exists already. Please remove it first if is dead or partially installed engine", CalneNia.GlobalVariables.EngineName));
                            return;
                        }
                    }
                    else if (CalneNia.GlobalVariables.g_bDoAAM)
                    {
                        CalneNia.OmegaSetupCore.TestAAMMotherExist(CalneNia.GlobalVariables.g_Mother, CalneNia.GlobalVariables.g_MotherAlias,
                                                                                CalneNia.GlobalVariables.Remote, CalneNia.GlobalVariables.UseHttp);
                    }
                }
                catch (Exception ex)
                {
                    if (MessageBox.Show(string.Format("{0}.\r\nWould you like to install any way?", ex.ExceptionToString()), CalneNia.GlobalVariables.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
                    {
                        return;
                    }
                }

                // Unlike the earlier warnings, a failed prerequisite check cannot be overridden.
                if (!CalneNia.OmegaSetupCore.TestBasicPrerequisites(out sRet))
                {
                    MessageBox.Show(sRet, CalneNia.GlobalVariables.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            // This point is reached only after every check above passed or was accepted by the
            // user.
            bNotExitApp = true;
            Close();

            if (CalneNia.GlobalVariables.g_bRequireSql)
            {
                SQLConfig s = new SQLConfig();
                s.Show();
            }
            else
            {
                Progress p = new Progress();
                p.Show();
            }
        }

        /// <summary>
        /// The dialog is rooted at My Computer and offers no new-folder button. Cancel leaves the
        /// path text unchanged.
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1.Description = "Select the directory to install product";
            folderBrowserDialog1.ShowNewFolderButton = false;
            folderBrowserDialog1.RootFolder = Environment.SpecialFolder.MyComputer;

            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                txInstallPath.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        /// <summary>
        /// Checking the box queries the account list. If it is empty, the message depends on
        /// whether the module is installed, and the box stays checked with the combo's earlier
        /// items. Unchecking skips the query and only swaps the controls.
        /// </summary>
        private void chkGMSA_CheckedChanged(object sender, EventArgs e)
        {
            if(chkGMSA.Checked)
            {
                try
                {
                    Cursor.Current = Cursors.WaitCursor;

                    if (CalneNia.GlobalVariables.GetGMSAList().Count <= 0)
                    {
                        MessageBox.Show(CalneNia.GlobalVariables.IsGMSAModuleInstalled() ?
                            "You either have not defined GMSA accounts or no such accounts linked to this machine." :
                            "Could not browse GMSA accounts because PS module 'ActiveDirectory' is not installed",
                            CalneNia.GlobalVariables.ProductName);
                    }
                    else
                    {
                        // The old selection is saved before the refill. If it is gone, IndexOf
                        // gives -1, which clears the selection.
                        object sel = cboSvcAcct.SelectedItem;
                        cboSvcAcct.Items.Clear();
                        CalneNia.GlobalVariables.GetGMSAList().ForEach(m => cboSvcAcct.Items.Add(m));
                        if (sel != null)
                        {
                            cboSvcAcct.SelectedIndex = cboSvcAcct.Items.IndexOf(sel);
                        }
                    }
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }

            EnableControls();
        }

        /// <summary>
        /// PasswordChar '\0' shows plain text. Both boxes are switched together, and the icon swaps
        /// between the view and hide images.
        /// </summary>
        private void togglePasswordBox_Click(object sender, EventArgs e)
        {
            if (txPassword.PasswordChar == '*')
            {
                txPassword.PasswordChar = '\0';
                txConfirm.PasswordChar = '\0';
                togglePasswordBox.Image = NordeRa.Properties.Resources.view;
            }
            else
            {
                txPassword.PasswordChar = '*';
                txConfirm.PasswordChar = '*';
                togglePasswordBox.Image = NordeRa.Properties.Resources.hide;
            }
        }

        /// <summary>
        /// The toggle icon appears only when a password is typed and managed-account mode is off.
        /// </summary>
        private void txPassword_TextChanged(object sender, EventArgs e)
        {
            togglePasswordBox.Visible = !string.IsNullOrEmpty(txPassword.Text) && !chkGMSA.Checked;
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Releases the designer components container, if any, before the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. txSvcAcct and cboSvcAcct share location 117,132, which is what
        /// EnableControls relies on. AcceptButton makes Enter run btnNext_Click, and the title set
        /// here is replaced by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrustedEngineConfiguration));
            this.btnBack = new Button();
            this.label7 = new Label();
            this.btnNext = new Button();
            this.btnCancel = new Button();
            this.label1 = new Label();
            this.txAccount = new TextBox();
            this.txDomain = new TextBox();
            this.lblDomain = new Label();
            this.txMachine = new TextBox();
            this.label2 = new Label();
            this.txInstallPath = new TextBox();
            this.label3 = new Label();
            this.btnBrowse = new Button();
            this.txSvcAcct = new TextBox();
            this.label4 = new Label();
            this.label5 = new Label();
            this.txPassword = new TextBox();
            this.label6 = new Label();
            this.txConfirm = new TextBox();
            this.label8 = new Label();
            this.folderBrowserDialog1 = new FolderBrowserDialog();
            this.txMother = new TextBox();
            this.lblMother = new Label();
            this.chkRemote = new CheckBox();
            this.cboSvcAcct = new ComboBox();
            this.chkGMSA = new CheckBox();
            this.togglePasswordBox = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.togglePasswordBox)).BeginInit();
            this.SuspendLayout();
            // 
            // btnBack
            // 
            this.btnBack.Location = new Point(113, 367);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new Size(75, 23);
            this.btnBack.TabIndex = 1;
            this.btnBack.Text = "Back";
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new EventHandler(this.btnBack_Click);
            // 
            // label7
            // 
            this.label7.BorderStyle = BorderStyle.FixedSingle;
            this.label7.Location = new Point(19, 354);
            this.label7.Name = "label7";
            this.label7.Size = new Size(552, 2);
            this.label7.TabIndex = 24;
            // 
            // btnNext
            // 
            this.btnNext.Location = new Point(497, 367);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new Size(75, 23);
            this.btnNext.TabIndex = 2;
            this.btnNext.Text = "Next";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(19, 367);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Exit Setup";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(13, 19);
            this.label1.Name = "label1";
            this.label1.Size = new Size(50, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Account:";
            // 
            // txAccount
            // 
            this.txAccount.Location = new Point(117, 16);
            this.txAccount.Name = "txAccount";
            this.txAccount.ReadOnly = true;
            this.txAccount.Size = new Size(238, 20);
            this.txAccount.TabIndex = 4;
            // 
            // txDomain
            // 
            this.txDomain.Location = new Point(117, 45);
            this.txDomain.Name = "txDomain";
            this.txDomain.ReadOnly = true;
            this.txDomain.Size = new Size(238, 20);
            this.txDomain.TabIndex = 6;
            // 
            // lblDomain
            // 
            this.lblDomain.AutoSize = true;
            this.lblDomain.Location = new Point(13, 48);
            this.lblDomain.Name = "lblDomain";
            this.lblDomain.Size = new Size(46, 13);
            this.lblDomain.TabIndex = 5;
            this.lblDomain.Text = "Domain:";
            // 
            // txMachine
            // 
            this.txMachine.Location = new Point(117, 74);
            this.txMachine.Name = "txMachine";
            this.txMachine.ReadOnly = true;
            this.txMachine.Size = new Size(238, 20);
            this.txMachine.TabIndex = 8;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(13, 77);
            this.label2.Name = "label2";
            this.label2.Size = new Size(51, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Machine:";
            // 
            // txInstallPath
            // 
            this.txInstallPath.Location = new Point(117, 103);
            this.txInstallPath.Name = "txInstallPath";
            this.txInstallPath.Size = new Size(238, 20);
            this.txInstallPath.TabIndex = 10;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(13, 106);
            this.label3.Name = "label3";
            this.label3.Size = new Size(95, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Destination Folder:";
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new Point(362, 101);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new Size(76, 23);
            this.btnBrowse.TabIndex = 11;
            this.btnBrowse.Text = "...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
            // 
            // txSvcAcct
            // 
            this.txSvcAcct.Location = new Point(117, 132);
            this.txSvcAcct.Name = "txSvcAcct";
            this.txSvcAcct.Size = new Size(238, 20);
            this.txSvcAcct.TabIndex = 13;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(13, 135);
            this.label4.Name = "label4";
            this.label4.Size = new Size(89, 13);
            this.label4.TabIndex = 12;
            this.label4.Text = "Service Account:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(362, 135);
            this.label5.Name = "label5";
            this.label5.Size = new Size(76, 13);
            this.label5.TabIndex = 14;
            this.label5.Text = "(Domain\\User)";
            // 
            // txPassword
            // 
            this.txPassword.Location = new Point(117, 161);
            this.txPassword.Name = "txPassword";
            this.txPassword.PasswordChar = '*';
            this.txPassword.Size = new Size(238, 20);
            this.txPassword.TabIndex = 16;
            this.txPassword.TextChanged += new EventHandler(this.txPassword_TextChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(13, 164);
            this.label6.Name = "label6";
            this.label6.Size = new Size(56, 13);
            this.label6.TabIndex = 15;
            this.label6.Text = "Password:";
            // 
            // txConfirm
            // 
            this.txConfirm.Location = new Point(117, 190);
            this.txConfirm.Name = "txConfirm";
            this.txConfirm.PasswordChar = '*';
            this.txConfirm.Size = new Size(238, 20);
            this.txConfirm.TabIndex = 18;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new Point(13, 193);
            this.label8.Name = "label8";
            this.label8.Size = new Size(68, 13);
            this.label8.TabIndex = 17;
            this.label8.Text = "Confirmation:";
            // 
            // txMother
            // 
            this.txMother.Location = new Point(117, 219);
            this.txMother.Name = "txMother";
            this.txMother.Size = new Size(238, 20);
            this.txMother.TabIndex = 20;
            // 
            // lblMother
            // 
            this.lblMother.AutoSize = true;
            this.lblMother.Location = new Point(13, 222);
            this.lblMother.Name = "lblMother";
            this.lblMother.Size = new Size(87, 13);
            this.lblMother.TabIndex = 19;
            this.lblMother.Text = "Mother Machine:";
            // 
            // chkRemote
            // 
            this.chkRemote.AutoSize = true;
            this.chkRemote.Location = new Point(117, 267);
            this.chkRemote.Name = "chkRemote";
            this.chkRemote.Size = new Size(195, 17);
            this.chkRemote.TabIndex = 23;
            this.chkRemote.Text = "Install As Remote Offload Generator";
            this.chkRemote.UseVisualStyleBackColor = true;
            // 
            // cboSvcAcct
            // 
            this.cboSvcAcct.FormattingEnabled = true;
            this.cboSvcAcct.Location = new Point(117, 132);
            this.cboSvcAcct.Name = "cboSvcAcct";
            this.cboSvcAcct.Size = new Size(238, 21);
            this.cboSvcAcct.TabIndex = 27;
            this.cboSvcAcct.Visible = false;
            // 
            // chkGMSA
            // 
            this.chkGMSA.AutoSize = true;
            this.chkGMSA.Location = new Point(117, 246);
            this.chkGMSA.Name = "chkGMSA";
            this.chkGMSA.Size = new Size(175, 17);
            this.chkGMSA.TabIndex = 26;
            this.chkGMSA.Text = "Use Managed Service Account";
            this.chkGMSA.UseVisualStyleBackColor = true;
            this.chkGMSA.CheckedChanged += new EventHandler(this.chkGMSA_CheckedChanged);
            // 
            // togglePasswordBox
            // 
            this.togglePasswordBox.Image = NordeRa.Properties.Resources.view;
            this.togglePasswordBox.Location = new Point(362, 161);
            this.togglePasswordBox.Name = "togglePasswordBox";
            this.togglePasswordBox.Size = new Size(24, 24);
            this.togglePasswordBox.SizeMode = PictureBoxSizeMode.StretchImage;
            this.togglePasswordBox.TabIndex = 34;
            this.togglePasswordBox.TabStop = false;
            this.togglePasswordBox.Visible = false;
            this.togglePasswordBox.Click += new EventHandler(this.togglePasswordBox_Click);
            // 
            // TrustedEngineConfiguration
            // 
            this.AcceptButton = this.btnNext;
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(584, 409);
            this.Controls.Add(this.togglePasswordBox);
            this.Controls.Add(this.cboSvcAcct);
            this.Controls.Add(this.chkGMSA);
            this.Controls.Add(this.chkRemote);
            this.Controls.Add(this.txMother);
            this.Controls.Add(this.lblMother);
            this.Controls.Add(this.txConfirm);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.txPassword);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txSvcAcct);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.txInstallPath);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txMachine);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txDomain);
            this.Controls.Add(this.lblDomain);
            this.Controls.Add(this.txAccount);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TrustedEngineConfiguration";
            this.ShowIcon = false;
            this.Text = "Pelvatra Omega - Configuration";
            ((System.ComponentModel.ISupportInitialize)(this.togglePasswordBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Button btnBack;
        private Label label7;
        private Button btnNext;
        private Button btnCancel;
        private Label label1;
        private TextBox txAccount;
        private TextBox txDomain;
        private Label lblDomain;
        private TextBox txMachine;
        private Label label2;
        private TextBox txInstallPath;
        private Label label3;
        private Button btnBrowse;
        private TextBox txSvcAcct;
        private Label label4;
        private Label label5;
        private TextBox txPassword;
        private Label label6;
        private TextBox txConfirm;
        private Label label8;
        private FolderBrowserDialog folderBrowserDialog1;
        private TextBox txMother;
        private Label lblMother;
        private CheckBox chkRemote;
        /// <summary>
        /// Shown instead of txSvcAcct in managed-account mode; its text is read in btnNext_Click
        /// with trailing '$' trimmed.
        /// </summary>
        private ComboBox cboSvcAcct;
        private CheckBox chkGMSA;
        private PictureBox togglePasswordBox;
    }
}
