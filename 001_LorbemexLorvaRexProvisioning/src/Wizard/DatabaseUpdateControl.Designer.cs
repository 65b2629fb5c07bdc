namespace Lorbemex.LorvaRex.Provisioning.Wizard {
    partial class DatabaseUpdateControl {
        private System.Windows.Forms.ImageList imageListDbName;
        
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
        	this.components = new System.ComponentModel.Container();
        	DevExpress.Utils.SuperToolTip superToolTip1 = new DevExpress.Utils.SuperToolTip();
        	DevExpress.Utils.ToolTipTitleItem toolTipTitleItem1 = new DevExpress.Utils.ToolTipTitleItem();
        	DevExpress.Utils.ToolTipItem toolTipItem1 = new DevExpress.Utils.ToolTipItem();
        	DevExpress.Utils.SuperToolTip superToolTip2 = new DevExpress.Utils.SuperToolTip();
        	DevExpress.Utils.ToolTipTitleItem toolTipTitleItem2 = new DevExpress.Utils.ToolTipTitleItem();
        	DevExpress.Utils.ToolTipItem toolTipItem2 = new DevExpress.Utils.ToolTipItem();
        	DevExpress.Utils.SuperToolTip superToolTip3 = new DevExpress.Utils.SuperToolTip();
        	DevExpress.Utils.ToolTipTitleItem toolTipTitleItem3 = new DevExpress.Utils.ToolTipTitleItem();
        	DevExpress.Utils.ToolTipItem toolTipItem3 = new DevExpress.Utils.ToolTipItem();
        	DevExpress.Utils.SuperToolTip superToolTip4 = new DevExpress.Utils.SuperToolTip();
        	DevExpress.Utils.ToolTipTitleItem toolTipTitleItem4 = new DevExpress.Utils.ToolTipTitleItem();
        	DevExpress.Utils.ToolTipItem toolTipItem4 = new DevExpress.Utils.ToolTipItem();
        	this.buttonDatabasePrevious = new DevExpress.XtraEditors.SimpleButton();
        	this.buttonDatabaseNext = new DevExpress.XtraEditors.SimpleButton();
        	this.groupDatabase = new DevExpress.XtraEditors.GroupControl();
        	this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
        	this.lookUpEditUtenteAdmin = new DevExpress.XtraEditors.LookUpEdit();
        	this.labelControl26 = new DevExpress.XtraEditors.LabelControl();
        	this.lookUpEditActivationLicensedTo = new DevExpress.XtraEditors.LookUpEdit();
        	this.pictureTrustedHelp = new DevExpress.XtraEditors.PictureEdit();
        	this.imageComboBoxDbName = new DevExpress.XtraEditors.ImageComboBoxEdit();
        	this.imageListDbName = new System.Windows.Forms.ImageList(this.components);
        	this.pictureCheckGrantsHelp = new DevExpress.XtraEditors.PictureEdit();
        	this.buttonCheckConnection = new DevExpress.XtraEditors.SimpleButton();
        	this.pictureDatabaseHelpDbName = new DevExpress.XtraEditors.PictureEdit();
        	this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
        	this.textDatabasePassword = new DevExpress.XtraEditors.TextEdit();
        	this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
        	this.pictureDatabaseHelpPcname = new DevExpress.XtraEditors.PictureEdit();
        	this.textDatabaseUserName = new DevExpress.XtraEditors.TextEdit();
        	this.checkDatabaseTrustedConnection = new DevExpress.XtraEditors.CheckEdit();
        	this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
        	this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
        	this.comboBoxPcName = new DevExpress.XtraEditors.ComboBoxEdit();
        	this.labelDatabaseText1 = new DevExpress.XtraEditors.LabelControl();
        	this.labelDatabaseText2 = new DevExpress.XtraEditors.LabelControl();
        	this.dataSourceEnumerationWorker = new System.ComponentModel.BackgroundWorker();
        	this.databaseEnumerationWorker = new System.ComponentModel.BackgroundWorker();
        	this.securityWorker = new System.ComponentModel.BackgroundWorker();
        	this.sqlAgentWorker = new System.ComponentModel.BackgroundWorker();
        	((System.ComponentModel.ISupportInitialize)(this.groupDatabase)).BeginInit();
        	this.groupDatabase.SuspendLayout();
        	((System.ComponentModel.ISupportInitialize)(this.lookUpEditUtenteAdmin.Properties)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.lookUpEditActivationLicensedTo.Properties)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.pictureTrustedHelp.Properties)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.imageComboBoxDbName.Properties)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.pictureCheckGrantsHelp.Properties)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.pictureDatabaseHelpDbName.Properties)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.textDatabasePassword.Properties)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.pictureDatabaseHelpPcname.Properties)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.textDatabaseUserName.Properties)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.checkDatabaseTrustedConnection.Properties)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.comboBoxPcName.Properties)).BeginInit();
        	this.SuspendLayout();
        	// 
        	// buttonDatabasePrevious
        	// 
        	this.buttonDatabasePrevious.CausesValidation = false;
        	this.buttonDatabasePrevious.Location = new System.Drawing.Point(442, 431);
        	this.buttonDatabasePrevious.Name = "buttonDatabasePrevious";
        	this.buttonDatabasePrevious.Size = new System.Drawing.Size(75, 23);
        	this.buttonDatabasePrevious.TabIndex = 10;
        	this.buttonDatabasePrevious.Text = "&Indietro";
        	this.buttonDatabasePrevious.Click += new System.EventHandler(this.buttonPrevious_Click);
        	// 
        	// buttonDatabaseNext
        	// 
        	this.buttonDatabaseNext.Location = new System.Drawing.Point(523, 431);
        	this.buttonDatabaseNext.Name = "buttonDatabaseNext";
        	this.buttonDatabaseNext.Size = new System.Drawing.Size(75, 23);
        	this.buttonDatabaseNext.TabIndex = 11;
        	this.buttonDatabaseNext.Text = "&Avanti";
        	this.buttonDatabaseNext.Click += new System.EventHandler(this.buttonNext_Click);
        	// 
        	// groupDatabase
        	// 
        	this.groupDatabase.Appearance.BackColor = System.Drawing.Color.Transparent;
        	this.groupDatabase.Appearance.Options.UseBackColor = true;
        	this.groupDatabase.Controls.Add(this.labelControl3);
        	this.groupDatabase.Controls.Add(this.lookUpEditUtenteAdmin);
        	this.groupDatabase.Controls.Add(this.labelControl26);
        	this.groupDatabase.Controls.Add(this.lookUpEditActivationLicensedTo);
        	this.groupDatabase.Controls.Add(this.pictureTrustedHelp);
        	this.groupDatabase.Controls.Add(this.imageComboBoxDbName);
        	this.groupDatabase.Controls.Add(this.pictureCheckGrantsHelp);
        	this.groupDatabase.Controls.Add(this.buttonCheckConnection);
        	this.groupDatabase.Controls.Add(this.pictureDatabaseHelpDbName);
        	this.groupDatabase.Controls.Add(this.labelControl5);
        	this.groupDatabase.Controls.Add(this.textDatabasePassword);
        	this.groupDatabase.Controls.Add(this.labelControl4);
        	this.groupDatabase.Controls.Add(this.pictureDatabaseHelpPcname);
        	this.groupDatabase.Controls.Add(this.textDatabaseUserName);
        	this.groupDatabase.Controls.Add(this.checkDatabaseTrustedConnection);
        	this.groupDatabase.Controls.Add(this.labelControl1);
        	this.groupDatabase.Controls.Add(this.labelControl2);
        	this.groupDatabase.Controls.Add(this.comboBoxPcName);
        	this.groupDatabase.Location = new System.Drawing.Point(282, 189);
        	this.groupDatabase.Name = "groupDatabase";
        	this.groupDatabase.Size = new System.Drawing.Size(321, 233);
        	this.groupDatabase.TabIndex = 0;
        	this.groupDatabase.Text = "Connessione ai dati";
        	// 
        	// labelControl3
        	// 
        	this.labelControl3.Appearance.BackColor = System.Drawing.Color.Transparent;
        	this.labelControl3.Location = new System.Drawing.Point(14, 191);
        	this.labelControl3.Name = "labelControl3";
        	this.labelControl3.Size = new System.Drawing.Size(107, 13);
        	this.labelControl3.TabIndex = 22;
        	this.labelControl3.Text = "Utente amministratore";
        	// 
        	// lookUpEditUtenteAdmin
        	// 
        	this.lookUpEditUtenteAdmin.Location = new System.Drawing.Point(14, 207);
        	this.lookUpEditUtenteAdmin.Name = "lookUpEditUtenteAdmin";
        	this.lookUpEditUtenteAdmin.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
									new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
        	this.lookUpEditUtenteAdmin.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
									new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Utente", "Utente")});
        	this.lookUpEditUtenteAdmin.Properties.DisplayMember = "Utente";
        	this.lookUpEditUtenteAdmin.Properties.NullText = "(seleziona l\'utente)";
        	this.lookUpEditUtenteAdmin.Properties.ShowFooter = false;
        	this.lookUpEditUtenteAdmin.Properties.ShowHeader = false;
        	this.lookUpEditUtenteAdmin.Properties.ShowLines = false;
        	this.lookUpEditUtenteAdmin.Properties.ValueMember = "IDUtente";
        	this.lookUpEditUtenteAdmin.Size = new System.Drawing.Size(132, 20);
        	this.lookUpEditUtenteAdmin.TabIndex = 23;
        	this.lookUpEditUtenteAdmin.EditValueChanged += new System.EventHandler(this.lookUpEditUtenteAdmin_EditValueChanged);
        	// 
        	// labelControl26
        	// 
        	this.labelControl26.Appearance.BackColor = System.Drawing.Color.Transparent;
        	this.labelControl26.Location = new System.Drawing.Point(150, 191);
        	this.labelControl26.Name = "labelControl26";
        	this.labelControl26.Size = new System.Drawing.Size(89, 13);
        	this.labelControl26.TabIndex = 20;
        	this.labelControl26.Text = "Licenza rilasciata a";
        	// 
        	// lookUpEditActivationLicensedTo
        	// 
        	this.lookUpEditActivationLicensedTo.Location = new System.Drawing.Point(150, 207);
        	this.lookUpEditActivationLicensedTo.Name = "lookUpEditActivationLicensedTo";
        	this.lookUpEditActivationLicensedTo.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
									new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
        	this.lookUpEditActivationLicensedTo.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
									new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Anagrafica", "Anagrafica")});
        	this.lookUpEditActivationLicensedTo.Properties.DisplayMember = "Anagrafica";
        	this.lookUpEditActivationLicensedTo.Properties.NullText = "(seleziona l\'azienda)";
        	this.lookUpEditActivationLicensedTo.Properties.ShowFooter = false;
        	this.lookUpEditActivationLicensedTo.Properties.ShowHeader = false;
        	this.lookUpEditActivationLicensedTo.Properties.ShowLines = false;
        	this.lookUpEditActivationLicensedTo.Properties.ValueMember = "IDAzienda";
        	this.lookUpEditActivationLicensedTo.Size = new System.Drawing.Size(132, 20);
        	this.lookUpEditActivationLicensedTo.TabIndex = 21;
        	this.lookUpEditActivationLicensedTo.EditValueChanged += new System.EventHandler(this.lookUpEditActivationLicensedTo_EditValueChanged);
        	// 
        	// pictureTrustedHelp
        	// 
        	this.pictureTrustedHelp.EditValue = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.help16;
        	this.pictureTrustedHelp.Location = new System.Drawing.Point(204, 62);
        	this.pictureTrustedHelp.Name = "pictureTrustedHelp";
        	this.pictureTrustedHelp.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
        	this.pictureTrustedHelp.Properties.Appearance.Options.UseBackColor = true;
        	this.pictureTrustedHelp.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        	this.pictureTrustedHelp.Properties.ReadOnly = true;
        	this.pictureTrustedHelp.Properties.ShowMenu = false;
        	this.pictureTrustedHelp.Size = new System.Drawing.Size(16, 16);
        	toolTipTitleItem1.Text = "Connessione Trusted";
        	toolTipItem1.LeftIndent = 6;
        	toolTipItem1.Text = "La connessione trusted può essere utilizzata solo se l\'utente con cui ti sei conn" +
	"esso a  Windows è presente come login sul server SQL.";
        	superToolTip1.Items.Add(toolTipTitleItem1);
        	superToolTip1.Items.Add(toolTipItem1);
        	this.pictureTrustedHelp.SuperTip = superToolTip1;
        	this.pictureTrustedHelp.TabIndex = 12;
        	// 
        	// imageComboBoxDbName
        	// 
        	this.imageComboBoxDbName.Location = new System.Drawing.Point(14, 168);
        	this.imageComboBoxDbName.Name = "imageComboBoxDbName";
        	this.imageComboBoxDbName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
									new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
        	this.imageComboBoxDbName.Properties.NullText = "Scegli un database";
        	this.imageComboBoxDbName.Properties.SmallImages = this.imageListDbName;
        	this.imageComboBoxDbName.Size = new System.Drawing.Size(268, 20);
        	this.imageComboBoxDbName.TabIndex = 5;
        	this.imageComboBoxDbName.SelectedValueChanged += new System.EventHandler(this.imageComboBoxDbName_SelectedValueChanged);
        	this.imageComboBoxDbName.QueryCloseUp += new System.ComponentModel.CancelEventHandler(this.imageComboBoxDbName_QueryCloseUp);
        	this.imageComboBoxDbName.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.comboBoxDatabaseDbName_QueryPopUp);
        	// 
        	// imageListDbName
        	// 
        	this.imageListDbName.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
        	this.imageListDbName.ImageSize = new System.Drawing.Size(16, 16);
        	this.imageListDbName.TransparentColor = System.Drawing.Color.Transparent;
        	// 
        	// pictureCheckGrantsHelp
        	// 
        	this.pictureCheckGrantsHelp.EditValue = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.help16;
        	this.pictureCheckGrantsHelp.Location = new System.Drawing.Point(290, 127);
        	this.pictureCheckGrantsHelp.Name = "pictureCheckGrantsHelp";
        	this.pictureCheckGrantsHelp.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
        	this.pictureCheckGrantsHelp.Properties.Appearance.Options.UseBackColor = true;
        	this.pictureCheckGrantsHelp.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        	this.pictureCheckGrantsHelp.Properties.ReadOnly = true;
        	this.pictureCheckGrantsHelp.Properties.ShowMenu = false;
        	this.pictureCheckGrantsHelp.Size = new System.Drawing.Size(16, 16);
        	toolTipTitleItem2.Text = "Verifica diritti amministrativi adesso";
        	toolTipItem2.LeftIndent = 6;
        	toolTipItem2.Text = "Questa funzione ha lo scopo di verificare preventivamente se l\'utente specificato" +
	" ha i diritti amministrativi sufficienti per portare a termine le operazioni. D" +
	"iversamente non è possibile continuare.";
        	superToolTip2.Items.Add(toolTipTitleItem2);
        	superToolTip2.Items.Add(toolTipItem2);
        	this.pictureCheckGrantsHelp.SuperTip = superToolTip2;
        	this.pictureCheckGrantsHelp.TabIndex = 18;
        	// 
        	// buttonCheckConnection
        	// 
        	this.buttonCheckConnection.Appearance.Options.UseTextOptions = true;
        	this.buttonCheckConnection.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
        	this.buttonCheckConnection.Image = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.userlock16;
        	this.buttonCheckConnection.Location = new System.Drawing.Point(69, 124);
        	this.buttonCheckConnection.Name = "buttonCheckConnection";
        	this.buttonCheckConnection.Size = new System.Drawing.Size(213, 23);
        	this.buttonCheckConnection.TabIndex = 4;
        	this.buttonCheckConnection.Text = "Verifica diritti amministrativi adesso...";
        	this.buttonCheckConnection.Click += new System.EventHandler(this.buttonCheckConnection_Click);
        	// 
        	// pictureDatabaseHelpDbName
        	// 
        	this.pictureDatabaseHelpDbName.EditValue = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.help16;
        	this.pictureDatabaseHelpDbName.Location = new System.Drawing.Point(290, 170);
        	this.pictureDatabaseHelpDbName.Name = "pictureDatabaseHelpDbName";
        	this.pictureDatabaseHelpDbName.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
        	this.pictureDatabaseHelpDbName.Properties.Appearance.Options.UseBackColor = true;
        	this.pictureDatabaseHelpDbName.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        	this.pictureDatabaseHelpDbName.Properties.ReadOnly = true;
        	this.pictureDatabaseHelpDbName.Properties.ShowMenu = false;
        	this.pictureDatabaseHelpDbName.Size = new System.Drawing.Size(16, 16);
        	toolTipTitleItem3.Text = "Nome del database";
        	toolTipItem3.LeftIndent = 6;
        	toolTipItem3.Text = "Seleziona dalla lista un database compatibile da aggiornare.";
        	superToolTip3.Items.Add(toolTipTitleItem3);
        	superToolTip3.Items.Add(toolTipItem3);
        	this.pictureDatabaseHelpDbName.SuperTip = superToolTip3;
        	this.pictureDatabaseHelpDbName.TabIndex = 16;
        	// 
        	// labelControl5
        	// 
        	this.labelControl5.Appearance.BackColor = System.Drawing.Color.Transparent;
        	this.labelControl5.Location = new System.Drawing.Point(14, 152);
        	this.labelControl5.Name = "labelControl5";
        	this.labelControl5.Size = new System.Drawing.Size(92, 13);
        	this.labelControl5.TabIndex = 15;
        	this.labelControl5.Text = "Nome del database";
        	// 
        	// textDatabasePassword
        	// 
        	this.textDatabasePassword.Location = new System.Drawing.Point(150, 97);
        	this.textDatabasePassword.Name = "textDatabasePassword";
        	this.textDatabasePassword.Properties.Appearance.Font = new System.Drawing.Font("Wingdings", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
        	this.textDatabasePassword.Properties.Appearance.Options.UseFont = true;
        	this.textDatabasePassword.Properties.Mask.EditMask = "[^ ]+";
        	this.textDatabasePassword.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
        	this.textDatabasePassword.Properties.PasswordChar = 'l';
        	this.textDatabasePassword.Size = new System.Drawing.Size(132, 18);
        	this.textDatabasePassword.TabIndex = 3;
        	this.textDatabasePassword.InvalidValue += new DevExpress.XtraEditors.Controls.InvalidValueExceptionEventHandler(this.BaseEdit_InvalidValue);
        	this.textDatabasePassword.EditValueChanged += new System.EventHandler(this.BaseEdit_Properties_EditValueChanged);
        	// 
        	// labelControl4
        	// 
        	this.labelControl4.Appearance.BackColor = System.Drawing.Color.Transparent;
        	this.labelControl4.Location = new System.Drawing.Point(150, 83);
        	this.labelControl4.Name = "labelControl4";
        	this.labelControl4.Size = new System.Drawing.Size(46, 13);
        	this.labelControl4.TabIndex = 10;
        	this.labelControl4.Text = "Password";
        	// 
        	// pictureDatabaseHelpPcname
        	// 
        	this.pictureDatabaseHelpPcname.EditValue = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.help16;
        	this.pictureDatabaseHelpPcname.Location = new System.Drawing.Point(290, 42);
        	this.pictureDatabaseHelpPcname.Name = "pictureDatabaseHelpPcname";
        	this.pictureDatabaseHelpPcname.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
        	this.pictureDatabaseHelpPcname.Properties.Appearance.Options.UseBackColor = true;
        	this.pictureDatabaseHelpPcname.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        	this.pictureDatabaseHelpPcname.Properties.ReadOnly = true;
        	this.pictureDatabaseHelpPcname.Properties.ShowMenu = false;
        	this.pictureDatabaseHelpPcname.Size = new System.Drawing.Size(16, 16);
        	toolTipTitleItem4.Text = "Nome del server SQL";
        	toolTipItem4.LeftIndent = 6;
        	toolTipItem4.Text = "Seleziona dalla lista un server esistente o digitane il nome, specificando l\'even" +
	"tuale istanza.";
        	superToolTip4.Items.Add(toolTipTitleItem4);
        	superToolTip4.Items.Add(toolTipItem4);
        	this.pictureDatabaseHelpPcname.SuperTip = superToolTip4;
        	this.pictureDatabaseHelpPcname.TabIndex = 9;
        	// 
        	// textDatabaseUserName
        	// 
        	this.textDatabaseUserName.Location = new System.Drawing.Point(14, 97);
        	this.textDatabaseUserName.Name = "textDatabaseUserName";
        	this.textDatabaseUserName.Properties.Validating += new System.ComponentModel.CancelEventHandler(this.BaseEdit_Properties_Validating);
        	this.textDatabaseUserName.Size = new System.Drawing.Size(132, 20);
        	this.textDatabaseUserName.TabIndex = 2;
        	this.textDatabaseUserName.InvalidValue += new DevExpress.XtraEditors.Controls.InvalidValueExceptionEventHandler(this.BaseEdit_InvalidValue);
        	this.textDatabaseUserName.EditValueChanged += new System.EventHandler(this.BaseEdit_Properties_EditValueChanged);
        	this.textDatabaseUserName.Validated += new System.EventHandler(this.textDatabaseUserName_Validated);
        	// 
        	// checkDatabaseTrustedConnection
        	// 
        	this.checkDatabaseTrustedConnection.CausesValidation = false;
        	this.checkDatabaseTrustedConnection.Location = new System.Drawing.Point(12, 62);
        	this.checkDatabaseTrustedConnection.Name = "checkDatabaseTrustedConnection";
        	this.checkDatabaseTrustedConnection.Properties.Caption = "Usa l\'utente windows per accedere";
        	this.checkDatabaseTrustedConnection.Size = new System.Drawing.Size(195, 19);
        	this.checkDatabaseTrustedConnection.TabIndex = 1;
        	this.checkDatabaseTrustedConnection.CheckedChanged += new System.EventHandler(this.checkDatabaseTrustedConnection_CheckedChanged);
        	this.checkDatabaseTrustedConnection.EditValueChanged += new System.EventHandler(this.BaseEdit_Properties_EditValueChanged);
        	// 
        	// labelControl1
        	// 
        	this.labelControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
        	this.labelControl1.Location = new System.Drawing.Point(14, 23);
        	this.labelControl1.Name = "labelControl1";
        	this.labelControl1.Size = new System.Drawing.Size(101, 13);
        	this.labelControl1.TabIndex = 6;
        	this.labelControl1.Text = "Microsoft SQL Server";
        	// 
        	// labelControl2
        	// 
        	this.labelControl2.Appearance.BackColor = System.Drawing.Color.Transparent;
        	this.labelControl2.Location = new System.Drawing.Point(14, 83);
        	this.labelControl2.Name = "labelControl2";
        	this.labelControl2.Size = new System.Drawing.Size(33, 13);
        	this.labelControl2.TabIndex = 7;
        	this.labelControl2.Text = "Utente";
        	// 
        	// comboBoxPcName
        	// 
        	this.comboBoxPcName.EditValue = "";
        	this.comboBoxPcName.Location = new System.Drawing.Point(14, 40);
        	this.comboBoxPcName.Name = "comboBoxPcName";
        	this.comboBoxPcName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
									new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
        	this.comboBoxPcName.Properties.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.comboBoxDatabasePcname_Properties_QueryPopUp);
        	this.comboBoxPcName.Properties.EditValueChanged += new System.EventHandler(this.BaseEdit_Properties_EditValueChanged);
        	this.comboBoxPcName.Properties.Validating += new System.ComponentModel.CancelEventHandler(this.BaseEdit_Properties_Validating);
        	this.comboBoxPcName.Size = new System.Drawing.Size(270, 20);
        	this.comboBoxPcName.TabIndex = 0;
        	this.comboBoxPcName.InvalidValue += new DevExpress.XtraEditors.Controls.InvalidValueExceptionEventHandler(this.BaseEdit_InvalidValue);
        	this.comboBoxPcName.EditValueChanged += new System.EventHandler(this.BaseEdit_Properties_EditValueChanged);
        	// 
        	// labelDatabaseText1
        	// 
        	this.labelDatabaseText1.Appearance.BackColor = System.Drawing.Color.Transparent;
        	this.labelDatabaseText1.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
        	this.labelDatabaseText1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
        	this.labelDatabaseText1.Location = new System.Drawing.Point(264, 140);
        	this.labelDatabaseText1.Name = "labelDatabaseText1";
        	this.labelDatabaseText1.Size = new System.Drawing.Size(339, 13);
        	this.labelDatabaseText1.TabIndex = 13;
        	this.labelDatabaseText1.Text = "Blank";
        	// 
        	// labelDatabaseText2
        	// 
        	this.labelDatabaseText2.Appearance.BackColor = System.Drawing.Color.Transparent;
        	this.labelDatabaseText2.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
        	this.labelDatabaseText2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
        	this.labelDatabaseText2.Location = new System.Drawing.Point(10, 223);
        	this.labelDatabaseText2.Name = "labelDatabaseText2";
        	this.labelDatabaseText2.Size = new System.Drawing.Size(237, 13);
        	this.labelDatabaseText2.TabIndex = 14;
        	this.labelDatabaseText2.Text = "Blank";
        	// 
        	// dataSourceEnumerationWorker
        	// 
        	this.dataSourceEnumerationWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.dataSourceEnumerationWork_DoWork);
        	this.dataSourceEnumerationWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.dataSourceEnumerationWork_RunWorkerCompleted);
        	// 
        	// databaseEnumerationWorker
        	// 
        	this.databaseEnumerationWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.databaseEnumerationWork_DoWork);
        	this.databaseEnumerationWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.databaseEnumerationWork_RunWorkerCompleted);
        	// 
        	// securityWorker
        	// 
        	this.securityWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.securityWorker_DoWork);
        	this.securityWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.securityWorker_RunWorkerCompleted);
        	// 
        	// sqlAgentWorker
        	// 
        	this.sqlAgentWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.sqlAgentWorker_DoWork);
        	this.sqlAgentWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.sqlAgentWorker_RunWorkerCompleted);
        	// 
        	// DatabaseUpdateControl
        	// 
        	this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        	this.BackgroundImage = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.DatabaseUpdatePage;
        	this.Controls.Add(this.labelDatabaseText2);
        	this.Controls.Add(this.labelDatabaseText1);
        	this.Controls.Add(this.groupDatabase);
        	this.Controls.Add(this.buttonDatabasePrevious);
        	this.Controls.Add(this.buttonDatabaseNext);
        	this.Name = "DatabaseUpdateControl";
        	this.Size = new System.Drawing.Size(640, 480);
        	this.EnabledChanged += new System.EventHandler(this.DatabaseUpdateControl_EnabledChanged);
        	((System.ComponentModel.ISupportInitialize)(this.groupDatabase)).EndInit();
        	this.groupDatabase.ResumeLayout(false);
        	this.groupDatabase.PerformLayout();
        	((System.ComponentModel.ISupportInitialize)(this.lookUpEditUtenteAdmin.Properties)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.lookUpEditActivationLicensedTo.Properties)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.pictureTrustedHelp.Properties)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.imageComboBoxDbName.Properties)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.pictureCheckGrantsHelp.Properties)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.pictureDatabaseHelpDbName.Properties)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.textDatabasePassword.Properties)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.pictureDatabaseHelpPcname.Properties)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.textDatabaseUserName.Properties)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.checkDatabaseTrustedConnection.Properties)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.comboBoxPcName.Properties)).EndInit();
        	this.ResumeLayout(false);
        }
        #endregion
        private DevExpress.XtraEditors.SimpleButton buttonDatabasePrevious;
        private DevExpress.XtraEditors.SimpleButton buttonDatabaseNext;
        private DevExpress.XtraEditors.GroupControl groupDatabase;
        private DevExpress.XtraEditors.ImageComboBoxEdit imageComboBoxDbName;
        private DevExpress.XtraEditors.PictureEdit pictureCheckGrantsHelp;
        private DevExpress.XtraEditors.SimpleButton buttonCheckConnection;
        private DevExpress.XtraEditors.PictureEdit pictureDatabaseHelpDbName;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private DevExpress.XtraEditors.CheckEdit checkDatabaseTrustedConnection;
        private DevExpress.XtraEditors.PictureEdit pictureTrustedHelp;
        private DevExpress.XtraEditors.TextEdit textDatabasePassword;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.PictureEdit pictureDatabaseHelpPcname;
        private DevExpress.XtraEditors.TextEdit textDatabaseUserName;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxPcName;
        private DevExpress.XtraEditors.LabelControl labelDatabaseText1;
        private DevExpress.XtraEditors.LabelControl labelDatabaseText2;
        private System.ComponentModel.BackgroundWorker dataSourceEnumerationWorker;
        private System.ComponentModel.BackgroundWorker databaseEnumerationWorker;
        private System.ComponentModel.BackgroundWorker securityWorker;
        private System.ComponentModel.BackgroundWorker sqlAgentWorker;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.LookUpEdit lookUpEditUtenteAdmin;
        private DevExpress.XtraEditors.LabelControl labelControl26;
        private DevExpress.XtraEditors.LookUpEdit lookUpEditActivationLicensedTo;

      }
      }
