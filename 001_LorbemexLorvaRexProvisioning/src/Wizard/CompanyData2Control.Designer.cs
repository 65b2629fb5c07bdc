namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    partial class CompanyData2Control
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
            this.groupCompanyData2Activity = new DevExpress.XtraEditors.GroupControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.popupContainerEditCompanyData2CodActivity = new DevExpress.XtraEditors.PopupContainerEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.textCompanyData2Activity = new DevExpress.XtraEditors.TextEdit();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.comboCompanyData2TaxLiquidation = new DevExpress.XtraEditors.ImageComboBoxEdit();
            this.groupCompanyData2Exercise = new DevExpress.XtraEditors.GroupControl();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.dateCompanyData2StartExercise = new System.Windows.Forms.DateTimePicker();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.dateCompanyData2EndExercise = new System.Windows.Forms.DateTimePicker();
            this.labelControl6 = new DevExpress.XtraEditors.LabelControl();
            this.comboCompanyData2ModelloPDC = new DevExpress.XtraEditors.ImageComboBoxEdit();
            this.labelCompanyData2Text1 = new DevExpress.XtraEditors.LabelControl();
            this.buttonCompanyData2Previous = new DevExpress.XtraEditors.SimpleButton();
            this.buttonCompanyData2Next = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.groupCompanyData2Activity)).BeginInit();
            this.groupCompanyData2Activity.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.popupContainerEditCompanyData2CodActivity.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textCompanyData2Activity.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboCompanyData2TaxLiquidation.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupCompanyData2Exercise)).BeginInit();
            this.groupCompanyData2Exercise.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboCompanyData2ModelloPDC.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // groupCompanyData2Activity
            // 
            this.groupCompanyData2Activity.Controls.Add(this.labelControl1);
            this.groupCompanyData2Activity.Controls.Add(this.popupContainerEditCompanyData2CodActivity);
            this.groupCompanyData2Activity.Controls.Add(this.labelControl2);
            this.groupCompanyData2Activity.Controls.Add(this.textCompanyData2Activity);
            this.groupCompanyData2Activity.Controls.Add(this.labelControl3);
            this.groupCompanyData2Activity.Controls.Add(this.comboCompanyData2TaxLiquidation);
            this.groupCompanyData2Activity.Location = new System.Drawing.Point(217, 159);
            this.groupCompanyData2Activity.Name = "groupCompanyData2Activity";
            this.groupCompanyData2Activity.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.groupCompanyData2Activity.Size = new System.Drawing.Size(390, 111);
            this.groupCompanyData2Activity.TabIndex = 0;
            this.groupCompanyData2Activity.TabStop = true;
            this.groupCompanyData2Activity.Text = "Attività";
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl1.Appearance.Options.UseBackColor = true;
            this.labelControl1.Location = new System.Drawing.Point(8, 29);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(71, 13);
            this.labelControl1.TabIndex = 0;
            this.labelControl1.Text = "Codice attività";
            // 
            // popupContainerEditCompanyData2CodActivity
            // 
            this.popupContainerEditCompanyData2CodActivity.Location = new System.Drawing.Point(110, 26);
            this.popupContainerEditCompanyData2CodActivity.MinimumSize = new System.Drawing.Size(160, 0);
            this.popupContainerEditCompanyData2CodActivity.Name = "popupContainerEditCompanyData2CodActivity";
            this.popupContainerEditCompanyData2CodActivity.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.popupContainerEditCompanyData2CodActivity.Size = new System.Drawing.Size(160, 20);
            this.popupContainerEditCompanyData2CodActivity.TabIndex = 0;
            this.popupContainerEditCompanyData2CodActivity.QueryCloseUp += new System.ComponentModel.CancelEventHandler(this.popupContainerEditCompanyData2CodActivity_QueryCloseUp);
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl2.Appearance.Options.UseBackColor = true;
            this.labelControl2.Location = new System.Drawing.Point(8, 55);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(36, 13);
            this.labelControl2.TabIndex = 2;
            this.labelControl2.Text = "Attività";
            // 
            // textCompanyData2Activity
            // 
            this.textCompanyData2Activity.Location = new System.Drawing.Point(110, 52);
            this.textCompanyData2Activity.Name = "textCompanyData2Activity";
            this.textCompanyData2Activity.Properties.MaxLength = 40;
            this.textCompanyData2Activity.Size = new System.Drawing.Size(273, 20);
            this.textCompanyData2Activity.TabIndex = 1;
            this.textCompanyData2Activity.Leave += new System.EventHandler(this.text_Leave);
            // 
            // labelControl3
            // 
            this.labelControl3.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl3.Appearance.Options.UseBackColor = true;
            this.labelControl3.Location = new System.Drawing.Point(8, 81);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(80, 13);
            this.labelControl3.TabIndex = 4;
            this.labelControl3.Text = "Liquidazione IVA";
            // 
            // comboCompanyData2TaxLiquidation
            // 
            this.comboCompanyData2TaxLiquidation.Location = new System.Drawing.Point(110, 78);
            this.comboCompanyData2TaxLiquidation.Name = "comboCompanyData2TaxLiquidation";
            this.comboCompanyData2TaxLiquidation.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboCompanyData2TaxLiquidation.Size = new System.Drawing.Size(160, 20);
            this.comboCompanyData2TaxLiquidation.TabIndex = 2;
            // 
            // groupCompanyData2Exercise
            // 
            this.groupCompanyData2Exercise.Controls.Add(this.labelControl4);
            this.groupCompanyData2Exercise.Controls.Add(this.dateCompanyData2StartExercise);
            this.groupCompanyData2Exercise.Controls.Add(this.labelControl5);
            this.groupCompanyData2Exercise.Controls.Add(this.dateCompanyData2EndExercise);
            this.groupCompanyData2Exercise.Controls.Add(this.labelControl6);
            this.groupCompanyData2Exercise.Controls.Add(this.comboCompanyData2ModelloPDC);
            this.groupCompanyData2Exercise.Location = new System.Drawing.Point(217, 277);
            this.groupCompanyData2Exercise.Name = "groupCompanyData2Exercise";
            this.groupCompanyData2Exercise.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.groupCompanyData2Exercise.Size = new System.Drawing.Size(390, 111);
            this.groupCompanyData2Exercise.TabIndex = 1;
            this.groupCompanyData2Exercise.TabStop = true;
            this.groupCompanyData2Exercise.Text = "Esercizio e piano dei conti";
            // 
            // labelControl4
            // 
            this.labelControl4.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl4.Appearance.Options.UseBackColor = true;
            this.labelControl4.Location = new System.Drawing.Point(8, 31);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(84, 13);
            this.labelControl4.TabIndex = 0;
            this.labelControl4.Text = "Inizio esercizio";
            // 
            // dateCompanyData2StartExercise
            // 
            this.dateCompanyData2StartExercise.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateCompanyData2StartExercise.Location = new System.Drawing.Point(110, 27);
            this.dateCompanyData2StartExercise.Name = "dateCompanyData2StartExercise";
            this.dateCompanyData2StartExercise.Size = new System.Drawing.Size(100, 20);
            this.dateCompanyData2StartExercise.TabIndex = 0;
            this.dateCompanyData2StartExercise.Value = new System.DateTime(System.DateTime.Today.Year, 1, 1);
            this.dateCompanyData2StartExercise.ValueChanged += new System.EventHandler(this.dateCompanyData2StartExercise_ValueChanged);
            // 
            // labelControl5
            // 
            this.labelControl5.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl5.Appearance.Options.UseBackColor = true;
            this.labelControl5.Location = new System.Drawing.Point(220, 31);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(20, 13);
            this.labelControl5.TabIndex = 2;
            this.labelControl5.Text = "Fine";
            // 
            // dateCompanyData2EndExercise
            // 
            this.dateCompanyData2EndExercise.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateCompanyData2EndExercise.Location = new System.Drawing.Point(283, 27);
            this.dateCompanyData2EndExercise.Name = "dateCompanyData2EndExercise";
            this.dateCompanyData2EndExercise.Size = new System.Drawing.Size(100, 20);
            this.dateCompanyData2EndExercise.TabIndex = 1;
            this.dateCompanyData2EndExercise.Value = new System.DateTime(System.DateTime.Today.Year, 12, 31);
            // 
            // labelControl6
            // 
            this.labelControl6.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl6.Appearance.Options.UseBackColor = true;
            this.labelControl6.Location = new System.Drawing.Point(8, 68);
            this.labelControl6.Name = "labelControl6";
            this.labelControl6.Size = new System.Drawing.Size(74, 13);
            this.labelControl6.TabIndex = 4;
            this.labelControl6.Text = "Piano dei conti";
            // 
            // comboCompanyData2ModelloPDC
            // 
            this.comboCompanyData2ModelloPDC.Location = new System.Drawing.Point(110, 65);
            this.comboCompanyData2ModelloPDC.Name = "comboCompanyData2ModelloPDC";
            this.comboCompanyData2ModelloPDC.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboCompanyData2ModelloPDC.Size = new System.Drawing.Size(273, 20);
            this.comboCompanyData2ModelloPDC.TabIndex = 2;
            // 
            // labelCompanyData2Text1
            // 
            this.labelCompanyData2Text1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelCompanyData2Text1.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labelCompanyData2Text1.Appearance.Options.UseBackColor = true;
            this.labelCompanyData2Text1.Appearance.Options.UseForeColor = true;
            this.labelCompanyData2Text1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelCompanyData2Text1.Location = new System.Drawing.Point(13, 236);
            this.labelCompanyData2Text1.Name = "labelCompanyData2Text1";
            this.labelCompanyData2Text1.Size = new System.Drawing.Size(170, 13);
            this.labelCompanyData2Text1.TabIndex = 10;
            this.labelCompanyData2Text1.Text = "Blank";
            // 
            // buttonCompanyData2Previous
            // 
            this.buttonCompanyData2Previous.Location = new System.Drawing.Point(442, 431);
            this.buttonCompanyData2Previous.Name = "buttonCompanyData2Previous";
            this.buttonCompanyData2Previous.Size = new System.Drawing.Size(75, 23);
            this.buttonCompanyData2Previous.TabIndex = 2;
            this.buttonCompanyData2Previous.Text = "&Indietro";
            this.buttonCompanyData2Previous.Click += new System.EventHandler(this.buttonCompanyData2Previous_Click);
            // 
            // buttonCompanyData2Next
            // 
            this.buttonCompanyData2Next.Location = new System.Drawing.Point(523, 431);
            this.buttonCompanyData2Next.Name = "buttonCompanyData2Next";
            this.buttonCompanyData2Next.Size = new System.Drawing.Size(75, 23);
            this.buttonCompanyData2Next.TabIndex = 3;
            this.buttonCompanyData2Next.Text = "&Avanti";
            this.buttonCompanyData2Next.Click += new System.EventHandler(this.buttonCompanyData2Next_Click);
            // 
            // CompanyData2Control
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.CompanyDataPage2;
            this.Controls.Add(this.groupCompanyData2Activity);
            this.Controls.Add(this.groupCompanyData2Exercise);
            this.Controls.Add(this.labelCompanyData2Text1);
            this.Controls.Add(this.buttonCompanyData2Previous);
            this.Controls.Add(this.buttonCompanyData2Next);
            this.Name = "CompanyData2Control";
            this.Size = new System.Drawing.Size(640, 480);
            this.Load += new System.EventHandler(this.CompanyData2Control_Load);
            ((System.ComponentModel.ISupportInitialize)(this.groupCompanyData2Activity)).EndInit();
            this.groupCompanyData2Activity.ResumeLayout(false);
            this.groupCompanyData2Activity.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.popupContainerEditCompanyData2CodActivity.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textCompanyData2Activity.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboCompanyData2TaxLiquidation.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupCompanyData2Exercise)).EndInit();
            this.groupCompanyData2Exercise.ResumeLayout(false);
            this.groupCompanyData2Exercise.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboCompanyData2ModelloPDC.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.GroupControl groupCompanyData2Activity;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.PopupContainerEdit popupContainerEditCompanyData2CodActivity;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.TextEdit textCompanyData2Activity;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.ImageComboBoxEdit comboCompanyData2TaxLiquidation;
        private DevExpress.XtraEditors.GroupControl groupCompanyData2Exercise;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private System.Windows.Forms.DateTimePicker dateCompanyData2StartExercise;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private System.Windows.Forms.DateTimePicker dateCompanyData2EndExercise;
        private DevExpress.XtraEditors.LabelControl labelControl6;
        private DevExpress.XtraEditors.ImageComboBoxEdit comboCompanyData2ModelloPDC;
        private DevExpress.XtraEditors.LabelControl labelCompanyData2Text1;
        private DevExpress.XtraEditors.SimpleButton buttonCompanyData2Previous;
        private DevExpress.XtraEditors.SimpleButton buttonCompanyData2Next;
    }
}
