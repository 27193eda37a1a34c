namespace SETUP
{
    partial class SQLConfig
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SQLConfig));
            this.btnBack = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txAccount = new System.Windows.Forms.TextBox();
            this.txDomain = new System.Windows.Forms.TextBox();
            this.lblDomain = new System.Windows.Forms.Label();
            this.txMachine = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lbSQLServer = new System.Windows.Forms.Label();
            this.lbDatabase = new System.Windows.Forms.Label();
            this.cboDatabase = new System.Windows.Forms.ComboBox();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.txSqlPass = new System.Windows.Forms.TextBox();
            this.lbSQLPass = new System.Windows.Forms.Label();
            this.txSqlAcct = new System.Windows.Forms.TextBox();
            this.lbSQLUser = new System.Windows.Forms.Label();
            this.chkUseTrust = new System.Windows.Forms.CheckBox();
            this.txSqlConfirm = new System.Windows.Forms.TextBox();
            this.lbSQLConfirm = new System.Windows.Forms.Label();
            this.cboType = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.btnCreateDB = new System.Windows.Forms.Button();
            this.cboSqlServer = new System.Windows.Forms.ComboBox();
            this.cboSMIAuth = new System.Windows.Forms.ComboBox();
            this.lbSMAuth = new System.Windows.Forms.Label();
            this.chkTrustServerCertificate = new System.Windows.Forms.CheckBox();
            this.chkEncrypt = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // btnBack
            // 
            this.btnBack.Location = new System.Drawing.Point(113, 367);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(75, 23);
            this.btnBack.TabIndex = 1;
            this.btnBack.Text = "Back";
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // label7
            // 
            this.label7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label7.Location = new System.Drawing.Point(19, 354);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(552, 2);
            this.label7.TabIndex = 20;
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(497, 367);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.TabIndex = 2;
            this.btnNext.Text = "Install";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(19, 367);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Exit Setup";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(50, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Account:";
            // 
            // txAccount
            // 
            this.txAccount.Location = new System.Drawing.Point(117, 16);
            this.txAccount.Name = "txAccount";
            this.txAccount.ReadOnly = true;
            this.txAccount.Size = new System.Drawing.Size(238, 20);
            this.txAccount.TabIndex = 4;
            // 
            // txDomain
            // 
            this.txDomain.Location = new System.Drawing.Point(117, 45);
            this.txDomain.Name = "txDomain";
            this.txDomain.ReadOnly = true;
            this.txDomain.Size = new System.Drawing.Size(238, 20);
            this.txDomain.TabIndex = 6;
            // 
            // lblDomain
            // 
            this.lblDomain.AutoSize = true;
            this.lblDomain.Location = new System.Drawing.Point(13, 48);
            this.lblDomain.Name = "lblDomain";
            this.lblDomain.Size = new System.Drawing.Size(46, 13);
            this.lblDomain.TabIndex = 5;
            this.lblDomain.Text = "Domain:";
            // 
            // txMachine
            // 
            this.txMachine.Location = new System.Drawing.Point(117, 74);
            this.txMachine.Name = "txMachine";
            this.txMachine.ReadOnly = true;
            this.txMachine.Size = new System.Drawing.Size(238, 20);
            this.txMachine.TabIndex = 8;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 77);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(51, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Machine:";
            // 
            // lbSQLServer
            // 
            this.lbSQLServer.AutoSize = true;
            this.lbSQLServer.Location = new System.Drawing.Point(13, 138);
            this.lbSQLServer.Name = "lbSQLServer";
            this.lbSQLServer.Size = new System.Drawing.Size(65, 13);
            this.lbSQLServer.TabIndex = 21;
            this.lbSQLServer.Text = "SQL Server:";
            // 
            // lbDatabase
            // 
            this.lbDatabase.AutoSize = true;
            this.lbDatabase.Location = new System.Drawing.Point(13, 167);
            this.lbDatabase.Name = "lbDatabase";
            this.lbDatabase.Size = new System.Drawing.Size(56, 13);
            this.lbDatabase.TabIndex = 23;
            this.lbDatabase.Text = "Database:";
            // 
            // cboDatabase
            // 
            this.cboDatabase.FormattingEnabled = true;
            this.cboDatabase.Location = new System.Drawing.Point(117, 166);
            this.cboDatabase.Name = "cboDatabase";
            this.cboDatabase.Size = new System.Drawing.Size(238, 21);
            this.cboDatabase.Sorted = true;
            this.cboDatabase.TabIndex = 24;
            this.cboDatabase.DropDown += new System.EventHandler(this.cboDatabase_DropDown);
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new System.Drawing.Point(365, 164);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(135, 23);
            this.btnRefresh.TabIndex = 25;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // txSqlPass
            // 
            this.txSqlPass.Location = new System.Drawing.Point(117, 226);
            this.txSqlPass.Name = "txSqlPass";
            this.txSqlPass.Size = new System.Drawing.Size(238, 20);
            this.txSqlPass.TabIndex = 30;
            this.txSqlPass.UseSystemPasswordChar = true;
            // 
            // lbSQLPass
            // 
            this.lbSQLPass.AutoSize = true;
            this.lbSQLPass.Location = new System.Drawing.Point(13, 229);
            this.lbSQLPass.Name = "lbSQLPass";
            this.lbSQLPass.Size = new System.Drawing.Size(56, 13);
            this.lbSQLPass.TabIndex = 29;
            this.lbSQLPass.Text = "Password:";
            // 
            // txSqlAcct
            // 
            this.txSqlAcct.Location = new System.Drawing.Point(117, 197);
            this.txSqlAcct.Name = "txSqlAcct";
            this.txSqlAcct.Size = new System.Drawing.Size(238, 20);
            this.txSqlAcct.TabIndex = 27;
            // 
            // lbSQLUser
            // 
            this.lbSQLUser.AutoSize = true;
            this.lbSQLUser.Location = new System.Drawing.Point(13, 200);
            this.lbSQLUser.Name = "lbSQLUser";
            this.lbSQLUser.Size = new System.Drawing.Size(56, 13);
            this.lbSQLUser.TabIndex = 26;
            this.lbSQLUser.Text = "SQL User:";
            // 
            // chkUseTrust
            // 
            this.chkUseTrust.AutoSize = true;
            this.chkUseTrust.Location = new System.Drawing.Point(117, 285);
            this.chkUseTrust.Name = "chkUseTrust";
            this.chkUseTrust.Size = new System.Drawing.Size(141, 17);
            this.chkUseTrust.TabIndex = 33;
            this.chkUseTrust.Text = "Use Trusted Connection";
            this.chkUseTrust.UseVisualStyleBackColor = true;
            this.chkUseTrust.Click += new System.EventHandler(this.chkUseTrust_Click);
            // 
            // txSqlConfirm
            // 
            this.txSqlConfirm.Location = new System.Drawing.Point(117, 256);
            this.txSqlConfirm.Name = "txSqlConfirm";
            this.txSqlConfirm.Size = new System.Drawing.Size(238, 20);
            this.txSqlConfirm.TabIndex = 31;
            this.txSqlConfirm.UseSystemPasswordChar = true;
            // 
            // lbSQLConfirm
            // 
            this.lbSQLConfirm.AutoSize = true;
            this.lbSQLConfirm.Location = new System.Drawing.Point(13, 259);
            this.lbSQLConfirm.Name = "lbSQLConfirm";
            this.lbSQLConfirm.Size = new System.Drawing.Size(68, 13);
            this.lbSQLConfirm.TabIndex = 32;
            this.lbSQLConfirm.Text = "Confirmation:";
            // 
            // cboType
            // 
            this.cboType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboType.FormattingEnabled = true;
            this.cboType.Items.AddRange(new object[] {
            "SQL Server",
            "SQL Server Compact",
            "SQLite",
            "Azure SQL Managed Instance"});
            this.cboType.Location = new System.Drawing.Point(117, 104);
            this.cboType.Name = "cboType";
            this.cboType.Size = new System.Drawing.Size(238, 21);
            this.cboType.TabIndex = 37;
            this.cboType.SelectedIndexChanged += new System.EventHandler(this.cboType_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 105);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(58, 13);
            this.label3.TabIndex = 36;
            this.label3.Text = "SQL Type:";
            // 
            // btnCreateDB
            // 
            this.btnCreateDB.Location = new System.Drawing.Point(365, 135);
            this.btnCreateDB.Name = "btnCreateDB";
            this.btnCreateDB.Size = new System.Drawing.Size(135, 23);
            this.btnCreateDB.TabIndex = 38;
            this.btnCreateDB.Text = "Create New Database";
            this.btnCreateDB.UseVisualStyleBackColor = true;
            this.btnCreateDB.Click += new System.EventHandler(this.btnCreateDB_Click);
            // 
            // cboSqlServer
            // 
            this.cboSqlServer.FormattingEnabled = true;
            this.cboSqlServer.Location = new System.Drawing.Point(117, 135);
            this.cboSqlServer.Name = "cboSqlServer";
            this.cboSqlServer.Size = new System.Drawing.Size(238, 21);
            this.cboSqlServer.TabIndex = 39;
            this.cboSqlServer.DropDown += new System.EventHandler(this.cboSqlServer_DropDown);
            // 
            // cboSMIAuth
            // 
            this.cboSMIAuth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSMIAuth.FormattingEnabled = true;
            this.cboSMIAuth.Items.AddRange(new object[] {
            "SQL Server Authentication",
            "Active Directory Password",
            "Active Directory Integrated"});
            this.cboSMIAuth.Location = new System.Drawing.Point(117, 286);
            this.cboSMIAuth.Name = "cboSMIAuth";
            this.cboSMIAuth.Size = new System.Drawing.Size(238, 21);
            this.cboSMIAuth.TabIndex = 41;
            this.cboSMIAuth.SelectedIndexChanged += new System.EventHandler(this.cboSMIAuth_SelectedIndexChanged);
            // 
            // lbSMAuth
            // 
            this.lbSMAuth.AutoSize = true;
            this.lbSMAuth.Location = new System.Drawing.Point(12, 289);
            this.lbSMAuth.Name = "lbSMAuth";
            this.lbSMAuth.Size = new System.Drawing.Size(78, 13);
            this.lbSMAuth.TabIndex = 40;
            this.lbSMAuth.Text = "Authentication:";
            // 
            // chkTrustServerCertificate
            // 
            this.chkTrustServerCertificate.AutoSize = true;
            this.chkTrustServerCertificate.Location = new System.Drawing.Point(365, 200);
            this.chkTrustServerCertificate.Name = "chkTrustServerCertificate";
            this.chkTrustServerCertificate.Size = new System.Drawing.Size(134, 17);
            this.chkTrustServerCertificate.TabIndex = 42;
            this.chkTrustServerCertificate.Text = "Trust Server Certificate";
            this.chkTrustServerCertificate.UseVisualStyleBackColor = true;
            // 
            // chkEncrypt
            // 
            this.chkEncrypt.AutoSize = true;
            this.chkEncrypt.Location = new System.Drawing.Point(365, 228);
            this.chkEncrypt.Name = "chkEncrypt";
            this.chkEncrypt.Size = new System.Drawing.Size(119, 17);
            this.chkEncrypt.TabIndex = 43;
            this.chkEncrypt.Text = "Encrypt Connection";
            this.chkEncrypt.UseVisualStyleBackColor = true;
            // 
            // SQLConfig
            // 
            this.AcceptButton = this.btnNext;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(584, 409);
            this.Controls.Add(this.chkEncrypt);
            this.Controls.Add(this.chkTrustServerCertificate);
            this.Controls.Add(this.cboSMIAuth);
            this.Controls.Add(this.lbSMAuth);
            this.Controls.Add(this.cboSqlServer);
            this.Controls.Add(this.btnCreateDB);
            this.Controls.Add(this.cboType);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txSqlConfirm);
            this.Controls.Add(this.lbSQLConfirm);
            this.Controls.Add(this.chkUseTrust);
            this.Controls.Add(this.txSqlPass);
            this.Controls.Add(this.lbSQLPass);
            this.Controls.Add(this.txSqlAcct);
            this.Controls.Add(this.lbSQLUser);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.cboDatabase);
            this.Controls.Add(this.lbDatabase);
            this.Controls.Add(this.lbSQLServer);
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
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SQLConfig";
            this.ShowIcon = false;
            this.Text = "Argent Alert Mechanism - SQLConfig";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txAccount;
        private System.Windows.Forms.TextBox txDomain;
        private System.Windows.Forms.Label lblDomain;
        private System.Windows.Forms.TextBox txMachine;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lbSQLServer;
        private System.Windows.Forms.Label lbDatabase;
        private System.Windows.Forms.ComboBox cboDatabase;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.TextBox txSqlPass;
        private System.Windows.Forms.Label lbSQLPass;
        private System.Windows.Forms.TextBox txSqlAcct;
        private System.Windows.Forms.Label lbSQLUser;
        private System.Windows.Forms.CheckBox chkUseTrust;
        private System.Windows.Forms.TextBox txSqlConfirm;
        private System.Windows.Forms.Label lbSQLConfirm;
        private System.Windows.Forms.ComboBox cboType;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnCreateDB;
        private System.Windows.Forms.ComboBox cboSqlServer;
        private System.Windows.Forms.ComboBox cboSMIAuth;
        private System.Windows.Forms.Label lbSMAuth;
        private System.Windows.Forms.CheckBox chkTrustServerCertificate;
        private System.Windows.Forms.CheckBox chkEncrypt;
    }
}
