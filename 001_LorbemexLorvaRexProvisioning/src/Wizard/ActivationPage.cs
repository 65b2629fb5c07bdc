/*
 * Handles the activation step of the provisioning wizard: navigation to the next and previous
 * pages, and gathering the data the activation needs. NextPage hands the wizard's database
 * operation index to the provisioning-running page. PreviousPage returns to whichever page led
 * here. When the operation index is non-zero, DoWork opens a sysadmin connection and finds a
 * company id, either from TitolareLicenza or, if that query throws, from the branch stored in the
 * registry. It then reads the company's name and email, loads the enabled software components and
 * overlays license counts from the module configuration. It picks a system code and passes
 * everything to the wizard through SetActivationDataOnUpdate.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Reflection;
using Microsoft.Win32;
using System.Data;
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    /// <summary>
    /// Questa pagina permette di inserire il codice di attivazione
    /// </summary>
    public class ActivationPage : WizardPage
    {
        #region Costruttori

        /// <summary>
        /// Costruttore
        /// </summary>
        public ActivationPage(IWizard wizard, Control control) : base(wizard, control) { }

        #endregion Costruttori

        #region Metodi

        /// <summary>
        /// Imposta la pagina successiva
        /// </summary>
        public override void NextPage()
        {
            ((ProvisioningRunningControl)this.Wizard.Pages["provisioningRunningControl"].Control).DatabaseOperationIndex = this.Wizard.DatabaseOperationIndex;
            // The index is assigned before the switch, so the running control already holds it
            // when it becomes the current page.
            this.Wizard.SetCurrentPage(this.Wizard.Pages["provisioningRunningControl"]);
        }

        /// <summary>
        /// Imposta la pagina precedente
        /// </summary>
        public override void PreviousPage()
        {
            // The checks run in order: the connect page first, then the backup page. Otherwise
            // SqlAgentActive chooses between the scheduling page and the company data page.
            if (this.Wizard.FromPage is DatabaseConnectPage)
            {
                ((DatabaseConnectControl)this.Wizard.Pages["databaseConnectControl"].Control).ServerNameSuggest = this.Wizard.SeverNameSuggest;
                this.Wizard.SetCurrentPage(this.Wizard.Pages["databaseConnectControl"]);
            }
            else if (this.Wizard.FromPage is DatabaseBackupPage)
            {
                this.Wizard.SetCurrentPage(this.Wizard.Pages["databaseBackupControl"]);
            }
            else if (this.Wizard.SqlAgentActive)
                this.Wizard.SetCurrentPage(this.Wizard.Pages["schedulingBackupControl"]);
            else
                this.Wizard.SetCurrentPage(this.Wizard.Pages["companyData2Control"]);
        }

        public override void DoWork()
        {
            // With an operation index of 0, no database work is done and SetActivationDataOnUpdate
            // is not called.
            if (this.Wizard.DatabaseOperationIndex != 0)
            {
                SqlConnectionStringBuilder connectionStringBuilder = this.Wizard.GetSysAdminConnectionStringBuilder();
                // Both the connection timeout and the command timeouts below come from the
                // registry-backed settings singleton.
                connectionStringBuilder.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;
               
                SqlConnection sysadminConnection = new SqlConnection(connectionStringBuilder.ConnectionString);
                sysadminConnection.Open();

                int idAz = 0;
                // Only the first column of the first row is read, as an Int32 company id. If there
                // are no rows, idAz stays 0.
                SqlCommand idAzCmd = new SqlCommand(string.Format("SELECT * FROM {0}", "TitolareLicenza"), sysadminConnection);
                idAzCmd.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                idAzCmd.CommandType = CommandType.Text;

                try
                {
                    SqlDataReader rdr = idAzCmd.ExecuteReader();
                    if (rdr.Read())
                        idAz = rdr.GetInt32(0);
                    rdr.Close();
                }
                catch
                {
                    // ("TitolareLicenza" non esiste)
                    // recupero IdAzienda da filiale in Menu Settings
                    AssemblyProductAttribute myProduct = (AssemblyProductAttribute)AssemblyProductAttribute.GetCustomAttribute(this.GetType().Assembly, typeof(AssemblyProductAttribute));
                    // The key path is built from the product name in this assembly's
                    // AssemblyProductAttribute, under the current user's hive.
                    string strRegisterKey = string.Format(@"Software\VB and VBA Program Settings\{0}\MenuSettings", myProduct.Product);
                    RegistryKey oKey = Registry.CurrentUser.OpenSubKey(strRegisterKey, true);

                    // idFiliale stays 0 when the key or the LASTBRANCH value is absent, which
                    // skips the branch query and leaves idAz at 0.
                    int idFiliale = 0;
                    if (oKey != null)
                    {
                        Object oValue = oKey.GetValue("LASTBRANCH");
                        if (oValue != null)
                            idFiliale = Convert.ToInt32(oValue);
                    }

                    if (idFiliale > 0)
                    {
                        // The branch is joined to its activity row to reach the owning company id;
                        // the branch id is passed as a parameter.
                        SqlCommand selAzCmd = new SqlCommand("Select IDAzienda From AttivitaAzienda Inner Join Filiale on Filiale.IDAttivitaAzienda = AttivitaAzienda.IDAttivitaAzienda WHERE  Filiale.IDFiliale = @IDFiliale ", sysadminConnection);
                        selAzCmd.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                        selAzCmd.CommandType = CommandType.Text;
                        selAzCmd.Parameters.Add(new SqlParameter("@IDFiliale", idFiliale));
                        SqlDataReader rdr = selAzCmd.ExecuteReader();
                        if (rdr.Read())
                            idAz = rdr.GetInt32(0);
                        rdr.Close();
                    }
                }
                string strTitolareLic = string.Empty;
                string strUtenteRichiedente = string.Empty;
                // When no company id was found, the owner name and requester email stay empty
                // strings.
                if (idAz > 0)
                {
                    SqlCommand anagraficaCmd = new SqlCommand("Select Anagrafica, EMailInternet From Anagrafica INNER JOIN Azienda ON Azienda.IDAzienda = @IDAzienda AND Anagrafica.IDAnagrafica = Azienda.IDAnagrafica", sysadminConnection);
                    anagraficaCmd.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    anagraficaCmd.CommandType = CommandType.Text;
                    anagraficaCmd.Parameters.Add(new SqlParameter("@IDAzienda", idAz));
                    SqlDataReader rdr = anagraficaCmd.ExecuteReader();
                    if (rdr.Read())
                    {
                        // Column 0 is the registry name (Anagrafica) and column 1 is the internet
                        // email, in the order of the SELECT list.
                        strTitolareLic = rdr.GetString(0);
                        strUtenteRichiedente = rdr.GetString(1);
                    }
                    rdr.Close();
                }

                DataTable compSwTable = new DataTable("ComponenteSwAbilitata");
                SqlDataAdapter compSwAbilitataAdapter = new SqlDataAdapter(string.Format("SELECT * FROM {0}", "ComponenteSwAbilitata"), sysadminConnection);
                compSwAbilitataAdapter.Fill(compSwTable);
                // The connection is closed once the component table is loaded, so the merge below
                // works only on the in-memory copy.
                sysadminConnection.Close();
                DatabaseConfigurationData dbConfig= new DatabaseConfigurationData();
                foreach (DataRow dr in dbConfig.ModuleTable.Rows)
                {
                    // DataView.Find needs a sort key, so the view is sorted by component name
                    // before each lookup.
                    compSwTable.DefaultView.Sort = "NomeCompSW";
                    if (dr["NumeroLicenze"] != DBNull.Value)
                    {
                        // For example, a module row named X with NumeroLicenze 5 finds the
                        // matching component row, and that row's count becomes 5. A name with no
                        // match returns -1 and is skipped, and a null count leaves the component
                        // untouched.
                        int idx = compSwTable.DefaultView.Find(dr["NomeCompSW"]);
                        if (idx >= 0)
                            compSwTable.DefaultView[idx]["NumeroLicenze"] = dr["NumeroLicenze"];
                    }
                }

                string strCS = string.Empty;
                if (dbConfig.ProponiSeriale)
                {
                    // The system code is read only when the configuration asks to propose a
                    // serial, and only if the "*IDSW___" component row exists with a non-null
                    // Descrizione.
                    int idx = compSwTable.DefaultView.Find("*IDSW___"); // NomeCompSW codice di sistema
                    if (idx >= 0)
                    {
                        if (compSwTable.DefaultView[idx]["Descrizione"] != DBNull.Value) // serialIdentifier
                        {
                            strCS = Convert.ToString(compSwTable.DefaultView[idx]["Descrizione"]);
                            // A stored "0" is turned into an empty string, which marks a system
                            // code that still has to be written.
                            if (strCS.CompareTo("0") == 0)
                                strCS = string.Empty; // segnala il caso in cui il codice di sistema è da scrivere
                        }
                    }
                }
                // The merged component table, company id, owner name, requester email and system
                // code are handed to the wizard together.
                this.Wizard.SetActivationDataOnUpdate(compSwTable, idAz, strTitolareLic, strUtenteRichiedente, strCS);
            }
        }
        #endregion Metodi
    }
}
