/*
 * Runs the update and connect paths end to end against the SQL Server reached through
 * SqlServerStandIn, and checks what they leave in the database and in the registry. Each test
 * fills the pages' private editors by reflection, presses Next page by page and lets Pump run the
 * message loop until the pages' workers have finished. Driver handles modal forms, such as the
 * lock dialog or the optional-update form, from a timer on the UI thread. The constructor saves
 * the product's registry tree and removes it, so the wizard starts with no settings, and Dispose
 * deletes what the test wrote and writes the saved values back. The xUnit collection keeps these
 * tests from running in parallel with others in the same collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Lorbemex.LorvaRex.Provisioning;
using Lorbemex.LorvaRex.Provisioning.Wizard;
using Lorbemex.Provisioning;
using Microsoft.Win32;
using Xunit;
using static Lorbemex.Tests.SqlServerStandIn;

namespace Lorbemex.Tests
{
    /// <summary>
    /// The update and connect paths and the compatibility page as the host joins them (WizardDialog
    /// over a real OBRAZOProvisioningManager, pages filled through their controls, Next pressed page
    /// by page, the running page's manager.Execute against the SQL Server stand-in), and the optional
    /// updates of UpdateDatabaseForm. The product's registry key is restored after each test.
    /// </summary>
    [Collection("SqlServer")]
    public class WizardUpdatePathTests : IDisposable
    {
        /// <summary>
        /// The root that Visual Basic's SaveSetting and GetSetting use; the wizard's connection
        /// settings are read from its MenuSettings subkey.
        /// </summary>
        private const string ProductKey = @"Software\VB and VBA Program Settings\LorvaRex";
        /// <summary>
        /// Keys have the form "path|name", where path is empty for the product key and grows by
        /// "\sub" per level, e.g. "\MenuSettings|ConnectionString".
        /// </summary>
        private readonly Dictionary<string, object> savedSettings = new Dictionary<string, object>();
        /// <summary>
        /// True only when the key existed at construction; Save always returns true, so the key's
        /// presence alone decides.
        /// </summary>
        private readonly bool hadKey;

        public WizardUpdatePathTests()
        {
            // The snapshot is taken before the delete, and deleting with false does not throw when
            // there is no key.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ProductKey))
                hadKey = key != null && Save(key, "");
            Registry.CurrentUser.DeleteSubKeyTree(ProductKey, false);
        }

        public void Dispose()
        {
            // Whatever the test wrote is removed first, so values the wizard added do not survive
            // the restore.
            Registry.CurrentUser.DeleteSubKeyTree(ProductKey, false);
            // Nothing is rewritten when no key existed at the start, leaving the user with none
            // again.
            if (hadKey)
                foreach (var value in savedSettings)
                {
                    // Split at the last '|': the part before it is appended to the product key as
                    // the subkey path, the rest is the value name; Registry.SetValue creates a
                    // missing subkey and picks the value kind from the object's type.
                    int split = value.Key.LastIndexOf('|');
                    Registry.SetValue(@"HKEY_CURRENT_USER\" + ProductKey + value.Key.Substring(0, split), value.Key.Substring(split + 1), value.Value);
                }
        }

        [Fact]
        public void UpdatePathBringsAnOlderDatabaseToTheReleaseWithTheChosenOptionalUpdateAfterTheLockIsFreed()
        {
            // The database starts at release 62.
            string database = OlderDatabase("up");
            // This row is the lock the wizard meets later; the driver below deletes it when the
            // lock dialog appears.
            Scalar(database, "INSERT INTO Semaforo (IDSemaforo, IDUtente, IDFunzione, IDAzione, IDFiliale, IDTipoOggetto, IDOggetto, MachineID, Variato, DataAttivazione) VALUES (9, 1, 0, 1, 0, 120, 7, 'PC-UFFICIO', 0, GETDATE())");
            var manager = new OBRAZOProvisioningManager();
            manager.Initialize();
            using (var dialog = new WizardDialog(manager))
            {
                // Shown so the pages have handles and their workers can report back through the
                // message loop.
                dialog.Show();
                var wizard = (WizardControl)dialog.Controls[0];
                // Operation 1 is update.
                ToUpdateOrConnect(wizard, 1);
                Editor<CheckEdit>(wizard, "databaseUpdateControl", "checkDatabaseTrustedConnection").Checked = false;
                Editor<ComboBoxEdit>(wizard, "databaseUpdateControl", "comboBoxPcName").EditValue = SqlServerStandIn.Server;
                Editor<TextEdit>(wizard, "databaseUpdateControl", "textDatabaseUserName").EditValue = "sa";
                Editor<TextEdit>(wizard, "databaseUpdateControl", "textDatabasePassword").EditValue = "Sa-Passw0rd";
                // After the connection check, Choose waits until the database appears in the
                // page's list.
                Editor<SimpleButton>(wizard, "databaseUpdateControl", "buttonCheckConnection").PerformClick();
                Choose(wizard, "databaseUpdateControl", database);
                // Both Next being enabled and SqlAgentActive are awaited before Next; the path
                // below then passes through the scheduling page.
                Pump(() => Editor<SimpleButton>(wizard, "databaseUpdateControl", "buttonDatabaseNext").Enabled && wizard.SqlAgentActive);
                Next(wizard, "databaseUpdateControl");

                // The backup page lists the optional updates of the configuration; one is ticked.
                var updates = Editor<CheckedListBoxControl>(wizard, "databaseBackupControl", "availableUpdateListBox");
                // The item is found by its text rather than its position; its effect shows later
                // as IDVoce 8 set.
                Assert.Contains("Categorie contributive", Enumerable.Range(0, updates.Items.Count).Select(i => updates.GetItemText(updates.Items[i])));
                updates.SetItemChecked(Enumerable.Range(0, updates.Items.Count).First(i => updates.GetItemText(updates.Items[i]) == "Categorie contributive"), true);
                Next(wizard, "databaseBackupControl");
                Next(wizard, "schedulingBackupControl");

                // The licence stand-in refuses, so activation is put off; Next then meets the lock.
                bool lockShown = false;
                // The timer hands every open form to the handler on each tick; lockShown makes it
                // act only on the first lock dialog, even though ticks keep coming while that
                // dialog is open.
                using (Driver(form =>
                {
                    var lockDialog = form as DatabaseLockDialog;
                    if (lockDialog == null || lockShown)
                        return;
                    lockShown = true;
                    // The row is deleted before Retry is pressed, so the retry finds the lock
                    // gone.
                    Scalar(database, "DELETE FROM Semaforo WHERE IDSemaforo = 9");
                    Editor<SimpleButton>(lockDialog, "buttonRetry").PerformClick();
                }))
                {
                    ((ActivationControl)wizard.Pages["activationControl"].Control).DelayActivation = true;
                    Next(wizard, "activationControl");
                    // The run has ended once the result is no longer zero.
                    Pump(() => wizard.ProvisioningExecutionResult != 0);
                }

                Assert.True(lockShown);
                // Failures supplies the messages of any failed actions as the assertion text.
                Assert.True((int)OBRAZOProvisioningManager.DMTExecutionResult.DelayActivation == dialog.ProvisioningExecutionResult, Failures(manager));
                // The update lifts the database from release 62 to 64, sets the ticked item 8,
                // leaves item 9 off and empties the lock table.
                Assert.Equal(64, Scalar(database, "SELECT MAX(IDRelease) FROM Release"));
                Assert.Equal(true, Scalar(database, "SELECT Stato FROM VoceDaAggiornare WHERE IDVoce = 8"));
                Assert.Equal(false, Scalar(database, "SELECT Stato FROM VoceDaAggiornare WHERE IDVoce = 9"));
                Assert.Equal(0, Scalar(database, "SELECT COUNT(*) FROM Semaforo"));
                // The stored connection string holds provider, catalog and server only, with no
                // user or password.
                Assert.Equal("Provider=SQLOLEDB.1;Initial Catalog=" + database + ";Data Source=" + SqlServerStandIn.Server, Setting("ConnectionString"));
            }
        }

        [Fact]
        public void ConnectPathWritesTheConnectionStringsOfTheChosenDatabase()
        {
            string database = DatabaseActionsTests.CreateDatabase("cn");
            // The login must be a user of the program. sa opens every database of the shared stand-in
            // at once, where a login without access waits for SqlClient's retry on each of them.
            Scalar(database, "INSERT INTO Utente (IDUtente, Utente, AutentificaNT, Amministratore, AccountBloccato) VALUES (2, 'sa', 0, 0, 0)");
            var manager = new OBRAZOProvisioningManager();
            manager.Initialize();
            using (var dialog = new WizardDialog(manager))
            {
                dialog.Show();
                var wizard = (WizardControl)dialog.Controls[0];
                // Operation 2 is connect.
                ToUpdateOrConnect(wizard, 2);
                Editor<CheckEdit>(wizard, "databaseConnectControl", "checkEditTrustedConnection").Checked = false;
                Editor<ComboBoxEdit>(wizard, "databaseConnectControl", "comboBoxEditServerName").EditValue = SqlServerStandIn.Server;
                Editor<TextEdit>(wizard, "databaseConnectControl", "textEditUtente").Text = "sa";
                Editor<TextEdit>(wizard, "databaseConnectControl", "textEditPassword").Text = "Sa-Passw0rd";
                // The list is opened as a user would before Choose waits for the database in it.
                Editor<ImageComboBoxEdit>(wizard, "databaseConnectControl", "imageComboBoxDbName").ShowPopup();
                Choose(wizard, "databaseConnectControl", database);
                // Next must be enabled as soon as the database is chosen.
                Assert.True(Editor<SimpleButton>(wizard, "databaseConnectControl", "buttonDatabaseNext").Enabled);
                Next(wizard, "databaseConnectControl");

                ((ActivationControl)wizard.Pages["activationControl"].Control).DelayActivation = true;
                Next(wizard, "activationControl");
                // As on the update path, the run has ended once the result is non-zero.
                Pump(() => wizard.ProvisioningExecutionResult != 0);

                Assert.True((int)OBRAZOProvisioningManager.DMTExecutionResult.DelayActivation == dialog.ProvisioningExecutionResult, Failures(manager));
                Assert.Equal("Provider=SQLOLEDB.1;Initial Catalog=" + database + ";Data Source=" + SqlServerStandIn.Server, Setting("ConnectionString"));
                // The ODBC string holds no credentials either, and TrustedConnection is stored as
                // the string "0" for the unchecked box.
                Assert.Equal("Driver={SQL Server};SERVER=" + SqlServerStandIn.Server + ";DATABASE=" + database, Setting("OdbcConnectionString"));
                Assert.Equal("0", Setting("TrustedConnection"));
            }
        }

        [Theory]
        [InlineData(StartProvisioningFrom.ClientGreaterServer, 1)]
        [InlineData(StartProvisioningFrom.DBNoCompatible, 2)]
        public void CompatiblePageNextGoesToTheDatabaseChoiceWithTheHostsOperation(StartProvisioningFrom startFrom, int operation)
        {
            var manager = new OBRAZOProvisioningManager();
            manager.Initialize();
            using (var dialog = new WizardDialog(manager, true))
            {
                // Versions, operation and start reason are set before Show, and the dialog must
                // then open on the compatibility page.
                dialog.DatabaseVersion = "3.9.8";
                dialog.ClientVersion = "3.9.9";
                dialog.DatabaseOperationIndex = operation;
                dialog.StartFrom = startFrom;
                dialog.Show();
                var wizard = (WizardControl)dialog.Controls[0];
                Assert.True(wizard.Pages["databaseCompatibleControl"].Control.Enabled);
                // The page's Next button is clicked directly; the wizard must move to the database
                // choice, keep the operation the host set, and leave the dialog shown.
                Editor<SimpleButton>(wizard, "databaseCompatibleControl", "buttonNext").PerformClick();
                Assert.True(wizard.Pages["databaseStartControl"].Control.Enabled);
                Assert.Equal(operation, wizard.DatabaseOperationIndex);
                Assert.True(dialog.Visible);
            }
        }

        [Fact]
        public void UpdateDatabaseFormAppliesOnlyTheCheckedOptionalUpdates()
        {
            string database = OlderDatabase("uf");
            // The older database is first run through UpdateDatabaseAction with MustExecute set,
            // whose Execute must report DatabaseUpdatedState before the form is tried.
            var update = new UpdateDatabaseAction(2) { MustExecute = true, DatabaseName = database, ConnectionString = SqlServerStandIn.Builder(database).ConnectionString };
            Assert.IsType<DatabaseUpdatedState>(update.Execute(false));
            var manager = new OBRAZOProvisioningManager();
            manager.Initialize();
            // Keeps the handler from acting twice on the same form across timer ticks.
            bool clicked = false;
            int result;
            using (Driver(form =>
            {
                var updateForm = form as UpdateDatabaseForm;
                if (updateForm != null && updateForm.Visible && !clicked)
                {
                    clicked = true;
                    var list = Editor<CheckedListBoxControl>(updateForm, "availableUpdateListBox");
                    // Both optional updates must be listed in this order; ticking index 1 picks
                    // the second.
                    Assert.Equal(new[] { "Categorie contributive", "Nomenclatura combinata" }, Enumerable.Range(0, list.Items.Count).Select(i => list.GetItemText(list.Items[i])));
                    list.SetItemChecked(1, true);
                    // OK opens the modal progress form: clicked later, so this tick ends first.
                    updateForm.BeginInvoke((Action)Editor<SimpleButton>(updateForm, "okButton").PerformClick);
                }
                else if (form.GetType().Name == "MessageBoxForm")
                    form.Close();
            }))
                result = manager.Areas["DbArea"].Actions["UpdateDatabaseAction"].ShowWizardDialog(IntPtr.Zero, SqlServerStandIn.Builder(database).ConnectionString, database);

            // Continue is expected, with item 9 set and item 8 left off, the reverse of the wizard
            // test above.
            Assert.Equal((int)FormExitCode.Continue, result);
            Assert.Equal(false, Scalar(database, "SELECT Stato FROM VoceDaAggiornare WHERE IDVoce = 8"));
            Assert.Equal(true, Scalar(database, "SELECT Stato FROM VoceDaAggiornare WHERE IDVoce = 9"));
        }

        #region helpers

        /// <summary>Welcome, server search skipped, then the database choice set to operation and Next.</summary>
        private static void ToUpdateOrConnect(WizardControl wizard, int operation)
        {
            Next(wizard, "welcomeControl");
            // Ticking the jump box skips the server search.
            Editor<CheckEdit>(wizard, "serverSearchControl", "checkEditJumpControl").Checked = true;
            Next(wizard, "serverSearchControl");
            // Set before Next, as in the navigation tests.
            wizard.DatabaseOperationIndex = operation;
            Next(wizard, "databaseStartControl");
        }

        /// <summary>Waits for the page's database list and picks database from it, as a click on the entry does.</summary>
        private static void Choose(WizardControl wizard, string page, string database)
        {
            var list = Editor<ImageComboBoxEdit>(wizard, page, "imageComboBoxDbName");
            // Looked up afresh at each call, because the worker fills the list after the page
            // opens; each item's Value is cast to WizardDatabaseInfo and matched by Name.
            Func<ImageComboBoxItem> entry = () => list.Properties.Items.Cast<ImageComboBoxItem>().FirstOrDefault(i => ((WizardDatabaseInfo)i.Value).Name == database);
            Pump(() => entry() != null);
            // Selecting the index acts as a click on the entry.
            list.SelectedIndex = list.Properties.Items.IndexOf(entry());
            // EditValue and Value are compared as objects, so the editor must hold that very item
            // value before Choose returns.
            Pump(() => list.EditValue == entry().Value);
        }

        /// <summary>Next as the page's own button does it: the wizard must then show another page.</summary>
        private static void Next(WizardControl wizard, string page)
        {
            // The page must be current before Next, or the test stops with the page's name in the
            // message.
            Assert.True(wizard.Pages[page].Control.Enabled, page + " is not the current page");
            wizard.Pages[page].NextPage();
            // The wizard has moved on once this page is disabled; if Next is refused, Pump fails
            // when its rounds run out.
            Pump(() => !wizard.Pages[page].Control.Enabled);
        }

        private static T Editor<T>(WizardControl wizard, string page, string field)
        {
            return Editor<T>(wizard.Pages[page].Control, field);
        }

        private static T Editor<T>(Control control, string field)
        {
            // Without DeclaredOnly, public and protected fields of base classes are found too,
            // while private ones are found only on the runtime type itself.
            return (T)control.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
        }

        /// <summary>Hands every open form to act on the UI thread, also while a modal dialog runs.</summary>
        private static IDisposable Driver(Action<Form> act)
        {
            // A Windows Forms timer ticks through the message loop on the UI thread, so it keeps
            // firing inside a modal dialog's own loop; returning it lets using stop and dispose
            // it.
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += delegate
            {
                // The open forms are copied first, since act may close one and change the
                // collection while it is read.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    act(form);
            };
            timer.Start();
            return timer;
        }

        /// <summary>Runs the message loop until done holds, so the pages' workers can complete.</summary>
        private static void Pump(Func<bool> done)
        {
            // At most 1200 rounds of 50 ms, about a minute plus the time spent in DoEvents; the
            // final assertion fails the test if done still does not hold.
            for (int i = 0; i < 1200 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.True(done());
        }

        private static string Failures(ProvisioningManager manager)
        {
            // Joins with "; " the messages of every action whose last state is an ErrorState; the
            // text is empty when none failed.
            return string.Join("; ", manager.Areas.SelectMany(a => a.Actions).Select(a => a.LastExecutionState).OfType<ErrorState>().Select(e => e.Message));
        }

        /// <summary>A database taken back to release 62 (3.9.7); the update scripts re-apply idempotently.</summary>
        private static string OlderDatabase(string prefix)
        {
            string database = DatabaseActionsTests.CreateDatabase(prefix);
            // Afterwards MAX(IDRelease) is 62, the value the update test starts from.
            Scalar(database, "DELETE FROM Release WHERE IDRelease > 62");
            Scalar(database, "DROP TABLE HUB_Servizi");
            return database;
        }

        private static object Setting(string name)
        {
            // Registry.GetValue returns null here both when the key is missing and when the value
            // is.
            return Registry.GetValue(@"HKEY_CURRENT_USER\" + ProductKey + @"\MenuSettings", name, null);
        }

        private bool Save(RegistryKey key, string path)
        {
            // Values are stored under path plus "|" and the name, and subkeys recurse with "\name"
            // appended, so the root's path is empty; the constant true lets the call sit inside
            // the hadKey expression.
            foreach (string name in key.GetValueNames())
                savedSettings[path + "|" + name] = key.GetValue(name);
            foreach (string name in key.GetSubKeyNames())
                using (RegistryKey sub = key.OpenSubKey(name))
                    Save(sub, path + @"\" + name);
            return true;
        }

        #endregion
    }
}
