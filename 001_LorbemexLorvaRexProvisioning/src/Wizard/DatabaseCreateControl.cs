/*
 * Runs a wizard page where the user picks a SQL Server, chooses Windows or SQL credentials, checks
 * administrative rights and then picks a target database. The check button starts securityWorker
 * off the UI thread. On success the page enables the database combo, lists the databases and
 * probes SQL Agent. The server and database combos fill their lists lazily: the first popup
 * request is cancelled and starts a BackgroundWorker, and that worker's completion handler sets a
 * one-shot flag and reopens the popup. The wait cursor is saved in oldCursor and restored by the
 * completion handlers, and Next/Previous are raised as events for the hosting wizard.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Sql;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using System.Windows.Forms;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
	public class DatabaseCreateControl : XtraUserControl
	{
		// Fields
		private bool dataSourceEnumerationWorkCompleted = false;
		private bool databaseEnumerationWorkCompleted = false;
		/// <summary>
		/// Last SQL Agent probe result; it stays false until sqlAgentWorker completes with true.
		/// </summary>
		private bool sqlAgentActive;
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Cursor saved before switching to the wait cursor. The enumeration paths save it only
		/// when the other enumeration worker is idle, so the wait cursor itself is not stored here.
		/// </summary>
		private Cursor oldCursor;

		// Events
		public event EventHandler PreviousClick;
		public event EventHandler NextClick;

		// Methods
		public DatabaseCreateControl()
		{
			this.InitializeComponent();
			this.labelDatabaseText1.Text = Properties.Resources.WizardDatabaseCreateText1;
			this.labelDatabaseText2.Text = Properties.Resources.WizardDatabaseCreateText2;
            // The page starts in trusted mode with credentials cleared and disabled; the database
            // combo and Next stay off until a rights check succeeds.
            this.textDatabaseUserName.Enabled = false;
            this.textDatabasePassword.Enabled = false;
            this.textDatabaseUserName.EditValue = null;
            this.textDatabasePassword.EditValue = null;
            this.checkDatabaseTrustedConnection.Checked = true;
			this.imageComboBoxDbName.Enabled = false;
            this.buttonDatabaseNext.Enabled = false;
            // The order sets the image indices read by databaseEnumerationWork_RunWorkerCompleted:
            // 0 new, 1 empty, 2 other existing database.
            this.imageListDbName.Images.Add(Properties.Resources.dbNew);
            this.imageListDbName.Images.Add(Properties.Resources.dbEmpty);
            this.imageListDbName.Images.Add(Properties.Resources.dbNoaccess);
		}

		private void BaseEdit_InvalidValue(object sender, DevExpress.XtraEditors.Controls.InvalidValueExceptionEventArgs e)
		{
			e.ErrorText = "Campo obbligatorio";
		}

		private void BaseEdit_Properties_EditValueChanged(object sender, System.EventArgs e)
		{
            // Any change to server, credentials or trusted flag voids the earlier check: the
            // database list is dropped, Next is disabled and the check can be run again.
            this.imageComboBoxDbName.Properties.Items.Clear();
            this.imageComboBoxDbName.Enabled = false;
            this.buttonDatabaseNext.Enabled = false;
            this.buttonCheckConnection.Enabled = true;
		}

		private void BaseEdit_Properties_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Validation applies only while the page is enabled; an empty or null value cancels,
			// which keeps focus on the editor.
			if(this.Enabled)
			{
				DevExpress.XtraEditors.BaseEdit baseEdit = sender as DevExpress.XtraEditors.BaseEdit;
				string value = DatabaseServerWorkerArgs.GetStringFromEditValue(baseEdit.EditValue);
				if(value == null || value == string.Empty)
				{
					e.Cancel = true;
				}
			}
		}

		private void buttonCheckConnection_Click(object sender, System.EventArgs e)
		{
			// Clicks are ignored while a rights check or a server enumeration is running.
			if(securityWorker.IsBusy || dataSourceEnumerationWorker.IsBusy)
				return;
			string serverName;
			// The edit value is a WizardServerInfo when picked from the list, or a string when
			// typed.
			if(this.comboBoxPcName.EditValue is WizardServerInfo)
				serverName = ((WizardServerInfo) this.comboBoxPcName.EditValue).ToString();
			else
				serverName = this.comboBoxPcName.EditValue as string;

			if(serverName == null || serverName == string.Empty)
				return;

			Debug.WriteLine(string.Format("buttonCheckConnection_Click thread id [{0}]", System.Threading.Thread.CurrentThread.ManagedThreadId));

			// Inputs stay locked during the check; securityWorker_RunWorkerCompleted unlocks them.
			this.buttonDatabasePrevious.Enabled = false;
			this.comboBoxPcName.Enabled = false;
			this.checkDatabaseTrustedConnection.Enabled = false;
			this.textDatabaseUserName.Enabled = false;
			this.textDatabasePassword.Enabled = false;
			
			this.oldCursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;
			this.securityWorker.RunWorkerAsync(new DatabaseServerWorkerArgs(serverName, this.textDatabaseUserName.EditValue, this.textDatabasePassword.EditValue, this.checkDatabaseTrustedConnection.Checked));
		}

		private void buttonNext_Click(object sender, System.EventArgs e)
		{
			this.OnNextClick(EventArgs.Empty);
		}

		private void buttonPrevious_Click(object sender, System.EventArgs e)
		{
			this.OnPreviousClick(EventArgs.Empty);
		}

		private void checkDatabaseTrustedConnection_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			// In trusted mode the credential boxes are cleared and excluded from validation, so
			// empty values do not block focus; otherwise they are editable and required.
			if(checkDatabaseTrustedConnection.Checked)
			{
                this.textDatabaseUserName.Enabled = false;
                this.textDatabasePassword.Enabled = false;
                this.textDatabaseUserName.EditValue = null;
                this.textDatabasePassword.EditValue = null;
                this.textDatabaseUserName.CausesValidation = false;
                this.textDatabasePassword.CausesValidation = false;
			}
			else
			{
                this.textDatabaseUserName.Enabled = true;
                this.textDatabasePassword.Enabled = true;
                this.textDatabaseUserName.CausesValidation = true;
                this.textDatabasePassword.CausesValidation = true;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void comboBoxDatabaseDbName_EditValueChanged(object sender, System.EventArgs e)
		{
			// Next is enabled only for a database that is new or empty; an existing non-empty
			// database cannot be confirmed.
			WizardDatabaseInfo di = (WizardDatabaseInfo) this.imageComboBoxDbName.EditValue;
			if(di.IsNew || di.IsEmpty)
				this.buttonDatabaseNext.Enabled = true;
			else
				this.buttonDatabaseNext.Enabled = false;
		}

		private void comboBoxDatabaseDbName_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// On the first request the popup is cancelled and enumeration starts. The completion
			// handler sets the flag and calls ShowPopup, which raises this event again; the flag
			// is then cleared and the popup opens with fresh items.
			if(databaseEnumerationWorkCompleted)
			{
				databaseEnumerationWorkCompleted = false;
			}
			else
			{
				DoGetCreatableDatabasesWork();
				e.Cancel = true;
			}
		}

		private void comboBoxDatabasePcname_Properties_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(this.dataSourceEnumerationWorkCompleted)
			{
				this.dataSourceEnumerationWorkCompleted = false;
			}
			else
			{
				e.Cancel = true;
				if(this.dataSourceEnumerationWorker.IsBusy)
					return;
				// The cursor is taken only if database enumeration isn't already showing the wait
				// cursor, so oldCursor keeps the real cursor.
				if(this.databaseEnumerationWorker.IsBusy == false)
				{
					this.oldCursor = this.Cursor;
					this.Cursor = Cursors.WaitCursor;
				}
				this.dataSourceEnumerationWorker.RunWorkerAsync();
			}
		}

		private void databaseEnumerationWork_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			DatabaseServerWorkerArgs dswa = e.Argument as DatabaseServerWorkerArgs;
			SqlDatabaseEnumerator enumerator = new SqlDatabaseEnumerator(dswa.ServerName, dswa.IntegratedSecurity, dswa.UserName, dswa.Password);
			// The resulting table must supply the DATABASE_NAME, DATABASE_PRESENT, DATABASE_EMPTY
			// and DATABASE_RELEASE columns read by the completion handler.
			e.Result = enumerator.GetCreatableDatabases("LorvaRex");
		}

		private void databaseEnumerationWork_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			DataTable dt = e.Result as DataTable;
			// Rows are sorted by name; the loop below then regroups them.
			DataRow[] rows = dt.Select(null, "DATABASE_NAME");
			WizardDatabaseInfo newNameInfo = null;
			DevExpress.XtraEditors.Controls.ImageComboBoxItem item;
			// Empty databases are inserted in front in sorted order and the others are appended.
			// Example: A non-empty, B empty, C absent, D empty gives [B, D, A], then C is put at
			// index 0 to give [C, B, D, A].
			int emptyDbIndex = 0;			
			this.imageComboBoxDbName.Properties.Items.Clear();
			foreach(DataRow row in rows)
			{
				// A row counts as new when DATABASE_PRESENT is false.
				WizardDatabaseInfo temp = new WizardDatabaseInfo((string) row["DATABASE_NAME"], !(bool) row["DATABASE_PRESENT"], (bool) row["DATABASE_EMPTY"], row["DATABASE_RELEASE"] as string);
				if(temp.IsNew)
				{
					// If several rows are absent, the last one in name order becomes the proposed
					// new name.
					newNameInfo = temp;
				}
				else
				{
					item = new DevExpress.XtraEditors.Controls.ImageComboBoxItem();
					item.Description = temp.ToString();
					item.Value = temp;
					if(temp.IsEmpty)
						item.ImageIndex = 1;
					else
						item.ImageIndex = 2;
					if(temp.IsEmpty)
						this.imageComboBoxDbName.Properties.Items.Insert(emptyDbIndex++, item);
					else
						this.imageComboBoxDbName.Properties.Items.Add(item);
				}
			}
			item = new DevExpress.XtraEditors.Controls.ImageComboBoxItem();
			item.Description = newNameInfo.ToString();
			item.Value = newNameInfo;
			item.ImageIndex = 0;
			this.imageComboBoxDbName.Properties.Items.Insert(0, item);
			// Selecting the proposed new name raises EditValueChanged, which enables Next.
			this.imageComboBoxDbName.SelectedIndex = 0;
			this.databaseEnumerationWorkCompleted = true;
			// The cursor is restored and the popup reopened only when server enumeration is idle.
			// Otherwise its own completion does the restore.
			if(this.dataSourceEnumerationWorker.IsBusy == false)
			{
				this.Cursor = oldCursor;
				if(this.Enabled)
					this.imageComboBoxDbName.ShowPopup();
			}
		}

		private void dataSourceEnumerationWork_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			System.Data.Sql.SqlDataSourceEnumerator instance = System.Data.Sql.SqlDataSourceEnumerator.Instance;
			e.Result = instance.GetDataSources();
		}

		private void dataSourceEnumerationWork_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			DataTable dt = e.Result as DataTable;
			// Rows are ordered by server, then instance.
			DataRow[] rows = dt.Select(null, "ServerName, InstanceName");
			this.comboBoxPcName.Properties.Items.Clear();
			foreach(DataRow row in rows)
			{
				string version = row["Version"] as string;
				int majorVersion;
				// Rows whose version is missing or unparsable are kept, as are rows with a major
				// version of 9 or more: "8.00.194" gives 8 and is dropped, "10.50.1600" gives 10
				// and is kept.
				if(version == null || !int.TryParse(version.Split('.')[0], out majorVersion) || majorVersion >= 9)
					this.comboBoxPcName.Properties.Items.Add(new WizardServerInfo(row["ServerName"] as string, row["InstanceName"] as string, row["IsClustered"] as string, row["Version"] as string));
			}
			this.dataSourceEnumerationWorkCompleted = true;
			if(this.databaseEnumerationWorker.IsBusy == false)
			{
				this.Cursor = oldCursor;
				if(this.Enabled)
					this.comboBoxPcName.ShowPopup();
			}
		}

		private void DatabaseCreateControl_EnabledChanged(object sender, System.EventArgs e)
		{
			if(this.Enabled)
			{
				// Tooltip controllers come from the parent WizardDialog each time the page is
				// enabled, so the parent form must be a WizardDialog.
				this.pictureDatabaseHelpDbName.ToolTipController = ((WizardDialog) base.ParentForm).ToolTipController;
				this.pictureDatabaseHelpPcname.ToolTipController = ((WizardDialog) base.ParentForm).ToolTipController;
				this.pictureDatabaseHelpUserPassword.ToolTipController = ((WizardDialog) base.ParentForm).ToolTipController;
				this.pictureCheckGrantsHelp.ToolTipController = ((WizardDialog) base.ParentForm).ToolTipController;
			}
		}

		private void DoGetCreatableDatabasesWork()
		{
			if(databaseEnumerationWorker.IsBusy)
				return;

			if(dataSourceEnumerationWorker.IsBusy == false)
			{
				this.oldCursor = this.Cursor;
				this.Cursor = Cursors.WaitCursor;
			}
			// The server combo's edit value is passed as is, whether a WizardServerInfo or a typed
			// string.
			databaseEnumerationWorker.RunWorkerAsync(new DatabaseServerWorkerArgs(this.comboBoxPcName.EditValue, this.textDatabaseUserName.EditValue, this.textDatabasePassword.EditValue, this.checkDatabaseTrustedConnection.Checked));
		}

		private void DoGetSqlAgentState()
		{
			if(this.sqlAgentWorker.IsBusy)
				return;

			this.sqlAgentWorker.RunWorkerAsync();
		}

		protected virtual void OnNextClick(System.EventArgs args)
		{
			// Copying the delegate first means a handler removed between the null check and the
			// call cannot cause a null invocation.
			EventHandler handler = this.NextClick;
			if(handler != null)
				handler(this, args);
		}

		protected virtual void OnPreviousClick(System.EventArgs args)
		{
			EventHandler handler = this.PreviousClick;
			if(handler != null)
				handler(this, args);
		}

		private void securityWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			Debug.WriteLine(string.Format("databaseEnumerationWork_DoWork thread id [{0}]", System.Threading.Thread.CurrentThread.ManagedThreadId));
			DatabaseServerWorkerArgs dswa = e.Argument as DatabaseServerWorkerArgs;
			try
			{
                // Both the security query and the version query run here. Any exception is stored
                // in the result instead of escaping, so the completion handler always receives a
                // SecurityWorkerResult.
                var ss = SqlServerSecurity.CreateInstance(dswa.ServerName, dswa.IntegratedSecurity, dswa.UserName, dswa.Password, Lorbemex.Provisioning.ProvisioningRegistrySettings.Instance.ConnectionTimeout, Lorbemex.Provisioning.ProvisioningRegistrySettings.Instance.CommandTimeout);
				MsSqlServerVersioning ssv = new MsSqlServerVersioning();
				ssv.GetServerProperties(dswa.ServerName, dswa.IntegratedSecurity, dswa.UserName, dswa.Password);
				e.Result = new SecurityWorkerResult(ss, ssv);
			}
			catch(Exception exc)
			{
				e.Result = new SecurityWorkerResult(exc);
			}
		}

		private void securityWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			Debug.WriteLine(string.Format("databaseEnumerationWork_RunWorkerCompleted thread id [{0}]", System.Threading.Thread.CurrentThread.ManagedThreadId));
			
			// ripristino il cursore
			this.Cursor = oldCursor;
			// The credential boxes follow the trusted checkbox again, mirroring
			// checkDatabaseTrustedConnection_CheckedChanged.
			this.buttonDatabasePrevious.Enabled = true;
			this.comboBoxPcName.Enabled = true;
			this.checkDatabaseTrustedConnection.Enabled = true;
			if(checkDatabaseTrustedConnection.Checked)
			{
				this.textDatabaseUserName.Enabled = false;
				this.textDatabasePassword.Enabled = false;
			}
			else
			{
				this.textDatabaseUserName.Enabled = true;
				this.textDatabasePassword.Enabled = true;
			}
			
			SecurityWorkerResult result = e.Result as SecurityWorkerResult;
			// There are four outcomes: exception → message 2; sysadmin with major version below 10
			// → message 3; sysadmin with 10 or above → proceed; anything else, including no
			// sysadmin, → message 1. Example: a 9.x server appears in the list but fails here.
			if(result.CurrentException != null)
			{
				this.imageComboBoxDbName.Enabled = false;
                this.buttonCheckConnection.Enabled = true;
				// Messages are shown only while the page is enabled.
				if(this.Enabled)
					System.Windows.Forms.MessageBox.Show(this, Properties.Resources.WizardDatabaseCreateMessageText2, Properties.Resources.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else if(result.SqlServerSecurity != null && result.SqlServerSecurity.IsSysAdmin)
			{
				if(result.SqlServerVersioning.ProductVersionNumber.Major < 10)
				{
					this.imageComboBoxDbName.Enabled = false;
                    this.buttonCheckConnection.Enabled = true;
					if(this.Enabled)
						System.Windows.Forms.MessageBox.Show(this, Properties.Resources.WizardDatabaseCreateMessageText3, Properties.Resources.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					this.imageComboBoxDbName.Enabled = true;
                    // The check stays disabled after success until an input change re-enables it
                    // through BaseEdit_Properties_EditValueChanged.
                    this.buttonCheckConnection.Enabled = false;
					
					// Database listing and the SQL Agent probe run in parallel on separate
					// workers.
					DoGetCreatableDatabasesWork();
                    
					DoGetSqlAgentState();
				}
			}
			else
			{
				this.imageComboBoxDbName.Enabled = false;
                this.buttonCheckConnection.Enabled = true;
				if(this.Enabled)
					System.Windows.Forms.MessageBox.Show(this, Properties.Resources.WizardDatabaseCreateMessageText1, Properties.Resources.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void sqlAgentWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			Lorbemex.BackupScheduler.SqlAgent sqlAgent = new Lorbemex.BackupScheduler.SqlAgent();
			// The connection settings are taken from the page controls and ServerName when the
			// worker runs.
			sqlAgent.IntegratedSecurity = this.checkDatabaseTrustedConnection.Checked;
			sqlAgent.Password = this.textDatabasePassword.Text;
			sqlAgent.ServerName = this.ServerName;
			sqlAgent.UserName = this.textDatabaseUserName.Text;
			try
			{
				// Any failure while querying the agent is reported as not running.
				e.Result = sqlAgent.IsRunning();
			}
			catch
			{
				e.Result = false;
			}
		}

		private void sqlAgentWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			// The flag changes only when the worker produced a result.
			if(e.Result != null)
				this.sqlAgentActive = (bool) e.Result;
		}

		#region [** Designer Part **]

		private BackgroundWorker dataSourceEnumerationWorker;
		private BackgroundWorker databaseEnumerationWorker;
		private DevExpress.XtraEditors.GroupControl groupDatabase;
		private SimpleButton buttonCheckConnection;
		private PictureEdit pictureCheckGrantsHelp;
		private CheckEdit checkDatabaseTrustedConnection;
		private LabelControl labelDatabaseText2;
		private LabelControl labelDatabaseText1;
		private PictureEdit pictureDatabaseHelpUserPassword;
		private LabelControl labelControl4;
		private PictureEdit pictureDatabaseHelpPcname;
		private TextEdit textDatabaseUserName;
		private LabelControl labelControl1;
		private LabelControl labelControl2;
		private ComboBoxEdit comboBoxPcName;
		private SimpleButton buttonDatabasePrevious;
		private SimpleButton buttonDatabaseNext;
		private System.ComponentModel.BackgroundWorker securityWorker;
		private LabelControl labelControl5;
		private PictureEdit pictureDatabaseHelpDbName;
        private DevExpress.XtraEditors.TextEdit textDatabasePassword;
        private ImageComboBoxEdit imageComboBoxDbName;
        private ImageList imageListDbName;
		private System.ComponentModel.BackgroundWorker sqlAgentWorker;

		/// <summary>
		/// Read by the wizard after the rights check; it is false if the probe hasn't finished or
		/// failed.
		/// </summary>
		public bool SqlAgentActive
		{
			get
			{
				return this.sqlAgentActive;
			}
		}

		/// <summary>
		/// Null when no database item is selected.
		/// </summary>
		public string DatabaseName
		{
			get
			{
				WizardDatabaseInfo info = this.imageComboBoxDbName.EditValue as WizardDatabaseInfo;
				if(info != null)
					return info.Name;
				return null;
			}
		}

		/// <summary>
		/// Resolves the server the same way as buttonCheckConnection_Click: the list item's text,
		/// or the typed string.
		/// </summary>
		public string ServerName
		{
			get
			{
				WizardServerInfo info = this.comboBoxPcName.EditValue as WizardServerInfo;
				if(info != null)
					return info.ToString();
				return this.comboBoxPcName.EditValue as string;
			}
		}

		public string ServerNameSuggest
		{
			set
			{
				// The suggestion is applied only when the combo is null or an empty string, so it
				// never overwrites a server already entered.
				if(this.comboBoxPcName.EditValue == null || this.comboBoxPcName.EditValue is string && ((string) this.comboBoxPcName.EditValue) == "")
					this.comboBoxPcName.EditValue = value;
			}
		}

		public bool IntegratedSecurity
		{
			get { return this.checkDatabaseTrustedConnection.Checked; }
		}
		
		public string UserName
		{
			get { return this.textDatabaseUserName.EditValue as string; }
		}
		
		public string Password
		{
			get { return this.textDatabasePassword.EditValue as string; }
		}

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
			DevExpress.Utils.SuperToolTip superToolTip4 = new DevExpress.Utils.SuperToolTip();
			DevExpress.Utils.ToolTipTitleItem toolTipTitleItem4 = new DevExpress.Utils.ToolTipTitleItem();
			DevExpress.Utils.ToolTipItem toolTipItem4 = new DevExpress.Utils.ToolTipItem();
            this.groupDatabase = new DevExpress.XtraEditors.GroupControl();
            this.imageComboBoxDbName = new DevExpress.XtraEditors.ImageComboBoxEdit();
            this.imageListDbName = new System.Windows.Forms.ImageList(this.components);
            this.pictureCheckGrantsHelp = new DevExpress.XtraEditors.PictureEdit();
            this.buttonCheckConnection = new DevExpress.XtraEditors.SimpleButton();
            this.pictureDatabaseHelpDbName = new DevExpress.XtraEditors.PictureEdit();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.pictureDatabaseHelpUserPassword = new DevExpress.XtraEditors.PictureEdit();
            this.textDatabasePassword = new DevExpress.XtraEditors.TextEdit();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.pictureDatabaseHelpPcname = new DevExpress.XtraEditors.PictureEdit();
            this.textDatabaseUserName = new DevExpress.XtraEditors.TextEdit();
            this.checkDatabaseTrustedConnection = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.comboBoxPcName = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelDatabaseText2 = new DevExpress.XtraEditors.LabelControl();
            this.labelDatabaseText1 = new DevExpress.XtraEditors.LabelControl();
            this.buttonDatabasePrevious = new DevExpress.XtraEditors.SimpleButton();
            this.buttonDatabaseNext = new DevExpress.XtraEditors.SimpleButton();
            this.dataSourceEnumerationWorker = new System.ComponentModel.BackgroundWorker();
            this.databaseEnumerationWorker = new System.ComponentModel.BackgroundWorker();
            this.securityWorker = new System.ComponentModel.BackgroundWorker();
            this.sqlAgentWorker = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.groupDatabase)).BeginInit();
            this.groupDatabase.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageComboBoxDbName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCheckGrantsHelp.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureDatabaseHelpDbName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureDatabaseHelpUserPassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textDatabasePassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureDatabaseHelpPcname.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textDatabaseUserName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkDatabaseTrustedConnection.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxPcName.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // groupDatabase
            // 
            this.groupDatabase.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.groupDatabase.Appearance.Options.UseBackColor = true;
            this.groupDatabase.Controls.Add(this.imageComboBoxDbName);
            this.groupDatabase.Controls.Add(this.pictureCheckGrantsHelp);
            this.groupDatabase.Controls.Add(this.buttonCheckConnection);
            this.groupDatabase.Controls.Add(this.pictureDatabaseHelpDbName);
            this.groupDatabase.Controls.Add(this.labelControl5);
            this.groupDatabase.Controls.Add(this.pictureDatabaseHelpUserPassword);
            this.groupDatabase.Controls.Add(this.textDatabasePassword);
            this.groupDatabase.Controls.Add(this.labelControl4);
            this.groupDatabase.Controls.Add(this.pictureDatabaseHelpPcname);
            this.groupDatabase.Controls.Add(this.textDatabaseUserName);
            this.groupDatabase.Controls.Add(this.checkDatabaseTrustedConnection);
            this.groupDatabase.Controls.Add(this.labelControl1);
            this.groupDatabase.Controls.Add(this.labelControl2);
            this.groupDatabase.Controls.Add(this.comboBoxPcName);
            this.groupDatabase.Location = new System.Drawing.Point(282, 169);
            this.groupDatabase.Name = "groupDatabase";
            this.groupDatabase.Size = new System.Drawing.Size(321, 251);
            this.groupDatabase.TabIndex = 5;
            this.groupDatabase.Text = "Connessione ai dati";
            // 
            // imageComboBoxDbName
            // 
            this.imageComboBoxDbName.Location = new System.Drawing.Point(14, 211);
            this.imageComboBoxDbName.Name = "imageComboBoxDbName";
            this.imageComboBoxDbName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.imageComboBoxDbName.Properties.NullText = "Scegli un database";
            this.imageComboBoxDbName.Properties.SmallImages = this.imageListDbName;
            this.imageComboBoxDbName.Size = new System.Drawing.Size(268, 20);
            this.imageComboBoxDbName.TabIndex = 19;
            this.imageComboBoxDbName.EditValueChanged += new System.EventHandler(this.comboBoxDatabaseDbName_EditValueChanged);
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
            this.pictureCheckGrantsHelp.Location = new System.Drawing.Point(290, 157);
            this.pictureCheckGrantsHelp.Name = "pictureCheckGrantsHelp";
            this.pictureCheckGrantsHelp.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureCheckGrantsHelp.Properties.Appearance.Options.UseBackColor = true;
            this.pictureCheckGrantsHelp.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureCheckGrantsHelp.Properties.ReadOnly = true;
            this.pictureCheckGrantsHelp.Properties.ShowMenu = false;
            this.pictureCheckGrantsHelp.Size = new System.Drawing.Size(16, 16);
            toolTipTitleItem1.Text = "Verifica diritti amministrativi adesso";
            toolTipItem1.LeftIndent = 6;
            toolTipItem1.Text = "Questa funzione ha lo scopo di verificare preventivamente se l\'utente specificato " +
    "ha i diritti amministrativi sufficienti per portare a termine le operazioni. Dive" +
    "rsamente non è possibile continuare.";
            superToolTip1.Items.Add(toolTipTitleItem1);
            superToolTip1.Items.Add(toolTipItem1);
            this.pictureCheckGrantsHelp.SuperTip = superToolTip1;
            this.pictureCheckGrantsHelp.TabIndex = 18;
            // 
            // buttonCheckConnection
            // 
            this.buttonCheckConnection.Appearance.Options.UseTextOptions = true;
            this.buttonCheckConnection.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.buttonCheckConnection.Image = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.userlock16;
            this.buttonCheckConnection.Location = new System.Drawing.Point(69, 154);
            this.buttonCheckConnection.Name = "buttonCheckConnection";
            this.buttonCheckConnection.Size = new System.Drawing.Size(213, 23);
            this.buttonCheckConnection.TabIndex = 4;
            this.buttonCheckConnection.Text = "Verifica diritti amministrativi adesso...";
            this.buttonCheckConnection.Click += new System.EventHandler(this.buttonCheckConnection_Click);
            // 
            // pictureDatabaseHelpDbName
            // 
            this.pictureDatabaseHelpDbName.EditValue = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.help16;
            this.pictureDatabaseHelpDbName.Location = new System.Drawing.Point(290, 213);
            this.pictureDatabaseHelpDbName.Name = "pictureDatabaseHelpDbName";
            this.pictureDatabaseHelpDbName.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureDatabaseHelpDbName.Properties.Appearance.Options.UseBackColor = true;
            this.pictureDatabaseHelpDbName.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureDatabaseHelpDbName.Properties.ReadOnly = true;
            this.pictureDatabaseHelpDbName.Properties.ShowMenu = false;
            this.pictureDatabaseHelpDbName.Size = new System.Drawing.Size(16, 16);
            toolTipTitleItem2.Text = "Nome del database";
            toolTipItem2.LeftIndent = 6;
            toolTipItem2.Text = "Nella lista vengono indicati i database compatibili con l\'applicazione già presen" +
    "ti sul server. Conferma il nome del database proposto per la creazione.";
            superToolTip2.Items.Add(toolTipTitleItem2);
            superToolTip2.Items.Add(toolTipItem2);
            this.pictureDatabaseHelpDbName.SuperTip = superToolTip2;
            this.pictureDatabaseHelpDbName.TabIndex = 16;
            // 
            // labelControl5
            // 
            this.labelControl5.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl5.Appearance.Options.UseBackColor = true;
            this.labelControl5.Location = new System.Drawing.Point(14, 195);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(92, 13);
            this.labelControl5.TabIndex = 15;
            this.labelControl5.Text = "Nome del database";
            // 
            // pictureDatabaseHelpUserPassword
            // 
            this.pictureDatabaseHelpUserPassword.EditValue = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.help16;
            this.pictureDatabaseHelpUserPassword.Location = new System.Drawing.Point(210, 73);
            this.pictureDatabaseHelpUserPassword.Name = "pictureDatabaseHelpUserPassword";
            this.pictureDatabaseHelpUserPassword.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureDatabaseHelpUserPassword.Properties.Appearance.Options.UseBackColor = true;
            this.pictureDatabaseHelpUserPassword.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureDatabaseHelpUserPassword.Properties.ReadOnly = true;
            this.pictureDatabaseHelpUserPassword.Properties.ShowMenu = false;
            this.pictureDatabaseHelpUserPassword.Size = new System.Drawing.Size(16, 16);
            toolTipTitleItem3.Text = "Connessione Trusted";
            toolTipItem3.LeftIndent = 6;
            toolTipItem3.Text = "La connessione trusted permette di accedere all\'applicazione con lo stesso utente" +
    " e password utilizzate da Windows, pertanto tali dati non verranno richiesti ad " +
    "ogni avvio dell\'applicazione.\r\n";
            superToolTip3.Items.Add(toolTipTitleItem3);
            superToolTip3.Items.Add(toolTipItem3);
            this.pictureDatabaseHelpUserPassword.SuperTip = superToolTip3;
            this.pictureDatabaseHelpUserPassword.TabIndex = 12;
            // 
            // textDatabasePassword
            // 
            this.textDatabasePassword.Location = new System.Drawing.Point(150, 111);
            this.textDatabasePassword.Name = "textDatabasePassword";
            this.textDatabasePassword.Properties.Appearance.Font = new System.Drawing.Font("Wingdings", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.textDatabasePassword.Properties.Appearance.Options.UseFont = true;
            this.textDatabasePassword.Properties.Mask.EditMask = "[^ ]+";
            this.textDatabasePassword.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.textDatabasePassword.Properties.PasswordChar = 'l';
            this.textDatabasePassword.Size = new System.Drawing.Size(132, 19);
            this.textDatabasePassword.TabIndex = 3;
            this.textDatabasePassword.InvalidValue += new DevExpress.XtraEditors.Controls.InvalidValueExceptionEventHandler(this.BaseEdit_InvalidValue);
            this.textDatabasePassword.EditValueChanged += new System.EventHandler(this.BaseEdit_Properties_EditValueChanged);
            // 
            // labelControl4
            // 
            this.labelControl4.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl4.Appearance.Options.UseBackColor = true;
            this.labelControl4.Location = new System.Drawing.Point(150, 97);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(46, 13);
            this.labelControl4.TabIndex = 10;
            this.labelControl4.Text = "Password";
            // 
            // pictureDatabaseHelpPcname
            // 
            this.pictureDatabaseHelpPcname.EditValue = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.help16;
            this.pictureDatabaseHelpPcname.Location = new System.Drawing.Point(290, 44);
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
            this.textDatabaseUserName.Location = new System.Drawing.Point(14, 111);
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
            this.checkDatabaseTrustedConnection.Location = new System.Drawing.Point(12, 71);
            this.checkDatabaseTrustedConnection.Name = "checkDatabaseTrustedConnection";
            this.checkDatabaseTrustedConnection.Properties.Caption = "Usa l\'utente windows per accedere";
            this.checkDatabaseTrustedConnection.Size = new System.Drawing.Size(192, 19);
            this.checkDatabaseTrustedConnection.TabIndex = 1;
            this.checkDatabaseTrustedConnection.EditValueChanged += new System.EventHandler(this.BaseEdit_Properties_EditValueChanged);
            this.checkDatabaseTrustedConnection.CheckedChanged += new System.EventHandler(this.checkDatabaseTrustedConnection_CheckedChanged);
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl1.Appearance.Options.UseBackColor = true;
            this.labelControl1.Location = new System.Drawing.Point(14, 23);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(101, 13);
            this.labelControl1.TabIndex = 6;
            this.labelControl1.Text = "Microsoft SQL Server";
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl2.Appearance.Options.UseBackColor = true;
            this.labelControl2.Location = new System.Drawing.Point(14, 97);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(33, 13);
            this.labelControl2.TabIndex = 7;
            this.labelControl2.Text = "Utente";
            // 
            // comboBoxPcName
            // 
            this.comboBoxPcName.EditValue = "";
            this.comboBoxPcName.Location = new System.Drawing.Point(14, 42);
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
            // labelDatabaseText2
            // 
            this.labelDatabaseText2.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelDatabaseText2.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labelDatabaseText2.Appearance.Options.UseBackColor = true;
            this.labelDatabaseText2.Appearance.Options.UseForeColor = true;
            this.labelDatabaseText2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelDatabaseText2.Location = new System.Drawing.Point(10, 226);
            this.labelDatabaseText2.Name = "labelDatabaseText2";
            this.labelDatabaseText2.Size = new System.Drawing.Size(230, 13);
            this.labelDatabaseText2.TabIndex = 9;
            this.labelDatabaseText2.Text = "Blank";
            // 
            // labelDatabaseText1
            // 
            this.labelDatabaseText1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelDatabaseText1.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labelDatabaseText1.Appearance.Options.UseBackColor = true;
            this.labelDatabaseText1.Appearance.Options.UseForeColor = true;
            this.labelDatabaseText1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelDatabaseText1.Location = new System.Drawing.Point(264, 140);
            this.labelDatabaseText1.Name = "labelDatabaseText1";
            this.labelDatabaseText1.Size = new System.Drawing.Size(335, 13);
            this.labelDatabaseText1.TabIndex = 8;
            this.labelDatabaseText1.Text = "Blank";
            // 
            // buttonDatabasePrevious
            // 
            this.buttonDatabasePrevious.CausesValidation = false;
            this.buttonDatabasePrevious.Location = new System.Drawing.Point(442, 431);
            this.buttonDatabasePrevious.Name = "buttonDatabasePrevious";
            this.buttonDatabasePrevious.Size = new System.Drawing.Size(75, 23);
            this.buttonDatabasePrevious.TabIndex = 6;
            this.buttonDatabasePrevious.Text = "&Indietro";
            this.buttonDatabasePrevious.Click += new System.EventHandler(this.buttonPrevious_Click);
            // 
            // buttonDatabaseNext
            // 
            this.buttonDatabaseNext.Location = new System.Drawing.Point(523, 431);
            this.buttonDatabaseNext.Name = "buttonDatabaseNext";
            this.buttonDatabaseNext.Size = new System.Drawing.Size(75, 23);
            this.buttonDatabaseNext.TabIndex = 7;
            this.buttonDatabaseNext.Text = "&Avanti";
            this.buttonDatabaseNext.Click += new System.EventHandler(this.buttonNext_Click);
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
            // DatabaseCreateControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::Lorbemex.LorvaRex.Provisioning.Properties.Resources.DatabaseCreatePage;
            this.Controls.Add(this.groupDatabase);
            this.Controls.Add(this.labelDatabaseText2);
            this.Controls.Add(this.labelDatabaseText1);
            this.Controls.Add(this.buttonDatabasePrevious);
            this.Controls.Add(this.buttonDatabaseNext);
            this.Name = "DatabaseCreateControl";
            this.Size = new System.Drawing.Size(640, 480);
            this.EnabledChanged += new System.EventHandler(this.DatabaseCreateControl_EnabledChanged);
            ((System.ComponentModel.ISupportInitialize)(this.groupDatabase)).EndInit();
            this.groupDatabase.ResumeLayout(false);
            this.groupDatabase.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageComboBoxDbName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCheckGrantsHelp.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureDatabaseHelpDbName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureDatabaseHelpUserPassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textDatabasePassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureDatabaseHelpPcname.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textDatabaseUserName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkDatabaseTrustedConnection.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxPcName.Properties)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion
        /// <summary>
        /// Trimming rewrites Text, which can raise EditValueChanged and so reset the rights check.
        /// </summary>
        private void textDatabaseUserName_Validated(object sender, EventArgs e)
        {
            (sender as TextEdit).Text = (sender as TextEdit).Text.Trim();
        }
    }
}
