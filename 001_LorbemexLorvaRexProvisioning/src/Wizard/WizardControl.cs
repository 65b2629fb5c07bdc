/*
 * Drives a page-by-page setup wizard that creates, updates or connects to a SQL Server database
 * and then hands the collected settings to a provisioning manager. All page controls are stacked,
 * docked to fill, inside one user control; wizard page objects are kept in a dictionary keyed by
 * name, and SetCurrentPage brings one control to the front, enabling it and disabling the previous
 * one. The database start page's selected index (0, 1 or 2) chooses whether values come from the
 * create, update or connect page. Once the pages are done, SetProvisioningManagerData must run
 * after ProvisioningManager is assigned: it marks which areas and actions run and fills each
 * action's data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Lorbemex.BackupScheduler;
using Lorbemex.LorvaRex.Provisioning.Properties;
using Lorbemex.Provisioning;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Microsoft.Win32;
using System.Data.SqlClient;
using Lorbemex.LorvaRex.Provisioning;
using System.Data.OleDb;
using ADODB;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    /// <summary>
    /// Hosts every wizard page control and implements IWizard, so page objects can read user input
    /// from other pages and drive navigation through this control.
    /// </summary>
    public class WizardControl : XtraUserControl, IWizard
    {
        /// <summary>
        /// The page whose control is currently enabled and in front; Next and Previous clicks are
        /// forwarded to it.
        /// </summary>
        private WizardPage currentPage;
        private OBRAZOProvisioningManager provisioningManager;
        private Dictionary<string, WizardPage> pages;
        /// <summary>
        /// Exit code left for the host; databaseCompatibleControl_NextClick sets it to 2100 before
        /// closing the form.
        /// </summary>
        private int provisioningExecutionResult;

        /// <summary>
        /// The page that was current just before the last SetCurrentPage call, so a page can tell
        /// where the user came from.
        /// </summary>
        private WizardPage fromPage;

        private bool forceProvisioning = false;
        private SchedulingBackupControl schedulingBackupControl;
        private DatabaseCompatibleControl databaseCompatibleControl;
        private DatabaseCreateControl databaseCreateControl;
        private DatabaseBackupControl databaseBackupControl;
        private DatabaseUpdateControl databaseUpdateControl;
        private SecurityUsersControl securityUsersControl;
        private CompanyData2Control companyData2Control;
        private DatabaseConnectControl databaseConnectControl;
        private ServerSearchControl serverSearchControl;
        private ProvisioningRunningControl provisioningRunningControl;
        private WelcomeControl welcomeControl;
        private DatabaseStartControl databaseStartControl;
        private CompanyData1Control companyData1Control;
        private ActivationControl activationControl;
        /// <summary>
        /// Entry mode of the wizard; assigning it through StartFrom restarts navigation from the
        /// NoCurrentPage entry.
        /// </summary>
        private StartProvisioningFrom startFrom = StartProvisioningFrom.FirstWelcome;
        private bool activeSchedulingBackup = false;
        /// <summary>
        /// Designer container, disposed in Dispose only when it was created.
        /// </summary>
        private IContainer components = null;

        #region CTOR
        /// <summary>
        /// Builds all page controls, disables them so none takes input until chosen, registers one
        /// page object per control, then asks the NoCurrentPage entry to advance so the first real
        /// page is picked.
        /// </summary>
        public WizardControl()
        {
            InitializeComponent();
            // Disabling every child here means SetCurrentPage only has to enable the one page it
            // shows.
            foreach (Control control in Controls)
            {
                control.Enabled = false;
                control.Dock = DockStyle.Fill;
            }
            // Pages are keyed by their Name; Dictionary.Add throws ArgumentException if two pages
            // report the same name.
            pages = new Dictionary<string, WizardPage>();
            AddPage(new NoCurrentPage(this));
            AddPage(new WelcomePage(this, welcomeControl));
            AddPage(new DatabaseStartPage(this, databaseStartControl));
            AddPage(new DatabaseCreatePage(this, databaseCreateControl));
            AddPage(new DatabaseUpdatePage(this, databaseUpdateControl));
            AddPage(new DatabaseBackupPage(this, databaseBackupControl));
            AddPage(new DatabaseConnectPage(this, databaseConnectControl));
            AddPage(new SecurityUsersPage(this, securityUsersControl));
            AddPage(new CompanyData1Page(this, companyData1Control));
            AddPage(new CompanyData2Page(this, companyData2Control));
            AddPage(new ActivationPage(this, activationControl));
            AddPage(new ProvisioningRunningPage(this, provisioningRunningControl));
            AddPage(new ServerSearchPage(this, serverSearchControl));
            AddPage(new DatabaseCompatiblePage(this, databaseCompatibleControl));
            AddPage(new SchedulingBackupPage(this, schedulingBackupControl));
            // NoCurrentPage has no control of its own, which is why SetCurrentPage checks the
            // outgoing page's Control for null.
            currentPage = pages["NoCurrentPage"];
            currentPage.NextPage();
        }
        #endregion


        #region IWizard Members
        public OBRAZOProvisioningManager ProvisioningManager
        {
            get { return provisioningManager; }
            set { provisioningManager = value; }
        }
        public Dictionary<string, WizardPage> Pages
        {
            get { return pages; }
        }
        public int ProvisioningExecutionResult
        {
            get { return provisioningExecutionResult; }
            set { provisioningExecutionResult = value; }
        }
        public bool IsBusy
        {
            // The key must equal the Name reported by ProvisioningRunningPage, or the lookup
            // throws KeyNotFoundException.
            get { return ((ProvisioningRunningPage)Pages["provisioningRunningControl"]).IsBusy; }
        }
        public string ActivationLicensedTo
        {
            get { return companyData1Control.ActivationLicensedTo; }
        }
        public int? ActivationLicensedToFromUpdate
        {
            get { return databaseUpdateControl.ActivationLicensedTo; }
        }
        public int DatabaseOperationIndex
        {
            get { return databaseStartControl.SelectedIndex; }
            set { databaseStartControl.SelectedIndex = value; }
        }
        public string DatabaseUpgradeName
        {
            get { return databaseUpdateControl.DatabaseName; }
        }
        public string DatabaseUpgradeRelease
        {
            get { return databaseUpdateControl.DatabaseRelease; }
        }
        public WizardPage FromPage
        {
            get { return fromPage; }
        }
        public bool ForceProvisioning
        {
            get { return forceProvisioning; }
            set { forceProvisioning = value; }
        }

        /// <summary>
        /// Builds a new DatabaseConfigurationData on every read and asks it whether the backup
        /// page's database release needs activation.
        /// </summary>
        public bool GoToActivationPage
        {
            get
            {
                DatabaseConfigurationData data = new DatabaseConfigurationData();
                return data.ActivactionRequired(databaseBackupControl.DatabaseRelease);
            }
        }
        /// <summary>
        /// With index 2 (connect) the connect page decides; with any other index the update page's
        /// license must be valid and activation must not be required for the release.
        /// </summary>
        public bool ActivationLicenseValid
        {
            get
            {
                if (DatabaseOperationIndex == 2)
                    return databaseConnectControl.ActivationLicenseValid;
                else
                    return databaseUpdateControl.ActivationLicenseValid && !GoToActivationPage;
            }
        }
        public string CompanyEmail
        {
            get { return companyData1Control.Email; }
        }
        public string UserToRequestLicense
        {
            get { return securityUsersControl.UserName; }
        }
        public string SeverNameSuggest
        {
            get { return serverSearchControl.ServerNameSuggest; }
        }
        public string LastUser
        {
            get { return serverSearchControl.LastUser; }
        }
        public string LastUserPwd
        {
            get { return serverSearchControl.LastUserPwd; }
        }
        public bool ButtonExitVisible
        {
            get { return provisioningRunningControl.ButtonExitVisible; }
            set { provisioningRunningControl.ButtonExitVisible = value; }
        }
        /// <summary>
        /// Setting this always restarts the wizard from NoCurrentPage, so any page already shown is
        /// replaced; the welcome page is disabled for every mode except FirstWelcome.
        /// </summary>
        public StartProvisioningFrom StartFrom
        {
            get { return startFrom; }
            set
            {
                startFrom = value;
                if (startFrom != StartProvisioningFrom.FirstWelcome)
                    ((Control)welcomeControl).Enabled = false;
                currentPage = pages["NoCurrentPage"];
                currentPage.NextPage();
            }
        }
        public string ClientVersion
        {
            get { return databaseCompatibleControl.ClientVersion; }
            set { databaseCompatibleControl.ClientVersion = value; }
        }
        public string DatabaseVersion
        {
            get { return databaseCompatibleControl.DatabaseVersion; }
            set { databaseCompatibleControl.DatabaseVersion = value; }
        }
        public bool DelayActivation
        {
            get { return activationControl.DelayActivation; }
        }
        public bool ActiveSchedulingBackup
        {
            get { return activeSchedulingBackup; }
            set { activeSchedulingBackup = value; }
        }
        /// <summary>
        /// Index 0 reads the security users page and index 2 the connect page; index 1 and any
        /// other value yield an empty string.
        /// </summary>
        public string UserName
        {
            get
            {
                if (DatabaseOperationIndex == 0)
                    return securityUsersControl.UserName;
                else if (DatabaseOperationIndex == 2)
                    return databaseConnectControl.UserName;
                else
                    return string.Empty;
            }
        }
        public string Password
        {
            get
            {
                if (DatabaseOperationIndex == 0)
                    return securityUsersControl.Password;
                else if (DatabaseOperationIndex == 2)
                    return databaseConnectControl.Password;
                else
                    return string.Empty;
            }
        }
        /// <summary>
        /// Only index 0 reads the create page; indexes 1 and 2 both read the update page.
        /// </summary>
        public bool SqlAgentActive
        {
            get
            {
                if (DatabaseOperationIndex == 0)
                    return databaseCreateControl.SqlAgentActive;
                else
                    return databaseUpdateControl.SqlAgentActive;
            }
        }
        /// <summary>
        /// Requires the control to be hosted directly in a Form; any other parent makes the cast
        /// throw.
        /// </summary>
        public void CloseForm()
        {
            ((Form)Parent).Close();
        }
        /// <summary>
        /// Swaps the visible page inside one suspended layout pass: the new control is enabled and
        /// brought to the front, then the old one disabled. fromPage and currentPage are updated
        /// before DoWork, so the new page's work already sees itself as current and the old page as
        /// FromPage.
        /// </summary>
        public void SetCurrentPage(WizardPage page)
        {
            SuspendLayout();
            Control currentControl = page.Control;
            currentControl.SuspendLayout();
            currentControl.Enabled = true;
            currentControl.BringToFront();
            currentControl.ResumeLayout(true);
            if (currentPage.Control != null)
            {
                currentPage.Control.SuspendLayout();
                currentPage.Control.Enabled = false;
                currentPage.Control.ResumeLayout(false);
            }
            fromPage = currentPage;
            currentPage = page;
            ResumeLayout(true);
            currentPage.DoWork();
        }
        /// <summary>
        /// Needs ProvisioningManager set and every named area and action present. SetExecutableArea
        /// runs first, then each Set…Data method decides its own action's MustExecute and fills its
        /// data from the page controls.
        /// </summary>
        public void SetProvisioningManagerData()
        {
            SetExecutableArea();

            SetCreateDatabaseActionData((CreateDatabaseAction)ProvisioningManager.Areas["DbArea"].Actions["CreateDatabaseAction"]);
            SetConnectToDatabaseActionData((ConnectToDatabaseAction)ProvisioningManager.Areas["DbArea"].Actions["ConnectToDatabaseAction"]);
            SetUpdateDatabaseActionData((UpdateDatabaseAction)ProvisioningManager.Areas["DbArea"].Actions["UpdateDatabaseAction"]);
            SetSchedulingBackupData((SchedulingBackupAction)ProvisioningManager.Areas["DbArea"].Actions["SchedulingBackupAction"]);

            SetSecurityUsersActionData((SecurityUsersAction)ProvisioningManager.Areas["SecurityUsersArea"].Actions["SecurityUsersAction"]);

            SetReportCopyActionData((ReportCopyAction)ProvisioningManager.Areas["ReportArea"].Actions["ReportCopyAction"]);

            SetRegistryActionData((RegistryAction)ProvisioningManager.Areas["RegistryArea"].Actions["RegistryAction"]);
            SetRegistryCopyPreviouKeyActionData((RegistryCopyPreviousKeyAction)ProvisioningManager.Areas["RegistryArea"].Actions["RegistryCopyPreviousKeyAction"]);

            SetCompanyDataActionData((CompanyDataAction)ProvisioningManager.Areas["CompanyDataArea"].Actions["CompanyDataAction"]);
            SetCreateCompanyPDCActionData((CreateCompanyPDCAction)ProvisioningManager.Areas["CompanyDataArea"].Actions["CreateCompanyPDCAction"]);

            SetActivationActionData((ActivationAction)ProvisioningManager.Areas["ActivationArea"].Actions["ActivationAction"]);
        }

        /// <summary>
        /// DB, Registry, Activation and FileCopy areas always run; SecurityUsers and CompanyData
        /// run only for index 0 (create), and Report runs only for any other index.
        /// </summary>
        void SetExecutableArea()
        {
            ProvisioningManager.Areas["DbArea"].MustExecute = true;
            ProvisioningManager.Areas["RegistryArea"].MustExecute = true;
            ProvisioningManager.Areas["ActivationArea"].MustExecute = true;
            ProvisioningManager.Areas["FileCopyArea"].MustExecute = true;
            ProvisioningManager.Areas["SecurityUsersArea"].MustExecute = databaseStartControl.SelectedIndex == 0;
            ProvisioningManager.Areas["CompanyDataArea"].MustExecute = databaseStartControl.SelectedIndex == 0;
            ProvisioningManager.Areas["ReportArea"].MustExecute = databaseStartControl.SelectedIndex != 0;
        }
        /// <summary>
        /// Skips the report copy when the current product's registry key already holds a Report
        /// value. Otherwise it copies only when a previous release folder is known, the operation
        /// is not create (index 0), and that folder's registry key exists.
        /// </summary>
        void SetReportCopyActionData(ReportCopyAction reportCopyAction)
        {
            // The product name from the assembly's AssemblyProductAttribute is formatted into the
            // registry path, so the key depends on how the assembly is built.
            AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(GetType().Assembly, typeof(AssemblyProductAttribute));
            string partialPath = string.Format(Resources.RegistryPartialPath, productAttribute.Product);
            RegistryKey reportClientKey = Registry.CurrentUser.OpenSubKey(partialPath, true);
            if (reportClientKey != null)
                if (reportClientKey.GetValue("Report") != null)
                {
                    reportCopyAction.MustExecute = false;
                    return;
                }
            SqlConnectionStringBuilder connStringBuilder = GetDatabaseConnectionStringBuilder();
            DatabaseConfigurationData databaseConfigurationData = new DatabaseConfigurationData();
            if (!string.IsNullOrEmpty(databaseConfigurationData.PreviousReleaseFolder))
            {
                RegistryKey previousClientKey = Registry.CurrentUser.OpenSubKey(string.Format(Resources.RegistryPartialPath, databaseConfigurationData.PreviousReleaseFolder), false);
                if (databaseStartControl.SelectedIndex == 0 || previousClientKey == null)
                    reportCopyAction.MustExecute = false;
                else
                {
                    reportCopyAction.PreviousReleaseFolder = databaseConfigurationData.PreviousReleaseFolder;
                    reportCopyAction.MustExecute = true;
                }
            }
            else
                reportCopyAction.MustExecute = false;
            // Reached on every path except the early return, so the connection string is set even
            // when the action will not execute.
            reportCopyAction.ConnectionString = connStringBuilder.ConnectionString;
        }
        public void ReportProgress(ReportProgressWhen when, ProvisioningArea currentArea)
        {
            provisioningRunningControl.ReportProgress(when, currentArea);
        }
        public void StartProgress()
        {
            provisioningRunningControl.StartProgress(ProvisioningManager);
        }
        public void SetAvailableOptionUpdatesList(DataTable dataTable, string errorDescription)
        {
            databaseBackupControl.SetAvailableOptionUpdatesList(dataTable, errorDescription);
        }
        /// <summary>
        /// Index 0 connects to master on the create page's server, since the target database does
        /// not yet exist; indexes 1 and 2 connect to the chosen database. Any other index returns
        /// an empty builder. UserID and Password are copied only when not null.
        /// </summary>
        public SqlConnectionStringBuilder GetSysAdminConnectionStringBuilder()
        {
            SqlConnectionStringBuilder connStringBuilder = new SqlConnectionStringBuilder();
            if (DatabaseOperationIndex == 0)
            {
                connStringBuilder.DataSource = databaseCreateControl.ServerName;
                connStringBuilder.InitialCatalog = "master";
                connStringBuilder.IntegratedSecurity = databaseCreateControl.IntegratedSecurity;
                if (databaseCreateControl.UserName != null)
                    connStringBuilder.UserID = databaseCreateControl.UserName;
                if (databaseCreateControl.Password != null)
                    connStringBuilder.Password = databaseCreateControl.Password;
            }
            else if (DatabaseOperationIndex == 1)
            {
                connStringBuilder.DataSource = databaseUpdateControl.ServerName;
                connStringBuilder.InitialCatalog = databaseUpdateControl.DatabaseName;
                connStringBuilder.IntegratedSecurity = databaseUpdateControl.IntegratedSecurity;
                if (databaseUpdateControl.UserName != null)
                    connStringBuilder.UserID = databaseUpdateControl.UserName;
                if (databaseUpdateControl.Password != null)
                    connStringBuilder.Password = databaseUpdateControl.Password;
            }
            else if (DatabaseOperationIndex == 2)
            {
                connStringBuilder.DataSource = databaseConnectControl.ServerName;
                connStringBuilder.InitialCatalog = databaseConnectControl.DatabaseName;
                connStringBuilder.IntegratedSecurity = databaseConnectControl.IntegratedSecurity;
                if (databaseConnectControl.UserName != null)
                    connStringBuilder.UserID = databaseConnectControl.UserName;
                if (databaseConnectControl.Password != null)
                    connStringBuilder.Password = databaseConnectControl.Password;
            }
            return connStringBuilder;
        }
        /// <summary>
        /// Reuses the sysadmin builder and swaps only InitialCatalog, so for index 0 the catalog
        /// changes from master to the database being created.
        /// </summary>
        public SqlConnectionStringBuilder GetDatabaseConnectionStringBuilder()
        {
            SqlConnectionStringBuilder connStringBuilder = GetSysAdminConnectionStringBuilder();
            if (DatabaseOperationIndex == 0)
            {
                connStringBuilder.InitialCatalog = databaseCreateControl.DatabaseName;
            }
            else if (DatabaseOperationIndex == 1)
            {
                connStringBuilder.InitialCatalog = databaseUpdateControl.DatabaseName;
            }
            else if (DatabaseOperationIndex == 2)
            {
                connStringBuilder.InitialCatalog = databaseConnectControl.DatabaseName;
            }

            return connStringBuilder;
        }
        public void SetActivationDataOnUpdate(DataTable dataTable, int idActivationLicenseTo, string activationLicenseToName, string email, string seriale)
        {
            activationControl.SetActivationDataOnUpdate(dataTable, idActivationLicenseTo, activationLicenseToName, email, seriale);
        }
        #endregion
        /// <summary>
        /// Next on the backup page stays enabled if the user chose scheduling or activation is
        /// required for the release; if neither holds, the user cannot move on.
        /// </summary>
        public void SetDatabaseBackupToScheduling(bool schedulingBackup)
        {
            activeSchedulingBackup = schedulingBackup;
            databaseBackupControl.NextPageEnabled = schedulingBackup || GoToActivationPage;
        }
        /// <summary>
        /// Fills the server only while the field is empty, so a value already typed by the user is
        /// not overwritten. The same rule holds for the next two setters.
        /// </summary>
        public void SetDataBaseUpdateServer(string serverName)
        {
            if (string.IsNullOrEmpty(databaseUpdateControl.ServerName))
                databaseUpdateControl.ServerName = serverName;
        }
        public void SetDataBaseConnectServer(string serverName)
        {
            if (string.IsNullOrEmpty(databaseConnectControl.ServerName))
                databaseConnectControl.ServerName = serverName;
        }
        public void SetUserNameConnectServer(string userName)
        {
            if (string.IsNullOrEmpty(databaseConnectControl.UserName))
                databaseConnectControl.UserName = userName;
        }
        public void SetTrustedConnectServer(bool trustedConnection)
        {
            databaseConnectControl.IntegratedSecurity = trustedConnection;
        }
        /// <summary>
        /// A trusted connection clears the remembered user and password. Otherwise the remembered
        /// pair is filled only while no user is set yet, with the password passed through
        /// CryptString.
        /// </summary>
        public void SetConnectLastUser(string lastUser, string lastUserPwd, bool trustedConnection)
        {
            databaseConnectControl.TrustedConnection = trustedConnection;
            if (trustedConnection)
            {
                databaseConnectControl.LastUser = string.Empty;
                databaseConnectControl.LastUserPwd = string.Empty;
            }
            else
            {
                if (string.IsNullOrEmpty(databaseConnectControl.LastUser))
                {
                    databaseConnectControl.LastUser = lastUser;
                    databaseConnectControl.LastUserPwd = CryptString(lastUserPwd);
                }
            }
        }
        public void SetUpdateLastUser(string lastUser, string lastUserPwd, bool trustedConnection)
        {
            databaseUpdateControl.TrustedConnection = trustedConnection;
            if (trustedConnection)
            {
                databaseUpdateControl.LastUser = string.Empty;
                databaseUpdateControl.LastUserPwd = string.Empty;
            }
            else
            {
                if (string.IsNullOrEmpty(databaseUpdateControl.LastUser))
                {
                    databaseUpdateControl.LastUser = lastUser;
                    databaseUpdateControl.LastUserPwd = CryptString(lastUserPwd);
                }
            }
        }
        /// <summary>
        /// XORs each character's code with 150; for example 'A' (65) becomes 215. Running the
        /// result through again restores the input, and null or empty input returns an empty
        /// string.
        /// </summary>
        private string CryptString(string strInput)
        {
            string outString = string.Empty;
            if (strInput != null && strInput.Length > 0)
            {
                for (int i = 0; i < strInput.Length; i++)
                {
                    outString += Convert.ToChar(Convert.ToInt32(strInput.Substring(i, 1).ToCharArray(0, 1)[0]) ^ 150).ToString();
                }
            }

            return outString;
        }
        /// <summary>
        /// The dictionary key comes from the page, not the control, so lookups elsewhere must use
        /// the page's Name.
        /// </summary>
        void AddPage(WizardPage page)
        {
            pages.Add(page.Name, page);
        }
        /// <summary>
        /// Wired to the Next and Previous events of most page controls, so the current page object,
        /// not the clicked control, decides the next step.
        /// </summary>
        void ButtonNext_Click(object sender, EventArgs e)
        {
            currentPage.NextPage();
        }
        void ButtonPrevious_Click(object sender, EventArgs e)
        {
            currentPage.PreviousPage();
        }
        /// <summary>
        /// Executes only for index 0; the action gets its own sysadmin builder pointing at master,
        /// built the same way as GetSysAdminConnectionStringBuilder.
        /// </summary>
        void SetCreateDatabaseActionData(CreateDatabaseAction action)
        {
            action.MustExecute = databaseStartControl.SelectedIndex == 0;
            if (action.MustExecute)
            {
                action.DatabaseName = databaseCreateControl.DatabaseName;
                action.SysAdminConnectionStringBuilder.DataSource = databaseCreateControl.ServerName;
                action.SysAdminConnectionStringBuilder.InitialCatalog = "master";
                action.SysAdminConnectionStringBuilder.IntegratedSecurity = databaseCreateControl.IntegratedSecurity;
                if (databaseCreateControl.UserName != null)
                    action.SysAdminConnectionStringBuilder.UserID = databaseCreateControl.UserName;
                if (databaseCreateControl.Password != null)
                    action.SysAdminConnectionStringBuilder.Password = databaseCreateControl.Password;
            }
        }
        /// <summary>
        /// Always executes; it takes only server, database and the integrated security flag, with
        /// no user or password.
        /// </summary>
        void SetConnectToDatabaseActionData(ConnectToDatabaseAction connectToDatabaseAction)
        {
            connectToDatabaseAction.MustExecute = true;
            SqlConnectionStringBuilder connectionStringBuilder = GetDatabaseConnectionStringBuilder();
            connectToDatabaseAction.Server = connectionStringBuilder.DataSource;
            connectToDatabaseAction.Database = connectionStringBuilder.InitialCatalog;
            connectToDatabaseAction.TrustedConnection = connectionStringBuilder.IntegratedSecurity;
        }
        /// <summary>
        /// Executes only for index 0 and copies the company fields from the two company pages into
        /// the action.
        /// </summary>
        void SetCompanyDataActionData(CompanyDataAction action)
        {
            action.MustExecute = databaseStartControl.SelectedIndex == 0;
            if (action.MustExecute)
            {
                action.DatabaseConnectionStringBuilder.ConnectionString = GetDatabaseConnectionStringBuilder().ConnectionString;
                action.CAP = companyData1Control.Cap;
                action.CodActivity = companyData2Control.IDCodActivity;
                action.CompanyActivity = companyData2Control.CompanyActivity;
                action.EndExercise = companyData2Control.EndExercise;
                action.FirstName = companyData1Control.FirstName;
                action.IDComune = companyData1Control.IDComune;
                action.LastName = companyData1Control.LastName;
                action.NaturalPerson = companyData1Control.NaturalPerson;
                action.Sex = companyData1Control.Sex;
                action.StartExercise = companyData2Control.StartExercise;
                action.Street = companyData1Control.Street;
                action.TaxCode = companyData1Control.TaxCode;
                action.TaxLiquidation = companyData2Control.TaxLiquidation;
                action.VatCode = companyData1Control.VatCode;
                action.Telefono = companyData1Control.Telefono;
                action.Email = companyData1Control.Email;
            }
        }
        /// <summary>
        /// IDUtenteAmministratore is copied even when the update will not run; connection, backup
        /// choice and selected update list are copied only for index 1.
        /// </summary>
        void SetUpdateDatabaseActionData(UpdateDatabaseAction updateDatabaseAction)
        {
            updateDatabaseAction.MustExecute = databaseStartControl.SelectedIndex == 1;
            updateDatabaseAction.IDUtenteAmministratore = databaseUpdateControl.IDUtenteAmministratore;
            if (updateDatabaseAction.MustExecute)
            {
                SqlConnectionStringBuilder connectionStringBuilder = GetDatabaseConnectionStringBuilder();
                updateDatabaseAction.ConnectionString = connectionStringBuilder.ConnectionString;
                updateDatabaseAction.DatabaseName = connectionStringBuilder.InitialCatalog;
                updateDatabaseAction.BackupRequired = databaseBackupControl.DatabaseBackupRequired;
                updateDatabaseAction.IDVoceList = databaseBackupControl.SelectedUpdateList;
            }
        }
        void SetCreateCompanyPDCActionData(CreateCompanyPDCAction action)
        {
            action.MustExecute = databaseStartControl.SelectedIndex == 0;
            if (action.MustExecute)
            {
                action.DatabaseConnectionStringBuilder.ConnectionString = GetDatabaseConnectionStringBuilder().ConnectionString;
                action.IDModelloPDC = companyData2Control.IDModelloPDC;
                action.Anagrafica = companyData1Control.LastName;
            }
        }
        /// <summary>
        /// UpdateCredential is forced false only for ClientGreaterServer; other modes leave the
        /// action's own value. Indexes 0 and 1 take credentials from the security users page, index
        /// 2 from the connect page.
        /// </summary>
        void SetRegistryActionData(RegistryAction registryAction)
        {
            registryAction.MustExecute = true;
            if (StartFrom == StartProvisioningFrom.ClientGreaterServer)
                registryAction.UpdateCredential = false;
            registryAction.IntegratedSecurity = GetDatabaseConnectionStringBuilder().IntegratedSecurity;
            registryAction.DelayActivation = activationControl.DelayActivation;
            if (DatabaseOperationIndex != 2)
            {
                registryAction.User = securityUsersControl.UserName;
                registryAction.PWD = securityUsersControl.Password;
            }
            else
            {
                registryAction.User = databaseConnectControl.UserName;
                registryAction.PWD = databaseConnectControl.Password;
            }
        }
        /// <summary>
        /// Copies the previous release's registry key only when the current product key is missing
        /// or has an empty ConnectionString. The key is closed only on the branch where it was
        /// opened.
        /// </summary>
        void SetRegistryCopyPreviouKeyActionData(RegistryCopyPreviousKeyAction registryCopyPreviousKeyAction)
        {
            AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(GetType().Assembly, typeof(AssemblyProductAttribute));
            string partialPath = string.Format(Resources.RegistryPartialPath, productAttribute.Product);
            RegistryKey registryClientKey = Registry.CurrentUser.OpenSubKey(partialPath, true);
            DatabaseConfigurationData databaseConfigurationData = new DatabaseConfigurationData();
            if (registryClientKey == null)
            {
                registryCopyPreviousKeyAction.MustExecute = true;
                registryCopyPreviousKeyAction.PreviousFolderName = databaseConfigurationData.PreviousReleaseFolder;
            }
            else
            {
                string sqlConnectionString = (string)registryClientKey.GetValue("ConnectionString");
                if (string.IsNullOrEmpty(sqlConnectionString))
                {
                    registryCopyPreviousKeyAction.MustExecute = true;
                    registryCopyPreviousKeyAction.PreviousFolderName = databaseConfigurationData.PreviousReleaseFolder;
                }
                else
                    registryCopyPreviousKeyAction.MustExecute = false;
                registryClientKey.Close();
            }
        }
        /// <summary>
        /// With integrated security the current Windows domain and user are passed with a null
        /// password; otherwise the security users page's credentials are used with no domain.
        /// </summary>
        void SetSecurityUsersActionData(SecurityUsersAction action)
        {
            action.MustExecute = databaseStartControl.SelectedIndex == 0;
            if (action.MustExecute)
            {
                action.SysAdminConnectionStringBuilder.ConnectionString = GetSysAdminConnectionStringBuilder().ConnectionString;
                action.DatabaseName = databaseCreateControl.DatabaseName;
                if (action.SysAdminConnectionStringBuilder.IntegratedSecurity)
                {
                    action.DomainName = Environment.UserDomainName;
                    action.UserName = Environment.UserName;
                    action.Password = null;
                }
                else
                {
                    action.DomainName = null;
                    action.UserName = securityUsersControl.UserName;
                    action.Password = securityUsersControl.Password;
                }
            }
        }
        /// <summary>
        /// Scheduling runs only for create or update (index 0 or 1) and only when the user enabled
        /// it; SQL credentials are copied only without integrated security.
        /// </summary>
        void SetSchedulingBackupData(SchedulingBackupAction action)
        {
            if (databaseStartControl.SelectedIndex == 0 || databaseStartControl.SelectedIndex == 1)
                action.MustExecute = schedulingBackupControl.SchedulingBackup;
            else
                action.MustExecute = false;
            if (action.MustExecute)
            {
                SqlConnectionStringBuilder connectionStringBuilder = GetDatabaseConnectionStringBuilder();
                action.DatabaseName = connectionStringBuilder.InitialCatalog;
                action.DaysNumber = schedulingBackupControl.DaysNumber;
                action.ServerName = connectionStringBuilder.DataSource;
                action.IntegratedSecurity = connectionStringBuilder.IntegratedSecurity;
                if (!action.IntegratedSecurity)
                {
                    action.Password = connectionStringBuilder.Password;
                    action.UserName = connectionStringBuilder.UserID;
                }
                action.Time = schedulingBackupControl.Time;
                action.WeeksNumber = schedulingBackupControl.WeeksNumber;
            }
        }
        /// <summary>
        /// The action runs only when activation is not delayed. UserID and Password are copied only
        /// when non-empty. IDAzienda comes from the update page for index 1 and from the activation
        /// page for index 2, and is left unchanged for index 0.
        /// </summary>
        void SetActivationActionData(ActivationAction action)
        {
            action.DelayActivation = activationControl.DelayActivation;
            action.MustExecute = !activationControl.DelayActivation;
            if (action.MustExecute)
            {
                SqlConnectionStringBuilder connectionStringBuilder = GetDatabaseConnectionStringBuilder();
                action.DatabaseConnectionStringBuilder.DataSource = connectionStringBuilder.DataSource;
                action.DatabaseConnectionStringBuilder.InitialCatalog = connectionStringBuilder.InitialCatalog;
                action.DatabaseConnectionStringBuilder.IntegratedSecurity = connectionStringBuilder.IntegratedSecurity;
                if (connectionStringBuilder.UserID != String.Empty)
                    action.DatabaseConnectionStringBuilder.UserID = connectionStringBuilder.UserID;
                if (connectionStringBuilder.Password != String.Empty)
                    action.DatabaseConnectionStringBuilder.Password = connectionStringBuilder.Password;
                if (DatabaseOperationIndex == 1)
                    action.IDAzienda = (int)databaseUpdateControl.ActivationLicensedTo;
                else if (DatabaseOperationIndex == 2)
                    action.IDAzienda = activationControl.IDAzienda;
                action.ActivationModules = activationControl.ModuleTable;
                action.ActivationLicenseValid = ActivationLicenseValid;
            }
            // Even when delayed, update and connect still get the connection and a version
            // description. It is read from the module table sorted by NomeCompSW, taking the
            // Descrizione of the row whose key is "**VERS__".
            if (action.DelayActivation && (DatabaseOperationIndex == 1 || DatabaseOperationIndex == 2))
            {
                SqlConnectionStringBuilder connectionStringBuilder = GetDatabaseConnectionStringBuilder();
                action.DatabaseConnectionStringBuilder.DataSource = connectionStringBuilder.DataSource;
                action.DatabaseConnectionStringBuilder.InitialCatalog = connectionStringBuilder.InitialCatalog;
                action.DatabaseConnectionStringBuilder.IntegratedSecurity = connectionStringBuilder.IntegratedSecurity;
                if (connectionStringBuilder.UserID != String.Empty)
                    action.DatabaseConnectionStringBuilder.UserID = connectionStringBuilder.UserID;
                if (connectionStringBuilder.Password != String.Empty)
                    action.DatabaseConnectionStringBuilder.Password = connectionStringBuilder.Password;

                DatabaseConfigurationData databaseConfigurationData = new DatabaseConfigurationData();
                DataTable table = databaseConfigurationData.ModuleTable;
                // DataView.Find searches on the Sort column, so the sort must be set before Find.
                table.DefaultView.Sort = "NomeCompSW";
                int index = table.DefaultView.Find("**VERS__");
                DataRow row = table.DefaultView[index].Row;
                action.VersionDescription = Convert.ToString(row["Descrizione"]);
            }
        }
        /// <summary>
        /// Only ClientGreaterServer and DBNoCompatible continue the wizard. ServerGreaterClient
        /// records 2100 and closes the form, and any other mode does nothing.
        /// </summary>
        void databaseCompatibleControl_NextClick(object sender, EventArgs e)
        {
            switch (StartFrom)
            {
                case StartProvisioningFrom.ClientGreaterServer:
                case StartProvisioningFrom.DBNoCompatible:
                    currentPage.NextPage();
                    break;
                case StartProvisioningFrom.ServerGreaterClient:
                    ProvisioningExecutionResult = 2100;
                    CloseForm();
                    break;
            }
        }

        /// <summary>
        /// Releases the designer container if present, then lets the base control dispose its
        /// children.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and configures every page control and wires its Previous and Next events. The
        /// running page gets no handlers, the welcome page only Next, and the compatibility page's
        /// Next goes to its own handler. All controls are docked to fill the same 640 by 480 area
        /// and overlap, so only the one brought to the front is visible.
        /// </summary>
        private void InitializeComponent()
        {
            schedulingBackupControl = new SchedulingBackupControl();
            databaseCompatibleControl = new DatabaseCompatibleControl();
            databaseCreateControl = new DatabaseCreateControl();
            databaseBackupControl = new DatabaseBackupControl();
            databaseUpdateControl = new DatabaseUpdateControl();
            securityUsersControl = new SecurityUsersControl();
            companyData2Control = new CompanyData2Control();
            databaseConnectControl = new DatabaseConnectControl();
            serverSearchControl = new ServerSearchControl();
            provisioningRunningControl = new ProvisioningRunningControl();
            welcomeControl = new WelcomeControl();
            databaseStartControl = new DatabaseStartControl();
            companyData1Control = new CompanyData1Control();
            activationControl = new ActivationControl();
            SuspendLayout();
            // 
            // schedulingBackupControl
            // 
            schedulingBackupControl.BackgroundImage = Resources.SchedulingBackupPage;
            schedulingBackupControl.Dock = DockStyle.Fill;
            schedulingBackupControl.Location = new Point(0, 0);
            schedulingBackupControl.Name = "schedulingBackupControl";
            schedulingBackupControl.NextPageEnabled = true;
            schedulingBackupControl.Size = new Size(640, 480);
            schedulingBackupControl.TabIndex = 26;
            schedulingBackupControl.PreviousClick += new EventHandler(ButtonPrevious_Click);
            schedulingBackupControl.NextClick += new EventHandler(ButtonNext_Click);
            // 
            // databaseCompatibleControl
            // 
            databaseCompatibleControl.BackgroundImage = Resources.DBCompatiblePage;
            databaseCompatibleControl.ClientVersion = null;
            databaseCompatibleControl.DatabaseVersion = null;
            databaseCompatibleControl.Dock = DockStyle.Fill;
            databaseCompatibleControl.Location = new Point(0, 0);
            databaseCompatibleControl.Name = "databaseCompatibleControl";
            databaseCompatibleControl.Size = new Size(640, 480);
            databaseCompatibleControl.TabIndex = 27;
            databaseCompatibleControl.NextClick += new EventHandler(databaseCompatibleControl_NextClick);
            // 
            // databaseCreateControl
            // 
            databaseCreateControl.BackgroundImage = Resources.DatabaseCreatePage;
            databaseCreateControl.Dock = DockStyle.Fill;
            databaseCreateControl.Location = new Point(0, 0);
            databaseCreateControl.Name = "databaseCreateControl";
            databaseCreateControl.Size = new Size(640, 480);
            databaseCreateControl.TabIndex = 28;
            databaseCreateControl.PreviousClick += new EventHandler(ButtonPrevious_Click);
            databaseCreateControl.NextClick += new EventHandler(ButtonNext_Click);
            // 
            // databaseBackupControl
            // 
            databaseBackupControl.BackgroundImage = Resources.DatabaseBackupPage;
            databaseBackupControl.DatabaseName = "";
            databaseBackupControl.DatabaseRelease = "";
            databaseBackupControl.Dock = DockStyle.Fill;
            databaseBackupControl.Location = new Point(0, 0);
            databaseBackupControl.Name = "databaseBackupControl";
            databaseBackupControl.NextPageEnabled = true;
            databaseBackupControl.Size = new Size(640, 480);
            databaseBackupControl.SysAdminConnectionStringBuilder = null;
            databaseBackupControl.TabIndex = 29;
            databaseBackupControl.PreviousClick += new EventHandler(ButtonPrevious_Click);
            databaseBackupControl.NextClick += new EventHandler(ButtonNext_Click);
            // 
            // databaseUpdateControl
            // 
            databaseUpdateControl.BackgroundImage = Resources.DatabaseUpdatePage;
            databaseUpdateControl.Dock = DockStyle.Fill;
            databaseUpdateControl.LastUser = "";
            databaseUpdateControl.LastUserPwd = "";
            databaseUpdateControl.Location = new Point(0, 0);
            databaseUpdateControl.Name = "databaseUpdateControl";
            databaseUpdateControl.ServerName = "";
            databaseUpdateControl.Size = new Size(640, 480);
            databaseUpdateControl.TabIndex = 30;
            databaseUpdateControl.TrustedConnection = true;
            databaseUpdateControl.PreviousClick += new EventHandler(ButtonPrevious_Click);
            databaseUpdateControl.NextClick += new EventHandler(ButtonNext_Click);
            // 
            // securityUsersControl
            // 
            securityUsersControl.BackgroundImage = Resources.SecurityUsersPage;
            securityUsersControl.Dock = DockStyle.Fill;
            securityUsersControl.Location = new Point(0, 0);
            securityUsersControl.Name = "securityUsersControl";
            securityUsersControl.Size = new Size(640, 480);
            securityUsersControl.SysAdministratorStringBuilder = null;
            securityUsersControl.TabIndex = 31;
            securityUsersControl.PreviousClick += new EventHandler(ButtonPrevious_Click);
            securityUsersControl.NextClick += new EventHandler(ButtonNext_Click);
            // 
            // companyData2Control
            // 
            companyData2Control.BackgroundImage = Resources.CompanyDataPage2;
            companyData2Control.Dock = DockStyle.Fill;
            companyData2Control.Location = new Point(0, 0);
            companyData2Control.Name = "companyData2Control";
            companyData2Control.Size = new Size(640, 480);
            companyData2Control.TabIndex = 32;
            companyData2Control.PreviousClick += new EventHandler(ButtonPrevious_Click);
            companyData2Control.NextClick += new EventHandler(ButtonNext_Click);
            // 
            // databaseConnectControl
            // 
            databaseConnectControl.BackgroundImage = Resources.DatabaseConnectPage;
            databaseConnectControl.Dock = DockStyle.Fill;
            databaseConnectControl.IntegratedSecurity = true;
            databaseConnectControl.LastUser = "";
            databaseConnectControl.LastUserPwd = "";
            databaseConnectControl.Location = new Point(0, 0);
            databaseConnectControl.Name = "databaseConnectControl";
            databaseConnectControl.ServerName = "";
            databaseConnectControl.Size = new Size(640, 480);
            databaseConnectControl.TabIndex = 34;
            databaseConnectControl.TrustedConnection = true;
            databaseConnectControl.UserName = "";
            databaseConnectControl.PreviousClick += new EventHandler(ButtonPrevious_Click);
            databaseConnectControl.NextClick += new EventHandler(ButtonNext_Click);
            // 
            // serverSearchControl
            // 
            serverSearchControl.BackgroundImage = Resources.ServerSearchPage;
            serverSearchControl.Dock = DockStyle.Fill;
            serverSearchControl.Location = new Point(0, 0);
            serverSearchControl.Name = "serverSearchControl";
            serverSearchControl.Size = new Size(640, 480);
            serverSearchControl.TabIndex = 35;
            serverSearchControl.PreviousClick += new EventHandler(ButtonPrevious_Click);
            serverSearchControl.NextClick += new EventHandler(ButtonNext_Click);
            // 
            // provisioningRunningControl
            // 
            provisioningRunningControl.BackgroundImage = Resources.ProvisioningRunningPage;
            provisioningRunningControl.ButtonExitVisible = false;
            provisioningRunningControl.DatabaseOperationIndex = 0;
            provisioningRunningControl.Dock = DockStyle.Fill;
            provisioningRunningControl.Location = new Point(0, 0);
            provisioningRunningControl.Name = "provisioningRunningControl";
            provisioningRunningControl.Size = new Size(640, 480);
            provisioningRunningControl.TabIndex = 36;
            // 
            // welcomeControl
            // 
            welcomeControl.BackgroundImage = Resources.WelcomePage;
            welcomeControl.Dock = DockStyle.Fill;
            welcomeControl.Location = new Point(0, 0);
            welcomeControl.Name = "welcomeControl";
            welcomeControl.Size = new Size(640, 480);
            welcomeControl.TabIndex = 37;
            welcomeControl.NextClick += new EventHandler(ButtonNext_Click);
            // 
            // databaseStartControl
            // 
            databaseStartControl.BackgroundImage = Resources.DatabaseStartPage;
            databaseStartControl.Dock = DockStyle.Fill;
            databaseStartControl.Location = new Point(0, 0);
            databaseStartControl.Name = "databaseStartControl";
            databaseStartControl.SelectedIndex = 0;
            databaseStartControl.Size = new Size(640, 480);
            databaseStartControl.TabIndex = 38;
            databaseStartControl.PreviousClick += new EventHandler(ButtonPrevious_Click);
            databaseStartControl.NextClick += new EventHandler(ButtonNext_Click);
            // 
            // companyData1Control
            // 
            companyData1Control.BackgroundImage = Resources.CompanyDataPage1;
            companyData1Control.Dock = DockStyle.Fill;
            companyData1Control.Location = new Point(0, 0);
            companyData1Control.Name = "companyData1Control";
            companyData1Control.Size = new Size(640, 480);
            companyData1Control.TabIndex = 39;
            companyData1Control.PreviousClick += new EventHandler(ButtonPrevious_Click);
            companyData1Control.NextClick += new EventHandler(ButtonNext_Click);
            // 
            // activationControl
            // 
            activationControl.ActivationLicensedTo = null;
            activationControl.BackgroundImage = Resources.ActivationPage;
            activationControl.ComponenteSWAbilitataTable = null;
            activationControl.ConnectionStringBuilder = null;
            activationControl.DelayActivation = false;
            activationControl.Dock = DockStyle.Fill;
            activationControl.IDAzienda = 0;
            activationControl.IsUpdate = false;
            activationControl.Location = new Point(0, 0);
            activationControl.Name = "activationControl";
            activationControl.Size = new Size(640, 480);
            activationControl.TabIndex = 40;
            activationControl.Utente = "";
            activationControl.PreviousClick += new EventHandler(ButtonPrevious_Click);
            activationControl.NextClick += new EventHandler(ButtonNext_Click);
            // 
            // WizardControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(databaseBackupControl);
            Controls.Add(databaseUpdateControl);
            Controls.Add(securityUsersControl);
            Controls.Add(companyData2Control);
            Controls.Add(databaseConnectControl);
            Controls.Add(activationControl);
            Controls.Add(welcomeControl);
            Controls.Add(companyData1Control);
            Controls.Add(databaseStartControl);
            Controls.Add(provisioningRunningControl);
            Controls.Add(serverSearchControl);
            Controls.Add(schedulingBackupControl);
            Controls.Add(databaseCompatibleControl);
            Controls.Add(databaseCreateControl);
            Name = "WizardControl";
            Size = new Size(640, 480);
            ResumeLayout(false);
        }
    }
}
