/*
 * Runs the wizard's database create path end to end, then checks its effects in SQL Server and the
 * registry. The test fills each page's private editors, found by field name through Editor, and
 * leaves the page through Next, which requires that page to be current. Pump keeps the message
 * loop and the Ui queue moving while background workers finish. Ui must be installed on the test
 * thread before any click or page change that starts a worker, so that Drain runs the posted
 * completions here. Backup moves the product's registry key aside first, and Restore puts it back
 * in finally.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Lorbemex.LorvaRex.Provisioning;
using Lorbemex.LorvaRex.Provisioning.Wizard;
using Lorbemex.Provisioning;
using Microsoft.Win32;
using Xunit;
using static Lorbemex.Tests.SqlServerStandIn;

namespace Lorbemex.Tests
{
    /// <summary>
    /// The create path as the host joins it: WizardDialog over a real OBRAZOProvisioningManager, the
    /// pages filled as a user fills them, Next pressed page by page, then the running page's
    /// manager.Execute against the SQL Server stand-in. The product's registry key is restored after.
    /// </summary>
    [Collection("WizardCreatePath")]
    public class WizardCreatePathTests
    {
        /// <summary>
        /// The HKCU settings key of the product; the wizard's MenuSettings subkey under it is
        /// checked at the end.
        /// </summary>
        private const string ProductKey = @"Software\VB and VBA Program Settings\LorvaRex";

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CreatePathProvisionsDatabaseLoginCompanyAndRegistry(bool fromScratch)
        {
            // A fresh login name per run, so that repeated runs against a long-lived server do not
            // clash.
            string login = SqlServerStandIn.NewName("cp");
            RegistryKey backup = Backup();
            try
            {
                var manager = new OBRAZOProvisioningManager();
                // The real manager, initialized before the dialog takes it.
                manager.Initialize();
                // Both values of fromScratch must reach the same end state.
                using (var dialog = new WizardDialog(manager, fromScratch))
                {
                    // Shown so the pages are live controls, and Enabled marks the current one.
                    dialog.Show();
                    var wizard = (WizardControl)dialog.Controls[0];
                    Next(wizard, "welcomeControl");
                    Editor<CheckEdit>(wizard, "serverSearchControl", "checkEditJumpControl").Checked = true;
                    Next(wizard, "serverSearchControl");
                    Next(wizard, "databaseStartControl");

                    var create = (DatabaseCreateControl)wizard.Pages["databaseCreateControl"].Control;
                    // SQL authentication as sa instead of a trusted connection.
                    Editor<CheckEdit>(wizard, "databaseCreateControl", "checkDatabaseTrustedConnection").Checked = false;
                    Editor<ComboBoxEdit>(wizard, "databaseCreateControl", "comboBoxPcName").EditValue = SqlServerStandIn.Server;
                    Editor<TextEdit>(wizard, "databaseCreateControl", "textDatabaseUserName").EditValue = "sa";
                    Editor<TextEdit>(wizard, "databaseCreateControl", "textDatabasePassword").EditValue = "Sa-Passw0rd";
                    // Installed before the click, so the connection check's worker completes
                    // through Ui on this thread.
                    Ui.Install();
                    Editor<SimpleButton>(wizard, "databaseCreateControl", "buttonCheckConnection").PerformClick();
                    // Waits until the check has set a database name and reports SQL Agent active.
                    Pump(() => create.DatabaseName != null && create.SqlAgentActive);
                    // Read here because the later queries and registry checks use it.
                    string database = create.DatabaseName;
                    Next(wizard, "databaseCreateControl");

                    // The new login, with the same password typed twice.
                    Editor<TextEdit>(wizard, "securityUsersControl", "textEditUtente").Text = login;
                    Editor<TextEdit>(wizard, "securityUsersControl", "textEditPassWord").Text = "Cp-Passw0rd1";
                    Editor<TextEdit>(wizard, "securityUsersControl", "textEditPassWord2").Text = "Cp-Passw0rd1";
                    Next(wizard, "securityUsersControl");

                    Editor<TextEdit>(wizard, "companyData1Control", "textCompanyData1LastName").Text = "Officine Prova Srl";
                    Editor<TextEdit>(wizard, "companyData1Control", "textCompanyData1VatCode").Text = "12345678903";
                    Editor<TextEdit>(wizard, "companyData1Control", "textCompanyData1Address").Text = "Via Roma 1";
                    // The city and the activity code are chosen from their lookup tables as a
                    // click on the row would choose them.
                    Pick(wizard, "companyData1Control", "popupContainerEditCompanyData1City", "datasourceComuni", "Comune", "Milano");
                    Next(wizard, "companyData1Control");

                    Pick(wizard, "companyData2Control", "popupContainerEditCompanyData2CodActivity", "datasourceCodiciAttivita", "CodiceAttivita", "62.01.00");
                    // The second chart-of-accounts model; the ContoPDC count below checks that
                    // accounts were loaded.
                    Editor<ImageComboBoxEdit>(wizard, "companyData2Control", "comboCompanyData2ModelloPDC").SelectedIndex = 1;
                    Next(wizard, "companyData2Control");

                    // Requests a backup job, looked up later in msdb by the name Backup followed
                    // by the database name.
                    Editor<CheckEdit>(wizard, "schedulingBackupControl", "checkJobBackup").Checked = true;
                    Next(wizard, "schedulingBackupControl");

                    ((ActivationControl)wizard.Pages["activationControl"].Control).DelayActivation = true;
                    // With DelayActivation set, leaving this page starts the run, and the result
                    // is expected to be DelayActivation.
                    Next(wizard, "activationControl");
                    // Waits for the running page to set a non-zero result.
                    Pump(() => wizard.ProvisioningExecutionResult != 0);

                    // Without errors the running page closes the dialog, which reports the delayed activation.
                    string failed = string.Join("; ", manager.Areas.SelectMany(a => a.Actions).Select(a => a.LastExecutionState).OfType<ErrorState>().Select(e => e.Message));
                    // The messages of every failed action go into the assert message.
                    Assert.True((int)OBRAZOProvisioningManager.DMTExecutionResult.DelayActivation == dialog.ProvisioningExecutionResult, dialog.ProvisioningExecutionResult + " " + failed);
                    Assert.False(dialog.Visible);

                    Assert.Equal(64, Scalar(database, "SELECT MAX(IDRelease) FROM Release"));
                    Assert.Equal("Officine Prova Srl", Scalar(database, "SELECT a.Anagrafica FROM Azienda z INNER JOIN Anagrafica a ON a.IDAnagrafica = z.IDAnagrafica"));
                    Assert.NotEqual(0, Scalar(database, "SELECT COUNT(*) FROM ContoPDC"));
                    Assert.Equal(1, Scalar(database, "SELECT COUNT(*) FROM Utente WHERE Utente = '" + login + "'"));
                    Assert.Equal(1, Scalar("msdb", "SELECT COUNT(*) FROM dbo.sysjobs WHERE name = 'Backup " + database + "'"));
                    // Opening a connection as the new login shows the login and its password work
                    // on the database.
                    var asUser = new SqlConnectionStringBuilder { DataSource = SqlServerStandIn.Server, InitialCatalog = database, UserID = login, Password = "Cp-Passw0rd1" };
                    using (var connection = new SqlConnection(asUser.ConnectionString))
                        connection.Open();
                    // The wizard is expected to write the connection string and the last user
                    // under MenuSettings.
                    using (RegistryKey settings = Registry.CurrentUser.OpenSubKey(ProductKey + @"\MenuSettings"))
                    {
                        Assert.Contains("Initial Catalog=" + database, (string)settings.GetValue("ConnectionString"));
                        Assert.Equal(login, settings.GetValue("LASTUSER"));
                    }
                }
            }
            finally
            {
                Restore(backup);
            }
        }

        /// <summary>Next as the page's own button does it: the wizard must then show another page.</summary>
        private static void Next(WizardControl wizard, string page)
        {
            // Installed again, since an earlier step may have replaced the thread's context.
            Ui.Install();
            // Only the current page's control is enabled, so this catches a page reached out of
            // order.
            Assert.True(wizard.Pages[page].Control.Enabled, page + " is not the current page");
            wizard.Pages[page].NextPage();
            // The page turning disabled shows the wizard has moved on.
            Pump(() => !wizard.Pages[page].Control.Enabled);
        }

        private static T Editor<T>(WizardControl wizard, string page, string field)
        {
            Control control = wizard.Pages[page].Control;
            // The cast fails if the field's type differs from T.
            return (T)control.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
        }

        /// <summary>Opens a lookup popup, moves to the row whose column holds value and closes it, as a click on the row does.</summary>
        private static void Pick(WizardControl wizard, string page, string edit, string source, string column, string value)
        {
            var popup = Editor<PopupContainerEdit>(wizard, page, edit);
            var table = Editor<DataTable>(wizard, page, source);
            popup.ShowPopup();
            // Moving the binding position of the popup's control selects the row, as a click does.
            // The [0] fails when no row holds value.
            popup.Properties.PopupControl.BindingContext[table].Position = table.Rows.IndexOf(table.Select(column + " = '" + value + "'")[0]);
            popup.ClosePopup();
        }

        /// <summary>Runs the message loop and the workers' completions until done holds.</summary>
        private static void Pump(Func<bool> done)
        {
            // At most 1200 rounds with 50 ms sleeps, about a minute plus work, before the final
            // assert fails.
            for (int i = 0; i < 1200 && !done(); i++)
            {
                Application.DoEvents();
                // Runs worker completions queued in Ui, which DoEvents does not reach.
                Ui.Drain();
                Thread.Sleep(50);
            }
            Assert.True(done());
        }

        /// <summary>
        /// Mono posts every WinForms completion to the thread that first used WinForms, which in a
        /// parallel run may be another test's; the workers started here complete on this thread instead.
        /// </summary>
        private sealed class Ui : SynchronizationContext
        {
            /// <summary>
            /// Concurrent because workers post from their own threads.
            /// </summary>
            private static readonly System.Collections.Concurrent.ConcurrentQueue<Action> posted = new System.Collections.Concurrent.ConcurrentQueue<Action>();
            /// <summary>
            /// One context, set on whichever thread calls Install.
            /// </summary>
            private static readonly Ui instance = new Ui();

            public static void Install()
            {
                SetSynchronizationContext(instance);
            }

            public static void Drain()
            {
                Action action;
                while (posted.TryDequeue(out action))
                    action();
                // Running completions or DoEvents may set another context on this thread, so Ui is
                // set again.
                Install();
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                // Post only queues; nothing runs until Drain on the test thread. Send is not
                // overridden, so it runs the callback at once on the caller.
                posted.Enqueue(() => d(state));
            }
        }

        /// <summary>Moves the product's key aside (into a test key) and returns it, or null if there is none.</summary>
        private static RegistryKey Backup()
        {
            using (RegistryKey current = Registry.CurrentUser.OpenSubKey(ProductKey))
            {
                // With no key to save, Restore later only removes what the wizard wrote.
                if (current == null)
                    return null;
                RegistryKey backup = Registry.CurrentUser.CreateSubKey(ProductKey + ".WizardCreatePathTests");
                Copy(current, backup);
            }
            // Removed so that the wizard starts with no settings.
            Registry.CurrentUser.DeleteSubKeyTree(ProductKey);
            // Returned open for reading, so Restore can copy from it.
            return Registry.CurrentUser.OpenSubKey(ProductKey + ".WizardCreatePathTests");
        }

        private static void Restore(RegistryKey backup)
        {
            // false means no error when the wizard wrote no key.
            Registry.CurrentUser.DeleteSubKeyTree(ProductKey, false);
            if (backup == null)
                return;
            using (RegistryKey current = Registry.CurrentUser.CreateSubKey(ProductKey))
                Copy(backup, current);
            // The handle is closed before its key is deleted.
            backup.Close();
            Registry.CurrentUser.DeleteSubKeyTree(ProductKey + ".WizardCreatePathTests");
        }

        private static void Copy(RegistryKey from, RegistryKey to)
        {
            foreach (string name in from.GetValueNames())
                to.SetValue(name, from.GetValue(name), from.GetValueKind(name));
            foreach (string name in from.GetSubKeyNames())
                using (RegistryKey source = from.OpenSubKey(name))
                using (RegistryKey target = to.CreateSubKey(name))
                    Copy(source, target);
        }
    }

    /// <summary>Mono's WinForms can crash when another test thread creates windows at the same time, so this runs alone.</summary>
    [CollectionDefinition("WizardCreatePath", DisableParallelization = true)]
    public class WizardCreatePathCollection : ICollectionFixture<SqlServerStandIn>
    {
    }
}
