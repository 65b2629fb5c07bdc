/*
 * Shows the wizard page that reports a version mismatch between the client and the database, and
 * lets the user fetch an update link. The host sets DatabaseVersion and ClientVersion, then calls
 * SetStartControl, which picks titles, texts and label positions for one of three mismatch cases
 * and formats those versions into them. The Next button only raises NextClick, and what follows is
 * left to the subscriber. When the hyperlink is opened, linkSito_OpenLink rebuilds a SQL Server
 * connection from the product's settings under HKEY_CURRENT_USER, reads the service pack URL of
 * the latest release and hands it back as the link target.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
using System.Data.OleDb;
using Microsoft.Win32;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    public partial class DatabaseCompatibleControl : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Raised by OnNextClick when the Next button is clicked; the button text differs per case,
        /// but the event is the same.
        /// </summary>
        public event EventHandler NextClick;
        private string databaseVersion;
        private string clientVersion;

        /// <summary>
        /// Read when SetStartControl formats the description, so both versions must be set before
        /// that call.
        /// </summary>
        public string DatabaseVersion
        {
            get { return databaseVersion; }
            set { databaseVersion = value; }
        }

        public string ClientVersion
        {
            get { return clientVersion; }
            set { clientVersion = value; }
        }

        public DatabaseCompatibleControl()
        {
            InitializeComponent();
        }

        private SqlConnectionStringBuilder connectionStringBuilder;

        public SqlConnectionStringBuilder ConnectionStringBuilder
        {
            get { return connectionStringBuilder; }
            set { connectionStringBuilder = value; }
        }
        
        private void buttonNext_Click(object sender, EventArgs e)
        {
            this.OnNextClick(EventArgs.Empty);
            
            
        }

        /// <summary>
        /// Copying the delegate to a local first means that a subscriber removed on another thread,
        /// between the null check and the call, cannot cause a null invocation.
        /// </summary>
        protected virtual void OnNextClick(EventArgs args)
        {
            EventHandler handler = this.NextClick;
            if (handler != null)
                handler(this, args);
        }

        /// <summary>
        /// Values other than the three handled cases leave the designer texts unchanged. The
        /// product name comes from the assembly's AssemblyProductAttribute and is used as a format
        /// argument.
        /// </summary>
        public void SetStartControl(StartProvisioningFrom startProvisioningFrom)
        {
            System.Reflection.AssemblyProductAttribute ProductAttribute =
                (System.Reflection.AssemblyProductAttribute)Attribute
                    .GetCustomAttribute(this.GetType().Assembly, typeof(System.Reflection.AssemblyProductAttribute));
            
            switch (startProvisioningFrom)
            {
                case StartProvisioningFrom.ClientGreaterServer:
                    {
                        this.lblSolution.Location = new System.Drawing.Point(337, 310);

                        this.lblTitle.Text = Properties.Resources.WizardDatabaseCompatibleClientGreaterServerTitle;
                        this.lblSolution.Text = Properties.Resources.WizardDatabaseCompatibleClientGreaterServerSolution;
                        this.lblDescripition.Text = string.Format(Properties.Resources.WizardDatabaseCompatibleClientGreaterServerText, ProductAttribute.Product, this.ClientVersion, this.databaseVersion);
                        this.linkSito.Visible = false;
                        break;
                    }
                case StartProvisioningFrom.ServerGreaterClient:
                    {
                        // Only this case shows the download link and renames the button to exit;
                        // clicking it still raises NextClick.
                        this.buttonNext.Text = "Esci";
                        this.lblSolution.Location = new System.Drawing.Point(337, 310);

                        this.lblTitle.Text = Properties.Resources.WizardDatabaseCompatibleServerGreaterClientTitle;
                        this.lblSolution.Text = Properties.Resources.WizardDatabaseCompatibleServerGreaterClientSolution;
                        this.lblDescripition.Text = string.Format(Properties.Resources.WizardDatabaseCompatibleServerGreaterClientText, ProductAttribute.Product, this.ClientVersion,this.DatabaseVersion);
                        this.linkSito.Visible = true;
                        break;
                    }
                // Here the description is a fixed resource text and only the product name is
                // formatted in, so the version properties are not needed.
                case StartProvisioningFrom.DBNoCompatible:
                    {
                        this.lblSolution.Location = new System.Drawing.Point(337, 280);

                        this.lblDescripition.Text = Properties.Resources.WizardDatabaseCompatibleText;
                        this.lblTitle.Text = Properties.Resources.WizardDatabaseNoCompatibleTitle;
                        this.lblSolution.Text = string.Format(Properties.Resources.WizardDatabaseNoCompatibleSolution, ProductAttribute.Product);
                        this.linkSito.Visible = false;
                        
                        break;
                    }
            }
        }


        /// <summary>
        /// Sets e.EditValue to the URL the link should open. If the settings key is missing or the
        /// release query returns null, e.EditValue is left as it came in.
        /// </summary>
        private void linkSito_OpenLink(object sender, DevExpress.XtraEditors.Controls.OpenLinkEventArgs e)
        {

            SqlConnection sqlConnection = null;
            
            
            string autUser = string.Empty;
            string autPwd = string.Empty;

            System.Reflection.AssemblyProductAttribute ProductAttribute =
               (System.Reflection.AssemblyProductAttribute)Attribute
                   .GetCustomAttribute(this.GetType().Assembly, typeof(System.Reflection.AssemblyProductAttribute));

            string subKeyPath = string.Format(@"Software\VB and VBA Program Settings\{0}\MenuSettings", ProductAttribute.Product);
            RegistryKey productRegistryKey = Registry.CurrentUser.OpenSubKey(subKeyPath, true);
            if (productRegistryKey != null)
            {
                // The generic builder accepts any keyword in the stored string. Only Data Source
                // and Initial Catalog are copied into the SQL builder, and the credentials are
                // chosen below.
                System.Data.Common.DbConnectionStringBuilder oleDbConnectionStringBuilder = new System.Data.Common.DbConnectionStringBuilder();
                oleDbConnectionStringBuilder.ConnectionString = productRegistryKey.GetValue("ConnectionString").ToString();

                SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder();
                sqlConnectionStringBuilder.DataSource = Convert.ToString(oleDbConnectionStringBuilder["Data Source"]);
                sqlConnectionStringBuilder.InitialCatalog = Convert.ToString(oleDbConnectionStringBuilder["Initial Catalog"]);

                string trustedConnection = productRegistryKey.GetValue("TrustedConnection").ToString();

                // A stored value of "0" selects SQL Server authentication; any other value selects
                // integrated security.
                if (trustedConnection == "0")
                {
                    // The last user is preferred over the first one, and likewise for the
                    // passwords. Each stored password goes through CryptString, and if none is
                    // stored, the empty strings are used.
                    if (productRegistryKey.GetValue("LASTUSER") != null)
                        autUser = productRegistryKey.GetValue("LASTUSER").ToString();
                    else if (productRegistryKey.GetValue("FIRSTUSER") != null)
                        autUser = productRegistryKey.GetValue("FIRSTUSER").ToString();

                    if (productRegistryKey.GetValue("LastUserPwd") != null)
                        autPwd = CryptString(productRegistryKey.GetValue("LastUserPwd").ToString());
                    else if (productRegistryKey.GetValue("FIRSTPASSWORD") != null)
                        autPwd = CryptString(productRegistryKey.GetValue("FIRSTPASSWORD").ToString());

                    sqlConnectionStringBuilder.IntegratedSecurity = false;
                    sqlConnectionStringBuilder.UserID = autUser;
                    sqlConnectionStringBuilder.Password = autPwd;
                }
                else
                {
                    sqlConnectionStringBuilder.IntegratedSecurity = true;
                }

                sqlConnection = new SqlConnection(sqlConnectionStringBuilder.ConnectionString);
                if (sqlConnection != null)
                {

                    if (sqlConnection.State != ConnectionState.Open)
                        sqlConnection.Open();

                    // Takes the UrlServicePack of the release with the highest IDRelease.
                    SqlCommand sqlCommand = new SqlCommand("SELECT TOP 1 UrlServicePack FROM Release ORDER BY IDRelease DESC", sqlConnection);
                    sqlCommand.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    sqlCommand.CommandType = CommandType.Text;
                    object valoriTrovati = sqlCommand.ExecuteScalar();

                    if (valoriTrovati != null)
                    {
                        SqlCommand sqlCommandSoftwareAbilitato = new SqlCommand("SELECT NumeroLicenze FROM ComponenteSwAbilitata WHERE NomeCompSW = 'DMTDTK__'", sqlConnection);
                        sqlCommandSoftwareAbilitato.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                        sqlCommandSoftwareAbilitato.CommandType = CommandType.Text;
                        // Convert.ToInt32 turns a null result, meaning no matching row, into 0, so
                        // the URL is left unchanged.
                        object licenze = sqlCommandSoftwareAbilitato.ExecuteScalar();
                        // Both replacements run in order on the URL: for example,
                        // ".../DMT_Professional/LorvaRex/setup" becomes
                        // ".../DMT_Professional_DTK/LorvaRexDTK/setup".
                        if (Convert.ToInt32(licenze) > 0)
                            valoriTrovati = valoriTrovati.ToString().Replace("DMT_Professional", "DMT_Professional_DTK").Replace("LorvaRex", "LorvaRexDTK");

                        e.EditValue = valoriTrovati.ToString();
                    }
                }
            }
            

        }

        /// <summary>
        /// XORs each character code with 150 and builds the result one character at a time; because
        /// XOR is its own inverse, applying it twice returns the input. For example, 'A' (65)
        /// becomes the character with code 215. Null or empty input gives an empty string.
        /// </summary>
        private string CryptString(string strInput)
        {
            string strOutput = string.Empty;
            if ((strInput != null) && (strInput.Length > 0))
            {
                for (int i = 0; i < strInput.Length; i++)
                {
                    strOutput += Convert.ToChar(Convert.ToInt32(strInput.Substring(i, 1).ToCharArray(0, 1)[0]) ^ 150);
                }
            }
            return strOutput;
        }
    }
    
}
