  /*
   * Builds the wizard step that collects which database option updates are still pending and
   * whether a backup job should be scheduled, then routes the user to the next step. DoWork reads
   * the option rows from the database, merges them with the configured items from
   * DatabaseConfigurationData, probes the SQL Server backup job, and hands both results to the
   * wizard. NextPage then picks the scheduling, activation or provisioning page from the wizard's
   * flags, and PreviousPage returns to the database update page.
   */
  using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Lorbemex.BackupScheduler;
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    public class DatabaseBackupPage : WizardPage
    {
        public DatabaseBackupPage(IWizard wizard, System.Windows.Forms.Control control)
            : base(wizard, control)
        {

        }

        public override void NextPage()
        {
            // The scheduling page is shown only when backup scheduling is requested and SQL Agent
            // is active; its NextPageEnabled copies GoToActivationPage so that page can continue
            // the same routing decision.
            if (Wizard.ActiveSchedulingBackup
                && Wizard.SqlAgentActive)
            {
                ((SchedulingBackupControl)Wizard.Pages["schedulingBackupControl"].Control).NextPageEnabled = Wizard.GoToActivationPage;
                Wizard.SetCurrentPage(Wizard.Pages["schedulingBackupControl"]);
            }
            else
            {
                // Activation is reached either on explicit request or, failing that, when the
                // activation license is not valid; otherwise provisioning starts directly with the
                // wizard's DatabaseOperationIndex.
                bool toActivation = Wizard.GoToActivationPage;
                if (!toActivation)
                    toActivation = !Wizard.ActivationLicenseValid;
                if (toActivation)
                {
                    ((ActivationControl)Wizard.Pages["activationControl"].Control).ConnectionStringBuilder = Wizard.GetSysAdminConnectionStringBuilder();
                    ((ActivationControl)Wizard.Pages["activationControl"].Control).IsUpdate = toActivation;
                    Wizard.SetCurrentPage(Wizard.Pages["activationControl"]);
                }
                else
                {
                    ((ProvisioningRunningControl)Wizard.Pages["provisioningRunningControl"].Control).DatabaseOperationIndex = Wizard.DatabaseOperationIndex;
                    Wizard.SetCurrentPage(Wizard.Pages["provisioningRunningControl"]);
                }
            }
        }

        public override void PreviousPage()
        {
            ((DatabaseUpdateControl)Wizard.Pages["databaseUpdateControl"].Control).ServerNameSuggest = Wizard.SeverNameSuggest;
            Wizard.SetCurrentPage(Wizard.Pages["databaseUpdateControl"]);
        }

        /// <summary>
        /// The two try blocks are independent, so a failure while reading options does not skip the
        /// backup job check, and the final call always runs.
        /// </summary>
        public override void DoWork()
        {
            string message = String.Empty;
            DataTable availableOptionUpdatesList = null;
            // If anything here throws, message keeps the exception text and the list is either
            // null or holds the rows added before the failure.
            try
            {
                #region database available option updates list
                DataTable dbData = ReadDatabaseAvailableOptionUpdates();

                // The sort on IDVoce is required for the DefaultView.Find lookup on dbData further
                // down.
                dbData.DefaultView.Sort = "IDVoce";

                DatabaseConfigurationData dbConfiguration = new DatabaseConfigurationData();
                List<VoceDaAggiornare> voci = dbConfiguration.VociDaAggiornare;

                //Lista di tutte le opzioni non ancora aggiornate
                availableOptionUpdatesList = new DataTable();
                availableOptionUpdatesList.Columns.Add(new DataColumn("IDVoce", typeof(int)));
                availableOptionUpdatesList.Columns.Add(new DataColumn("NomeVoce", typeof(string)));

                //Lista di tutti gli aggiornamento non ancora eseguiti
                foreach (DataRow row in dbData.Rows)
                {
                    // Equals(false) matches only a boolean false, so rows whose Stato is DBNull
                    // are not copied.
                    if (row["Stato"].Equals(false))
                    {
                        DataRow row1 = availableOptionUpdatesList.NewRow();
                        row1["IDVoce"] = row["IDVoce"];
                        row1["NomeVoce"] = row["NomeVoce"];
                        availableOptionUpdatesList.Rows.Add(row1);
                    }
                }

                // Sorting the new view makes the Find on IDVoce in the loop below possible.
                availableOptionUpdatesList.DefaultView.Sort = "IDVoce";

                bool AnyRelease = false;
                int current_idRelease = 0;

                // Configured items already in the list are skipped; every other configured item is
                // appended, except item 32, which is added only under the release check.
                foreach (VoceDaAggiornare voceDaAggiornare in voci)
                {
                    int index = availableOptionUpdatesList.DefaultView.Find(voceDaAggiornare.IDVoce);

                    if (index < 0)
                    {
                        if (voceDaAggiornare.IDVoce == 32)
                        {
                            // A row with Stato false was already copied above, so a row found here
                            // is one the database marks as done; it is still offered when its
                            // IDRelease is below 42, e.g. 40 adds it and 42 does not. If no row is
                            // found, AnyRelease stays false and the item is added.
                            int index2 = dbData.DefaultView.Find(voceDaAggiornare.IDVoce);

                            if (index2 >= 0)
                            {
                                current_idRelease = (int)dbData.DefaultView[index2].Row["IDRelease"];
                                AnyRelease = (bool)dbData.DefaultView[index2].Row["Stato"];
                            }

                            if (AnyRelease == false
                                || (AnyRelease && current_idRelease < 42))
                            {
                                DataRow row1 = availableOptionUpdatesList.NewRow();
                                row1["IDVoce"] = voceDaAggiornare.IDVoce;
                                row1["NomeVoce"] = voceDaAggiornare.NomeVoce;
                                availableOptionUpdatesList.Rows.Add(row1);
                            }
                        }
                        else
                        {
                            DataRow row1 = availableOptionUpdatesList.NewRow();
                            row1["IDVoce"] = voceDaAggiornare.IDVoce;
                            row1["NomeVoce"] = voceDaAggiornare.NomeVoce;
                            availableOptionUpdatesList.Rows.Add(row1);
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }

            #region Check JobDatabaseBackup
            // Scheduling is proposed only when the backup job does not exist yet; any error while
            // checking turns scheduling off.
            try
            {
                //Se non esiste il Job che effettua i backup verifico se può essere installato
                JobBackupManagement jobBackupManagement = new Lorbemex.BackupScheduler.JobBackupManagement();
                SqlConnectionStringBuilder connStringBuilder = Wizard.GetSysAdminConnectionStringBuilder();

                jobBackupManagement.DatabaseName = connStringBuilder.InitialCatalog;
                jobBackupManagement.IntegratedSecurity = connStringBuilder.IntegratedSecurity;
                jobBackupManagement.Password = connStringBuilder.Password;
                jobBackupManagement.ServerName = connStringBuilder.DataSource;
                jobBackupManagement.UserName = connStringBuilder.UserID;

                Wizard.SetDatabaseBackupToScheduling(!jobBackupManagement.JobExist());
            }
            catch
            {
                //Se lancia eccezione non posso far nulla quindi non schedulo il backup
                Wizard.SetDatabaseBackupToScheduling(false);
            }
            #endregion

            Wizard.SetAvailableOptionUpdatesList(availableOptionUpdatesList, message);
        }

        /// <summary>
        /// Returns the rows of VoceDaAggiornare with a positive IDVoce that are visible to the user
        /// and not required, ordered by IDVoce, with the connect timeout taken from the
        /// provisioning registry settings.
        /// </summary>
        private DataTable ReadDatabaseAvailableOptionUpdates()
        {
            SqlConnectionStringBuilder connStringBuilder = Wizard.GetSysAdminConnectionStringBuilder();
            connStringBuilder.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;
            using (SqlConnection conn = new SqlConnection(connStringBuilder.ConnectionString))
            {
                DataSet ds = new DataSet();

                SqlDataAdapter adapter = new SqlDataAdapter(
                "SELECT IDVoce, NomeVoce, Descrizione, Stato, IDRelease \r\n" +
                    "FROM VoceDaAggiornare\r\n" +
                    "WHERE IDVoce > 0 AND VisibileUtente <> 0 AND Richiesto = 0\r\n" +
                    "ORDER BY IDVoce", conn);

                // Fill opens and closes the connection itself; the using block disposes it after
                // the table is taken.
                adapter.Fill(ds);
                return ds.Tables[0];
            }
        }
    }
}
