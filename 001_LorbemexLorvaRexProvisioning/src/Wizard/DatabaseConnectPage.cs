/*
 * Prefills the database connection page of the provisioning wizard from settings in the current
 * user's registry, and chooses the next page from the activation license state. DoWork finds the
 * registry key for this product, or for a previous release when this product's key is missing or
 * holds no ConnectionString. It then reads that key twice: once for the server, trusted-connection
 * flag and user name, and once for the last user's credentials. The results go to the wizard
 * through its setter methods.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using Microsoft.Win32;
using System.Reflection;
using Lorbemex.Provisioning;
using Lorbemex.LorvaRex.Provisioning.Properties;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
	/// <summary>
	/// Wizard page that loads saved connection settings and routes onward to provisioning or to
	/// activation.
	/// </summary>
	public class DatabaseConnectPage : WizardPage
	{
		public DatabaseConnectPage(IWizard wizard, Control control)
			: base(wizard, control)
		{
		}

		#region IWizardPage Members

		/// <summary>
		/// Manages the transition to the next page when the Next button is clicked
		/// </summary>
		public override void NextPage()
		{
            // With a valid license, provisioning starts directly; otherwise activation must run
            // first.
            if (this.Wizard.ActivationLicenseValid)
            {
                ((ProvisioningRunningControl)this.Wizard.Pages["provisioningRunningControl"].Control).DatabaseOperationIndex = this.Wizard.DatabaseOperationIndex;
                // The operation index is copied to the running control before that page becomes
                // current, so the control has it once shown.
                this.Wizard.SetCurrentPage(this.Wizard.Pages["provisioningRunningControl"]);
            }
            else
            {
                ((ActivationControl)this.Wizard.Pages["activationControl"].Control).IsUpdate = true;
                ((ActivationControl)this.Wizard.Pages["activationControl"].Control).ConnectionStringBuilder = this.Wizard.GetSysAdminConnectionStringBuilder();
                // The activation control is set up in update mode with the sysadmin connection
                // builder before it is shown.
                this.Wizard.SetCurrentPage(this.Wizard.Pages["activationControl"]);
            }
		}

		/// <summary>
		/// Manages the transition to the next page when the Previous button is clicked
		/// </summary>
		public override void PreviousPage()
		{
			this.Wizard.SetCurrentPage(this.Wizard.Pages["databaseStartControl"]);
		}

        public override void DoWork()
        {

            // The product name from the assembly attributes selects which registry key is read.
            AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(this.GetType().Assembly, typeof(AssemblyProductAttribute));

            // Registry configuration
            string registryPartialPath = Resources.RegistryPartialPath;
            string keyPath = string.Format(registryPartialPath, productAttribute.Product);

            // The key is opened read-only; DoWork never writes to the registry.
            RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyPath, false);
            // A missing key falls back to the previous release's key when
            // DatabaseConfigurationData names a folder. If no folder is named, key stays null and
            // nothing is prefilled.
            if (key == null)
            {
                var configData = new DatabaseConfigurationData();
                if (!String.IsNullOrEmpty(configData.PreviousReleaseFolder))
                {
                    keyPath = string.Format(registryPartialPath, configData.PreviousReleaseFolder);
                    key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyPath, false);
                }
            }
            else
            {
                // A key with an empty ConnectionString is replaced by the previous release's key
                // when a folder is named. That key may not exist, in which case nothing is
                // prefilled.
                string connectionString = (string)key.GetValue("ConnectionString");
                if (String.IsNullOrEmpty(connectionString))
                {
                    var configData = new DatabaseConfigurationData();
                    if (!String.IsNullOrEmpty(configData.PreviousReleaseFolder))
                    {
                        keyPath = string.Format(registryPartialPath, configData.PreviousReleaseFolder);
                        key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyPath, false);
                    }
                }
            }

            if (key != null)
            {
                GetServerName(key);
                GetLastUser(key);
            }
        }

        /// <summary>
        /// The server comes from ConnectionString's "Data Source" when that value is present;
        /// otherwise it comes from OdbcConnectionString's "SERVER". If both are empty, nothing is
        /// set.
        /// </summary>
        private void GetServerName(RegistryKey key)
        {
            string connectionString = (string)key.GetValue("ConnectionString");
            string lastUser = (string)key.GetValue("LASTUSER");
            bool trustedConnection = false;
            // Only the exact string "1" counts as trusted here; a missing value counts as not
            // trusted.
            if ((string)key.GetValue("TrustedConnection") == "1")
                trustedConnection = true;

            if (String.IsNullOrEmpty(connectionString))
            {
                connectionString = (string)key.GetValue("OdbcConnectionString");
                if (!String.IsNullOrEmpty(connectionString))
                {
                        OdbcConnectionStringBuilder odbcStringBuilder = new OdbcConnectionStringBuilder(connectionString);
                        this.Wizard.SetDataBaseConnectServer(Convert.ToString(odbcStringBuilder["SERVER"]));
                        this.Wizard.SetTrustedConnectServer(trustedConnection);
                        if (!trustedConnection)
                            this.Wizard.SetUserNameConnectServer(lastUser);
                }
            }
            else
            {
                var oleConnBuilder = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = connectionString };
                this.Wizard.SetDataBaseConnectServer(Convert.ToString(oleConnBuilder["Data Source"]));
                this.Wizard.SetTrustedConnectServer(trustedConnection);
                if (!trustedConnection)
                    this.Wizard.SetUserNameConnectServer(lastUser);
            }
        }

        /// <summary>
        /// Passes the last user's name, password and trusted flag to the wizard.
        /// </summary>
        private void GetLastUser(RegistryKey key)
        {
            string lastUser = (string)key.GetValue("LASTUSER");
            string lastUserPwd = (string)key.GetValue("LastUserPWD");

            bool trustedConnect;
            // Here any nonzero number counts as trusted, so "2" is trusted in this method but not
            // in GetServerName. A missing value converts to 0, and a non-numeric value throws.
            if (Convert.ToInt32((string)key.GetValue("TrustedConnection")) == 0)
                trustedConnect = false;
            else
                trustedConnect = true;

            // With no stored last user, the wizard receives no credentials.
            if (!String.IsNullOrEmpty(lastUser))
                this.Wizard.SetConnectLastUser(lastUser, lastUserPwd,trustedConnect);
               
        }


		#endregion
	}
}
