namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    partial class DatabaseStartControl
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
            this.groupDatabaseStart = new DevExpress.XtraEditors.GroupControl();
            this.labelDatabaseStartDescription = new DevExpress.XtraEditors.LabelControl();
            this.radioDatabaseStart = new DevExpress.XtraEditors.RadioGroup();
            this.labelDatabaseStartText1 = new DevExpress.XtraEditors.LabelControl();
            this.labelDatabaseStartText2 = new DevExpress.XtraEditors.LabelControl();
            this.buttonDatabaseStartPrevious = new DevExpress.XtraEditors.SimpleButton();
            this.buttonDatabaseStartNext = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.groupDatabaseStart)).BeginInit();
            this.groupDatabaseStart.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radioDatabaseStart.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // groupDatabaseStart
            // 
            this.groupDatabaseStart.Controls.Add(this.labelDatabaseStartDescription);
            this.groupDatabaseStart.Controls.Add(this.radioDatabaseStart);
            this.groupDatabaseStart.Location = new System.Drawing.Point(282, 189);
            this.groupDatabaseStart.Name = "groupDatabaseStart";
            this.groupDatabaseStart.Size = new System.Drawing.Size(321, 205);
            this.groupDatabaseStart.TabIndex = 0;
            this.groupDatabaseStart.Text = "Operazione sul database";
            // 
            // labelDatabaseStartDescription
            // 
            this.labelDatabaseStartDescription.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelDatabaseStartDescription.Appearance.Options.UseBackColor = true;
            this.labelDatabaseStartDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelDatabaseStartDescription.Location = new System.Drawing.Point(14, 112);
            this.labelDatabaseStartDescription.Name = "labelDatabaseStartDescription";
            this.labelDatabaseStartDescription.Size = new System.Drawing.Size(293, 13);
            this.labelDatabaseStartDescription.TabIndex = 1;
            this.labelDatabaseStartDescription.Text = "Blank";
            // 
            // radioDatabaseStart
            // 
            this.radioDatabaseStart.Location = new System.Drawing.Point(12, 28);
            this.radioDatabaseStart.Name = "radioDatabaseStart";
            this.radioDatabaseStart.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.radioDatabaseStart.Properties.Appearance.Options.UseBackColor = true;
            this.radioDatabaseStart.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.radioDatabaseStart.Properties.Columns = 1;
            this.radioDatabaseStart.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(0, "Crea un nuovo database"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(1, "Aggiorna un database esistente"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(2, "Collegati a un database esistente")});
            this.radioDatabaseStart.Size = new System.Drawing.Size(295, 75);
            this.radioDatabaseStart.TabIndex = 0;
            this.radioDatabaseStart.EditValueChanged += new System.EventHandler(this.radioDatabaseStart_EditValueChanged);
            // 
            // labelDatabaseStartText1
            // 
            this.labelDatabaseStartText1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelDatabaseStartText1.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labelDatabaseStartText1.Appearance.Options.UseBackColor = true;
            this.labelDatabaseStartText1.Appearance.Options.UseForeColor = true;
            this.labelDatabaseStartText1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelDatabaseStartText1.Location = new System.Drawing.Point(264, 140);
            this.labelDatabaseStartText1.Name = "labelDatabaseStartText1";
            this.labelDatabaseStartText1.Size = new System.Drawing.Size(339, 13);
            this.labelDatabaseStartText1.TabIndex = 3;
            this.labelDatabaseStartText1.Text = "Blank";
            // 
            // labelDatabaseStartText2
            // 
            this.labelDatabaseStartText2.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelDatabaseStartText2.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labelDatabaseStartText2.Appearance.Options.UseBackColor = true;
            this.labelDatabaseStartText2.Appearance.Options.UseForeColor = true;
            this.labelDatabaseStartText2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelDatabaseStartText2.Location = new System.Drawing.Point(10, 223);
            this.labelDatabaseStartText2.Name = "labelDatabaseStartText2";
            this.labelDatabaseStartText2.Size = new System.Drawing.Size(237, 13);
            this.labelDatabaseStartText2.TabIndex = 4;
            this.labelDatabaseStartText2.Text = "Blank";
            // 
            // buttonDatabaseStartPrevious
            // 
            this.buttonDatabaseStartPrevious.Location = new System.Drawing.Point(442, 431);
            this.buttonDatabaseStartPrevious.Name = "buttonDatabaseStartPrevious";
            this.buttonDatabaseStartPrevious.Size = new System.Drawing.Size(75, 23);
            this.buttonDatabaseStartPrevious.TabIndex = 1;
            this.buttonDatabaseStartPrevious.Text = "&Indietro";
            this.buttonDatabaseStartPrevious.Click += new System.EventHandler(this.buttonDatabaseStartPrevious_Click);
            // 
            // buttonDatabaseStartNext
            // 
            this.buttonDatabaseStartNext.Location = new System.Drawing.Point(523, 431);
            this.buttonDatabaseStartNext.Name = "buttonDatabaseStartNext";
            this.buttonDatabaseStartNext.Size = new System.Drawing.Size(75, 23);
            this.buttonDatabaseStartNext.TabIndex = 2;
            this.buttonDatabaseStartNext.Text = "&Avanti";
            this.buttonDatabaseStartNext.Click += new System.EventHandler(this.buttonDatabaseStartNext_Click);
            // 
            // DatabaseStartControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.DatabaseStartPage;
            this.Controls.Add(this.groupDatabaseStart);
            this.Controls.Add(this.labelDatabaseStartText1);
            this.Controls.Add(this.labelDatabaseStartText2);
            this.Controls.Add(this.buttonDatabaseStartPrevious);
            this.Controls.Add(this.buttonDatabaseStartNext);
            this.Name = "DatabaseStartControl";
            this.Size = new System.Drawing.Size(640, 480);
            ((System.ComponentModel.ISupportInitialize)(this.groupDatabaseStart)).EndInit();
            this.groupDatabaseStart.ResumeLayout(false);
            this.groupDatabaseStart.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radioDatabaseStart.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.GroupControl groupDatabaseStart;
        private DevExpress.XtraEditors.RadioGroup radioDatabaseStart;
        private DevExpress.XtraEditors.LabelControl labelDatabaseStartDescription;
        private DevExpress.XtraEditors.LabelControl labelDatabaseStartText1;
        private DevExpress.XtraEditors.LabelControl labelDatabaseStartText2;
        private DevExpress.XtraEditors.SimpleButton buttonDatabaseStartPrevious;
        private DevExpress.XtraEditors.SimpleButton buttonDatabaseStartNext;
    }
}
