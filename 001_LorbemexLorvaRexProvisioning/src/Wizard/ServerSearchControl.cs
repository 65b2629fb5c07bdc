/*
 * Wizard screen that searches the network for a usable Microsoft SQL Server before the user may
 * continue. The search button runs a BackgroundWorker that enumerates SQL Server data sources and
 * records any local instance in serverNameSuggest. Its completion handler turns the result into
 * the state label, the state image and the Next button's enabled state. Ticking the skip check box
 * cancels a running search, enables Next and disables the search controls, and those disabled
 * indicators also stop a late result from changing the screen. Previous and Next only raise events
 * for the hosting wizard.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Sql;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{

    public class ServerSearchControl : DevExpress.XtraEditors.XtraUserControl
    {

        /// <summary>
        /// Created once in InitBackgroundWorker and reused for every search; clicking search while
        /// it is busy never starts a second run.
        /// </summary>
        private BackgroundWorker serverSearchWorker;
        /// <summary>
        /// Set by the worker to server\instance or just server when an accepted data source carries
        /// the local machine name, and emptied when none does or the search was cancelled.
        /// </summary>
        private string serverNameSuggest;
        private DevExpress.XtraEditors.SimpleButton buttonPrevious;
        private DevExpress.XtraEditors.SimpleButton buttonNext;
        private DevExpress.XtraEditors.LabelControl labelTitle1;
        private DevExpress.XtraEditors.GroupControl groupControl;
        private DevExpress.XtraEditors.PictureEdit pictureEditState;
        private DevExpress.XtraEditors.SimpleButton simpleButtonStartSearch;
        private DevExpress.XtraEditors.LabelControl labelControlState;
        private DevExpress.XtraEditors.LabelControl labelTitle2;
        private DevExpress.XtraEditors.CheckEdit checkEditJumpControl;

        private readonly string lastUser = string.Empty;
        private readonly string lastUserPwd = string.Empty;
        private readonly string trustedConnection = string.Empty;

        private System.ComponentModel.IContainer components = null;

        public event EventHandler PreviousClick;
        public event EventHandler NextClick;

        public string ServerNameSuggest { get { return serverNameSuggest; } }
        public string LastUser { get { return lastUser; } }
        public string LastUserPwd { get { return lastUserPwd; } }
        public string TrustedConnection { get { return trustedConnection; } }

        public ServerSearchControl()
        {
            // InitializeComponent must run first, because InitControls overwrites texts and the
            // image on the controls it creates.
            InitializeComponent();
            InitControls();
            InitBackgroundWorker();
        }

        /// <summary>
        /// Cancellation support is required because the skip check box calls CancelAsync, which
        /// throws InvalidOperationException on a worker without it.
        /// </summary>
        private void InitBackgroundWorker()
        {
            serverSearchWorker = new BackgroundWorker();
            serverSearchWorker.WorkerSupportsCancellation = true;
            serverSearchWorker.DoWork += serverSearchWorker_DoWork;
            serverSearchWorker.RunWorkerCompleted += serverSearchWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Raised on the UI thread that started the worker, so it may touch the controls; the
        /// cursor changed by the search button is restored in every case.
        /// </summary>
        private void serverSearchWorker_RunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {

            Cursor = Cursors.Arrow;

            // A cancel from the skip check box discards any suggestion, even one the search had
            // already found.
            if (serverSearchWorker.CancellationPending)
                //Cancellamento
                serverNameSuggest = string.Empty;
            else
            {
                //Getione del risultato del processo di ricerca
                System.Boolean dataSourceFound = Convert.ToBoolean(e.Result);
                // Both are disabled while the skip box is ticked, so a late result leaves the
                // waiting state and the Next button set by checkEditJumpControl_CheckedChanged
                // untouched.
                if (labelControlState.Enabled && pictureEditState.Enabled)
                {
                    if (dataSourceFound)
                    {
                        //Caso1 -> SQL Server Trovato
                        labelControlState.Text = Properties.Resources.WizardServerSerchStateOK;
                        pictureEditState.Image = Properties.Resources.serverSearch_ok;
                    }
                    else
                    {
                        //Caso2 -> SQL Server Non trovato
                        labelControlState.Text = Properties.Resources.WizardServerSerchStateError;
                        pictureEditState.Image = Properties.Resources.serverSearch_error;
                    }
                    //Si può passare alla pagina successiva
                    buttonNext.Enabled = dataSourceFound;
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread and reports true in e.Result when at least one listed source
        /// is accepted; the scan ends early only at an accepted source whose server name equals the
        /// local machine name.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "System.Data.Sql.SqlDataSourceEnumerator.GetDataSources")]
        private void serverSearchWorker_DoWork(Object sender, DoWorkEventArgs e)
        {

            // GetDataSources blocks until the network enumeration finishes, which is why it runs
            // inside the worker rather than on the UI thread.
            SqlDataSourceEnumerator enumerator = SqlDataSourceEnumerator.Instance;
            using (DataTable dataSources = enumerator.GetDataSources())
            {

                // Cleared before scanning, so a suggestion from an earlier run never survives a
                // search that finds no local instance, including one that finds no sources at all.
                serverNameSuggest = string.Empty;
                e.Result = false;

                if (dataSources.Rows.Count > 0)
                {
                    //Scansione dei Data Sources connessi al Network
                    foreach (DataRow row in dataSources.Rows)
                    {

                        //Accetto solo le versioni di SQL Server >= 10 che non hanno versione
                        int majorVersion;
                        // A missing version is accepted; otherwise the text before the first dot
                        // must parse to 10 or more, e.g. "10.50.1600.1" gives 10 and is accepted,
                        // while "9.00.5000.00" gives 9 and is skipped.
                        if (row["Version"] == DBNull.Value || (int.TryParse(row["Version"].ToString().Split('.')[0], out majorVersion) && majorVersion >= 10))
                        {
                            // Any accepted source makes the search succeed, even a remote one;
                            // only the local machine match below also produces a suggestion.
                            e.Result = true;
                            //Cerco se esiste un data source del computer
                            if (row["ServerName"].ToString().CompareTo(Environment.MachineName) == 0)
                            {
                                string serverName = row["ServerName"].ToString();
                                string instanceName = string.Empty;
                                if (!row["InstanceName"].Equals(DBNull.Value))
                                    instanceName = row["InstanceName"].ToString();
                                // A named instance gives e.g. MYPC\SQLEXPRESS; an empty or null
                                // instance name gives just MYPC.
                                if (!instanceName.Equals(string.Empty))
                                    serverNameSuggest = string.Format("{0}\\{1}", serverName, instanceName);
                                else
                                    serverNameSuggest = serverName;
                                // The first accepted local source wins and later rows are not
                                // examined.
                                break;
                            }
                        }
                    }
                    //Il risultato percui il nome del server adatto non viene restituito.
                    if (serverSearchWorker.CancellationPending)
                        serverNameSuggest = string.Empty;
                }
            }
        }

        protected virtual void OnNextClick(EventArgs args)
        {
            // The handler is copied to a local before the null check, so a subscriber removed
            // between the check and the call cannot cause a null call.
            EventHandler nextClick = this.NextClick;
            if (nextClick != null)
                nextClick(this, args);
        }

        protected virtual void OnPreviousClick(EventArgs args)
        {
            EventHandler previousClick = this.PreviousClick;
            if (previousClick != null)
                previousClick(this, args);
        }

        private void buttonPrevious_Click(object sender, EventArgs e)
        {
            this.OnPreviousClick(EventArgs.Empty);
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            this.OnNextClick(EventArgs.Empty);
        }

        /// <summary>
        /// Start state: waiting text, disabled image, and Next off until a search succeeds or the
        /// skip box is ticked.
        /// </summary>
        private void InitControls()
        {
            labelTitle1.Text = Properties.Resources.WizardServerSearchTitle1;
            labelTitle2.Text = Properties.Resources.WizardServerSearchTitle2;

            labelControlState.Text = Properties.Resources.WizardServerSerchStateWaiting1;
            pictureEditState.Image = Properties.Resources.serverSearch_disabled;
            buttonNext.Enabled = false;
        }

        /// <summary>
        /// Unticking disables Next and re-enables searching but keeps the waiting text and image,
        /// so a new successful search is needed before moving on.
        /// </summary>
        private void checkEditJumpControl_CheckedChanged(object sender, EventArgs e)
        {
            buttonNext.Enabled = checkEditJumpControl.Checked;
            //Il check di ricerca è disabilitato se il passaggio alla pagina successiva è abilitato
            simpleButtonStartSearch.Enabled = !checkEditJumpControl.Checked;
            pictureEditState.Enabled = !checkEditJumpControl.Checked;
            labelControlState.Enabled = !checkEditJumpControl.Checked;
            if (checkEditJumpControl.Checked)
            {
                // il passaggio alla pagina succesiva è abilitato
                // Arresto del processo di esplorazione se ancora in esecuzione
                if (serverSearchWorker.IsBusy || serverSearchWorker.CancellationPending)
                    serverSearchWorker.CancelAsync();
                // Ripristino del cursore di stato
                Cursor = Cursors.Arrow;
                // Resets the indicator to the look set by InitControls, discarding any earlier
                // found or not-found result.
                labelControlState.Text = Properties.Resources.WizardServerSerchStateWaiting1;
                pictureEditState.Image = Properties.Resources.serverSearch_disabled;
            }
        }

        /// <summary>
        /// Shows the waiting state and starts the worker; if a search is already running, only the
        /// indicators are refreshed and that run reports the result.
        /// </summary>
        private void simpleButtonStartSearch_Click(object sender, EventArgs e)
        {
            // Modifica dell'immagine
            pictureEditState.Image = Properties.Resources.serverSearch_waiting;
            // Modifica del testo
            labelControlState.Text = Properties.Resources.WizardServerSerchStateWaiting2;
            //cambio del cursore
            Cursor = Cursors.AppStarting;
            // Lancio del thread di ricerca se non già in esecuzione.
            if (!serverSearchWorker.IsBusy)
                serverSearchWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Releases the components container when present, then lets the base control dispose
        /// itself and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: creates the DevExpress child controls, places them on a 640×480 surface
        /// and wires the button and check box handlers; the "Blank" and "state" texts are
        /// overwritten by InitControls.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonPrevious = new DevExpress.XtraEditors.SimpleButton();
            this.buttonNext = new DevExpress.XtraEditors.SimpleButton();
            this.labelTitle1 = new DevExpress.XtraEditors.LabelControl();
            this.groupControl = new DevExpress.XtraEditors.GroupControl();
            this.pictureEditState = new DevExpress.XtraEditors.PictureEdit();
            this.simpleButtonStartSearch = new DevExpress.XtraEditors.SimpleButton();
            this.labelControlState = new DevExpress.XtraEditors.LabelControl();
            this.labelTitle2 = new DevExpress.XtraEditors.LabelControl();
            this.checkEditJumpControl = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl)).BeginInit();
            this.groupControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEditState.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditJumpControl.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonPrevious
            // 
            this.buttonPrevious.Location = new System.Drawing.Point(441, 431);
            this.buttonPrevious.Name = "buttonPrevious";
            this.buttonPrevious.Size = new System.Drawing.Size(75, 23);
            this.buttonPrevious.TabIndex = 0;
            this.buttonPrevious.Text = "&Indietro";
            this.buttonPrevious.Click += new System.EventHandler(this.buttonPrevious_Click);
            // 
            // buttonNext
            // 
            this.buttonNext.Location = new System.Drawing.Point(523, 431);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(75, 23);
            this.buttonNext.TabIndex = 1;
            this.buttonNext.Text = "&Avanti";
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // labelTitle1
            // 
            this.labelTitle1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle1.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labelTitle1.Appearance.Options.UseBackColor = true;
            this.labelTitle1.Appearance.Options.UseForeColor = true;
            this.labelTitle1.Appearance.Options.UseTextOptions = true;
            this.labelTitle1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.labelTitle1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelTitle1.Location = new System.Drawing.Point(10, 206);
            this.labelTitle1.Name = "labelTitle1";
            this.labelTitle1.Size = new System.Drawing.Size(250, 13);
            this.labelTitle1.TabIndex = 3;
            this.labelTitle1.Text = "Blank";
            // 
            // groupControl
            // 
            this.groupControl.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.groupControl.Appearance.Options.UseBackColor = true;
            this.groupControl.Controls.Add(this.pictureEditState);
            this.groupControl.Controls.Add(this.simpleButtonStartSearch);
            this.groupControl.Controls.Add(this.labelControlState);
            this.groupControl.Controls.Add(this.labelTitle2);
            this.groupControl.Location = new System.Drawing.Point(297, 172);
            this.groupControl.Name = "groupControl";
            this.groupControl.Size = new System.Drawing.Size(275, 206);
            this.groupControl.TabIndex = 4;
            this.groupControl.Text = "Verifica la presenza di Microsoft SQL Server";
            // 
            // pictureEditState
            // 
            this.pictureEditState.EditValue = Properties.Resources.serverSearch_disabled;
            this.pictureEditState.Location = new System.Drawing.Point(27, 121);
            this.pictureEditState.Name = "pictureEditState";
            this.pictureEditState.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureEditState.Properties.Appearance.Options.UseBackColor = true;
            this.pictureEditState.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureEditState.Properties.ReadOnly = true;
            this.pictureEditState.Properties.ShowMenu = false;
            this.pictureEditState.Size = new System.Drawing.Size(36, 36);
            this.pictureEditState.TabIndex = 3;
            // 
            // simpleButtonStartSearch
            // 
            this.simpleButtonStartSearch.Location = new System.Drawing.Point(25, 84);
            this.simpleButtonStartSearch.Name = "simpleButtonStartSearch";
            this.simpleButtonStartSearch.Size = new System.Drawing.Size(225, 27);
            this.simpleButtonStartSearch.TabIndex = 2;
            this.simpleButtonStartSearch.Text = "Premi per iniziare la verifica...";
            this.simpleButtonStartSearch.Click += new System.EventHandler(this.simpleButtonStartSearch_Click);
            // 
            // labelControlState
            // 
            this.labelControlState.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControlState.Appearance.Options.UseBackColor = true;
            this.labelControlState.Appearance.Options.UseTextOptions = true;
            this.labelControlState.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.labelControlState.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControlState.Location = new System.Drawing.Point(70, 130);
            this.labelControlState.Name = "labelControlState";
            this.labelControlState.Size = new System.Drawing.Size(180, 13);
            this.labelControlState.TabIndex = 1;
            this.labelControlState.Text = "state";
            // 
            // labelTitle2
            // 
            this.labelTitle2.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle2.Appearance.Options.UseBackColor = true;
            this.labelTitle2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelTitle2.Location = new System.Drawing.Point(16, 30);
            this.labelTitle2.Name = "labelTitle2";
            this.labelTitle2.Size = new System.Drawing.Size(242, 13);
            this.labelTitle2.TabIndex = 0;
            this.labelTitle2.Text = "Blank";
            // 
            // checkEditJumpControl
            // 
            this.checkEditJumpControl.Location = new System.Drawing.Point(295, 384);
            this.checkEditJumpControl.Name = "checkEditJumpControl";
            this.checkEditJumpControl.Properties.Caption = "Salta il controllo se hai già installato SQL Server.";
            this.checkEditJumpControl.Size = new System.Drawing.Size(268, 19);
            this.checkEditJumpControl.TabIndex = 5;
            this.checkEditJumpControl.CheckedChanged += new System.EventHandler(this.checkEditJumpControl_CheckedChanged);
            // 
            // ServerSearchControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = Properties.Resources.ServerSearchPage;
            this.Controls.Add(this.checkEditJumpControl);
            this.Controls.Add(this.groupControl);
            this.Controls.Add(this.labelTitle1);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonPrevious);
            this.Name = "ServerSearchControl";
            this.Size = new System.Drawing.Size(640, 480);
            ((System.ComponentModel.ISupportInitialize)(this.groupControl)).EndInit();
            this.groupControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureEditState.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditJumpControl.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
