namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    partial class DatabaseBackupControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.groupDatabaseBackup = new DevExpress.XtraEditors.GroupControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelDatabaseName = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.labelDatabaseRelease = new DevExpress.XtraEditors.LabelControl();
            this.checkDatabaseBackupRequired = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.availableUpdateListBox = new DevExpress.XtraEditors.CheckedListBoxControl();
            this.labelDatabaseBackupError = new DevExpress.XtraEditors.LabelControl();
            this.labelDatabaseBackupText1 = new DevExpress.XtraEditors.LabelControl();
            this.labelDatabaseBackupText2 = new DevExpress.XtraEditors.LabelControl();
            this.buttonDatabaseBackupPrevious = new DevExpress.XtraEditors.SimpleButton();
            this.buttonDatabaseBackupNext = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.groupDatabaseBackup)).BeginInit();
            this.groupDatabaseBackup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkDatabaseBackupRequired.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.availableUpdateListBox)).BeginInit();
            this.SuspendLayout();
            // 
            // groupDatabaseBackup
            // 
            this.groupDatabaseBackup.Controls.Add(this.labelControl1);
            this.groupDatabaseBackup.Controls.Add(this.labelDatabaseName);
            this.groupDatabaseBackup.Controls.Add(this.labelControl2);
            this.groupDatabaseBackup.Controls.Add(this.labelDatabaseRelease);
            this.groupDatabaseBackup.Controls.Add(this.checkDatabaseBackupRequired);
            this.groupDatabaseBackup.Controls.Add(this.labelControl3);
            this.groupDatabaseBackup.Controls.Add(this.availableUpdateListBox);
            this.groupDatabaseBackup.Controls.Add(this.labelDatabaseBackupError);
            this.groupDatabaseBackup.Location = new System.Drawing.Point(282, 189);
            this.groupDatabaseBackup.Name = "groupDatabaseBackup";
            this.groupDatabaseBackup.Size = new System.Drawing.Size(321, 230);
            this.groupDatabaseBackup.TabIndex = 0;
            this.groupDatabaseBackup.Text = "Aggiornamento database";
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(14, 28);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(46, 13);
            this.labelControl1.TabIndex = 0;
            this.labelControl1.Text = "Database:";
            // 
            // labelDatabaseName
            // 
            this.labelDatabaseName.Location = new System.Drawing.Point(90, 28);
            this.labelDatabaseName.Name = "labelDatabaseName";
            this.labelDatabaseName.Size = new System.Drawing.Size(0, 13);
            this.labelDatabaseName.TabIndex = 1;
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(14, 47);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(39, 13);
            this.labelControl2.TabIndex = 2;
            this.labelControl2.Text = "Release:";
            // 
            // labelDatabaseRelease
            // 
            this.labelDatabaseRelease.Location = new System.Drawing.Point(90, 47);
            this.labelDatabaseRelease.Name = "labelDatabaseRelease";
            this.labelDatabaseRelease.Size = new System.Drawing.Size(0, 13);
            this.labelDatabaseRelease.TabIndex = 3;
            // 
            // checkDatabaseBackupRequired
            // 
            this.checkDatabaseBackupRequired.Checked = true;
            this.checkDatabaseBackupRequired.Location = new System.Drawing.Point(12, 68);
            this.checkDatabaseBackupRequired.Name = "checkDatabaseBackupRequired";
            this.checkDatabaseBackupRequired.Properties.Caption = "Esegui una copia del database prima dell'aggiornamento";
            this.checkDatabaseBackupRequired.Size = new System.Drawing.Size(297, 19);
            this.checkDatabaseBackupRequired.TabIndex = 0;
            // 
            // labelControl3
            // 
            this.labelControl3.Location = new System.Drawing.Point(14, 96);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(130, 13);
            this.labelControl3.TabIndex = 5;
            this.labelControl3.Text = "Aggiornamenti opzionali";
            // 
            // availableUpdateListBox
            // 
            this.availableUpdateListBox.DisplayMember = "NomeVoce";
            this.availableUpdateListBox.Location = new System.Drawing.Point(14, 113);
            this.availableUpdateListBox.Name = "availableUpdateListBox";
            this.availableUpdateListBox.Size = new System.Drawing.Size(293, 90);
            this.availableUpdateListBox.TabIndex = 1;
            this.availableUpdateListBox.ValueMember = "IDVoce";
            // 
            // labelDatabaseBackupError
            // 
            this.labelDatabaseBackupError.Appearance.ForeColor = System.Drawing.Color.Red;
            this.labelDatabaseBackupError.Appearance.Options.UseForeColor = true;
            this.labelDatabaseBackupError.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelDatabaseBackupError.Location = new System.Drawing.Point(14, 208);
            this.labelDatabaseBackupError.Name = "labelDatabaseBackupError";
            this.labelDatabaseBackupError.Size = new System.Drawing.Size(293, 13);
            this.labelDatabaseBackupError.TabIndex = 7;
            this.labelDatabaseBackupError.Visible = false;
            // 
            // labelDatabaseBackupText1
            // 
            this.labelDatabaseBackupText1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelDatabaseBackupText1.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labelDatabaseBackupText1.Appearance.Options.UseBackColor = true;
            this.labelDatabaseBackupText1.Appearance.Options.UseForeColor = true;
            this.labelDatabaseBackupText1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelDatabaseBackupText1.Location = new System.Drawing.Point(264, 140);
            this.labelDatabaseBackupText1.Name = "labelDatabaseBackupText1";
            this.labelDatabaseBackupText1.Size = new System.Drawing.Size(339, 13);
            this.labelDatabaseBackupText1.TabIndex = 3;
            this.labelDatabaseBackupText1.Text = "Blank";
            // 
            // labelDatabaseBackupText2
            // 
            this.labelDatabaseBackupText2.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelDatabaseBackupText2.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labelDatabaseBackupText2.Appearance.Options.UseBackColor = true;
            this.labelDatabaseBackupText2.Appearance.Options.UseForeColor = true;
            this.labelDatabaseBackupText2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelDatabaseBackupText2.Location = new System.Drawing.Point(10, 223);
            this.labelDatabaseBackupText2.Name = "labelDatabaseBackupText2";
            this.labelDatabaseBackupText2.Size = new System.Drawing.Size(237, 13);
            this.labelDatabaseBackupText2.TabIndex = 4;
            this.labelDatabaseBackupText2.Text = "Blank";
            // 
            // buttonDatabaseBackupPrevious
            // 
            this.buttonDatabaseBackupPrevious.Location = new System.Drawing.Point(442, 431);
            this.buttonDatabaseBackupPrevious.Name = "buttonDatabaseBackupPrevious";
            this.buttonDatabaseBackupPrevious.Size = new System.Drawing.Size(75, 23);
            this.buttonDatabaseBackupPrevious.TabIndex = 1;
            this.buttonDatabaseBackupPrevious.Text = "&Indietro";
            this.buttonDatabaseBackupPrevious.Click += new System.EventHandler(this.buttonDatabaseBackupPrevious_Click);
            // 
            // buttonDatabaseBackupNext
            // 
            this.buttonDatabaseBackupNext.Location = new System.Drawing.Point(523, 431);
            this.buttonDatabaseBackupNext.Name = "buttonDatabaseBackupNext";
            this.buttonDatabaseBackupNext.Size = new System.Drawing.Size(75, 23);
            this.buttonDatabaseBackupNext.TabIndex = 2;
            this.buttonDatabaseBackupNext.Text = "&Avanti";
            this.buttonDatabaseBackupNext.Click += new System.EventHandler(this.buttonDatabaseBackupNext_Click);
            // 
            // DatabaseBackupControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.DatabaseBackupPage;
            this.Controls.Add(this.groupDatabaseBackup);
            this.Controls.Add(this.labelDatabaseBackupText1);
            this.Controls.Add(this.labelDatabaseBackupText2);
            this.Controls.Add(this.buttonDatabaseBackupPrevious);
            this.Controls.Add(this.buttonDatabaseBackupNext);
            this.Name = "DatabaseBackupControl";
            this.Size = new System.Drawing.Size(640, 480);
            ((System.ComponentModel.ISupportInitialize)(this.groupDatabaseBackup)).EndInit();
            this.groupDatabaseBackup.ResumeLayout(false);
            this.groupDatabaseBackup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkDatabaseBackupRequired.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.availableUpdateListBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.GroupControl groupDatabaseBackup;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl labelDatabaseName;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.LabelControl labelDatabaseRelease;
        private DevExpress.XtraEditors.CheckEdit checkDatabaseBackupRequired;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        public DevExpress.XtraEditors.CheckedListBoxControl availableUpdateListBox;
        private DevExpress.XtraEditors.LabelControl labelDatabaseBackupError;
        private DevExpress.XtraEditors.LabelControl labelDatabaseBackupText1;
        private DevExpress.XtraEditors.LabelControl labelDatabaseBackupText2;
        private DevExpress.XtraEditors.SimpleButton buttonDatabaseBackupPrevious;
        private DevExpress.XtraEditors.SimpleButton buttonDatabaseBackupNext;
    }
}
