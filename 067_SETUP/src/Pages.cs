// The setup pages that SQLConfig and TrustedEngineConfiguration open and that were missing, each in its plainest
// working form: Setup (product), License (licence file or Lite), MainConfiguration and DaughterConfiguration
// (install folder, Mother Generator), NewDatabase (name of a new SQL Server database) and Progress (runs the install).
using System;
using System.Drawing;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;
using CalneNia;
using DrareVel;
using NorriTix;
using PelvatraOmegaRTInfo;
using TellaVo;
using GlobalVariables = CalneNia.GlobalVariables;

namespace SETUP
{
    /// <summary>
    /// A page with a title, Back/Next/Exit buttons and a column of labelled fields
    /// </summary>
    public class SetupPage : Form
    {
        protected readonly Button btnBack = new Button() { Text = "< Back" };
        protected readonly Button btnNext = new Button() { Text = "Next >" };
        protected readonly Button btnCancel = new Button() { Text = "Exit Setup" };
        /// <summary>
        /// Set just before a page closes itself to open another page, so the FormClosed handler
        /// below does not end the application. Any other close, such as Exit Setup or the window's
        /// close box, leaves it false and the whole program exits.
        /// </summary>
        protected bool bNotExitApp = false;
        /// <summary>
        /// Vertical position for the next field that Field adds. It starts below the title label
        /// and grows by 32 pixels per field.
        /// </summary>
        int top = 50;

        public SetupPage(string title)
        {
            // The window title joins the product name, the display version, the assembly's build
            // version and the page title, so every page shows which build is running.
            Text = string.Format("{0} ({1} Build Version: {2}) - {3}", GlobalVariables.ProductName, GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion, title);
            BackColor = Program.g_setupBkColor;
            ClientSize = new Size(520, 330);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(new Label() { Text = title, Font = new Font(Font.FontFamily, 12, FontStyle.Bold), Location = new Point(15, 12), AutoSize = true });
            btnBack.Location = new Point(250, 290); btnNext.Location = new Point(335, 290); btnCancel.Location = new Point(420, 290);
            // GoTo ignores a null page, so Back on a page whose Previous returns null leaves that
            // page open.
            btnBack.Click += (s, e) => GoTo(Previous());
            // Next returns null when its checks fail, after Refuse has shown why. The page then
            // stays open, and only a page that was actually built is navigated to.
            btnNext.Click += (s, e) => { Form next = Next(); if (next != null) GoTo(next); };
            btnCancel.Click += (s, e) => Close();
            Controls.AddRange(new Control[] { btnBack, btnNext, btnCancel });
            AcceptButton = btnNext;
            // Closing a window ends the message loop that Program started with Application.Run,
            // unless GoTo has marked the close as a hand-over. This is why closing the last page
            // ends the program.
            FormClosed += (s, e) => { if (!bNotExitApp) Application.Exit(); };
        }

        /// <summary>
        /// Puts a label at x 15, 3 pixels lower so it lines up with the control, and puts the
        /// control at x 170 with width 330. The first field added gets the focus. The control is
        /// returned so callers can keep it in a readonly field. With top starting at 50, fields
        /// land at y 50, 82 and 114.
        /// </summary>
        protected T Field<T>(string label, T control) where T : Control
        {
            Controls.Add(new Label() { Text = label, Location = new Point(15, top + 3), AutoSize = true });
            control.Location = new Point(170, top);
            control.Width = 330;
            Controls.Add(control);
            if (ActiveControl == null) ActiveControl = control;
            top += 32;
            return control;
        }

        /// <summary>
        /// The order matters. bNotExitApp must be set before Close, or the FormClosed handler would
        /// exit the application before the next page is shown.
        /// </summary>
        protected void GoTo(Form next)
        {
            if (next == null) return;
            bNotExitApp = true;
            Close();
            next.Show();
        }

        protected virtual Form Previous() => null;
        protected virtual Form Next() => null;

        /// <summary>
        /// Always returns false, so Apply and Next can show a reason and fail in one statement, as
        /// in return Refuse(err).
        /// </summary>
        protected bool Refuse(string message)
        {
            MessageBox.Show(message, GlobalVariables.ProductName);
            return false;
        }

        /// <summary>
        /// The page that configures the chosen generator
        /// </summary>
        public static Form ConfigurationPage()
        {
            // The engine type picks the page only when Omega is being installed. Secondary
            // generators get the mother generator page, offload generators get
            // TrustedEngineConfiguration, and every other case gets the plain install path page.
            if (GlobalVariables.g_bDoOmega && GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR) return new DaughterConfiguration();
            if (GlobalVariables.g_bDoOmega && GlobalVariables.g_eOmegaServiceType == EngineType.OFFLOAD_GENERATOR) return new TrustedEngineConfiguration();
            return new MainConfiguration();
        }

