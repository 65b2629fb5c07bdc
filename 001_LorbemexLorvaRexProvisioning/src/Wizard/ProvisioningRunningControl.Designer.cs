namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    partial class ProvisioningRunningControl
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
            this.groupProvisioning = new DevExpress.XtraEditors.GroupControl();
            this.pictureDbArea = new DevExpress.XtraEditors.PictureEdit();
            this.labelDbArea = new DevExpress.XtraEditors.LabelControl();
            this.pictureSecurityUsersArea = new DevExpress.XtraEditors.PictureEdit();
            this.labelSecurityUsersArea = new DevExpress.XtraEditors.LabelControl();
            this.pictureRegistryArea = new DevExpress.XtraEditors.PictureEdit();
            this.labelRegistryArea = new DevExpress.XtraEditors.LabelControl();
            this.pictureReportArea = new DevExpress.XtraEditors.PictureEdit();
            this.labelReportArea = new DevExpress.XtraEditors.LabelControl();
            this.pictureCompanyDataArea = new DevExpress.XtraEditors.PictureEdit();
            this.labelCompanyDataArea = new DevExpress.XtraEditors.LabelControl();
            this.pictureActivationArea = new DevExpress.XtraEditors.PictureEdit();
            this.labelActivationArea = new DevExpress.XtraEditors.LabelControl();
            this.pictureFileCopyArea = new DevExpress.XtraEditors.PictureEdit();
            this.labelFileCopyArea = new DevExpress.XtraEditors.LabelControl();
            this.labelEndText1 = new DevExpress.XtraEditors.LabelControl();
            this.labelEndText2 = new DevExpress.XtraEditors.LabelControl();
            this.buttonExit = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.groupProvisioning)).BeginInit();
            this.groupProvisioning.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureDbArea.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureSecurityUsersArea.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureRegistryArea.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureReportArea.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCompanyDataArea.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureActivationArea.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureFileCopyArea.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // groupProvisioning
            // 
            this.groupProvisioning.Controls.Add(this.pictureDbArea);
            this.groupProvisioning.Controls.Add(this.labelDbArea);
            this.groupProvisioning.Controls.Add(this.pictureSecurityUsersArea);
            this.groupProvisioning.Controls.Add(this.labelSecurityUsersArea);
            this.groupProvisioning.Controls.Add(this.pictureRegistryArea);
            this.groupProvisioning.Controls.Add(this.labelRegistryArea);
            this.groupProvisioning.Controls.Add(this.pictureReportArea);
            this.groupProvisioning.Controls.Add(this.labelReportArea);
            this.groupProvisioning.Controls.Add(this.pictureCompanyDataArea);
            this.groupProvisioning.Controls.Add(this.labelCompanyDataArea);
            this.groupProvisioning.Controls.Add(this.pictureActivationArea);
            this.groupProvisioning.Controls.Add(this.labelActivationArea);
            this.groupProvisioning.Controls.Add(this.pictureFileCopyArea);
            this.groupProvisioning.Controls.Add(this.labelFileCopyArea);
            this.groupProvisioning.Location = new System.Drawing.Point(282, 189);
            this.groupProvisioning.Name = "groupProvisioning";
            this.groupProvisioning.Size = new System.Drawing.Size(321, 205);
            this.groupProvisioning.TabIndex = 0;
            this.groupProvisioning.Text = "Configurazione";
            // 
            // pictureDbArea
            // 
            this.pictureDbArea.EditValue = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.provisioning16;
            this.pictureDbArea.Location = new System.Drawing.Point(14, 32);
            this.pictureDbArea.Name = "pictureDbArea";
            this.pictureDbArea.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureDbArea.Properties.Appearance.Options.UseBackColor = true;
            this.pictureDbArea.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureDbArea.Properties.ReadOnly = true;
            this.pictureDbArea.Properties.ShowMenu = false;
            this.pictureDbArea.Size = new System.Drawing.Size(16, 16);
            this.pictureDbArea.TabIndex = 0;
            // 
            // labelDbArea
            // 
            this.labelDbArea.Location = new System.Drawing.Point(40, 34);
            this.labelDbArea.Name = "labelDbArea";
            this.labelDbArea.Size = new System.Drawing.Size(260, 13);
            this.labelDbArea.TabIndex = 1;
            this.labelDbArea.Text = "Creazione, aggiornamento o collegamento del database";
            // 
            // pictureSecurityUsersArea
            // 
            this.pictureSecurityUsersArea.EditValue = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.provisioning16;
            this.pictureSecurityUsersArea.Location = new System.Drawing.Point(14, 56);
            this.pictureSecurityUsersArea.Name = "pictureSecurityUsersArea";
            this.pictureSecurityUsersArea.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureSecurityUsersArea.Properties.Appearance.Options.UseBackColor = true;
            this.pictureSecurityUsersArea.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureSecurityUsersArea.Properties.ReadOnly = true;
            this.pictureSecurityUsersArea.Properties.ShowMenu = false;
            this.pictureSecurityUsersArea.Size = new System.Drawing.Size(16, 16);
            this.pictureSecurityUsersArea.TabIndex = 2;
            // 
            // labelSecurityUsersArea
            // 
            this.labelSecurityUsersArea.Location = new System.Drawing.Point(40, 58);
            this.labelSecurityUsersArea.Name = "labelSecurityUsersArea";
            this.labelSecurityUsersArea.Size = new System.Drawing.Size(175, 13);
            this.labelSecurityUsersArea.TabIndex = 3;
            this.labelSecurityUsersArea.Text = "Creazione degli utenti del database";
            // 
            // pictureRegistryArea
            // 
            this.pictureRegistryArea.EditValue = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.provisioning16;
            this.pictureRegistryArea.Location = new System.Drawing.Point(14, 80);
            this.pictureRegistryArea.Name = "pictureRegistryArea";
            this.pictureRegistryArea.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureRegistryArea.Properties.Appearance.Options.UseBackColor = true;
            this.pictureRegistryArea.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureRegistryArea.Properties.ReadOnly = true;
            this.pictureRegistryArea.Properties.ShowMenu = false;
            this.pictureRegistryArea.Size = new System.Drawing.Size(16, 16);
            this.pictureRegistryArea.TabIndex = 4;
            // 
            // labelRegistryArea
            // 
            this.labelRegistryArea.Location = new System.Drawing.Point(40, 82);
            this.labelRegistryArea.Name = "labelRegistryArea";
            this.labelRegistryArea.Size = new System.Drawing.Size(180, 13);
            this.labelRegistryArea.TabIndex = 5;
            this.labelRegistryArea.Text = "Impostazioni nel registro di sistema";
            // 
            // pictureReportArea
            // 
            this.pictureReportArea.EditValue = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.provisioning16;
            this.pictureReportArea.Location = new System.Drawing.Point(14, 104);
            this.pictureReportArea.Name = "pictureReportArea";
            this.pictureReportArea.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureReportArea.Properties.Appearance.Options.UseBackColor = true;
            this.pictureReportArea.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureReportArea.Properties.ReadOnly = true;
            this.pictureReportArea.Properties.ShowMenu = false;
            this.pictureReportArea.Size = new System.Drawing.Size(16, 16);
            this.pictureReportArea.TabIndex = 6;
            // 
            // labelReportArea
            // 
            this.labelReportArea.Location = new System.Drawing.Point(40, 106);
            this.labelReportArea.Name = "labelReportArea";
            this.labelReportArea.Size = new System.Drawing.Size(80, 13);
            this.labelReportArea.TabIndex = 7;
            this.labelReportArea.Text = "Copia dei report";
            // 
            // pictureCompanyDataArea
            // 
            this.pictureCompanyDataArea.EditValue = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.provisioning16;
            this.pictureCompanyDataArea.Location = new System.Drawing.Point(14, 128);
            this.pictureCompanyDataArea.Name = "pictureCompanyDataArea";
            this.pictureCompanyDataArea.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureCompanyDataArea.Properties.Appearance.Options.UseBackColor = true;
            this.pictureCompanyDataArea.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureCompanyDataArea.Properties.ReadOnly = true;
            this.pictureCompanyDataArea.Properties.ShowMenu = false;
            this.pictureCompanyDataArea.Size = new System.Drawing.Size(16, 16);
            this.pictureCompanyDataArea.TabIndex = 8;
            // 
            // labelCompanyDataArea
            // 
            this.labelCompanyDataArea.Location = new System.Drawing.Point(40, 130);
            this.labelCompanyDataArea.Name = "labelCompanyDataArea";
            this.labelCompanyDataArea.Size = new System.Drawing.Size(175, 13);
            this.labelCompanyDataArea.TabIndex = 9;
            this.labelCompanyDataArea.Text = "Dati e piano dei conti dell'azienda";
            // 
            // pictureActivationArea
            // 
            this.pictureActivationArea.EditValue = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.provisioning16;
            this.pictureActivationArea.Location = new System.Drawing.Point(14, 152);
            this.pictureActivationArea.Name = "pictureActivationArea";
            this.pictureActivationArea.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureActivationArea.Properties.Appearance.Options.UseBackColor = true;
            this.pictureActivationArea.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureActivationArea.Properties.ReadOnly = true;
            this.pictureActivationArea.Properties.ShowMenu = false;
            this.pictureActivationArea.Size = new System.Drawing.Size(16, 16);
            this.pictureActivationArea.TabIndex = 10;
            // 
            // labelActivationArea
            // 
            this.labelActivationArea.Location = new System.Drawing.Point(40, 154);
            this.labelActivationArea.Name = "labelActivationArea";
            this.labelActivationArea.Size = new System.Drawing.Size(125, 13);
            this.labelActivationArea.TabIndex = 11;
            this.labelActivationArea.Text = "Attivazione delle licenze";
            // 
            // pictureFileCopyArea
            // 
            this.pictureFileCopyArea.EditValue = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.provisioning16;
            this.pictureFileCopyArea.Location = new System.Drawing.Point(14, 176);
            this.pictureFileCopyArea.Name = "pictureFileCopyArea";
            this.pictureFileCopyArea.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureFileCopyArea.Properties.Appearance.Options.UseBackColor = true;
            this.pictureFileCopyArea.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureFileCopyArea.Properties.ReadOnly = true;
            this.pictureFileCopyArea.Properties.ShowMenu = false;
            this.pictureFileCopyArea.Size = new System.Drawing.Size(16, 16);
            this.pictureFileCopyArea.TabIndex = 12;
            // 
            // labelFileCopyArea
            // 
            this.labelFileCopyArea.Location = new System.Drawing.Point(40, 178);
            this.labelFileCopyArea.Name = "labelFileCopyArea";
            this.labelFileCopyArea.Size = new System.Drawing.Size(120, 13);
            this.labelFileCopyArea.TabIndex = 13;
            this.labelFileCopyArea.Text = "Copia dei file di lavoro";
            // 
            // labelEndText1
            // 
            this.labelEndText1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelEndText1.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labelEndText1.Appearance.Options.UseBackColor = true;
            this.labelEndText1.Appearance.Options.UseForeColor = true;
            this.labelEndText1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelEndText1.Location = new System.Drawing.Point(264, 140);
            this.labelEndText1.Name = "labelEndText1";
            this.labelEndText1.Size = new System.Drawing.Size(339, 13);
            this.labelEndText1.TabIndex = 1;
            this.labelEndText1.Text = "Blank";
            // 
            // labelEndText2
            // 
            this.labelEndText2.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelEndText2.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labelEndText2.Appearance.Options.UseBackColor = true;
            this.labelEndText2.Appearance.Options.UseForeColor = true;
            this.labelEndText2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelEndText2.Location = new System.Drawing.Point(10, 223);
            this.labelEndText2.Name = "labelEndText2";
            this.labelEndText2.Size = new System.Drawing.Size(237, 13);
            this.labelEndText2.TabIndex = 2;
            this.labelEndText2.Text = "Blank";
            // 
            // buttonExit
            // 
            this.buttonExit.Location = new System.Drawing.Point(523, 431);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(75, 23);
            this.buttonExit.TabIndex = 3;
            this.buttonExit.Text = "&Esci";
            this.buttonExit.Visible = false;
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // ProvisioningRunningControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.ProvisioningRunningPage;
            this.Controls.Add(this.groupProvisioning);
            this.Controls.Add(this.labelEndText1);
            this.Controls.Add(this.labelEndText2);
            this.Controls.Add(this.buttonExit);
            this.Name = "ProvisioningRunningControl";
            this.Size = new System.Drawing.Size(640, 480);
            ((System.ComponentModel.ISupportInitialize)(this.groupProvisioning)).EndInit();
            this.groupProvisioning.ResumeLayout(false);
            this.groupProvisioning.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureDbArea.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureSecurityUsersArea.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureRegistryArea.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureReportArea.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCompanyDataArea.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureActivationArea.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureFileCopyArea.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.GroupControl groupProvisioning;
        private DevExpress.XtraEditors.PictureEdit pictureDbArea;
        private DevExpress.XtraEditors.LabelControl labelDbArea;
        private DevExpress.XtraEditors.PictureEdit pictureSecurityUsersArea;
        private DevExpress.XtraEditors.LabelControl labelSecurityUsersArea;
        private DevExpress.XtraEditors.PictureEdit pictureRegistryArea;
        private DevExpress.XtraEditors.LabelControl labelRegistryArea;
        private DevExpress.XtraEditors.PictureEdit pictureReportArea;
        private DevExpress.XtraEditors.LabelControl labelReportArea;
        private DevExpress.XtraEditors.PictureEdit pictureCompanyDataArea;
        private DevExpress.XtraEditors.LabelControl labelCompanyDataArea;
        private DevExpress.XtraEditors.PictureEdit pictureActivationArea;
        private DevExpress.XtraEditors.LabelControl labelActivationArea;
        private DevExpress.XtraEditors.PictureEdit pictureFileCopyArea;
        private DevExpress.XtraEditors.LabelControl labelFileCopyArea;
        private DevExpress.XtraEditors.LabelControl labelEndText1;
        private DevExpress.XtraEditors.LabelControl labelEndText2;
        private DevExpress.XtraEditors.SimpleButton buttonExit;
    }
}
