/*
 * Collects a new login name and a password typed twice, and exposes the name and first password
 * through UserName and Password. It raises PreviousClick or NextClick when its buttons are
 * pressed. Next stays enabled only while the name is non-blank and both password boxes are
 * non-empty and match, and every edit re-checks this. Validating the name queries the server,
 * through the externally assigned SysAdministratorStringBuilder, for an existing login with that
 * name and rejects it if found. That builder must be set before the name can be validated while
 * the control is enabled.
 */
#region

using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using Lorbemex.LorvaRex.Provisioning.Properties;
using Lorbemex.Provisioning;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;

#endregion

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    public class SecurityUsersControl : XtraUserControl
    {

        /// <summary>
        /// Set by the hosting code; name validation overwrites its ConnectTimeout, so the caller's
        /// builder object is changed.
        /// </summary>
        private SqlConnectionStringBuilder sysAdministratorStringBuilder;
        private SimpleButton buttonDatabasePrevious;
        private SimpleButton buttonDatabaseNext;
        private GroupControl groupControlCredenziali;
        private LabelControl labelControlRuolo;
        private TextEdit textEditPassWord;
        private TextEdit textEditUtente;
        private LabelControl labelControlPassword;
        private LabelControl labelControlUtente;
        private LabelControl labelControlTitle3;
        private LabelControl labelControlTitle21;
        private LabelControl labelControlTitle1;
        private PictureEdit pictureEdit1;
        private TextEdit textEditRuolo;
        private PictureEdit pictureDatabaseHelpProfilo;
        private LabelControl labelControlTitle22;
        private LabelControl labelControlPassword2;
        private TextEdit textEditPassWord2;

        public SqlConnectionStringBuilder SysAdministratorStringBuilder
        {
            get { return sysAdministratorStringBuilder; }
            set{ sysAdministratorStringBuilder = value; }
        }

        public string UserName
        {
            get
            {
                // Raw text; it is trimmed only in textEditUtente_Validated, after validation
                // passes.
                return textEditUtente.Text;
            }
        }

        public string Password
        {
            get
            {
                // Not compared here; only the Next button's enabled state ties it to the
                // confirmation box.
                return textEditPassWord.Text;
            }
        }

        public event EventHandler PreviousClick;
        public event EventHandler NextClick;

        private IContainer components = null;

       public SecurityUsersControl()
		{
			
			InitializeComponent();
			InitControls();
		}

       protected virtual void OnNextClick(EventArgs args)
       {
           if (NextClick != null) NextClick(this, args);
       }

       protected virtual void OnPreviousClick(EventArgs args)
       {
           if (PreviousClick != null) PreviousClick(this, args);
       }
		

        private void InitControls()
        {
            // Titoli
            this.labelControlTitle1.Text = Resources.WizardSecurityTitle1;
            this.labelControlTitle21.Text = Resources.WizardSecurityTitle21;
            this.labelControlTitle22.Text = Resources.WizardSecurityTitle22;
            this.labelControlTitle3.Text = Resources.WizardSecurityTitle3;
            // Next starts disabled until SetNextButtonState sees valid input.
            this.buttonDatabaseNext.Enabled = false;
        }

        private void SetNextButtonState()
        {
            // Only the name is trimmed. For example, name " ann " with passwords "x1" and "x1"
            // enables Next, while "x1" and "x2" disables it.
            if ((textEditUtente.Text.Trim() != string.Empty) &&
                (textEditPassWord.Text != string.Empty) &&
                (textEditPassWord2.Text != string.Empty) &&
                (textEditPassWord2.Text.CompareTo(textEditPassWord.Text) == 0))
                buttonDatabaseNext.Enabled = true;
            else
                buttonDatabaseNext.Enabled = false;
        }

        private void buttonPrevious_Click(object sender, EventArgs e)
        {
            OnPreviousClick(EventArgs.Empty);
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            OnNextClick(EventArgs.Empty);
        }


        private void text_EditValueChanged(object sender, EventArgs e)
        {
            SetNextButtonState();
        }

    
        private void textEditUtente_Properties_Validating(object sender, CancelEventArgs e)
        {
            // Skips the server round trip when the page is disabled or the name is blank.
            if ((!this.Enabled) || (textEditUtente.Text.Trim() == string.Empty)) return;

            // Connect and command timeouts come from ProvisioningRegistrySettings.
            SysAdministratorStringBuilder.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;
            SqlConnection sqlConn1 = new SqlConnection(SysAdministratorStringBuilder.ConnectionString);

            // Parameterized count of logins with the trimmed name. A count above zero cancels
            // validation, and textEditUtente_InvalidValue then supplies the error text.
            SqlCommand sqlCmd1 = new SqlCommand("SELECT count(*) FROM sys.syslogins WHERE [name] = @name", sqlConn1);
            sqlCmd1.Parameters.AddWithValue("@name", textEditUtente.Text.Trim());
            sqlCmd1.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
            sqlCmd1.CommandType = System.Data.CommandType.Text;

            sqlConn1.Open();

            SqlDataReader myReader1 = sqlCmd1.ExecuteReader();

            if (myReader1.Read())
            {
                int myValue1 = myReader1.GetInt32(0);
                if (myValue1 > 0)
                    e.Cancel = true;
            }

            sqlConn1.Close();
        }

        private void textEditUtente_InvalidValue(object sender, InvalidValueExceptionEventArgs e)
        {
            e.ErrorText = "Attenzione, questo utente è già presente come login sul database server e non può essere usato. Specificare un utente diverso.";
            return;
        }

        private void textEditPassWord2_Validating(object sender, CancelEventArgs e)
        {
            // Also wired to the group box's Validating event. An empty confirmation is left to
            // SetNextButtonState, which keeps Next disabled.
            if ((!this.Enabled) || (textEditPassWord2.Text == string.Empty)) return;

            if (textEditPassWord2.Text.CompareTo(textEditPassWord.Text) != 0)
                e.Cancel = true;
        }

     
        private void textEditPassWord2_InvalidValue(object sender, InvalidValueExceptionEventArgs e)
        {
            e.ErrorText = "La password e quella di conferma non coincidono.";
        }

        private void textEditPassWord2_Validated(object sender, EventArgs e)
        {
            SetNextButtonState();
        }

        private void textEditPassWord2_EditValueChanged(object sender, EventArgs e)
        {
            SetNextButtonState();
        }

        private void SecurityUsersControl_EnabledChanged(object sender, EventArgs e)
        {
            if (this.Enabled)
                pictureDatabaseHelpProfilo.ToolTipController = ((WizardDialog)this.ParentForm).ToolTipController;
        }

        private void textEditUtente_Validated(object sender, EventArgs e)
        {
            (sender as DevExpress.XtraEditors.TextEdit).Text = (sender as DevExpress.XtraEditors.TextEdit).Text.Trim();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both password boxes use the regex mask "[^ ]+", which rejects spaces. The role box is a
        /// disabled, fixed display. The title labels' text is overwritten by InitControls, which
        /// the constructor runs after this method.
        /// </summary>
        private void InitializeComponent()
        {
            SuperToolTip superToolTip1 = new SuperToolTip();
            ToolTipTitleItem toolTipTitleItem1 = new ToolTipTitleItem();
            ToolTipItem toolTipItem1 = new ToolTipItem();
            this.buttonDatabasePrevious = new SimpleButton();
            this.buttonDatabaseNext = new SimpleButton();
            this.groupControlCredenziali = new GroupControl();
            this.textEditPassWord2 = new TextEdit();
            this.labelControlPassword2 = new LabelControl();
            this.pictureEdit1 = new PictureEdit();
            this.textEditRuolo = new TextEdit();
            this.pictureDatabaseHelpProfilo = new PictureEdit();
            this.labelControlRuolo = new LabelControl();
            this.textEditPassWord = new TextEdit();
            this.labelControlTitle3 = new LabelControl();
            this.textEditUtente = new TextEdit();
            this.labelControlPassword = new LabelControl();
            this.labelControlUtente = new LabelControl();
            this.labelControlTitle21 = new LabelControl();
            this.labelControlTitle1 = new LabelControl();
            this.labelControlTitle22 = new LabelControl();
            ((ISupportInitialize)(this.groupControlCredenziali)).BeginInit();
            this.groupControlCredenziali.SuspendLayout();
            ((ISupportInitialize)(this.textEditPassWord2.Properties)).BeginInit();
            ((ISupportInitialize)(this.pictureEdit1.Properties)).BeginInit();
            ((ISupportInitialize)(this.textEditRuolo.Properties)).BeginInit();
            ((ISupportInitialize)(this.pictureDatabaseHelpProfilo.Properties)).BeginInit();
            ((ISupportInitialize)(this.textEditPassWord.Properties)).BeginInit();
            ((ISupportInitialize)(this.textEditUtente.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonDatabasePrevious
            // 
            this.buttonDatabasePrevious.Location = new Point(442, 431);
            this.buttonDatabasePrevious.Name = "buttonDatabasePrevious";
            this.buttonDatabasePrevious.Size = new Size(75, 23);
            this.buttonDatabasePrevious.TabIndex = 4;
            this.buttonDatabasePrevious.Text = "&Indietro";
            this.buttonDatabasePrevious.Click += new EventHandler(this.buttonPrevious_Click);
            // 
            // buttonDatabaseNext
            // 
            this.buttonDatabaseNext.Location = new Point(523, 431);
            this.buttonDatabaseNext.Name = "buttonDatabaseNext";
            this.buttonDatabaseNext.Size = new Size(75, 23);
            this.buttonDatabaseNext.TabIndex = 3;
            this.buttonDatabaseNext.Text = "&Avanti";
            this.buttonDatabaseNext.Click += new EventHandler(this.buttonNext_Click);
            // 
            // groupControlCredenziali
            // 
            this.groupControlCredenziali.Controls.Add(this.textEditPassWord2);
            this.groupControlCredenziali.Controls.Add(this.labelControlPassword2);
            this.groupControlCredenziali.Controls.Add(this.pictureEdit1);
            this.groupControlCredenziali.Controls.Add(this.textEditRuolo);
            this.groupControlCredenziali.Controls.Add(this.pictureDatabaseHelpProfilo);
            this.groupControlCredenziali.Controls.Add(this.labelControlRuolo);
            this.groupControlCredenziali.Controls.Add(this.textEditPassWord);
            this.groupControlCredenziali.Controls.Add(this.labelControlTitle3);
            this.groupControlCredenziali.Controls.Add(this.textEditUtente);
            this.groupControlCredenziali.Controls.Add(this.labelControlPassword);
            this.groupControlCredenziali.Controls.Add(this.labelControlUtente);
            this.groupControlCredenziali.Location = new Point(270, 200);
            this.groupControlCredenziali.Name = "groupControlCredenziali";
            this.groupControlCredenziali.Size = new Size(341, 214);
            this.groupControlCredenziali.TabIndex = 0;
            this.groupControlCredenziali.Text = "Credenziali di accesso al gestionale";
            this.groupControlCredenziali.Validating += new CancelEventHandler(this.textEditPassWord2_Validating);
            // 
            // textEditPassWord2
            // 
            this.textEditPassWord2.Location = new Point(106, 154);
            this.textEditPassWord2.Name = "textEditPassWord2";
            this.textEditPassWord2.Properties.Appearance.Font = new Font("Wingdings", 8.25F);
            this.textEditPassWord2.Properties.Appearance.Options.UseFont = true;
            this.textEditPassWord2.Properties.LookAndFeel.TouchUIMode = TouchUIMode.False;
            this.textEditPassWord2.Properties.Mask.EditMask = "[^ ]+";
            this.textEditPassWord2.Properties.Mask.MaskType = MaskType.RegEx;
            this.textEditPassWord2.Properties.PasswordChar = 'l';
            this.textEditPassWord2.Size = new Size(205, 18);
            this.textEditPassWord2.TabIndex = 2;
            this.textEditPassWord2.EditValueChanged += new EventHandler(this.textEditPassWord2_EditValueChanged);
            this.textEditPassWord2.Validating += new CancelEventHandler(this.textEditPassWord2_Validating);
            this.textEditPassWord2.Validated += new EventHandler(this.textEditPassWord2_Validated);
            // 
            // labelControlPassword2
            // 
            this.labelControlPassword2.Appearance.BackColor = Color.Transparent;
            this.labelControlPassword2.Location = new Point(4, 161);
            this.labelControlPassword2.Name = "labelControlPassword2";
            this.labelControlPassword2.Size = new Size(96, 13);
            this.labelControlPassword2.TabIndex = 16;
            this.labelControlPassword2.Text = "Conferma password";
            // 
            // pictureEdit1
            // 
            this.pictureEdit1.EditValue = Resources.ruolo16;
            this.pictureEdit1.Location = new Point(28, 187);
            this.pictureEdit1.Name = "pictureEdit1";
            this.pictureEdit1.Properties.Appearance.BackColor = Color.Transparent;
            this.pictureEdit1.Properties.Appearance.Options.UseBackColor = true;
            this.pictureEdit1.Properties.BorderStyle = BorderStyles.NoBorder;
            this.pictureEdit1.Properties.LookAndFeel.TouchUIMode = TouchUIMode.False;
            this.pictureEdit1.Properties.ReadOnly = true;
            this.pictureEdit1.Properties.ShowMenu = false;
            this.pictureEdit1.Size = new Size(16, 16);
            this.pictureEdit1.TabIndex = 15;
            // 
            // textEditRuolo
            // 
            this.textEditRuolo.EditValue = "Amministratore";
            this.textEditRuolo.Enabled = false;
            this.textEditRuolo.Location = new Point(105, 185);
            this.textEditRuolo.Name = "textEditRuolo";
            this.textEditRuolo.Properties.LookAndFeel.TouchUIMode = TouchUIMode.False;
            this.textEditRuolo.Size = new Size(206, 20);
            this.textEditRuolo.TabIndex = 14;
            this.textEditRuolo.TabStop = false;
            // 
            // pictureDatabaseHelpProfilo
            // 
            this.pictureDatabaseHelpProfilo.EditValue = Resources.help16;
            this.pictureDatabaseHelpProfilo.Location = new Point(317, 188);
            this.pictureDatabaseHelpProfilo.Name = "pictureDatabaseHelpProfilo";
            this.pictureDatabaseHelpProfilo.Properties.Appearance.BackColor = Color.Transparent;
            this.pictureDatabaseHelpProfilo.Properties.Appearance.Options.UseBackColor = true;
            this.pictureDatabaseHelpProfilo.Properties.BorderStyle = BorderStyles.NoBorder;
            this.pictureDatabaseHelpProfilo.Properties.LookAndFeel.TouchUIMode = TouchUIMode.False;
            this.pictureDatabaseHelpProfilo.Properties.ReadOnly = true;
            this.pictureDatabaseHelpProfilo.Properties.ShowMenu = false;
            this.pictureDatabaseHelpProfilo.Size = new Size(16, 16);
            toolTipTitleItem1.Text = "Descrizione del ruolo";
            toolTipItem1.LeftIndent = 6;
            toolTipItem1.Text = "Il ruolo di 'Amministratore' permette di assegnare diritti completi per la gestione del database al nuovo utente.";
            superToolTip1.Items.Add(toolTipTitleItem1);
            superToolTip1.Items.Add(toolTipItem1);
            this.pictureDatabaseHelpProfilo.SuperTip = superToolTip1;
            this.pictureDatabaseHelpProfilo.TabIndex = 13;
            // 
            // labelControlRuolo
            // 
            this.labelControlRuolo.Appearance.BackColor = Color.Transparent;
            this.labelControlRuolo.Location = new Point(52, 188);
            this.labelControlRuolo.Name = "labelControlRuolo";
            this.labelControlRuolo.Size = new Size(27, 13);
            this.labelControlRuolo.TabIndex = 5;
            this.labelControlRuolo.Text = "Ruolo";
            // 
            // textEditPassWord
            // 
            this.textEditPassWord.Location = new Point(105, 123);
            this.textEditPassWord.Name = "textEditPassWord";
            this.textEditPassWord.Properties.Appearance.Font = new Font("Wingdings", 8.25F);
            this.textEditPassWord.Properties.Appearance.Options.UseFont = true;
            this.textEditPassWord.Properties.LookAndFeel.TouchUIMode = TouchUIMode.False;
            this.textEditPassWord.Properties.Mask.EditMask = "[^ ]+";
            this.textEditPassWord.Properties.Mask.MaskType = MaskType.RegEx;
            this.textEditPassWord.Properties.PasswordChar = 'l';
            this.textEditPassWord.Size = new Size(206, 18);
            this.textEditPassWord.TabIndex = 1;
            this.textEditPassWord.EditValueChanged += new EventHandler(this.text_EditValueChanged);
            // 
            // labelControlTitle3
            // 
            this.labelControlTitle3.Appearance.BackColor = Color.Transparent;
            this.labelControlTitle3.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            this.labelControlTitle3.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.labelControlTitle3.Location = new Point(30, 27);
            this.labelControlTitle3.Name = "labelControlTitle3";
            this.labelControlTitle3.Size = new Size(276, 13);
            this.labelControlTitle3.TabIndex = 0;
            this.labelControlTitle3.Text = "Blank";
            // 
            // textEditUtente
            // 
            this.textEditUtente.Location = new Point(105, 90);
            this.textEditUtente.Name = "textEditUtente";
            this.textEditUtente.Properties.LookAndFeel.TouchUIMode = TouchUIMode.False;
            this.textEditUtente.Properties.Validating += new CancelEventHandler(this.textEditUtente_Properties_Validating);
            this.textEditUtente.Size = new Size(206, 20);
            this.textEditUtente.TabIndex = 0;
            this.textEditUtente.InvalidValue += new InvalidValueExceptionEventHandler(this.textEditUtente_InvalidValue);
            this.textEditUtente.EditValueChanged += new EventHandler(this.text_EditValueChanged);
            this.textEditUtente.Validated += new EventHandler(this.textEditUtente_Validated);
            // 
            // labelControlPassword
            // 
            this.labelControlPassword.Appearance.BackColor = Color.Transparent;
            this.labelControlPassword.Location = new Point(54, 129);
            this.labelControlPassword.Name = "labelControlPassword";
            this.labelControlPassword.Size = new Size(46, 13);
            this.labelControlPassword.TabIndex = 2;
            this.labelControlPassword.Text = "Password";
            // 
            // labelControlUtente
            // 
            this.labelControlUtente.Appearance.BackColor = Color.Transparent;
            this.labelControlUtente.Location = new Point(67, 97);
            this.labelControlUtente.Name = "labelControlUtente";
            this.labelControlUtente.Size = new Size(33, 13);
            this.labelControlUtente.TabIndex = 1;
            this.labelControlUtente.Text = "Utente";
            // 
            // labelControlTitle21
            // 
            this.labelControlTitle21.Appearance.BackColor = Color.Transparent;
            this.labelControlTitle21.Appearance.ForeColor = Color.RoyalBlue;
            this.labelControlTitle21.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            this.labelControlTitle21.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.labelControlTitle21.Location = new Point(10, 239);
            this.labelControlTitle21.Name = "labelControlTitle21";
            this.labelControlTitle21.Size = new Size(186, 13);
            this.labelControlTitle21.TabIndex = 15;
            this.labelControlTitle21.Text = "Blank";
            // 
            // labelControlTitle1
            // 
            this.labelControlTitle1.Appearance.BackColor = Color.Transparent;
            this.labelControlTitle1.Appearance.ForeColor = Color.RoyalBlue;
            this.labelControlTitle1.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            this.labelControlTitle1.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.labelControlTitle1.Location = new Point(264, 140);
            this.labelControlTitle1.Name = "labelControlTitle1";
            this.labelControlTitle1.Size = new Size(307, 13);
            this.labelControlTitle1.TabIndex = 16;
            this.labelControlTitle1.Text = "Blank";
            // 
            // labelControlTitle22
            // 
            this.labelControlTitle22.Appearance.BackColor = Color.Transparent;
            this.labelControlTitle22.Appearance.ForeColor = Color.RoyalBlue;
            this.labelControlTitle22.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            this.labelControlTitle22.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.labelControlTitle22.Location = new Point(10, 294);
            this.labelControlTitle22.Name = "labelControlTitle22";
            this.labelControlTitle22.Size = new Size(186, 13);
            this.labelControlTitle22.TabIndex = 17;
            this.labelControlTitle22.Text = "Blank";
            // 
            // SecurityUsersControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImage = Resources.SecurityUsersPage;
            this.Controls.Add(this.labelControlTitle22);
            this.Controls.Add(this.labelControlTitle1);
            this.Controls.Add(this.labelControlTitle21);
            this.Controls.Add(this.groupControlCredenziali);
            this.Controls.Add(this.buttonDatabasePrevious);
            this.Controls.Add(this.buttonDatabaseNext);
            this.Name = "SecurityUsersControl";
            this.Size = new Size(640, 480);
            this.EnabledChanged += new EventHandler(this.SecurityUsersControl_EnabledChanged);
            ((ISupportInitialize)(this.groupControlCredenziali)).EndInit();
            this.groupControlCredenziali.ResumeLayout(false);
            this.groupControlCredenziali.PerformLayout();
            ((ISupportInitialize)(this.textEditPassWord2.Properties)).EndInit();
            ((ISupportInitialize)(this.pictureEdit1.Properties)).EndInit();
            ((ISupportInitialize)(this.textEditRuolo.Properties)).EndInit();
            ((ISupportInitialize)(this.pictureDatabaseHelpProfilo.Properties)).EndInit();
            ((ISupportInitialize)(this.textEditPassWord.Properties)).EndInit();
            ((ISupportInitialize)(this.textEditUtente.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
