namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    partial class CompanyData1Control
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
            this.groupCompanyData1Location = new DevExpress.XtraEditors.GroupControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.textCompanyData1Tel = new DevExpress.XtraEditors.TextEdit();
            this.lblEmail = new DevExpress.XtraEditors.LabelControl();
            this.textCompanyData1Email = new DevExpress.XtraEditors.TextEdit();
            this.popupContainerEditCompanyData1City = new DevExpress.XtraEditors.PopupContainerEdit();
            this.labelControl6 = new DevExpress.XtraEditors.LabelControl();
            this.textCompanyData1PostalCode = new DevExpress.XtraEditors.TextEdit();
            this.labelControl10 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl11 = new DevExpress.XtraEditors.LabelControl();
            this.textCompanyData1Address = new DevExpress.XtraEditors.TextEdit();
            this.groupCompanyData1FirmInfo = new DevExpress.XtraEditors.GroupControl();
            this.labelControl12 = new DevExpress.XtraEditors.LabelControl();
            this.textCompanyData1TaxCode = new DevExpress.XtraEditors.TextEdit();
            this.labelControl13 = new DevExpress.XtraEditors.LabelControl();
            this.textCompanyData1VatCode = new DevExpress.XtraEditors.TextEdit();
            this.labelControl14 = new DevExpress.XtraEditors.LabelControl();
            this.radioCompanyData1Sex = new DevExpress.XtraEditors.RadioGroup();
            this.labelControl15 = new DevExpress.XtraEditors.LabelControl();
            this.textCompanyData1FirstName = new DevExpress.XtraEditors.TextEdit();
            this.checkCompanyData1NaturalPerson = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl16 = new DevExpress.XtraEditors.LabelControl();
            this.textCompanyData1LastName = new DevExpress.XtraEditors.TextEdit();
            this.labelCompanyData1Text1 = new DevExpress.XtraEditors.LabelControl();
            this.buttonCompanyData1Previous = new DevExpress.XtraEditors.SimpleButton();
            this.buttonCompanyData1Next = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.groupCompanyData1Location)).BeginInit();
            this.groupCompanyData1Location.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textCompanyData1Tel.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textCompanyData1Email.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupContainerEditCompanyData1City.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textCompanyData1PostalCode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textCompanyData1Address.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupCompanyData1FirmInfo)).BeginInit();
            this.groupCompanyData1FirmInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textCompanyData1TaxCode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textCompanyData1VatCode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioCompanyData1Sex.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textCompanyData1FirstName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkCompanyData1NaturalPerson.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textCompanyData1LastName.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // groupCompanyData1Location
            // 
            this.groupCompanyData1Location.Controls.Add(this.labelControl2);
            this.groupCompanyData1Location.Controls.Add(this.textCompanyData1Tel);
            this.groupCompanyData1Location.Controls.Add(this.lblEmail);
            this.groupCompanyData1Location.Controls.Add(this.textCompanyData1Email);
            this.groupCompanyData1Location.Controls.Add(this.popupContainerEditCompanyData1City);
            this.groupCompanyData1Location.Controls.Add(this.labelControl6);
            this.groupCompanyData1Location.Controls.Add(this.textCompanyData1PostalCode);
            this.groupCompanyData1Location.Controls.Add(this.labelControl10);
            this.groupCompanyData1Location.Controls.Add(this.labelControl11);
            this.groupCompanyData1Location.Controls.Add(this.textCompanyData1Address);
            this.groupCompanyData1Location.Location = new System.Drawing.Point(217, 304);
            this.groupCompanyData1Location.Name = "groupCompanyData1Location";
            this.groupCompanyData1Location.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.groupCompanyData1Location.Size = new System.Drawing.Size(390, 111);
            this.groupCompanyData1Location.TabIndex = 1;
            this.groupCompanyData1Location.TabStop = true;
            this.groupCompanyData1Location.Text = "Sede";
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl2.Appearance.Options.UseBackColor = true;
            this.labelControl2.Location = new System.Drawing.Point(221, 81);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(14, 13);
            this.labelControl2.TabIndex = 11;
            this.labelControl2.Text = "Tel";
            // 
            // textCompanyData1Tel
            // 
            this.textCompanyData1Tel.Location = new System.Drawing.Point(241, 78);
            this.textCompanyData1Tel.Name = "textCompanyData1Tel";
            this.textCompanyData1Tel.Properties.Mask.EditMask = "[0-9,\\+,(,),\\-,/, ]{1,18}";
            this.textCompanyData1Tel.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.textCompanyData1Tel.Properties.Mask.ShowPlaceHolders = false;
            this.textCompanyData1Tel.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.textCompanyData1Tel.Size = new System.Drawing.Size(142, 20);
            this.textCompanyData1Tel.TabIndex = 10;
            this.textCompanyData1Tel.Leave += new System.EventHandler(this.text_Leave);
            // 
            // lblEmail
            // 
            this.lblEmail.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.lblEmail.Appearance.Options.UseBackColor = true;
            this.lblEmail.Location = new System.Drawing.Point(8, 81);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.Size = new System.Drawing.Size(24, 13);
            this.lblEmail.TabIndex = 9;
            this.lblEmail.Text = "Email";
            // 
            // textCompanyData1Email
            // 
            this.textCompanyData1Email.Location = new System.Drawing.Point(58, 78);
            this.textCompanyData1Email.Name = "textCompanyData1Email";
            this.textCompanyData1Email.Properties.MaxLength = 255;
            this.textCompanyData1Email.Size = new System.Drawing.Size(144, 20);
            this.textCompanyData1Email.TabIndex = 8;
            this.textCompanyData1Email.Leave += new System.EventHandler(this.text_Leave);
            // 
            // popupContainerEditCompanyData1City
            // 
            this.popupContainerEditCompanyData1City.Location = new System.Drawing.Point(58, 52);
            this.popupContainerEditCompanyData1City.MinimumSize = new System.Drawing.Size(160, 0);
            this.popupContainerEditCompanyData1City.Name = "popupContainerEditCompanyData1City";
            this.popupContainerEditCompanyData1City.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.popupContainerEditCompanyData1City.Size = new System.Drawing.Size(237, 20);
            this.popupContainerEditCompanyData1City.TabIndex = 1;
            this.popupContainerEditCompanyData1City.QueryCloseUp += new System.ComponentModel.CancelEventHandler(this.popupContainerEditCompanyData1City_QueryCloseUp);
            // 
            // labelControl6
            // 
            this.labelControl6.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl6.Appearance.Options.UseBackColor = true;
            this.labelControl6.Location = new System.Drawing.Point(303, 55);
            this.labelControl6.Name = "labelControl6";
            this.labelControl6.Size = new System.Drawing.Size(20, 13);
            this.labelControl6.TabIndex = 7;
            this.labelControl6.Text = "CAP";
            // 
            // textCompanyData1PostalCode
            // 
            this.textCompanyData1PostalCode.Location = new System.Drawing.Point(332, 52);
            this.textCompanyData1PostalCode.Name = "textCompanyData1PostalCode";
            this.textCompanyData1PostalCode.Properties.Mask.EditMask = "[0-9]{1,5}";
            this.textCompanyData1PostalCode.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.textCompanyData1PostalCode.Properties.MaxLength = 5;
            this.textCompanyData1PostalCode.Size = new System.Drawing.Size(51, 20);
            this.textCompanyData1PostalCode.TabIndex = 2;
            // 
            // labelControl10
            // 
            this.labelControl10.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl10.Appearance.Options.UseBackColor = true;
            this.labelControl10.Location = new System.Drawing.Point(8, 55);
            this.labelControl10.Name = "labelControl10";
            this.labelControl10.Size = new System.Drawing.Size(39, 13);
            this.labelControl10.TabIndex = 3;
            this.labelControl10.Text = "Comune";
            // 
            // labelControl11
            // 
            this.labelControl11.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl11.Appearance.Options.UseBackColor = true;
            this.labelControl11.Location = new System.Drawing.Point(8, 29);
            this.labelControl11.Name = "labelControl11";
            this.labelControl11.Size = new System.Drawing.Size(40, 13);
            this.labelControl11.TabIndex = 1;
            this.labelControl11.Text = "Indirizzo";
            // 
            // textCompanyData1Address
            // 
            this.textCompanyData1Address.Location = new System.Drawing.Point(58, 26);
            this.textCompanyData1Address.Name = "textCompanyData1Address";
            this.textCompanyData1Address.Properties.MaxLength = 255;
            this.textCompanyData1Address.Size = new System.Drawing.Size(325, 20);
            this.textCompanyData1Address.TabIndex = 0;
            this.textCompanyData1Address.Leave += new System.EventHandler(this.text_Leave);
            // 
            // groupCompanyData1FirmInfo
            // 
            this.groupCompanyData1FirmInfo.Controls.Add(this.labelControl12);
            this.groupCompanyData1FirmInfo.Controls.Add(this.textCompanyData1TaxCode);
            this.groupCompanyData1FirmInfo.Controls.Add(this.labelControl13);
            this.groupCompanyData1FirmInfo.Controls.Add(this.textCompanyData1VatCode);
            this.groupCompanyData1FirmInfo.Controls.Add(this.labelControl14);
            this.groupCompanyData1FirmInfo.Controls.Add(this.radioCompanyData1Sex);
            this.groupCompanyData1FirmInfo.Controls.Add(this.labelControl15);
            this.groupCompanyData1FirmInfo.Controls.Add(this.textCompanyData1FirstName);
            this.groupCompanyData1FirmInfo.Controls.Add(this.checkCompanyData1NaturalPerson);
            this.groupCompanyData1FirmInfo.Controls.Add(this.labelControl16);
            this.groupCompanyData1FirmInfo.Controls.Add(this.textCompanyData1LastName);
            this.groupCompanyData1FirmInfo.Location = new System.Drawing.Point(217, 159);
            this.groupCompanyData1FirmInfo.Name = "groupCompanyData1FirmInfo";
            this.groupCompanyData1FirmInfo.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.groupCompanyData1FirmInfo.Size = new System.Drawing.Size(390, 138);
            this.groupCompanyData1FirmInfo.TabIndex = 0;
            this.groupCompanyData1FirmInfo.TabStop = true;
            this.groupCompanyData1FirmInfo.Text = "Dati anagrafici";
            // 
            // labelControl12
            // 
            this.labelControl12.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl12.Appearance.Options.UseBackColor = true;
            this.labelControl12.Location = new System.Drawing.Point(155, 97);
            this.labelControl12.Name = "labelControl12";
            this.labelControl12.Size = new System.Drawing.Size(65, 13);
            this.labelControl12.TabIndex = 10;
            this.labelControl12.Text = "Codice fiscale";
            // 
            // textCompanyData1TaxCode
            // 
            this.textCompanyData1TaxCode.Location = new System.Drawing.Point(155, 110);
            this.textCompanyData1TaxCode.Name = "textCompanyData1TaxCode";
            this.textCompanyData1TaxCode.Properties.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.textCompanyData1TaxCode.Properties.MaxLength = 16;
            this.textCompanyData1TaxCode.Size = new System.Drawing.Size(140, 20);
            this.textCompanyData1TaxCode.TabIndex = 5;
            this.textCompanyData1TaxCode.Leave += new System.EventHandler(this.text_Leave);
            this.textCompanyData1TaxCode.TextChanged += new System.EventHandler(this.text_TextChanged);
            // 
            // labelControl13
            // 
            this.labelControl13.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl13.Appearance.Options.UseBackColor = true;
            this.labelControl13.Location = new System.Drawing.Point(8, 97);
            this.labelControl13.Name = "labelControl13";
            this.labelControl13.Size = new System.Drawing.Size(51, 13);
            this.labelControl13.TabIndex = 8;
            this.labelControl13.Text = "Partita Iva";
            // 
            // textCompanyData1VatCode
            // 
            this.textCompanyData1VatCode.Location = new System.Drawing.Point(7, 110);
            this.textCompanyData1VatCode.Name = "textCompanyData1VatCode";
            this.textCompanyData1VatCode.Properties.Mask.EditMask = "[0-9]{1,14}";
            this.textCompanyData1VatCode.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.textCompanyData1VatCode.Properties.Mask.ShowPlaceHolders = false;
            this.textCompanyData1VatCode.Properties.ValidateOnEnterKey = true;
            this.textCompanyData1VatCode.Size = new System.Drawing.Size(142, 20);
            this.textCompanyData1VatCode.TabIndex = 4;
            this.textCompanyData1VatCode.Leave += new System.EventHandler(this.text_Leave);
            this.textCompanyData1VatCode.TextChanged += new System.EventHandler(this.text_TextChanged);
            // 
            // labelControl14
            // 
            this.labelControl14.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl14.Appearance.Options.UseBackColor = true;
            this.labelControl14.Location = new System.Drawing.Point(309, 67);
            this.labelControl14.Name = "labelControl14";
            this.labelControl14.Size = new System.Drawing.Size(28, 13);
            this.labelControl14.TabIndex = 6;
            this.labelControl14.Text = "Sesso";
            // 
            // radioCompanyData1Sex
            // 
            this.radioCompanyData1Sex.Location = new System.Drawing.Point(309, 81);
            this.radioCompanyData1Sex.Name = "radioCompanyData1Sex";
            this.radioCompanyData1Sex.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.radioCompanyData1Sex.Properties.Appearance.Options.UseBackColor = true;
            this.radioCompanyData1Sex.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.radioCompanyData1Sex.Properties.Columns = 2;
            this.radioCompanyData1Sex.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem("M", "M"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem("F", "F")});
            this.radioCompanyData1Sex.Size = new System.Drawing.Size(70, 20);
            this.radioCompanyData1Sex.TabIndex = 3;
            this.radioCompanyData1Sex.EditValueChanged += new System.EventHandler(this.radioCompanyData1Sex_EditValueChanged);
            // 
            // labelControl15
            // 
            this.labelControl15.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl15.Appearance.Options.UseBackColor = true;
            this.labelControl15.Location = new System.Drawing.Point(8, 60);
            this.labelControl15.Name = "labelControl15";
            this.labelControl15.Size = new System.Drawing.Size(27, 13);
            this.labelControl15.TabIndex = 4;
            this.labelControl15.Text = "Nome";
            // 
            // textCompanyData1FirstName
            // 
            this.textCompanyData1FirstName.Location = new System.Drawing.Point(7, 73);
            this.textCompanyData1FirstName.Name = "textCompanyData1FirstName";
            this.textCompanyData1FirstName.Properties.MaxLength = 40;
            this.textCompanyData1FirstName.Size = new System.Drawing.Size(289, 20);
            this.textCompanyData1FirstName.TabIndex = 2;
            this.textCompanyData1FirstName.Leave += new System.EventHandler(this.text_Leave);
            this.textCompanyData1FirstName.TextChanged += new System.EventHandler(this.text_TextChanged);
            // 
            // checkCompanyData1NaturalPerson
            // 
            this.checkCompanyData1NaturalPerson.Location = new System.Drawing.Point(301, 38);
            this.checkCompanyData1NaturalPerson.Name = "checkCompanyData1NaturalPerson";
            this.checkCompanyData1NaturalPerson.Properties.Caption = "Persona fisica";
            this.checkCompanyData1NaturalPerson.Size = new System.Drawing.Size(89, 19);
            this.checkCompanyData1NaturalPerson.TabIndex = 1;
            this.checkCompanyData1NaturalPerson.CheckedChanged += new System.EventHandler(this.checkCompanyData1NaturalPerson_CheckedChanged);
            // 
            // labelControl16
            // 
            this.labelControl16.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl16.Appearance.Options.UseBackColor = true;
            this.labelControl16.Location = new System.Drawing.Point(7, 24);
            this.labelControl16.Name = "labelControl16";
            this.labelControl16.Size = new System.Drawing.Size(123, 13);
            this.labelControl16.TabIndex = 1;
            this.labelControl16.Text = "Ragione sociale/Cognome";
            // 
            // textCompanyData1LastName
            // 
            this.textCompanyData1LastName.Location = new System.Drawing.Point(7, 39);
            this.textCompanyData1LastName.Name = "textCompanyData1LastName";
            this.textCompanyData1LastName.Properties.MaxLength = 255;
            this.textCompanyData1LastName.Size = new System.Drawing.Size(288, 20);
            this.textCompanyData1LastName.TabIndex = 0;
            this.textCompanyData1LastName.Leave += new System.EventHandler(this.text_Leave);
            this.textCompanyData1LastName.TextChanged += new System.EventHandler(this.text_TextChanged);
            // 
            // labelCompanyData1Text1
            // 
            this.labelCompanyData1Text1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelCompanyData1Text1.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labelCompanyData1Text1.Appearance.Options.UseBackColor = true;
            this.labelCompanyData1Text1.Appearance.Options.UseForeColor = true;
            this.labelCompanyData1Text1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelCompanyData1Text1.Location = new System.Drawing.Point(13, 236);
            this.labelCompanyData1Text1.Name = "labelCompanyData1Text1";
            this.labelCompanyData1Text1.Size = new System.Drawing.Size(170, 13);
            this.labelCompanyData1Text1.TabIndex = 10;
            this.labelCompanyData1Text1.Text = "Blank";
            // 
            // buttonCompanyData1Previous
            // 
            this.buttonCompanyData1Previous.Location = new System.Drawing.Point(442, 431);
            this.buttonCompanyData1Previous.Name = "buttonCompanyData1Previous";
            this.buttonCompanyData1Previous.Size = new System.Drawing.Size(75, 23);
            this.buttonCompanyData1Previous.TabIndex = 2;
            this.buttonCompanyData1Previous.Text = "&Indietro";
            this.buttonCompanyData1Previous.Click += new System.EventHandler(this.buttonCompanyData1Previous_Click);
            // 
            // buttonCompanyData1Next
            // 
            this.buttonCompanyData1Next.Location = new System.Drawing.Point(523, 431);
            this.buttonCompanyData1Next.Name = "buttonCompanyData1Next";
            this.buttonCompanyData1Next.Size = new System.Drawing.Size(75, 23);
            this.buttonCompanyData1Next.TabIndex = 3;
            this.buttonCompanyData1Next.Text = "&Avanti";
            this.buttonCompanyData1Next.Click += new System.EventHandler(this.buttonCompanyData1Next_Click);
            // 
            // CompanyData1Control
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.CompanyDataPage1;
            this.Controls.Add(this.groupCompanyData1Location);
            this.Controls.Add(this.groupCompanyData1FirmInfo);
            this.Controls.Add(this.labelCompanyData1Text1);
            this.Controls.Add(this.buttonCompanyData1Previous);
            this.Controls.Add(this.buttonCompanyData1Next);
            this.Name = "CompanyData1Control";
            this.Size = new System.Drawing.Size(640, 480);
            this.Load += new System.EventHandler(this.CompanyData1Control_Load);
            ((System.ComponentModel.ISupportInitialize)(this.groupCompanyData1Location)).EndInit();
            this.groupCompanyData1Location.ResumeLayout(false);
            this.groupCompanyData1Location.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textCompanyData1Tel.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textCompanyData1Email.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupContainerEditCompanyData1City.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textCompanyData1PostalCode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textCompanyData1Address.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupCompanyData1FirmInfo)).EndInit();
            this.groupCompanyData1FirmInfo.ResumeLayout(false);
            this.groupCompanyData1FirmInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textCompanyData1TaxCode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textCompanyData1VatCode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioCompanyData1Sex.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textCompanyData1FirstName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkCompanyData1NaturalPerson.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textCompanyData1LastName.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.GroupControl groupCompanyData1Location;
        private DevExpress.XtraEditors.LabelControl labelControl6;
        private DevExpress.XtraEditors.TextEdit textCompanyData1PostalCode;
        private DevExpress.XtraEditors.LabelControl labelControl10;
        private DevExpress.XtraEditors.LabelControl labelControl11;
        private DevExpress.XtraEditors.TextEdit textCompanyData1Address;
        private DevExpress.XtraEditors.GroupControl groupCompanyData1FirmInfo;
        private DevExpress.XtraEditors.LabelControl labelControl12;
        private DevExpress.XtraEditors.TextEdit textCompanyData1TaxCode;
        private DevExpress.XtraEditors.LabelControl labelControl13;
        private DevExpress.XtraEditors.TextEdit textCompanyData1VatCode;
        private DevExpress.XtraEditors.LabelControl labelControl14;
        private DevExpress.XtraEditors.RadioGroup radioCompanyData1Sex;
        private DevExpress.XtraEditors.LabelControl labelControl15;
        private DevExpress.XtraEditors.TextEdit textCompanyData1FirstName;
        private DevExpress.XtraEditors.CheckEdit checkCompanyData1NaturalPerson;
        private DevExpress.XtraEditors.LabelControl labelControl16;
        private DevExpress.XtraEditors.TextEdit textCompanyData1LastName;
        private DevExpress.XtraEditors.LabelControl labelCompanyData1Text1;
        private DevExpress.XtraEditors.SimpleButton buttonCompanyData1Previous;
        private DevExpress.XtraEditors.SimpleButton buttonCompanyData1Next;
        private DevExpress.XtraEditors.PopupContainerEdit popupContainerEditCompanyData1City;
        private DevExpress.XtraEditors.LabelControl lblEmail;
        private DevExpress.XtraEditors.TextEdit textCompanyData1Email;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.TextEdit textCompanyData1Tel;
    }
}
