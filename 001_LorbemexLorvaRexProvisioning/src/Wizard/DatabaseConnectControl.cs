/*
 * A wizard page that lets the user pick a SQL Server instance and a database, then checks the
 * chosen database before enabling Next. Opening the server dropdown cancels that popup and starts
 * a background search for network data sources. When the search completes, the handler fills the
 * list, sets a completion flag and reopens the popup, which the flag then lets through. The
 * database dropdown follows the same cancel, run and reopen cycle with a second worker that is
 * given the server, user, password and trusted flag. Picking an accessible, usable database then
 * queries that database to decide on Next and the license state.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Sql;
using System.Windows.Forms;
using System.Data.SqlClient;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    public partial class DatabaseConnectControl : XtraUserControl
    {
        /// <summary>
        /// Lists SQL data sources on the network; it is never cancelled, so a search runs to
        /// completion once started.
        /// </summary>
        private System.ComponentModel.BackgroundWorker dataSourceBackgroundWorker;
        /// <summary>
        /// A cancel request is honoured only in the completed handler, which then drops the result
        /// instead of filling the list.
        /// </summary>
        private System.ComponentModel.BackgroundWorker databaseBackgroundWorker;
        /// <summary>
        /// Set only after both queries in imageComboBoxDbName_EditValueChanged succeed; if they
        /// throw, the value from an earlier selection remains.
        /// </summary>
        private bool activationLicenseValid;
        /// <summary>
        /// Replaced on each valid database selection and passed to LicenseUtility.ValidateLicense.
        /// </summary>
        private DataTable componenteSWAbilitataTable;

        public bool ActivationLicenseValid
        {
            get { return activationLicenseValid; }
        }

        public string ServerNameSuggest
        {
            set
            {
                // Only fills an empty box, so a server already picked (a WizardServerInfo) or
                // typed is never overwritten by the suggestion.
                if (this.comboBoxEditServerName.EditValue == null || (this.comboBoxEditServerName.EditValue is string && this.comboBoxEditServerName.EditValue.ToString() == string.Empty))
                    this.comboBoxEditServerName.EditValue = value;
            }
        }

        public string LastUser
        {
            get { return this.textEditUtente.Text; }
            set
            {
                // The suggestion is applied only when the field is empty, so text the user already
                // typed is kept.
                if (this.textEditUtente.Text == string.Empty)
                    this.textEditUtente.Text = value;
            }
        }

        public string LastUserPwd
        {
            get { return this.textEditPassword.Text; }
            set
            {
                if (this.textEditPassword.Text == string.Empty)
                    this.textEditPassword.Text = value;
            }
        }

        public bool TrustedConnection
        {
            get { return this.checkEditTrustedConnection.Checked; }
            set { this.checkEditTrustedConnection.Checked = value; }
        }

        #region Dati Provisioning

        /// <summary>
        /// One-shot passes: a worker sets its flag right before calling ShowPopup, and the next
        /// QueryPopUp consumes it to let that popup open instead of starting another search.
        /// </summary>
        private bool dataSourceWorkCompleted = false;
        private bool databaseWorkCompleted = false;

        /// <summary>
        /// When not empty, DatabaseName returns this value instead of the item selected in the
        /// combo.
        /// </summary>
        private string dbName = string.Empty;

        #endregion

        public event EventHandler PreviousClick;
        public event EventHandler NextClick;

        public DatabaseConnectControl() {
            InitializeComponent();
            // Workers must exist before InitControls, because setting Checked to true there fires
            // checkEditTrustedConnection_CheckedChanged, which reads
            // databaseBackgroundWorker.IsBusy.
            InitBackGroundWorker();
            InitControls();
        }

        protected virtual void OnNextClick(EventArgs args)
        {
            if (NextClick != null)
                NextClick(this, args);
        }

        protected virtual void OnPreviousClick(EventArgs args)
        {
            if (PreviousClick != null)
                PreviousClick(this, args);
        }

        private void InitControls()
        {
            this.labelText1.Text = Properties.Resources.WizardDatabaseConnectionControlText1;
            this.labeltext2.Text = Properties.Resources.WizarDatabaseConnectionControlText2;
            this.labelText3.Text = Properties.Resources.WizardDatabaseConnectionControlText3;
            // Starting in trusted mode runs the CheckedChanged handler, which disables and clears
            // the user and password fields.
            this.checkEditTrustedConnection.Checked = true;
            this.buttonDatabaseNext.Enabled = false;
            this.imageComboBoxDbName.Enabled = false;

            // The order of these images fixes the indexes used when filling the database list: 0
            // usable, 1 not compatible, 2 not accessible.
            this.imageListDB.Images.Add(Lorbemex.LorvaRex.Provisioning.Properties.Resources.dbEmpty);
            this.imageListDB.Images.Add(Lorbemex.LorvaRex.Provisioning.Properties.Resources.dbNoaccess);
            this.imageListDB.Images.Add(Lorbemex.LorvaRex.Provisioning.Properties.Resources.db_noaccess_security);
        }

        #region BackgroundWorker

        private void InitBackGroundWorker()
        {
            dataSourceBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            dataSourceBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(dataSourceBackgroundWorker_DoWork);
            dataSourceBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(dataSourceBackgroundWorker_RunWorkerCompleted);

            databaseBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            databaseBackgroundWorker.WorkerSupportsCancellation = true;
            databaseBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(databaseBackgroundWorker_DoWork);
            databaseBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(databaseBackgroundWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Rende editabile il controllo dell'elenco dei nomi dei DB solo se il server è indicato
        /// e la connessione è trusted oppure l'utente non è vuoto
        /// </summary>
        private void SetDatabaseNameControlState()
        {
            // Example: with server "SRV1", trusted unchecked and user "  ", the trimmed user is
            // empty, so the database list stays disabled.
            if (this.comboBoxEditServerName.EditValue != null && this.comboBoxEditServerName.EditValue.ToString() != string.Empty)
            {
                if (this.checkEditTrustedConnection.Checked || this.textEditUtente.Text.Trim() != string.Empty)
                {
                    this.imageComboBoxDbName.Enabled = true;
                    return;
                }
            }
            this.imageComboBoxDbName.Enabled = false;
        }

        /// <summary>
        /// Esegue azioni su elenco DB terminato
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void databaseBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled search leaves the old items and leaves databaseWorkCompleted false, so
            // the next dropdown opening starts a fresh search.
            if (databaseBackgroundWorker.CancellationPending)
            {
                this.Cursor = Cursors.Arrow;
                return;
            }

            // A null result is reported to the user as a failed connection with the entered
            // credentials.
            if (e.Result == null)
            {
                MessageBox.Show(this, "Non è possibile connettersi al server. Verificare le credenziali inserite", Lorbemex.LorvaRex.Provisioning.Properties.Resources.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.Cursor = Cursors.Arrow;
                return;
            }

            DataTable dt = e.Result as DataTable;
            // Accessible databases come first, then usable ones, then alphabetical by name, so a
            // usable database sorts above one that is only accessible.
            DataRow[] rows = dt.Select(null, "DATABASE_ACCESSIBLE DESC, DATABASE_USEABLE DESC, DATABASE_NAME");
            imageComboBoxDbName.Properties.Items.Clear();

            ImageComboBoxItem item;
            foreach (DataRow row in rows)
            {
                WizardDatabaseInfo database = new WizardDatabaseInfo((bool)row["DATABASE_ACCESSIBLE"], (bool)row["DATABASE_USEABLE"], row["DATABASE_RELEASE"] as string, row["DATABASE_NAME"] as string);
                item = new ImageComboBoxItem();
                item.Description = database.ToString();
                item.Value = database;
                // Inaccessible databases also get a text suffix; an accessible but unusable one is
                // marked only by its icon.
                if (database.IsUsable && database.IsAccessible)
                    item.ImageIndex = 0;   //database ok
                else if(!database.IsAccessible)
                {
                    item.ImageIndex = 2;  //database non accessibile
                    item.Description += " (non accessibile)";
                }
                else
                    item.ImageIndex = 1;   //database non compatibile - vecchia versione
                imageComboBoxDbName.Properties.Items.Add(item);
            }

            // No item is preselected, so Next stays disabled until the user picks one; the flag is
            // set before ShowPopup so QueryPopUp lets the popup open.
            imageComboBoxDbName.SelectedIndex = -1;
            this.databaseWorkCompleted = true;
            this.Cursor = Cursors.Arrow;
            imageComboBoxDbName.ShowPopup();
        }

        private void databaseBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread and reads only the values captured in the argument, not the
            // controls.
            DatabaseServerWorkerArgs dbsw = e.Argument as DatabaseServerWorkerArgs;
            SqlDatabaseEnumerator sdbe = new SqlDatabaseEnumerator(dbsw.ServerName, dbsw.IntegratedSecurity, dbsw.UserName, dbsw.Password);
            e.Result = sdbe.GetUseableDatabases();
        }

        /// <summary>
        /// SqlDataSourceEnumerator fills the ServerName, InstanceName, IsClustered and Version
        /// columns read here.
        /// </summary>
        private void dataSourceBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            DataTable dt = e.Result as DataTable;
            DataRow[] rows = dt.Select(null, "ServerName, InstanceName");
            comboBoxEditServerName.Properties.Items.Clear();
            foreach (DataRow row in rows)
            {
                // Entries with no Version are always kept. Otherwise the major version, before the
                // first dot, decides whether the server is listed.
                if (row["Version"] == DBNull.Value || Convert.ToInt32(row["Version"].ToString().Split('.')[0]) >= 10)
                    comboBoxEditServerName.Properties.Items.Add(new WizardServerInfo(row["ServerName"] as string, row["InstanceName"] as string, row["IsClustered"] as string, row["Version"] as string));
            }
            this.dataSourceWorkCompleted = true;
            this.Cursor = Cursors.Arrow;
            comboBoxEditServerName.ShowPopup();
        }

        private void dataSourceBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            SqlDataSourceEnumerator instance = SqlDataSourceEnumerator.Instance;
            e.Result = instance.GetDataSources();
        }

        #endregion

        #region Controlli

        private void buttonPrevious_Click(object sender, EventArgs e) {
            OnPreviousClick(EventArgs.Empty);
        }

        private void buttonNext_Click(object sender, EventArgs e) {
            OnNextClick(EventArgs.Empty);
        }

        private void checkEditTrustedConnection_CheckedChanged(object sender, EventArgs e)
        {
            if (this.databaseBackgroundWorker.IsBusy)
                this.databaseBackgroundWorker.CancelAsync();
            // Clearing the user and password below raises their EditValueChanged handlers, which
            // refresh the database list state again.
            this.labelControlPassword.Enabled = !this.checkEditTrustedConnection.Checked;
            this.labelControlUtente.Enabled = !this.checkEditTrustedConnection.Checked;
            this.textEditPassword.Enabled = !this.checkEditTrustedConnection.Checked;
            this.textEditUtente.Enabled = !this.checkEditTrustedConnection.Checked;
            SetDatabaseNameControlState();
            this.textEditPassword.Text = string.Empty;
            this.textEditUtente.Text = string.Empty;
            // Clearing the selection sets SelectedIndex to -1, which disables Next through
            // imageComboBoxDbName_EditValueChanged.
            this.imageComboBoxDbName.EditValue = null;
        }

        /// <summary>
        /// Trace: the first opening cancels the popup and starts the worker; on completion the flag
        /// is true and ShowPopup raises this event again, which resets the flag and lets the popup
        /// through.
        /// </summary>
        private void comboBoxEditServerName_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.dataSourceWorkCompleted)
            {
                this.dataSourceWorkCompleted = false;
                return;
            }
            e.Cancel = true;
            if (dataSourceBackgroundWorker.IsBusy)
                return;
            this.Cursor = Cursors.WaitCursor;
            dataSourceBackgroundWorker.RunWorkerAsync();
        }

        private void comboBoxEditServerName_EditValueChanged(object sender, EventArgs e)
        {
            SetDatabaseNameControlState();
        }

        private void imageComboBoxDbName_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.databaseWorkCompleted)
            {
                this.databaseWorkCompleted = false;
                return;
            }
            e.Cancel = true;
            if (databaseBackgroundWorker.IsBusy)
                return;
            this.Cursor = Cursors.WaitCursor;
            // The server EditValue is passed as an object because it may be a listed
            // WizardServerInfo or a typed string.
            databaseBackgroundWorker.RunWorkerAsync(new DatabaseServerWorkerArgs(this.comboBoxEditServerName.EditValue, this.textEditUtente.Text, this.textEditPassword.Text, this.checkEditTrustedConnection.Checked));
        }

        private void textEditUtente_EditValueChanged(object sender, EventArgs e)
        {
            if (this.databaseBackgroundWorker.IsBusy)
                this.databaseBackgroundWorker.CancelAsync();
            SetDatabaseNameControlState();
        }

        private void textEditPassword_EditValueChanged(object sender, EventArgs e)
        {
            if (this.databaseBackgroundWorker.IsBusy)
                this.databaseBackgroundWorker.CancelAsync();
            SetDatabaseNameControlState();
        }

        /// <summary>
        /// Next is first enabled for any accessible, usable database, then may be switched off by
        /// the user check below.
        /// </summary>
        private void imageComboBoxDbName_EditValueChanged(object sender, EventArgs e)
        {
            if (this.imageComboBoxDbName.SelectedIndex < 0)
                this.buttonDatabaseNext.Enabled = false;
            else
            {
                WizardDatabaseInfo wdi = this.imageComboBoxDbName.EditValue as WizardDatabaseInfo;
                bool enabled = wdi.IsAccessible && wdi.IsUsable;
                this.buttonDatabaseNext.Enabled = enabled;

                if (enabled)
                {
                    SqlConnectionStringBuilder _ssr = new SqlConnectionStringBuilder();
                    // Connection and command timeouts come from ProvisioningRegistrySettings.
                    _ssr.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;
                    
                    // ServerName, DatabaseName, IntegratedSecurity, Password and UserName all read
                    // the controls, so the connection matches what is shown.
                    _ssr.DataSource = this.ServerName;
                    _ssr.InitialCatalog = this.DatabaseName;
                    _ssr.IntegratedSecurity = this.IntegratedSecurity;
                    if (!this.IntegratedSecurity)
                    {
                        _ssr.Password = this.Password;
                        _ssr.UserID = this.UserName;
                    }
                    SqlConnection sqlConn = new SqlConnection(_ssr.ConnectionString);
                    componenteSWAbilitataTable = new DataTable();
                    try
                    {
                        var _adapter = new SqlDataAdapter(string.Format("SELECT * FROM {0}", "ComponenteSwAbilitata"), sqlConn);
                        _adapter.Fill(componenteSWAbilitataTable);

                        string userName = this.textEditUtente.Text;
                        // With a trusted connection the Windows account name is checked instead of
                        // the typed user.
                        if (this.checkEditTrustedConnection.Checked)
                            userName = Environment.UserName;
                        SqlCommand cmd = new SqlCommand("SELECT COUNT(*) as COUNT FROM Utente WHERE Utente = @utente", sqlConn);
                        cmd.Parameters.AddWithValue("@utente", userName);
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                        sqlConn.Open();
                        SqlDataReader rdr = cmd.ExecuteReader();
                        if (rdr.Read())
                        {
                            // A count above zero enables Next; zero shows a warning and disables
                            // it; if no row is read, Next keeps the value set above.
                            if (rdr.GetInt32(0) > 0)
                                buttonDatabaseNext.Enabled = true;
                            else
                            {
                                MessageBox.Show("Attenzione! L'utente non è abilitato all'uso del gestionale. Verificare la gestione permessi.", Lorbemex.LorvaRex.Provisioning.Properties.Resources.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                buttonDatabaseNext.Enabled = false;
                            }
                        }
                        sqlConn.Close();
                        activationLicenseValid = LicenseUtility.ValidateLicense(componenteSWAbilitataTable);
                    }
                    catch
                    {
                        // Any exception from either query is swallowed after closing the
                        // connection; Next keeps its earlier value and the license check is
                        // skipped.
                        if (sqlConn.State == ConnectionState.Open)
                            sqlConn.Close();
                    }

                }

            }
        }

        private void textEditUtente_Properties_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only enforced while the page is enabled; an empty value cancels validation, which
            // keeps focus in the field and raises InvalidValue for the message.
            if (this.Enabled)
            {
                BaseEdit textEdit = sender as BaseEdit;
                string value = DatabaseServerWorkerArgs.GetStringFromEditValue(textEdit.EditValue);
                if (value == null || value == string.Empty)
                    e.Cancel = true;
            }
        }

        private void textEditUtente_InvalidValue(object sender, InvalidValueExceptionEventArgs e)
        {
            // Supplies the error text shown when the validation above rejects an empty user.
            e.ErrorText = "Campo obbligatorio";
        }

        private void DatabaseConnectControl_EnabledChanged(object sender, EventArgs e)
        {
            if (this.Enabled)
            {
                // The host form must be a WizardDialog; its shared tooltip controller drives the
                // help icons' tooltips.
                this.pictureDatabaseHelp.ToolTipController = ((WizardDialog)this.ParentForm).ToolTipController;
                this.pictureEditNomePCHelp.ToolTipController = ((WizardDialog)this.ParentForm).ToolTipController;
                this.pictureTrustedHelp.ToolTipController = ((WizardDialog)this.ParentForm).ToolTipController;
            }
        }

        /// <summary>
        /// Runs after validation succeeds, so surrounding spaces are removed from the stored user
        /// name.
        /// </summary>
        private void textEditUtente_Validated(object sender, EventArgs e)
        {
            (sender as TextEdit).Text = (sender as TextEdit).Text.Trim();
        }

        #endregion

        #region Property

        public string ServerName
        {
            get
            {
                // Returns the listed server's ToString text, the typed string, or null when the
                // box holds neither.
                WizardServerInfo wsi = this.comboBoxEditServerName.EditValue as WizardServerInfo;
                if (wsi != null)
                    return wsi.ToString();
                else
                    return this.comboBoxEditServerName.EditValue as string;
            }
            set
            {
                this.comboBoxEditServerName.EditValue = value;
            }
        }

        public string DatabaseName
        {
            get
            {
                // With dbName empty, an item must be selected, since the cast result is
                // dereferenced directly.
                if (dbName == string.Empty)
                    return (this.imageComboBoxDbName.EditValue as WizardDatabaseInfo).Name;
                else
                    return dbName;
            }
            set
            {
                // A non-empty name starts the database search with the current fields;
                // RunWorkerAsync throws if that worker is already busy.
                dbName = value;
                if (dbName != string.Empty)
                    databaseBackgroundWorker.RunWorkerAsync(new DatabaseServerWorkerArgs(this.comboBoxEditServerName.EditValue, this.textEditUtente.Text, this.textEditPassword.Text, this.checkEditTrustedConnection.Checked));
            }
        }
        public string UserName
        {
            get { return this.textEditUtente.Text; }
            // Sets EditValue, so textEditUtente_EditValueChanged runs, requests cancellation of
            // any running search and refreshes the database list state.
            set { this.textEditUtente.EditValue = value; }
        }
        public string Password
        {
            // Read-only here; the password is set only through LastUserPwd, which fills an empty
            // field.
            get { return this.textEditPassword.Text; }
        }
        public bool IntegratedSecurity
        {
            get { return this.checkEditTrustedConnection.Checked; }
            set { this.checkEditTrustedConnection.Checked = value; }
        }

        #endregion

    }
}
