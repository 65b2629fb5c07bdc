/*
 * Connects the database update step of the wizard to the current user's registry and to the pages
 * on either side of it. DoWork finds a saved connection key for this product, or for the previous
 * release when this product's key is missing or has no ConnectionString. It then reads the server
 * name and the last login from that key and passes them to the wizard. NextPage copies the upgrade
 * target and the licensee into the backup and activation controls before switching to the backup
 * page. PreviousPage goes back to the start page.
 */
using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Microsoft.Win32;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Data.Odbc;
using System.Data.SqlClient;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    public class DatabaseUpdatePage : WizardPage
    {
        public DatabaseUpdatePage(IWizard wizard, Control control)
            : base(wizard, control)
        {
            
        }

        /// <summary>
        /// The backup control is loaded with the current upgrade name, release and sysadmin
        /// connection builder before it becomes the current page. Nulling the list's DataSource
        /// drops any updates it listed on an earlier visit.
        /// </summary>
        public override void NextPage()
        {
            ((DatabaseBackupControl)Wizard.Pages["databaseBackupControl"].Control).DatabaseName = Wizard.DatabaseUpgradeName;
            ((DatabaseBackupControl)Wizard.Pages["databaseBackupControl"].Control).DatabaseRelease = Wizard.DatabaseUpgradeRelease;
            ((DatabaseBackupControl)Wizard.Pages["databaseBackupControl"].Control).SysAdminConnectionStringBuilder = Wizard.GetSysAdminConnectionStringBuilder();
            ((DatabaseBackupControl)Wizard.Pages["databaseBackupControl"].Control).availableUpdateListBox.DataSource = null;
            ((ActivationControl)Wizard.Pages["activationControl"].Control).ActivationLicensedTo = Wizard.ActivationLicensedTo;
            Wizard.SetCurrentPage(Wizard.Pages["databaseBackupControl"]);
        }

        public override void PreviousPage()
        {
            Wizard.SetCurrentPage(Wizard.Pages["databaseStartControl"]);
        }

        public override void DoWork()
        {
            // The partial path resource is a format string, and the product name from the
            // assembly's AssemblyProductAttribute fills its placeholder to give the key path under
            // HKEY_CURRENT_USER.
            var productAttribute = (AssemblyProductAttribute)GetType().Assembly.GetCustomAttribute(typeof(AssemblyProductAttribute));
            string regKey = Properties.Resources.RegistryPartialPath;
            var regPath = string.Format(regKey, productAttribute.Product);
            var key = Registry.CurrentUser.OpenSubKey(regPath, false);
            // The previous release's key is tried only if PreviousReleaseFolder is non-empty;
            // otherwise key stays null and nothing is read.
            if (key == null)
            {
                var config = new DatabaseConfigurationData();
                if (!string.IsNullOrEmpty(config.PreviousReleaseFolder))
                {
                    regPath = string.Format(regKey, config.PreviousReleaseFolder);
                    key = Registry.CurrentUser.OpenSubKey(regPath, false);
                }
            }
            else
            {
                // Only ConnectionString is checked here, so a key holding just an
                // OdbcConnectionString also switches to the older path. If that path does not
                // exist, key becomes null and the current key's values are not read either.
                var data = (string)key.GetValue("ConnectionString");
                if (string.IsNullOrEmpty(data))
                {
                    var config = new DatabaseConfigurationData();
                    if (!string.IsNullOrEmpty(config.PreviousReleaseFolder))
                    {
                        regPath = string.Format(regKey, config.PreviousReleaseFolder);
                        key = Registry.CurrentUser.OpenSubKey(regPath, false);
                    }
                }
            }

            // key is null when no usable path was opened; the wizard's server and last user are
            // then left as they were.
            if (key != null)
            {
                GetServerName(key);
                GetLastUser(key);
            }
        }

        /// <summary>
        /// A SQL ConnectionString takes precedence over the ODBC one. For example, "Data
        /// Source=db01;Initial Catalog=X" gives "db01", and an ODBC string with "SERVER=db02" gives
        /// "db02". When both values are empty, the server is not set.
        /// </summary>
        private void GetServerName(RegistryKey key)
        {
            var data = (string)key.GetValue("ConnectionString");
            if (string.IsNullOrEmpty(data))
            {
                data = (string)key.GetValue("OdbcConnectionString");
                if (!string.IsNullOrEmpty(data))
                {
                    var sb = new OdbcConnectionStringBuilder(data);
                    Wizard.SetDataBaseUpdateServer(Convert.ToString(sb["SERVER"]));
                }
            }
            else
            {
                var sbsql = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = data };
                Wizard.SetDataBaseUpdateServer(Convert.ToString(sbsql["Data Source"]));
            }
        }

        /// <summary>
        /// TrustedConnection is stored as text: "0" means false and any other number means true.
        /// Convert.ToInt32 of a null string is 0, so a missing value counts as untrusted, while
        /// non-numeric text throws FormatException. The user, password and flag reach the wizard
        /// only when a user name is present.
        /// </summary>
        private void GetLastUser(RegistryKey key)
        {
            var user = (string)key.GetValue("LASTUSER");
            var pwd = (string)key.GetValue("LastUserPWD");
            bool trutsedConnection;
            if (Convert.ToInt32((string)key.GetValue("TrustedConnection")) == 0)
            {
                trutsedConnection = false;
            }
            else
            {
                trutsedConnection = true;
            }
            if (!string.IsNullOrEmpty(user))
                Wizard.SetUpdateLastUser(user, pwd, trutsedConnection);
        }
    }
}
