namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    partial class DatabaseConnectControl
    {
    /// <summary> 
    /// Variabile di progettazione necessaria.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Pulire le risorse in uso.
    /// </summary>
    /// <param name="disposing">ha valore true se le risorse gestite devono essere eliminate, false in caso contrario.</param>
    protected override void Dispose(bool disposing)
        {
        if (disposing && ( components != null ))
            {
            components.Dispose();
            }
        base.Dispose(disposing);
        }

    #region Codice generato da Progettazione componenti

    /// <summary> 
    /// Metodo necessario per il supporto della finestra di progettazione. Non modificare
    /// il contenuto del metodo con l'editor di codice.
    /// </summary>
    private void InitializeComponent()
        {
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
            this.buttonDatabasePrevious = new DevExpress.XtraEditors.SimpleButton();
            this.buttonDatabaseNext = new DevExpress.XtraEditors.SimpleButton();
            this.labelText1 = new DevExpress.XtraEditors.LabelControl();
            this.labeltext2 = new DevExpress.XtraEditors.LabelControl();
            this.labelText3 = new DevExpress.XtraEditors.LabelControl();
            this.groupControl = new DevExpress.XtraEditors.GroupControl();
            this.imageComboBoxDbName = new DevExpress.XtraEditors.ImageComboBoxEdit();
            this.imageListDB = new System.Windows.Forms.ImageList(this.components);
            this.comboBoxEditServerName = new DevExpress.XtraEditors.ComboBoxEdit();
            this.pictureEditNomePCHelp = new DevExpress.XtraEditors.PictureEdit();
            this.pictureDatabaseHelp = new DevExpress.XtraEditors.PictureEdit();
            this.pictureTrustedHelp = new DevExpress.XtraEditors.PictureEdit();
            this.labelTextNomeDB = new DevExpress.XtraEditors.LabelControl();
            this.checkEditTrustedConnection = new DevExpress.XtraEditors.CheckEdit();
            this.textEditPassword = new DevExpress.XtraEditors.TextEdit();
            this.textEditUtente = new DevExpress.XtraEditors.TextEdit();
            this.labelControlPassword = new DevExpress.XtraEditors.LabelControl();
            this.labelControlUtente = new DevExpress.XtraEditors.LabelControl();
            this.labelTextNomePC = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl)).BeginInit();
            this.groupControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageComboBoxDbName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEditServerName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEditNomePCHelp.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureDatabaseHelp.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTrustedHelp.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditTrustedConnection.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditPassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditUtente.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonDatabasePrevious
            // 
            this.buttonDatabasePrevious.CausesValidation = false;
            this.buttonDatabasePrevious.Location = new System.Drawing.Point(442, 431);
            this.buttonDatabasePrevious.Name = "buttonDatabasePrevious";
            this.buttonDatabasePrevious.Size = new System.Drawing.Size(75, 23);
            this.buttonDatabasePrevious.TabIndex = 5;
            this.buttonDatabasePrevious.Text = "&Indietro";
            this.buttonDatabasePrevious.Click += new System.EventHandler(this.buttonPrevious_Click);
            // 
            // buttonDatabaseNext
            // 
            this.buttonDatabaseNext.Location = new System.Drawing.Point(523, 431);
            this.buttonDatabaseNext.Name = "buttonDatabaseNext";
            this.buttonDatabaseNext.Size = new System.Drawing.Size(75, 23);
            this.buttonDatabaseNext.TabIndex = 6;
            this.buttonDatabaseNext.Text = "&Avanti";
            this.buttonDatabaseNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // labelText1
            // 
            this.labelText1.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labelText1.Appearance.Options.UseForeColor = true;
            this.labelText1.Appearance.Options.UseTextOptions = true;
            this.labelText1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.labelText1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelText1.Location = new System.Drawing.Point(264, 140);
            this.labelText1.Name = "labelText1";
            this.labelText1.Size = new System.Drawing.Size(307, 13);
            this.labelText1.TabIndex = 12;
            this.labelText1.Text = "Blank";
            // 
            // labelText2
            // 
            this.labeltext2.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labeltext2.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labeltext2.Appearance.Options.UseBackColor = true;
            this.labeltext2.Appearance.Options.UseForeColor = true;
            this.labeltext2.Appearance.Options.UseTextOptions = true;
            this.labeltext2.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.labeltext2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labeltext2.Location = new System.Drawing.Point(10, 222);
            this.labeltext2.Name = "labeltext2";
            this.labeltext2.Size = new System.Drawing.Size(186, 13);
            this.labeltext2.TabIndex = 13;
            this.labeltext2.Text = "Blank";
            // 
            // labelText3
            // 
            this.labelText3.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelText3.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labelText3.Appearance.Options.UseBackColor = true;
            this.labelText3.Appearance.Options.UseForeColor = true;
            this.labelText3.Appearance.Options.UseTextOptions = true;
            this.labelText3.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.labelText3.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelText3.Location = new System.Drawing.Point(10, 297);
            this.labelText3.Name = "labelText3";
            this.labelText3.Size = new System.Drawing.Size(186, 13);
            this.labelText3.TabIndex = 14;
            this.labelText3.Text = "Blank";
            // 
            // groupControl
            // 
            this.groupControl.Controls.Add(this.imageComboBoxDbName);
            this.groupControl.Controls.Add(this.comboBoxEditServerName);
            this.groupControl.Controls.Add(this.pictureEditNomePCHelp);
            this.groupControl.Controls.Add(this.pictureDatabaseHelp);
            this.groupControl.Controls.Add(this.pictureTrustedHelp);
            this.groupControl.Controls.Add(this.labelTextNomeDB);
            this.groupControl.Controls.Add(this.checkEditTrustedConnection);
            this.groupControl.Controls.Add(this.textEditPassword);
            this.groupControl.Controls.Add(this.textEditUtente);
            this.groupControl.Controls.Add(this.labelControlPassword);
            this.groupControl.Controls.Add(this.labelControlUtente);
            this.groupControl.Controls.Add(this.labelTextNomePC);
            this.groupControl.Location = new System.Drawing.Point(262, 200);
            this.groupControl.Name = "groupControl";
            this.groupControl.Size = new System.Drawing.Size(336, 214);
            this.groupControl.TabIndex = 0;
            this.groupControl.Text = "Connessione ai dati";
            // 
            // imageComboBoxDbName
            // 
            this.imageComboBoxDbName.Location = new System.Drawing.Point(19, 169);
            this.imageComboBoxDbName.Name = "imageComboBoxDbName";
            this.imageComboBoxDbName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.imageComboBoxDbName.Properties.NullText = "Scegli un database";
            this.imageComboBoxDbName.Properties.SmallImages = this.imageListDB;
            this.imageComboBoxDbName.Size = new System.Drawing.Size(271, 20);
            this.imageComboBoxDbName.TabIndex = 4;
            this.imageComboBoxDbName.EditValueChanged += new System.EventHandler(this.imageComboBoxDbName_EditValueChanged);
            this.imageComboBoxDbName.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.imageComboBoxDbName_QueryPopUp);
            // 
            // imageListDB
            // 
            this.imageListDB.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageListDB.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListDB.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // comboBoxEditServerName
            // 
            this.comboBoxEditServerName.EditValue = "";
            this.comboBoxEditServerName.Location = new System.Drawing.Point(20, 48);
            this.comboBoxEditServerName.Name = "comboBoxEditServerName";
            this.comboBoxEditServerName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxEditServerName.Size = new System.Drawing.Size(268, 20);
            this.comboBoxEditServerName.TabIndex = 0;
            this.comboBoxEditServerName.EditValueChanged += new System.EventHandler(this.comboBoxEditServerName_EditValueChanged);
            this.comboBoxEditServerName.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.comboBoxEditServerName_QueryPopUp);
            // 
            // pictureEditNomePCHelp
            // 
            this.pictureEditNomePCHelp.EditValue = Lorbemex.LorvaRex.Provisioning.Properties.Resources.help16;
            this.pictureEditNomePCHelp.Location = new System.Drawing.Point(294, 51);
            this.pictureEditNomePCHelp.Name = "pictureEditNomePCHelp";
            this.pictureEditNomePCHelp.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureEditNomePCHelp.Properties.Appearance.Options.UseBackColor = true;
            this.pictureEditNomePCHelp.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureEditNomePCHelp.Properties.ReadOnly = true;
            this.pictureEditNomePCHelp.Properties.ShowMenu = false;
            this.pictureEditNomePCHelp.Size = new System.Drawing.Size(16, 16);
            toolTipTitleItem1.Text = "Nome del server SQL";
            toolTipItem1.LeftIndent = 6;
            toolTipItem1.Text = "Seleziona dalla lista un server esistente o digitane il nome, specificando l\'even" +
    "tuale istanza.";
            superToolTip1.Items.Add(toolTipTitleItem1);
            superToolTip1.Items.Add(toolTipItem1);
            this.pictureEditNomePCHelp.SuperTip = superToolTip1;
            this.pictureEditNomePCHelp.TabIndex = 14;
            // 
            // pictureDatabaseHelp
            // 
            this.pictureDatabaseHelp.EditValue = Lorbemex.LorvaRex.Provisioning.Properties.Resources.help16;
            this.pictureDatabaseHelp.Location = new System.Drawing.Point(296, 172);
            this.pictureDatabaseHelp.Name = "pictureDatabaseHelp";
            this.pictureDatabaseHelp.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureDatabaseHelp.Properties.Appearance.Options.UseBackColor = true;
            this.pictureDatabaseHelp.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureDatabaseHelp.Properties.ReadOnly = true;
            this.pictureDatabaseHelp.Properties.ShowMenu = false;
            this.pictureDatabaseHelp.Size = new System.Drawing.Size(16, 16);
            toolTipTitleItem2.Text = "Nome del database";
            toolTipItem2.LeftIndent = 6;
            toolTipItem2.Text = "Seleziona il database a cui connettere l\'applicazione. ";
            superToolTip2.Items.Add(toolTipTitleItem2);
            superToolTip2.Items.Add(toolTipItem2);
            this.pictureDatabaseHelp.SuperTip = superToolTip2;
            this.pictureDatabaseHelp.TabIndex = 13;
            // 
            // pictureTrustedHelp
            // 
            this.pictureTrustedHelp.EditValue = Lorbemex.LorvaRex.Provisioning.Properties.Resources.help16;
            this.pictureTrustedHelp.Location = new System.Drawing.Point(229, 77);
            this.pictureTrustedHelp.Name = "pictureTrustedHelp";
            this.pictureTrustedHelp.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureTrustedHelp.Properties.Appearance.Options.UseBackColor = true;
            this.pictureTrustedHelp.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureTrustedHelp.Properties.ReadOnly = true;
            this.pictureTrustedHelp.Properties.ShowMenu = false;
            this.pictureTrustedHelp.Size = new System.Drawing.Size(16, 16);
            toolTipTitleItem3.Text = "Connessione Trusted";
            toolTipItem3.LeftIndent = 6;
            toolTipItem3.Text = "La connessione trusted può essere utilizzata solo se l\'utente con cui ti sei conn" +
    "esso a  Windows è presente come login sul server SQL.";
            superToolTip3.Items.Add(toolTipTitleItem3);
            superToolTip3.Items.Add(toolTipItem3);
            this.pictureTrustedHelp.SuperTip = superToolTip3;
            this.pictureTrustedHelp.TabIndex = 15;
            // 
            // labelTextNomeDB
            // 
            this.labelTextNomeDB.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelTextNomeDB.Appearance.Options.UseBackColor = true;
            this.labelTextNomeDB.Location = new System.Drawing.Point(20, 154);
            this.labelTextNomeDB.Name = "labelTextNomeDB";
            this.labelTextNomeDB.Size = new System.Drawing.Size(92, 13);
            this.labelTextNomeDB.TabIndex = 7;
            this.labelTextNomeDB.Text = "Nome del database";
            // 
            // checkEditTrustedConnection
            // 
            this.checkEditTrustedConnection.Location = new System.Drawing.Point(18, 75);
            this.checkEditTrustedConnection.Name = "checkEditTrustedConnection";
            this.checkEditTrustedConnection.Properties.Caption = "Usa l\'utente di windows per accedere";
            this.checkEditTrustedConnection.Size = new System.Drawing.Size(206, 18);
            this.checkEditTrustedConnection.TabIndex = 1;
            this.checkEditTrustedConnection.CheckedChanged += new System.EventHandler(this.checkEditTrustedConnection_CheckedChanged);
            // 
            // textEditPassword
            // 
            this.textEditPassword.Location = new System.Drawing.Point(156, 114);
            this.textEditPassword.Name = "textEditPassword";
            this.textEditPassword.Properties.Appearance.Font = new System.Drawing.Font("Wingdings", 8.25F);
            this.textEditPassword.Properties.Appearance.Options.UseFont = true;
            this.textEditPassword.Properties.AutoHeight = false;
            this.textEditPassword.Properties.Mask.EditMask = "[^ ]+";
            this.textEditPassword.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.textEditPassword.Properties.PasswordChar = 'l';
            this.textEditPassword.Size = new System.Drawing.Size(132, 20);
            this.textEditPassword.TabIndex = 3;
            this.textEditPassword.EditValueChanged += new System.EventHandler(this.textEditPassword_EditValueChanged);
            // 
            // textEditUtente
            // 
            this.textEditUtente.Location = new System.Drawing.Point(20, 114);
            this.textEditUtente.Name = "textEditUtente";
            this.textEditUtente.Properties.Validating += new System.ComponentModel.CancelEventHandler(this.textEditUtente_Properties_Validating);
            this.textEditUtente.Size = new System.Drawing.Size(130, 20);
            this.textEditUtente.TabIndex = 2;
            this.textEditUtente.InvalidValue += new DevExpress.XtraEditors.Controls.InvalidValueExceptionEventHandler(this.textEditUtente_InvalidValue);
            this.textEditUtente.EditValueChanged += new System.EventHandler(this.textEditUtente_EditValueChanged);
            this.textEditUtente.Validated += new System.EventHandler(this.textEditUtente_Validated);
            // 
            // labelControlPassword
            // 
            this.labelControlPassword.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControlPassword.Appearance.Options.UseBackColor = true;
            this.labelControlPassword.Location = new System.Drawing.Point(156, 100);
            this.labelControlPassword.Name = "labelControlPassword";
            this.labelControlPassword.Size = new System.Drawing.Size(46, 13);
            this.labelControlPassword.TabIndex = 3;
            this.labelControlPassword.Text = "Password";
            // 
            // labelControlUtente
            // 
            this.labelControlUtente.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControlUtente.Appearance.Options.UseBackColor = true;
            this.labelControlUtente.Location = new System.Drawing.Point(20, 99);
            this.labelControlUtente.Name = "labelControlUtente";
            this.labelControlUtente.Size = new System.Drawing.Size(33, 13);
            this.labelControlUtente.TabIndex = 2;
            this.labelControlUtente.Text = "Utente";
            // 
            // labelTextNomePC
            // 
            this.labelTextNomePC.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelTextNomePC.Appearance.Options.UseBackColor = true;
            this.labelTextNomePC.Location = new System.Drawing.Point(20, 32);
            this.labelTextNomePC.Name = "labelTextNomePC";
            this.labelTextNomePC.Size = new System.Drawing.Size(264, 13);
            this.labelTextNomePC.TabIndex = 0;
            this.labelTextNomePC.Text = "Nome del server Microsoft SQL Server a cui connettersi";
            // 
            // DatabaseConnectControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.DatabaseConnectPage;
            this.Controls.Add(this.groupControl);
            this.Controls.Add(this.labelText3);
            this.Controls.Add(this.labeltext2);
            this.Controls.Add(this.labelText1);
            this.Controls.Add(this.buttonDatabasePrevious);
            this.Controls.Add(this.buttonDatabaseNext);
            this.Name = "DatabaseConnectControl";
            this.Size = new System.Drawing.Size(640, 480);
            this.EnabledChanged += new System.EventHandler(this.DatabaseConnectControl_EnabledChanged);
            ((System.ComponentModel.ISupportInitialize)(this.groupControl)).EndInit();
            this.groupControl.ResumeLayout(false);
            this.groupControl.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageComboBoxDbName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEditServerName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEditNomePCHelp.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureDatabaseHelp.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTrustedHelp.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditTrustedConnection.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditPassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditUtente.Properties)).EndInit();
            this.ResumeLayout(false);

        }

    #endregion

    private DevExpress.XtraEditors.SimpleButton buttonDatabasePrevious;
    private DevExpress.XtraEditors.SimpleButton buttonDatabaseNext;
    private DevExpress.XtraEditors.LabelControl labelText1;
    private DevExpress.XtraEditors.LabelControl labeltext2;
    private DevExpress.XtraEditors.LabelControl labelText3;
    private DevExpress.XtraEditors.GroupControl groupControl;
    private DevExpress.XtraEditors.LabelControl labelTextNomeDB;
    private DevExpress.XtraEditors.CheckEdit checkEditTrustedConnection;
    private DevExpress.XtraEditors.TextEdit textEditPassword;
    private DevExpress.XtraEditors.TextEdit textEditUtente;
    private DevExpress.XtraEditors.LabelControl labelControlPassword;
    private DevExpress.XtraEditors.LabelControl labelControlUtente;
    private DevExpress.XtraEditors.LabelControl labelTextNomePC;
    private DevExpress.XtraEditors.PictureEdit pictureEditNomePCHelp;
    private DevExpress.XtraEditors.PictureEdit pictureDatabaseHelp;
    private DevExpress.XtraEditors.ComboBoxEdit comboBoxEditServerName;
    private DevExpress.XtraEditors.ImageComboBoxEdit imageComboBoxDbName;
    private System.Windows.Forms.ImageList imageListDB;
    private DevExpress.XtraEditors.PictureEdit pictureTrustedHelp;
    }
}
