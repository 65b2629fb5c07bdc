/*
 * Implements a wizard page that connects to a SQL Server, checks that the login is sysadmin on a
 * version 10 or later server, lists the databases found there and marks which ones can be
 * upgraded. Server and database lists are filled by background workers, started when a dropdown
 * first tries to open; the popup is cancelled, then reopened when the worker finishes. A
 * successful grant check starts the database and SQL Agent workers. Picking a database reads its
 * license table and fills the admin-user and licensee lookups. Next is enabled only when the
 * database is upgradable and both lookups have a value. Any edit to server or credentials clears
 * the database list and requires a new check.
 */
#region Using directives

using System;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Data;
using System.Windows.Forms;

using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.DXErrorProvider;

using Lorbemex.Provisioning;

#endregion

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
public partial class DatabaseUpdateControl : XtraUserControl
	{
  #region Fields

  #region Static fields

  /// <summary>
  /// Release id of the target schema. It is static, so all instances share it, and each constructor
  /// overwrites it.
  /// </summary>
  static int idCurrentRelease; 

  #endregion

  #region Non-static fields

  /// <summary>
  /// Minimum source release as an integer with the dots removed, compared against database releases
  /// built the same way.
  /// </summary>
  int minimalRelease;
  bool sqlAgentActive;

  /// <summary>
  /// Set by the worker completion so the popup it reopens is allowed through once; the popup
  /// handler then clears it, so the next opening enumerates again.
  /// </summary>
  bool dataSourceEnumerationWorkCompleted = false;
  bool databaseEnumerationWorkCompleted = false;

  /// <summary>
  /// Result of the last license check. It keeps its previous value when the license table cannot be
  /// read.
  /// </summary>
  bool activationLicenseValid;

  /// <summary>
  /// Cursor to restore after workers finish. It is saved only when no other worker already replaced
  /// it, and restored only by the last worker to finish.
  /// </summary>
  Cursor oldCursor;

  #endregion

  #endregion

  #region Constructors and destructors

  public DatabaseUpdateControl()
		{
    InitializeComponent();

    // For example, ReleaseMinimal "4.2.1" gives minimalRelease 421.
    DatabaseConfigurationData dataRelease = new DatabaseConfigurationData();
    DatabaseUpdateControl.idCurrentRelease = Convert.ToInt32(dataRelease.IDRelease);
    minimalRelease = Convert.ToInt32(dataRelease.ReleaseMinimal.Replace(".", ""));

    labelDatabaseText1.Text = Properties.Resources.WizardDatabaseUpdateText1;
    labelDatabaseText2.Text = Properties.Resources.WizardDatabaseUpdateText2;

    textDatabaseUserName.Enabled = false;
    textDatabasePassword.Enabled = false;
    textDatabaseUserName.EditValue = null;
    textDatabasePassword.EditValue = null;
    // Starts in trusted mode, so the user and password fields are disabled and empty.
    checkDatabaseTrustedConnection.Checked = true;

    imageComboBoxDbName.Enabled = false;
    buttonDatabaseNext.Enabled = false;

    // Order matters: index 0 marks an upgradable database and index 1 one that cannot be upgraded,
    // as set in the database enumeration completion.
    imageListDbName.Images.Add(Properties.Resources.dbNew);
    imageListDbName.Images.Add(Properties.Resources.dbNoaccess);
    }
  #endregion

	#region Public and override interface

  #region Properties

  public bool SqlAgentActive
    {
    get { return sqlAgentActive; }
    }

  /// <summary>
  /// Null until a licensee row is chosen; otherwise the key of the selected lookup row.
  /// </summary>
  public Int32? ActivationLicensedTo
    {
    get 
      {
      if (lookUpEditActivationLicensedTo.EditValue != null)
        return Convert.ToInt32(lookUpEditActivationLicensedTo.EditValue);
      else
        return null;
      }
    }

  /// <summary>
  /// Null until an admin user row is chosen; otherwise the key of the selected lookup row.
  /// </summary>
  public Int32? IDUtenteAmministratore
    {
    get 
      {
      if (lookUpEditUtenteAdmin.EditValue != null)
        return Convert.ToInt32(lookUpEditUtenteAdmin.EditValue);
      else
        return null;
      }
    }

  public string DatabaseName
    {
    get 
      {
      WizardDatabaseInfo infoDB = imageComboBoxDbName.EditValue as WizardDatabaseInfo;
      if (infoDB != null)
        return infoDB.Name;
      return null;
      }
    }

  public string DatabaseRelease
    {
    get 
      {
      WizardDatabaseInfo infoDB = imageComboBoxDbName.EditValue as WizardDatabaseInfo;
      if (infoDB != null)
        return infoDB.Release;
      return null;
      }
    }

  /// <summary>
  /// Returns 0 when no database is selected.
  /// </summary>
  public int DatabaseIdRelease
    {
    get
      {
      WizardDatabaseInfo infoDB = imageComboBoxDbName.EditValue as WizardDatabaseInfo;
      if (infoDB != null)
        return infoDB.IdRelease;
      return 0;
      }
    }

  /// <summary>
  /// A listed server is formatted by WizardServerInfo.ToString; a name typed by the user comes back
  /// as a string; any other value gives null.
  /// </summary>
  public string ServerName
    {
    get 
      {
      WizardServerInfo svrDB = comboBoxPcName.EditValue as WizardServerInfo;
      if (svrDB != null)
        return svrDB.ToString();
      return comboBoxPcName.EditValue as string; 
      }
    set { comboBoxPcName.EditValue = value; } // WARN: NO CHECK ON SELECTED ITEM !!
    }

  public bool IntegratedSecurity
    {
    get { return checkDatabaseTrustedConnection.Checked; }
    }

  public string UserName
    {
    get { return textDatabaseUserName.EditValue as string; }
    }

  public string Password
    {
    get { return Convert.ToString(textDatabasePassword.EditValue); }
    }

  /// <summary>
  /// Applies the suggestion only when the field is null or an empty string, so it never replaces a
  /// server the user already entered.
  /// </summary>
  public string ServerNameSuggest
    {
    set
      {
      if (comboBoxPcName.EditValue == null
        || (comboBoxPcName.EditValue is string && comboBoxPcName.EditValue.ToString() == "")) // WARN: NO CHECK ON SELECTED ITEM !!
        comboBoxPcName.EditValue = value;
      }
    }

  /// <summary>
  /// The setter fills only an empty field and leaves text the user typed alone. LastUserPwd below
  /// works the same way.
  /// </summary>
  public string LastUser 
    {
    get { return textDatabaseUserName.Text; }
    set 
      { 
      if (textDatabaseUserName.Text == string.Empty)
        textDatabaseUserName.Text = value; 
      }
    }

  public string LastUserPwd
    {
    get { return textDatabasePassword.Text; }
    set 
      {
      if (textDatabasePassword.Text == string.Empty)
        textDatabasePassword.Text = value; 
      }
    }

  public bool TrustedConnection
    {
    get { return checkDatabaseTrustedConnection.Checked; }
    set { checkDatabaseTrustedConnection.Checked = value; }
    }

  public bool ActivationLicenseValid
    {
    get { return activationLicenseValid; }
    }

  #endregion

  #region Events

  //
  // events fired by the user interface
  //

  public event EventHandler				PreviousClick;
	public event EventHandler				NextClick;
    
  //
  // event triggers 
  //
  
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
    #endregion

  #endregion

	#region Non-public and override interface

  #region Methods

  //
  // event handlers
  //

  private void buttonPrevious_Click(object sender, System.EventArgs e)
    {
    OnPreviousClick(EventArgs.Empty);
    }

  private void buttonNext_Click(object sender, System.EventArgs e)
    {
    OnNextClick(EventArgs.Empty);
    }

  /// <summary>
  /// Shared by the server, user, password and trusted-connection edits. Any change makes the
  /// earlier grant check and database list stale, so the list is cleared, Next is locked and a new
  /// check is allowed.
  /// </summary>
  private void BaseEdit_Properties_EditValueChanged(object sender, System.EventArgs e)
    {
    imageComboBoxDbName.Properties.Items.Clear();
    imageComboBoxDbName.Enabled = false;
    buttonDatabaseNext.Enabled = false;
    buttonCheckConnection.Enabled = true;
    }

  /// <summary>
  /// Only while the page is enabled: an empty value cancels validation and keeps focus in the
  /// field, which raises InvalidValue below.
  /// </summary>
  private void BaseEdit_Properties_Validating(object sender, CancelEventArgs e)
    {
    if (this.Enabled == true)
      {
      BaseEdit baseEdit = sender as BaseEdit;
      string stringEdit = DatabaseServerWorkerArgs.GetStringFromEditValue(baseEdit.EditValue);
      if (stringEdit == null || stringEdit == string.Empty)
        e.Cancel = true;
      }
    }

  private void BaseEdit_InvalidValue(object sender, DevExpress.XtraEditors.Controls.InvalidValueExceptionEventArgs e)
    {
    e.ErrorText = "Campo obbligatorio";
    }
  /// <summary>
  /// Switching to trusted mode clears the credentials and turns off validation of the user field,
  /// so an empty user name does not block focus changes.
  /// </summary>
  private void checkDatabaseTrustedConnection_CheckedChanged(object sender, System.EventArgs e)
    {
    if (checkDatabaseTrustedConnection.Checked == true)
      {
      textDatabaseUserName.Enabled = false;
      textDatabasePassword.Enabled = false;
      textDatabaseUserName.EditValue = null;
      textDatabasePassword.EditValue = null;
      this.textDatabaseUserName.CausesValidation = false;
      }
    else
      {
      textDatabaseUserName.Enabled = true;
      textDatabasePassword.Enabled = true;
      this.textDatabaseUserName.CausesValidation = true;
      }
    }

  /// <summary>
  /// The first request cancels the popup and starts enumeration; the completion handler sets the
  /// flag and calls ShowPopup, which comes back here and is let through. A request made while the
  /// worker is busy is just cancelled.
  /// </summary>
  private void comboBoxDatabasePcname_Properties_QueryPopUp(object sender, CancelEventArgs e)
    {
    if (dataSourceEnumerationWorkCompleted == true)
      dataSourceEnumerationWorkCompleted = false;
    else
      {
      e.Cancel = true;
      if (dataSourceEnumerationWorker.IsBusy == true)
        return;
      // If the database worker is running it already saved the original cursor, so saving again
      // would store the wait cursor.
      if (databaseEnumerationWorker.IsBusy == false)
        {
        oldCursor = this.Cursor;
        this.Cursor = Cursors.WaitCursor;
        }
      dataSourceEnumerationWorker.RunWorkerAsync();
      }
    }

  private void dataSourceEnumerationWork_DoWork(object sender, DoWorkEventArgs e)
    {
    SqlDataSourceEnumerator instance = SqlDataSourceEnumerator.Instance;
    e.Result = instance.GetDataSources();
    }

  /// <summary>
  /// Servers below major version 10 are filtered out; for example "10.50.1600.1" gives 10 and is
  /// kept, "9.00.5000" gives 9 and is dropped. A major part that does not parse is kept.
  /// </summary>
  static bool IsSupportedServerVersion(string version)
    {
    int major;
    if (int.TryParse(version.Split('.')[0], out major))
      return major >= 10;
    return true;
    }

  private void dataSourceEnumerationWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
    System.Data.DataTable dataTableSources = e.Result as System.Data.DataTable;
    // Rows are sorted by server name, then instance name. Rows with no version are always listed.
    System.Data.DataRow[] r = dataTableSources.Select(null, "ServerName, InstanceName");
	  comboBoxPcName.Properties.Items.Clear();
    foreach (DataRow registry in r)
      {
      if (registry["Version"] == System.DBNull.Value || IsSupportedServerVersion(registry["Version"].ToString()))
        comboBoxPcName.Properties.Items.Add(new WizardServerInfo(registry["ServerName"] as string, registry["InstanceName"] as string, registry["IsClustered"] as string, registry["Version"] as string));
      }
    dataSourceEnumerationWorkCompleted = true;
    // The cursor is restored and the popup reopened only if the database worker is idle, otherwise
    // that worker does it when it ends.
    if (databaseEnumerationWorker.IsBusy == false)
      {
      this.Cursor = oldCursor;
      if (this.Enabled == true)
        comboBoxPcName.ShowPopup();
      }
    }

  /// <summary>
  /// Does nothing while a check or server enumeration is running, or when no server name is given.
  /// </summary>
  private void buttonCheckConnection_Click(object sender, EventArgs e)
    {
    if (securityWorker.IsBusy == true || dataSourceEnumerationWorker.IsBusy == true)
      return;
    string nomeserver;
    if (comboBoxPcName.EditValue is WizardServerInfo)
      nomeserver = (comboBoxPcName.EditValue as WizardServerInfo).ToString();
    else
      nomeserver = comboBoxPcName.EditValue as string;
    
    if (nomeserver == null || nomeserver == string.Empty)
      return;

    // Inputs are locked while the check runs so the arguments passed to the worker stay consistent
    // with the screen.
    buttonDatabasePrevious.Enabled = false;
    comboBoxPcName.Enabled = false;
    checkDatabaseTrustedConnection.Enabled = false;
    textDatabaseUserName.Enabled = false;
    textDatabasePassword.Enabled = false;

    oldCursor = this.Cursor;
    this.Cursor = Cursors.WaitCursor;
    securityWorker.RunWorkerAsync(new DatabaseServerWorkerArgs(nomeserver,
      textDatabaseUserName.EditValue, textDatabasePassword.EditValue, checkDatabaseTrustedConnection.Checked));
    }

  /// <summary>
  /// Any exception from creating the security object or reading server properties is stored in the
  /// result instead of being thrown, so the completion handler always receives a
  /// SecurityWorkerResult.
  /// </summary>
  private void securityWorker_DoWork(object sender, DoWorkEventArgs e)
    {
    DatabaseServerWorkerArgs dsArgs = e.Argument as DatabaseServerWorkerArgs;

    try
      {
      SqlServerSecurity sqlSecurity = SqlServerSecurity.CreateInstance(
        dsArgs.ServerName,
        dsArgs.IntegratedSecurity,
        dsArgs.UserName,
        dsArgs.Password,
        ProvisioningRegistrySettings.Instance.DBUpdateConnectionTimeout,
        ProvisioningRegistrySettings.Instance.CommandTimeout);

        MsSqlServerVersioning dbVersioning = new MsSqlServerVersioning();
        dbVersioning.GetServerProperties(dsArgs.ServerName,
          dsArgs.IntegratedSecurity,
          dsArgs.UserName,
          dsArgs.Password);

      e.Result = new SecurityWorkerResult(sqlSecurity, dbVersioning);
      }
    catch (Exception exc)
      {
      e.Result = new SecurityWorkerResult(exc);
      }
    }

  /// <summary>
  /// Restores the cursor and inputs, then has three outcomes: an exception, a sysadmin on version
  /// 10 or later, or anything else. Message boxes are shown only while the page is enabled.
  /// </summary>
  private void securityWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
    this.Cursor = oldCursor;
    buttonDatabasePrevious.Enabled = true;
    comboBoxPcName.Enabled = true;
    checkDatabaseTrustedConnection.Enabled = true;
    if (checkDatabaseTrustedConnection.Checked == true)
      {
      textDatabaseUserName.Enabled = false;
      textDatabasePassword.Enabled = false;
      }
    else
      {
      textDatabaseUserName.Enabled = true;
      textDatabasePassword.Enabled = true;
      }

    SecurityWorkerResult secResult = e.Result as SecurityWorkerResult;
    if (secResult.CurrentException != null)
      {
      imageComboBoxDbName.Enabled = false;
      buttonCheckConnection.Enabled = true;
      if (this.Enabled == true)
        MessageBox.Show(this, Properties.Resources.WizardDatabaseCreateMessageText2, Properties.Resources.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    else if (secResult.SqlServerSecurity != null && secResult.SqlServerSecurity.IsSysAdmin)
      {
      //*13* VERSIONING INFO
      if (secResult.SqlServerVersioning.ProductVersionNumber.Major < 10)
        {
        imageComboBoxDbName.Enabled = false;
        buttonCheckConnection.Enabled = true;
        if (this.Enabled == true)
          MessageBox.Show(this, Properties.Resources.WizardDatabaseCreateMessageText3, Properties.Resources.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      else
        {
        // Only this branch leaves the database combo usable; it also starts the database listing
        // and the SQL Agent status check.
        imageComboBoxDbName.Enabled = true;
        buttonCheckConnection.Enabled = false;
        DoGetUpgradableDatabasesWork();
        DoGetSqlAgentState();
        }
      //*13* VERSIONING INFO
      }
    else
      {
      imageComboBoxDbName.Enabled = false;
      buttonCheckConnection.Enabled = true;
      if (this.Enabled == true)
        MessageBox.Show(this, Properties.Resources.WizardDatabaseCreateMessageText1, Properties.Resources.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

  /// <summary>
  /// Same handshake as the server dropdown: the first request cancels and starts the database
  /// worker, and the reopened popup passes once the flag is set.
  /// </summary>
  private void comboBoxDatabaseDbName_QueryPopUp(object sender, CancelEventArgs e)
    {
    if (databaseEnumerationWorkCompleted == true)
      databaseEnumerationWorkCompleted = false;
    else
      {
      DoGetUpgradableDatabasesWork();
      e.Cancel = true;
      }
    }

  private void databaseEnumerationWork_DoWork(object sender, DoWorkEventArgs e)
    {
    DatabaseServerWorkerArgs dsArgs = e.Argument as DatabaseServerWorkerArgs;
    SqlDatabaseEnumerator dbHandle = new SqlDatabaseEnumerator(dsArgs.ServerName, dsArgs.IntegratedSecurity, dsArgs.UserName, dsArgs.Password);

    e.Result = dbHandle.GetUpgradableDatabases();
    }

  private void databaseEnumerationWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
    System.Data.DataTable dataTableDbName = e.Result as System.Data.DataTable;
    // Sorted by release id, then by name.
    System.Data.DataRow[] r = dataTableDbName.Select(null, "DATABASE_RELEASEID, DATABASE_NAME");
    imageComboBoxDbName.Properties.Items.Clear();
    ImageComboBoxItem item;
    foreach (DataRow registry in r)
      {
      WizardDatabaseInfo infoDB = new WizardDatabaseInfo((string)registry["DATABASE_NAME"], registry["DATABASE_RELEASE"] as string, (int)registry["DATABASE_RELEASEID"]);
      item = new ImageComboBoxItem();
      item.Description = infoDB.ToString();
      item.Value = infoDB;
		  // Queste due righe verificano se il database è aggiornabile
      int release = 0;
      if (infoDB.Release != null)
        release = Convert.ToInt32(infoDB.Release.Replace(".", ""));
      // Upgradable when the database is older than the target release and not older than the
      // minimum. For example with minimalRelease 421, release 430 and a lower IdRelease gets image
      // 0; release 410 gets image 1.
      if (infoDB.IdRelease < idCurrentRelease && release >= minimalRelease)
        item.ImageIndex = 0;
      else
        item.ImageIndex = 1;
      imageComboBoxDbName.Properties.Items.Add(item);
      }

    databaseEnumerationWorkCompleted = true;
    // The server worker, if still running, restores the cursor instead.
    if (dataSourceEnumerationWorker.IsBusy == false)
      {
      this.Cursor = oldCursor;
      if (this.Enabled == true)
        imageComboBoxDbName.ShowPopup();
      }
    }

  /// <summary>
  /// Skips the call while a database enumeration is running. The wait cursor is set only if the
  /// server worker has not already set it.
  /// </summary>
  void DoGetUpgradableDatabasesWork()
    {
    if (databaseEnumerationWorker.IsBusy == true)
      return;
    if (dataSourceEnumerationWorker.IsBusy == false)
      {
      oldCursor = this.Cursor;
      this.Cursor = Cursors.WaitCursor;
      }
    databaseEnumerationWorker.RunWorkerAsync(new DatabaseServerWorkerArgs(comboBoxPcName.EditValue, textDatabaseUserName.EditValue, textDatabasePassword.EditValue, checkDatabaseTrustedConnection.Checked));
    }

  /// <summary>
  /// Any exception from the status call is reported as not running.
  /// </summary>
  void sqlAgentWorker_DoWork(object sender, DoWorkEventArgs e)
    {
    Lorbemex.BackupScheduler.SqlAgent sqlProxy = new Lorbemex.BackupScheduler.SqlAgent();

    sqlProxy.IntegratedSecurity = checkDatabaseTrustedConnection.Checked;
    sqlProxy.Password = textDatabasePassword.Text;
    sqlProxy.ServerName = this.ServerName;
    sqlProxy.UserName = textDatabaseUserName.Text;
    try
      {
      e.Result = sqlProxy.IsRunning();
      }
    catch
      {
      e.Result = false;
      }
    }

  /// <summary>
  /// A null result leaves the last known state unchanged.
  /// </summary>
  void sqlAgentWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
    if (e.Result != null)
      sqlAgentActive = (bool)e.Result;
    }
    void DoGetSqlAgentState()
      {
      if (sqlAgentWorker.IsBusy == true)
        return;
      sqlAgentWorker.RunWorkerAsync();
      }

    #region Eventi

    /// <summary>
    /// The help icons share the parent dialog's tooltip controller once the page becomes enabled.
    /// </summary>
    private void DatabaseUpdateControl_EnabledChanged(object sender, EventArgs e)
    {
      WizardDialog parent = ParentForm as WizardDialog;
      if (this.Enabled == true)
      {
        pictureCheckGrantsHelp.ToolTipController = parent.ToolTipController;
        pictureDatabaseHelpDbName.ToolTipController = parent.ToolTipController;
        pictureDatabaseHelpPcname.ToolTipController = parent.ToolTipController;
        pictureTrustedHelp.ToolTipController = parent.ToolTipController;
      }
    }

    /// <summary>
    /// Leading and trailing spaces are removed after the field passes validation.
    /// </summary>
    private void textDatabaseUserName_Validated(object sender, EventArgs e)
    {
      (sender as TextEdit).Text = ((sender as TextEdit).Text).Trim();
    }


    #endregion


    #region License Methods
    /// <summary>
    /// Connects to the selected database with the page's server and credentials. Each licensee's
    /// display text becomes name, first name and currency, for example "A B (EUR)" for Anagrafica
    /// A, Nome B, Valuta EUR. The licensee stored in TitolareLicenza is then preselected.
    /// </summary>
    private void PopolateCompanyNameLookup()
    {
      SqlConnectionStringBuilder aConnectionStringBuilder = new SqlConnectionStringBuilder();
      aConnectionStringBuilder.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;
      aConnectionStringBuilder.DataSource = this.ServerName;
      aConnectionStringBuilder.InitialCatalog = this.DatabaseName;
      aConnectionStringBuilder.IntegratedSecurity = this.IntegratedSecurity;
      if (this.IntegratedSecurity == false)
      {
        aConnectionStringBuilder.Password = this.Password;
        aConnectionStringBuilder.UserID = this.UserName;
      }
      SqlConnection aConnection = new SqlConnection(aConnectionStringBuilder.ConnectionString);
      if (aConnectionStringBuilder != null)
      {
        aConnectionStringBuilder.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;
        SqlDataAdapter sda = new SqlDataAdapter("SELECT Azienda.IDAzienda, Anagrafica.Anagrafica, Anagrafica.Nome, Valuta.Valuta FROM Anagrafica INNER JOIN Azienda ON Anagrafica.IDAnagrafica = Azienda.IDAnagrafica LEFT JOIN Valuta on Anagrafica.IDValuta = Valuta.IDValuta", aConnection);
        DataTable ds = new DataTable();
        // Fill opens the closed connection itself and closes it when done, which is why the
        // explicit Open comes afterwards.
        sda.Fill(ds);
        foreach (DataRow row in ds.Rows)
          if (row["Anagrafica"] != DBNull.Value && row["Anagrafica"].ToString() != string.Empty)
            row["Anagrafica"] = string.Format("{0} {1} ({2})", row["Anagrafica"], row["Nome"], row["Valuta"]);
        lookUpEditActivationLicensedTo.Properties.DataSource = ds;
        using (SqlCommand aCommand = new SqlCommand())
        {
          aConnection.Open();
          aCommand.Connection = aConnection;
          aCommand.CommandType = CommandType.Text;
          aCommand.CommandText = "SELECT TOP 1 IDAziendaTitolareLicenza FROM TitolareLicenza";
          var result = (Int32)aCommand.ExecuteScalar();
          lookUpEditActivationLicensedTo.EditValue = result;
          aConnection.Close();
        }

      }


    }

    /// <summary>
    /// Fills the admin lookup and preselects a default. Databases whose highest IDRelease is below
    /// 61 are queried without the Amministratore and AccountBloccato filters. Display names are
    /// Dominio\Utente, or just Utente when the domain is empty.
    /// </summary>
    private void PopolateUtenteAdminLookup()
    {
      SqlConnectionStringBuilder aConnectionStringBuilder = new SqlConnectionStringBuilder();
      aConnectionStringBuilder.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;
      aConnectionStringBuilder.DataSource = this.ServerName;
      aConnectionStringBuilder.InitialCatalog = this.DatabaseName;
      aConnectionStringBuilder.IntegratedSecurity = this.IntegratedSecurity;
      if (this.IntegratedSecurity == false)
      {
        aConnectionStringBuilder.Password = this.Password;
        aConnectionStringBuilder.UserID = this.UserName;
      }
      SqlConnection aConnection = new SqlConnection(aConnectionStringBuilder.ConnectionString);
      if (aConnectionStringBuilder != null)
      {
        aConnectionStringBuilder.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;
        aConnection.Open();
        int dbRelease = 0;
        using (SqlCommand cmd = new SqlCommand())
        {
          cmd.Connection = aConnection;
          cmd.CommandType = CommandType.Text;
          cmd.CommandText = "SELECT MAX(IDRelease) AS ID FROM Release";
          dbRelease = (Int32)cmd.ExecuteScalar();
        }
        string current = string.Empty;
        using (SqlCommand cmd = new SqlCommand())
        {
          cmd.Connection = aConnection;
          cmd.CommandType = CommandType.Text;
          if (dbRelease < 61)
            cmd.CommandText = "SELECT TOP 1 CASE WHEN ISNULL(Dominio, '') = '' THEN Utente ELSE Dominio + '\\' + Utente END AS Utente FROM Utente ORDER BY IDUtente";
          else
            cmd.CommandText = "SELECT TOP 1 CASE WHEN ISNULL(Dominio, '') = '' THEN Utente ELSE Dominio + '\\' + Utente END AS Utente FROM Utente WHERE Amministratore <> 0 ORDER BY IDUtente";
          // The first user by IDUtente becomes the default; a null or non-string result leaves it
          // as an empty string.
          var result = cmd.ExecuteScalar();
          if (result != null)
          {
            current = result as string;
            if (current == null)
              current = string.Empty;
          }
        }
        SqlDataAdapter sda;
        if (dbRelease < 61)
          sda = new SqlDataAdapter("SELECT IDUtente, CASE WHEN ISNULL(Dominio, '') = '' THEN Utente ELSE Dominio + '\\' + Utente END AS Utente FROM Utente ORDER BY Utente", aConnection);
        else
          sda = new SqlDataAdapter("SELECT IDUtente, CASE WHEN ISNULL(Dominio, '') = '' THEN Utente ELSE Dominio + '\\' + Utente END AS Utente FROM Utente WHERE AccountBloccato = 0 ORDER BY Utente", aConnection);

        DataTable ds = new DataTable();
        string operatorTo = string.Empty;
        sda.Fill(ds);
        lookUpEditUtenteAdmin.Properties.DataSource = ds;
        // The default is matched by display text, because the first query returns the name, not
        // the key.
        lookUpEditUtenteAdmin.EditValue = lookUpEditUtenteAdmin.Properties.GetKeyValueByDisplayText(current);
      }
    }

    /// <summary>
    /// Next requires both an admin user and a licensee. Callers decide first whether the database
    /// is upgradable at all.
    /// </summary>
    private void EnableButtonNext()
    {
      if (lookUpEditUtenteAdmin.EditValue != null && lookUpEditActivationLicensedTo.EditValue != null)
        buttonDatabaseNext.Enabled = true;
      else
        buttonDatabaseNext.Enabled = false;
    }
    #endregion

    private void lookUpEditActivationLicensedTo_EditValueChanged(object sender, EventArgs e)
    {
      EnableButtonNext();
    }

    private void lookUpEditUtenteAdmin_EditValueChanged(object sender, EventArgs e)
    {
      EnableButtonNext();
    }

    #region Event Handlers

    /// <summary>
    /// Runs the license check, fills both lookups, then enables Next only if the database passes
    /// the same upgradable test used to pick list icons.
    /// </summary>
    private void imageComboBoxDbName_SelectedValueChanged(object sender, EventArgs e)
    {
      SqlConnectionStringBuilder aConnectionStringBuilder = new SqlConnectionStringBuilder();
      aConnectionStringBuilder.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;
      aConnectionStringBuilder.DataSource = this.ServerName;
      aConnectionStringBuilder.InitialCatalog = this.DatabaseName;
      aConnectionStringBuilder.IntegratedSecurity = this.IntegratedSecurity;
      if (this.IntegratedSecurity == false)
      {
        aConnectionStringBuilder.Password = this.Password;
        aConnectionStringBuilder.UserID = this.UserName;
      }
      SqlConnection aConnection = new SqlConnection(aConnectionStringBuilder.ConnectionString);
      DataTable componenteSWAbilitata = new DataTable();
      try
      {
        SqlDataAdapter sqlDA = new SqlDataAdapter(string.Format("SELECT * FROM {0}", "ComponenteSwAbilitata"), aConnection);
        sqlDA.Fill(componenteSWAbilitata);
        // The license table result is used only if the read succeeds; on failure the connection is
        // closed and activationLicenseValid keeps its previous value.
        aConnection.Close();
        this.activationLicenseValid = LicenseUtility.ValidateLicense(componenteSWAbilitata);
      }
      catch
      {
        if (aConnection.State == ConnectionState.Open)
          aConnection.Close();
      }
      // Exceptions from either lookup are caught and not rethrown, so a failed lookup leaves its
      // field empty and Next stays disabled.
      try
      {
        this.PopolateUtenteAdminLookup();
        this.PopolateCompanyNameLookup();
      }
      catch (Exception x)
      {
        var msg = x.ToString();
      }

      WizardDatabaseInfo infoDB = (WizardDatabaseInfo)imageComboBoxDbName.EditValue;
      int release = 0;
      if (infoDB.Release != null)
        release = Convert.ToInt32(infoDB.Release.Replace(".", ""));
      if (infoDB.IdRelease < idCurrentRelease && release >= minimalRelease)
        EnableButtonNext();
      else
        buttonDatabaseNext.Enabled = false;
    }

    private void imageComboBoxDbName_QueryCloseUp(object sender, CancelEventArgs e)
    {
    }
    #endregion
    #endregion

  #endregion
  }
}
