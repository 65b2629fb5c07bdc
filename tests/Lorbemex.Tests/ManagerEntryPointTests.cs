/*
 * Drives the manager's host entry points on a fresh database and checks the numeric codes and
 * values they return, then reads back the columns they should or should not have written. The
 * field initializer makes the database once per instance, and xUnit builds one instance per test.
 * The constructor records the HKLM registry state that AfterLogon changes, and Dispose puts it
 * back. AfterLogon writes the client version, then makes the blocking call while a WinForms timer
 * finds any wizard the call opens, and either drives it or closes it so the call can return.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using Lorbemex.LorvaRex.Provisioning;
using Lorbemex.LorvaRex.Provisioning.Wizard;
using Microsoft.Win32;
using Xunit;

namespace Lorbemex.Tests
{
    /// <summary>
    /// The host's entry points, called as the host does (new manager, Initialize(), then the call) on
    /// a database made by CreateDatabaseAction on the SQL Server stand-in (release 3.9.9, user
    /// "Amministratore" without TSID). The client version lives in HKLM SOFTWARE\Lorbemex\LorvaRex.
    /// </summary>
    [Collection("SqlServer")]
    public class ManagerEntryPointTests : IDisposable
    {
        private const string CompanyKey = @"SOFTWARE\Lorbemex";
        private const string ClientKey = CompanyKey + @"\LorvaRex";
        /// <summary>
        /// Tells Dispose whether the whole company key was created by the tests and can be removed.
        /// </summary>
        private readonly bool companyKeyExisted;
        /// <summary>
        /// Null both when the client key is missing and when it has no Client value, because the
        /// default passed in is null.
        /// </summary>
        private readonly object clientBefore;
        private readonly string database = DatabaseActionsTests.CreateDatabase("LorvaRexHost");

        public ManagerEntryPointTests()
        {
            using (RegistryKey company = Registry.LocalMachine.OpenSubKey(CompanyKey))
                companyKeyExisted = company != null;
            clientBefore = Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + ClientKey, "Client", null);
        }

        public void Dispose()
        {
            // Three cases: a company key the tests created is deleted with everything under it; an
            // earlier Client value is written back; otherwise only the Client value the tests
            // added is removed.
            if (!companyKeyExisted)
                Registry.LocalMachine.DeleteSubKeyTree(CompanyKey, false);
            else if (clientBefore != null)
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + ClientKey, "Client", clientBefore);
            else
                using (RegistryKey client = Registry.LocalMachine.OpenSubKey(ClientKey, true))
                    client?.DeleteValue("Client", false);
        }

        /// <summary>
        /// Initialize runs before any entry point is called, in the same order the host uses.
        /// </summary>
        private static OBRAZOProvisioningManager NewManager()
        {
            var manager = new OBRAZOProvisioningManager();
            manager.Initialize();
            return manager;
        }

        private SqlConnection Connection()
        {
            return new SqlConnection(SqlServerStandIn.Builder(database).ConnectionString);
        }

        private object Sql(string sql)
        {
            return SqlServerStandIn.Scalar(database, sql);
        }

        /// <summary>
        /// The after-logon check for the SQL login "Amministratore", with the client at clientVersion.
        /// A wizard that opens is handed to drive, from a timer ticking in the dialog's own modal loop,
        /// and closed if it is still open afterwards (or at once without drive).
        /// </summary>
        private int AfterLogon(string clientVersion, Action<WizardControl> drive = null)
        {
            // Registry.SetValue creates the key if it is missing, so the company key may exist
            // only because of this line; Dispose relies on companyKeyExisted for that case.
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + ClientKey, "Client", clientVersion);
            bool trusted = false;
            string user = "Amministratore", password = "x";
            // A System.Windows.Forms.Timer ticks on the thread's message loop; the entry-point
            // call blocks in the dialog's modal loop, so the handler runs while the wizard is on
            // screen.
            using (var timer = new Timer { Interval = 200 })
            using (SqlConnection connection = Connection())
            {
                timer.Tick += (s, e) =>
                {
                    // Only a visible dialog is handled, so ticks that come before it is shown, or
                    // after it is hidden, do nothing.
                    WizardDialog dialog = Application.OpenForms.OfType<WizardDialog>().FirstOrDefault(d => d.Visible);
                    if (dialog == null)
                        return;
                    if (drive == null)
                        dialog.Close();
                    else
                        drive((WizardControl)dialog.Controls[0]);
                    // Clearing the captured delegate makes drive run once: if the wizard is still
                    // visible on the next tick, the same handler closes it.
                    drive = null;
                };
                timer.Start();
                // The return value is the code under test; the timer and connection are disposed
                // only after the call, and therefore the dialog, have finished.
                return NewManager().ShowWizardDialogFromSpecificExternalDataRequired(IntPtr.Zero, connection, ref trusted, ref user, ref password);
            }
        }

        [Fact]
        public void AfterLogonWithMatchingVersionsAndTodaysTsidSignInReturns2000()
        {
            // A TSID with a sign-in time of today is the case that gives 2000.
            Sql("UPDATE Utente SET SolraDexID = 'mario@example.com', SolraDexUltimoAccesso = GETDATE() WHERE Utente = 'Amministratore'");

            Assert.Equal(2000, AfterLogon("3.9.9"));
            // VerifyContract follows; with the sign-in service unreachable it records nothing.
            Assert.Equal(DBNull.Value, Sql("SELECT DataVerificaContratto FROM TitolareLicenza"));
        }

        [Fact]
        public void AfterLogonWithoutTsidCredentialsReturns1002Or1001WithTsidForEveryone()
        {
            // With no TSID on the user the result is 1002; setting UsoInterno1 to 1 in
            // ConfigurazioneMenu changes that same logon to 1001.
            Assert.Equal(1002, AfterLogon("3.9.9"));

            Sql("UPDATE ConfigurazioneMenu SET UsoInterno1 = 1");
            Assert.Equal(1001, AfterLogon("3.9.9"));
        }

        [Fact]
        public void AfterLogonWithARefusedTsidSignInReturns1004()
        {
            // A TSID with a password but no sign-in time makes the call try a sign-in, which is
            // refused, so the last-access column must stay NULL.
            Sql("UPDATE Utente SET SolraDexID = 'mario@example.com', SolraDexPassword = 'abc' WHERE Utente = 'Amministratore'");

            Assert.Equal(1004, AfterLogon("3.9.9"));
            Assert.Equal(DBNull.Value, Sql("SELECT SolraDexUltimoAccesso FROM Utente WHERE Utente = 'Amministratore'"));
        }

        [Fact]
        public void AfterLogonWithAnOlderClientOpensTheCompatiblePageWhoseNextReturns2100()
        {
            // Stays null if the wizard never opens, so the first assertion also proves the dialog
            // appeared.
            string shownPage = null;
            int result = AfterLogon("3.9.8", wizard =>
            {
                Control page = wizard.Pages["databaseCompatibleControl"].Control;
                // A disabled page records "" and fails the assertion, so the check is that the
                // compatible page is active, not only present.
                shownPage = page.Enabled ? page.Name : "";
                ((Button)page.Controls["buttonNext"]).PerformClick();
            });

            Assert.Equal("databaseCompatibleControl", shownPage);
            Assert.Equal(2100, result);
        }

        [Fact]
        public void GDPRModuleEnabledFollowsTheMODGDPRLicenceCount()
        {
            // The credentials are passed by ref; each check uses a new manager and connection, so
            // the second result reflects only the updated licence count.
            string user = "sa", password = "Sa-Passw0rd";
            bool trusted = false;
            using (SqlConnection connection = Connection())
                Assert.False(NewManager().GDPRModuleEnabled(connection, ref user, ref password, ref trusted));

            // MODGDPR_ going from the count written at creation to 1 is what turns the result from
            // false to true.
            Sql("UPDATE ComponenteSwAbilitata SET NumeroLicenze = 1 WHERE NomeCompSW = 'MODGDPR_'");
            using (SqlConnection connection = Connection())
                Assert.True(NewManager().GDPRModuleEnabled(connection, ref user, ref password, ref trusted));
        }

        [Fact]
        public void TSIDAuthenticationIsRefusedWithTheSignInMessage()
        {
            string tsID = "mario@example.com", tsPwd = "abc", message;
            OBRAZOProvisioningManager manager = NewManager();
            using (SqlConnection connection = Connection())
            {
                // Unlike the after-logon calls, this entry point receives an already opened
                // connection.
                connection.Open();
                Assert.False(manager.TSIDAuthentication(connection, ref tsID, ref tsPwd, out message));
            }

            // The refusal is also exposed through apiResult, which holds the sign-in client's
            // result code.
            Assert.Equal(tsidclnt.RESULT.TSID_LOGIN_FAILED, manager.apiResult);
            Assert.Equal("Autenticazione TSID non riuscita", message);
        }

        [Fact]
        public void VerifyContractWithTheSignInServiceUnreachableReturnsTrueAndWritesNothing()
        {
            string tsID = "mario@example.com", tsPwd = "abc", message;
            using (SqlConnection connection = Connection())
            {
                connection.Open();
                // An unreachable service counts as a pass here: true with an empty message, while
                // ContrattoFirmato keeps 0 and the check date stays NULL.
                Assert.True(NewManager().VerifyContract(connection, ref tsID, ref tsPwd, true, out message));
            }

            Assert.Equal("", message);
            Assert.Equal(0, Sql("SELECT ContrattoFirmato FROM TitolareLicenza"));
            Assert.Equal(DBNull.Value, Sql("SELECT DataVerificaContratto FROM TitolareLicenza"));
        }
    }
}