        /// <summary>
        /// After the configuration pages: the database page when the product keeps one, else the install itself
        /// </summary>
        public static Form DatabaseOrProgress() => GlobalVariables.g_bRequireSql ? (Form)new SQLConfig() : new Progress();
    }

    public class Setup : SetupPage
    {
        /// <summary>
        /// The order of this list matters: the selected index is what Next passes to
        /// VerifySelectComponent.
        /// </summary>
        static readonly string[] Products = { "Pelvatra Omega (Primary Generator)", "Pelvatra Omega (Secondary Generator)", "Pelvatra Omega (Trusted Agent)",
            "Pelvatra Alert Mechanism", "Pelvatra Forecaster", "Pelvatra Mail Generator", "Pelvatra SMS Generator" };
        readonly ComboBox cboProduct;

        public Setup() : base("Setup")
        {
            // A DropDownList accepts only the listed products, and setting SelectedIndex to 0
            // below ensures there is always a selection.
            cboProduct = Field("Product to install", new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList });
            cboProduct.Items.AddRange(Products);
            cboProduct.SelectedIndex = 0;
            btnBack.Enabled = false;
        }

        protected override Form Next()
        {
            if (!OmegaSetupCore.VerifySelectComponent(0, cboProduct.SelectedIndex, out string err)) { Refuse(err); return null; }
            // The licence page is shown only when IsLicenseRequired holds, i.e. a new Omega
            // install without Lite. Otherwise the configuration page comes straight after product
            // selection.
            return GlobalVariables.IsLicenseRequired() ? new License() : ConfigurationPage();
        }
    }

    public class License : SetupPage
    {
        readonly TextBox txLicense;
        readonly CheckBox chkLite;

        public License() : base("License")
        {
            txLicense = Field("License file", new TextBox() { Text = GlobalVariables.g_LicenseFileName });
            chkLite = Field("", new CheckBox() { Text = "Pelvatra Omega Lite (14 days)", Checked = GlobalVariables.g_bLiteLicense });
            // Gives the focus to the Lite check box instead of the licence file box, which Field
            // would have focused as the first field added.
            ActiveControl = chkLite;
        }

        protected override Form Previous() => new Setup();

        protected override Form Next()
        {
            // Saved before anything else, so IsLicenseRequired sees the new choice and coming back
            // to this page shows it again. This happens even if the licence test below then
            // refuses.
            GlobalVariables.g_bLiteLicense = chkLite.Checked;
            if (!chkLite.Checked)
            {
                var status = new List<LicensedProductStatus>();
                try
                {
                    // A warning is shown but does not stop the install. Any exception refuses and
                    // keeps the page open, so nothing below is recorded for a licence that failed.
                    OmegaSetupCore.TestSelectedLicense(txLicense.Text, ref status, out GlobalVariables.g_rt, out GlobalVariables.g_rt_value, out string warning);
                    if (!string.IsNullOrEmpty(warning)) MessageBox.Show(warning, GlobalVariables.ProductName);
                }
                catch (Exception ex) { Refuse(ex.Message); return null; }
                GlobalVariables.g_LicenseFileName = txLicense.Text;
                // The licensed product list is cleared and refilled with just the names whose
                // status passed. Testing twice therefore never leaves stale entries.
                GlobalVariables.g_licensed_products.Clear();
                status.FindAll(m => m.passed).ForEach(m => GlobalVariables.g_licensed_products.Add(m.name));
            }
            return ConfigurationPage();
        }
    }

    public class MainConfiguration : SetupPage
    {
        protected readonly TextBox txInstallPath;

        public MainConfiguration() : this("Configuration") { }

        protected MainConfiguration(string title) : base(title)
        {
            // Shows the path entered earlier, if any, so moving Back and Next keeps the user's
            // entry. Otherwise it shows the engine's default path.
            txInstallPath = Field("Installation path", new TextBox() { Text = string.IsNullOrEmpty(GlobalVariables.g_InstallPath) ? OmegaSetupCore.GetDefaultInstallPath() : GlobalVariables.g_InstallPath });
        }

        /// <summary>
        /// Mirrors the forward route: the licence page sits between Setup and configuration only
        /// when IsLicenseRequired holds.
        /// </summary>
        protected override Form Previous() => GlobalVariables.IsLicenseRequired() ? (Form)new License() : new Setup();

        /// <summary>
        /// Stops at the first failing step and shows its reason. The install path is configured
        /// before the prerequisites are tested.
        /// </summary>
        protected virtual bool Apply()
        {
            GlobalVariables.g_bUseLocalServiceAccount = true;
            if (!OmegaSetupCore.ConfigureInstallPath(txInstallPath.Text, out string err)) return Refuse(err);
            if (!OmegaSetupCore.TestBasicPrerequisites(out err)) return Refuse(err);
            return true;
        }

        /// <summary>
        /// A failed Apply returns null, so the page stays open.
        /// </summary>
        protected override Form Next() => Apply() ? DatabaseOrProgress() : null;
    }

    public class DaughterConfiguration : MainConfiguration
    {
        readonly TextBox txMother;

        public DaughterConfiguration() : base("Secondary Generator")
        {
            // Prefilled by combining the current mother and alias into one text, which Apply
            // splits apart again.
            txMother = Field("Mother Generator", new TextBox() { Text = Utilities.ComposeMotherAlias(GlobalVariables.g_Mother, GlobalVariables.g_MotherAlias) });
        }

        protected override bool Apply()
        {
            // Every mother generator check runs before base.Apply, so the install path is
            // configured only after the mother has been accepted.
            if (string.IsNullOrEmpty(txMother.Text)) return Refuse("Please specify Mother Generator");
            // Both globals are overwritten from the text box before the test runs, so they keep
            // the new values even when the test then refuses.
            GlobalVariables.g_Mother = Utilities.ParseMotherAlias(txMother.Text, out GlobalVariables.g_MotherAlias);
            try
            {
                OmegaSetupCore.TestOmegaMotherExist(GlobalVariables.g_Mother, GlobalVariables.g_MotherAlias, GlobalVariables.Remote, GlobalVariables.UseHttp, out EngineType type);
                // A machine that answers but is not a primary generator is refused by name.
                // Connection errors arrive as exceptions, and their messages are shown by the
                // catch below.
                if (type != EngineType.PRIMARY_GENERATOR) return Refuse(string.Format("Machine '{0}' is not a Mother Generator", txMother.Text));
            }
            catch (Exception ex) { return Refuse(ex.Message); }
            return base.Apply();
        }
    }

    public class NewDatabase : Form
    {
        readonly TextBox txName = new TextBox() { Location = new Point(120, 15), Width = 220 };

        /// <summary>
        /// Surrounding spaces are dropped, so a name of only spaces reads as empty.
        /// </summary>
        public string DatabaseName => txName.Text.Trim();

        public NewDatabase()
        {
            Text = "New Database";
            ClientSize = new Size(360, 90);
            StartPosition = FormStartPosition.CenterParent;
            // A button with a DialogResult closes a dialog opened with ShowDialog and hands back
            // that result. AcceptButton and CancelButton map Enter and Esc to these two buttons.
            Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(180, 55) };
            Button cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(265, 55) };
            Controls.AddRange(new Control[] { new Label() { Text = "Database name", Location = new Point(10, 18), AutoSize = true }, txName, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }

    /// <summary>
    /// Runs the install on a worker thread and lists the engine's progress messages
    /// </summary>
    public class Progress : SetupPage
    {
        /// <summary>
        /// Written by the progress callback that Program passes to the engine, which runs on the
        /// install thread. current is the most recently built Progress page.
        /// </summary>
        public static string message;
        static Progress current;
        readonly ListBox lstMessages;

        public Progress() : base("Installing")
        {
            lstMessages = new ListBox() { Location = new Point(15, 50), Size = new Size(490, 225) };
            Controls.Add(lstMessages);
            btnBack.Enabled = btnNext.Enabled = false;
            current = this;
            // The install thread starts only once the window is shown, so the window handle that
            // BeginInvoke needs already exists. Marking it as a background thread means it does
            // not keep the process alive after the window closes.
            Shown += (s, e) => new Thread(Install) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Copies both statics into locals first, so a concurrent write cannot change them between
        /// the check and the use. An empty message is skipped unless forced. BeginInvoke moves the
        /// list change onto the window's own thread.
        /// </summary>
        public static void UpdateProgess(bool bForce)
        {
            Progress page = current;
            string text = message;
            if (page == null || page.IsDisposed || (string.IsNullOrEmpty(text) && !bForce)) return;
            page.BeginInvoke((Action)(() => page.lstMessages.Items.Add(text ?? string.Empty)));
        }

        void Install()
        {
            string result;
            try
            {
                // Only one component is installed per run, checked in the order Omega, then AAM,
                // then AOF.
                if (GlobalVariables.g_bDoOmega) OmegaSetupCore.InstallOmega();
                else if (GlobalVariables.g_bDoAAM) OmegaSetupCore.InstallAAM();
                else if (GlobalVariables.g_bDoAOF) OmegaSetupCore.InstallAOF();
                result = "Setup completed";
            }
            catch (Exception ex) { result = "Setup failed: " + ex.Message; }
            message = result;
            // Forced so the final result is listed even though the engine's progress callback is
            // bypassed here.
            UpdateProgess(true);
            // Only the label changes. Closing the page still exits the application, because
            // bNotExitApp is still false.
            BeginInvoke((Action)(() => { btnCancel.Text = "Close"; }));
        }
    }
}

namespace NordeRa.Properties
{
    /// <summary>
    /// The page images (show/hide password): blank placeholders
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Each read creates a new 16 by 16 bitmap.
        /// </summary>
        internal static Bitmap view => new Bitmap(16, 16);
        internal static Bitmap hide => new Bitmap(16, 16);
    }
}
