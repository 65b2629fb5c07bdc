/*
 * Checks single wizard pages by building each page, reaching its private editors and buttons with
 * F, and driving them as a user or a finished background worker would. Worker results are built
 * with Done and handed straight to the page's RunWorkerCompleted handlers through Call. Host shows
 * the page on a form when a check needs live window handles, such as an open drop-down or popup.
 * Validate and Type push input through the editors' own validation and message handling, so masks
 * and mandatory-field rules act as at run time instead of being bypassed by a direct property set.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Utils.Localization;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Lorbemex.LorvaRex.Provisioning.Wizard;
using Xunit;

namespace Lorbemex.Tests
{
    /// <summary>
    /// The editor behaviours the wizard pages rest on, checked through the pages' own controls
    /// (private ones reached by reflection); nothing here needs a SQL server.
    /// </summary>
    public class WizardEditorBehaviourTests
    {
        /// <summary>
        /// DeclaredOnly limits every lookup to members written on the searched type itself, so F
        /// sees only fields of the page's own class, and Call has to climb the base types by hand
        /// to reach inherited methods such as OnValidating or WndProc.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static T F<T>(object o, string name)
        {
            // When no field of that name is declared on the runtime type, GetField gives null and
            // the GetValue call throws; a field of another type fails at the cast, and F<bool>
            // unboxes the stored flag.
            return (T)o.GetType().GetField(name, Any).GetValue(o);
        }

        static object Call(object o, string name, params object[] args)
        {
            // The walk goes from the runtime type up to object and invokes the first declaration
            // it meets, so a method redeclared by a subclass is found before the base one; two
            // overloads of one name on the same level make GetMethod throw.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, Any);
                if (m != null)
                    return m.Invoke(o, args);
            }
            // Reached only when no class in the chain declares the name.
            throw new MissingMethodException(name);
        }

        /// <summary>The page on a shown form, as in the wizard dialog.</summary>
        static Form Host(Control page)
        {
            // Showing the form creates the window handles that drop-downs, popups and message
            // handling need; the caller's using disposes the form, and the page with it.
            Form form = new Form();
            form.Controls.Add(page);
            form.Show();
            return form;
        }

        static RunWorkerCompletedEventArgs Done(string[] columns, params object[][] rows)
        {
            DataTable table = new DataTable();
            // Each column's type comes from the first row: bool, int, otherwise string, so a null
            // there gives a string column; the first database row { name, false, true, null }
            // yields string, bool, bool, string. At least one row is required, since rows[0] is
            // read.
            for (int i = 0; i < columns.Length; i++)
                table.Columns.Add(columns[i], rows[0][i] is bool ? typeof(bool) : rows[0][i] is int ? typeof(int) : typeof(string));
            foreach (object[] row in rows)
                table.Rows.Add(row);
            // The table travels as Result with no error and no cancellation, the shape a normally
            // finished worker hands its completed handler; the backup test reads it back through
            // Result to get a plain table.
            return new RunWorkerCompletedEventArgs(table, null, false);
        }

        /// <summary>Validates as a focus change does; the error text shown, or null when accepted.</summary>
        static string Validate(Control editor)
        {
            string error = null;
            // The handler only records the text the editor reports; it is attached by reflection
            // because the event is looked up by name on whichever editor is passed.
            InvalidValueExceptionEventHandler seen = delegate(object s, InvalidValueExceptionEventArgs e) { error = e.ErrorText; };
            EventInfo invalid = editor.GetType().GetEvent("InvalidValue");
            invalid.AddEventHandler(editor, seen);
            CancelEventArgs args = new CancelEventArgs();
            // OnValidating is called directly in place of a focus change, and only args.Cancel
            // decides between rejected and accepted.
            Call(editor, "OnValidating", args);
            // Detached at once, so repeated calls on one editor do not stack handlers that keep
            // writing to old locals.
            invalid.RemoveEventHandler(editor, seen);
            return args.Cancel ? error : null;
        }

        /// <summary>Types at the end of the text through WM_CHAR, as the keyboard does.</summary>
        static string Type(TextBox box, string keys)
        {
            foreach (char c in keys)
            {
                // The caret goes to the end before every character, so each key is appended even
                // if the editor moved the selection.
                box.SelectionStart = box.Text.Length;
                // Sending the message through WndProc rather than setting Text lets the editor's
                // key filtering and masks accept or drop each character; reading Handle creates
                // the window when it does not exist yet.
                Call(box, "WndProc", Message.Create(box.Handle, 0x0102, (IntPtr)c, IntPtr.Zero));
            }
            return box.Text;
        }

        [Fact]
        public void CreatePageKeepsNullCredentialsAndAServerChangeDropsTheDatabaseChoice()
        {
            // Both constructors clear the database list while its EditValue handler dereferences the value.
            new DatabaseUpdateControl();
            // UserName stays null while the box behind it shows an empty string, so no value is
            // invented for an untouched field.
            DatabaseCreateControl page = new DatabaseCreateControl();
            Assert.Null(page.UserName);
            Assert.Equal("", F<TextEdit>(page, "textDatabaseUserName").Text);
            using (Host(page))
            {
                // Two databases are reported: the first absent and empty, the second present at
                // release "5.0". The handler must choose the first, enable Next, clear its
                // completion flag and open the list for the user.
                Call(page, "databaseEnumerationWork_RunWorkerCompleted", null, Done(new[] { "DATABASE_NAME", "DATABASE_PRESENT", "DATABASE_EMPTY", "DATABASE_RELEASE" },
                    new object[] { "LorvaRex", false, true, null }, new object[] { "Vecchio", true, false, "5.0" }));
                SimpleButton next = F<SimpleButton>(page, "buttonDatabaseNext");
                Assert.Equal("LorvaRex", page.DatabaseName);
                Assert.True(next.Enabled);
                Assert.False(F<bool>(page, "databaseEnumerationWorkCompleted"));
                Assert.True(F<ImageComboBoxEdit>(page, "imageComboBoxDbName").DroppedDown);

                // Setting the server through EditValue, as a selection does, must drop the
                // database choice, which shows as Next being disabled again.
                F<ComboBoxEdit>(page, "comboBoxPcName").EditValue = "SRV2";
                Assert.False(next.Enabled);
            }
        }

        [Fact]
        public void ConnectPageListsReopenOnTheSecondPassWithNothingChosen()
        {
            DatabaseConnectControl page = new DatabaseConnectControl();
            using (Host(page))
            {
                // The suggestion is set before the server list arrives, and the list does not
                // contain it, yet ServerName must keep it.
                page.ServerNameSuggest = "SRV";
                Call(page, "dataSourceBackgroundWorker_RunWorkerCompleted", null, Done(new[] { "ServerName", "InstanceName", "IsClustered", "Version" },
                    new object[] { "ALTRO", "SQL1", "No", "11.0" }));
                ComboBoxEdit servers = F<ComboBoxEdit>(page, "comboBoxEditServerName");
                Assert.Equal("SRV", page.ServerName);
                Assert.False(F<bool>(page, "dataSourceWorkCompleted"));
                Assert.True(servers.DroppedDown);

                // The first database is accessible but not usable, the second usable but not
                // accessible; the page must leave EditValue null, keep Next off, clear its flag
                // and open the list again.
                Call(page, "databaseBackgroundWorker_RunWorkerCompleted", null, Done(new[] { "DATABASE_NAME", "DATABASE_ACCESSIBLE", "DATABASE_USEABLE", "DATABASE_RELEASE" },
                    new object[] { "Vecchio", true, false, "4.0" }, new object[] { "Chiuso", false, true, "6.0" }));
                ImageComboBoxEdit databases = F<ImageComboBoxEdit>(page, "imageComboBoxDbName");
                Assert.Null(databases.EditValue);
                Assert.False(F<SimpleButton>(page, "buttonDatabaseNext").Enabled);
                Assert.False(F<bool>(page, "databaseWorkCompleted"));
                Assert.True(databases.DroppedDown);
            }
        }

        [Fact]
        public void EmptyMandatoryFieldsAreRejectedWithTheirMessage()
        {
            DatabaseCreateControl create = new DatabaseCreateControl();
            ComboBoxEdit server = F<ComboBoxEdit>(create, "comboBoxPcName");
            // An empty server combo is rejected with the mandatory-field message; once EditValue
            // holds a value, the same call passes.
            Assert.Equal("Campo obbligatorio", Validate(server));
            server.EditValue = "SRV";
            Assert.Null(Validate(server));

            DatabaseConnectControl connect = new DatabaseConnectControl();
            TextEdit user = F<TextEdit>(connect, "textEditUtente");
            // The user name on the connect page follows the same rule, set through Text.
            Assert.Equal("Campo obbligatorio", Validate(user));
            user.Text = "sa";
            Assert.Null(Validate(user));
        }

        [Fact]
        public void ItalianTextsSetAfterThePagesAreBuiltAreShown()
        {
            // The active localizer is cleared before the dialog is built, so the Italian texts
            // checked below have to come from what the wizard sets itself.
            XtraLocalizer<StringId>.Active = null;
            using (WizardDialog dialog = new WizardDialog(null))
            {
                WizardControl wizard = (WizardControl)dialog.Controls[0];
                WizardPage page = wizard.Pages["securityUsersControl"];
                wizard.SetCurrentPage(page);
                F<TextEdit>(page.Control, "textEditPassWord").Text = "segreta";
                TextEdit confirm = F<TextEdit>(page.Control, "textEditPassWord2");
                // The confirmation differs from the password in its last letter, so its validation
                // must fail with the invalid-value message.
                confirm.Text = "segreto";
                Assert.Equal("Valore non valido", Validate(confirm));

                // OnOpening is raised as a right-click would raise it before the menu appears; the
                // last item must then carry the Italian select-all text.
                Call(confirm.ContextMenuStrip, "OnOpening", new CancelEventArgs());
                Assert.Equal("Seleziona tutto", confirm.ContextMenuStrip.Items[confirm.ContextMenuStrip.Items.Count - 1].Text);
            }
        }

        [Fact]
        public void MasksBlockWrongKeysButTakeTextSetFromCode()
        {
            ActivationControl activation = new ActivationControl();
            TextEdit code = F<TextEdit>(activation, "textActivationCode");
            TextEdit serial = F<TextEdit>(activation, "textActivationSerialNumber");
            CompanyData1Control company = new CompanyData1Control();
            TextEdit postalCode = F<TextEdit>(company, "textCompanyData1PostalCode");
            DatabaseConnectControl connect = new DatabaseConnectControl();
            // Trusted connection is turned off first, the mode in which the password editor is
            // used.
            connect.TrustedConnection = false;
            TextEdit password = F<TextEdit>(connect, "textEditPassword");

            // Text set from code is kept, dashes included; the code is compared with dashes
            // removed, so that check holds whether or not the editor keeps them, while the serial
            // must come back unchanged.
            code.Text = "0A1B-2C3D-4E5F";
            serial.Text = "A123-BCDEF-12";
            Assert.Equal("0A1B2C3D4E5F", code.Text.Replace("-", ""));
            Assert.Equal("A123-BCDEF-12", serial.Text);

            // Emptied first, so typing starts from no text.
            code.Text = "";
            // Typed keys meet the masks: "AG-B" keeps only A and B; "0011a89" loses the letter and
            // stops at five digits, dropping the final 9; "pa ss" loses the space.
            Assert.Equal("AB", Type(code, "AG-B"));
            Assert.Equal("00118", Type(postalCode, "0011a89"));
            Assert.Equal("pass", Type(password, "pa ss"));
        }

        [Fact]
        public void TownPopupFillsTownPostalCodeAndTownId()
        {
            CompanyData1Control page = new CompanyData1Control();
            using (Host(page))
            {
                PopupContainerEdit city = F<PopupContainerEdit>(page, "popupContainerEditCompanyData1City");
                // The town grid is the first control inside the popup.
                GridControl grid = (GridControl)city.Properties.PopupControl.Controls[0];

                city.ShowPopup();
                ((GridView)grid.MainView).FocusedRowHandle = 2;
                city.ClosePopup();
                Assert.Equal("Napoli", city.EditValue);
                Assert.Equal("80121", page.Cap);
                Assert.Equal(3, page.IDComune);

                city.ShowPopup();
                ((GridView)grid.MainView).FocusedRowHandle = 0;
                // The second route presses Return on the grid's first child control, committing
                // row 0: Roma, 00118, id 1.
                Control rows = grid.Controls[0];
                Call(rows, "ProcessDialogKey", Keys.Return);
                Assert.Equal("Roma", city.EditValue);
                Assert.Equal("00118", page.Cap);
                Assert.Equal(1, page.IDComune);
            }
        }

        [Fact]
        public void CheckedOptionalUpdatesGiveTheirIDVoce()
        {
            DatabaseBackupControl page = new DatabaseBackupControl();
            using (Host(page))
            {
                // Done infers an int IDVoce column from the value 7 and a string NomeVoce column;
                // the second argument is passed as null.
                page.SetAvailableOptionUpdatesList((DataTable)Done(new[] { "IDVoce", "NomeVoce" },
                    new object[] { 7, "Primo" }, new object[] { 12, "Secondo" }, new object[] { 30, "Terzo" }).Result, null);
                // Items 0 and 2 are ticked, so the first and third IDs, 7 and 30, come back in
                // list order and 12 is left out.
                page.availableUpdateListBox.SetItemChecked(0, true);
                page.availableUpdateListBox.SetItemChecked(2, true);
                Assert.Equal(new[] { 7, 30 }, page.SelectedUpdateList);
            }
        }

        [Fact]
        public void LicencePageStartsWithNoLicenceAndAPickEnablesNext()
        {
            ActivationControl page = new ActivationControl();
            LookUpEdit licence = F<LookUpEdit>(page, "lookupActivationLicenseType");
            SimpleButton next = F<SimpleButton>(page, "buttonActivationNext");
            // The licence lookup starts with no value and Next off.
            Assert.Null(licence.EditValue);
            Assert.False(next.Enabled);

            // Choosing the first entry gives the lookup a value, which must enable Next and the
            // total-licence spin editor.
            licence.SelectedIndex = 0;
            Assert.NotNull(licence.EditValue);
            Assert.True(next.Enabled);
            Assert.True(F<SpinEdit>(page, "spinEditTotalLicense").Enabled);
        }
    }
}
