/*
 * Reproduces single faults through the provisioning classes as the program wires them: a web-order
 * copy action, the wizard's activation page, its database connect page and its page backgrounds.
 * Each wizard test builds a WizardDialog with no manager, takes the WizardControl as its first
 * child control, and reaches pages through Pages by name. Field and Call reach private members by
 * reflection, so renaming those members breaks the tests at run time rather than at build.
 */
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using DevExpress.XtraEditors;
using Lorbemex.LorvaRex.Provisioning;
using Lorbemex.LorvaRex.Provisioning.Wizard;
using Xunit;

namespace Lorbemex.Tests
{
    /// <summary>
    /// Slips of the first commit, each run through the classes as the program joins them.
    /// </summary>
    public class SlipsTests
    {
        private static object Field(object target, string name)
        {
            // GetField returns null for an unknown name, which then fails here as a null
            // reference.
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        private static void Call(object target, string name, params object[] args)
        {
            // Exceptions thrown by the invoked method arrive wrapped in TargetInvocationException.
            target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        [Fact]
        public void WebOrderFileCopyIsNotRepeatedOnceCopied()
        {
            var action = new WebOrderFileCoyAction(1);
            var copied = new WebOrderFileCopiedState();
            action.LastExecutionState = copied;

            // With an already-copied last state, Execute must hand back that same state object
            // rather than copy again.
            Assert.Same(copied, action.Execute(false));
        }

        [Fact]
        public void ActivationWritesTheSerialIntoTheSerialRow()
        {
            using (var dialog = new WizardDialog(null))
            {
                var wizard = (WizardControl)dialog.Controls[0];
                var activation = (ActivationControl)wizard.Pages["activationControl"].Control;
                // The serial is given with dashes; the other activation arguments are empty.
                wizard.SetActivationDataOnUpdate(null, 0, "", "", "ABCD-12345-EF");

                // InitLicenceRow is private and builds the licence row from the serial set above.
                Call(activation, "InitLicenceRow");

                // The serial is expected in Descrizione of the '*IDSW___' row with its dashes
                // removed.
                Assert.Equal("ABCD12345EF", activation.ModuleTable.Select("NomeCompSW = '*IDSW___'")[0]["Descrizione"]);
            }
        }

        [Fact]
        public void UpdatePreselectsTheFirstLicenceHoldingTheEnabledModules()
        {
            using (var dialog = new WizardDialog(null))
            {
                var wizard = (WizardControl)dialog.Controls[0];
                var activation = (ActivationControl)wizard.Pages["activationControl"].Control;
                var enabled = new DataTable("ComponenteSwAbilitata");
                enabled.Columns.Add("NomeCompSW", typeof(string));
                enabled.Columns.Add("NumeroLicenze", typeof(int));
                License first = new DatabaseConfigurationData().LicenseList[0];
                // One module of the first licence, with 3 licences.
                enabled.Rows.Add(first.Modules[0], 3);
                // IsUpdate is set before the data arrives, so the update path chooses the licence.
                activation.IsUpdate = true;

                wizard.SetActivationDataOnUpdate(enabled, 0, "", "", "");

                var licence = (License)((LookUpEdit)Field(activation, "lookupActivationLicenseType")).EditValue;
                // The lookup must hold the first licence whose modules include the enabled one.
                Assert.Equal(first.Licenza, licence.Licenza);
            }
        }

        [Fact]
        public void ServerListKeepsOnlySqlServer2008R2AndLater()
        {
            using (var dialog = new WizardDialog(null))
            {
                var control = ((WizardControl)dialog.Controls[0]).Pages["databaseConnectControl"].Control;
                var servers = new DataTable();
                foreach (var column in new[] { "ServerName", "InstanceName", "IsClustered", "Version" })
                    servers.Columns.Add(column, typeof(string));
                // Version 9.00 is below 2008 R2 and 15.0 above it, so only NEW may remain.
                servers.Rows.Add("OLD", "", "No", "9.00.5000.00");
                servers.Rows.Add("NEW", "", "No", "15.0.2000.5");

                // Calls the worker's completion handler directly with the table as Result, as the
                // finished server search would.
                Call(control, "dataSourceBackgroundWorker_RunWorkerCompleted", control, new System.ComponentModel.RunWorkerCompletedEventArgs(servers, null, false));

                var listed = ((ComboBoxEdit)Field(control, "comboBoxEditServerName")).Properties.Items;
                Assert.Equal("NEW", Assert.Single(listed).ToString());
            }
        }

        /// <summary>
        /// The page images are all the same blank placeholder, so each bitmap handed out by the
        /// product's resources is tagged with its resource name while the wizard is built.
        /// </summary>
        private class NamingResourceManager : ResourceManager
        {
            private readonly ResourceManager inner;

            public NamingResourceManager(ResourceManager inner)
            {
                this.inner = inner;
            }

            public override object GetObject(string name, CultureInfo culture)
            {
                object value = inner.GetObject(name, culture);
                // Only images are tagged, each with the resource name it was fetched by.
                if (value is Image)
                    ((Image)value).Tag = name;
                return value;
            }

            public override string GetString(string name, CultureInfo culture)
            {
                // Strings pass through unchanged.
                return inner.GetString(name, culture);
            }
        }

        [Fact]
        public void ServerSearchPageShowsItsOwnBackground()
        {
            Type resources = typeof(WizardControl).Assembly.GetType("Lorbemex.LorvaRex.Provisioning.Properties.Resources");
            // resourceMan is the static cache behind the Resources.ResourceManager property, so
            // replacing it routes the wizard's image lookups through the wrapper.
            FieldInfo manager = resources.GetField("resourceMan", BindingFlags.NonPublic | BindingFlags.Static);
            // Reading the property first fills the cache, so inner is the real manager.
            var inner = (ResourceManager)resources.GetProperty("ResourceManager", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            manager.SetValue(null, new NamingResourceManager(inner));
            try
            {
                using (var dialog = new WizardDialog(null))
                {
                    var wizard = (WizardControl)dialog.Controls[0];
                    Assert.Equal("ServerSearchPage", wizard.Pages["serverSearchControl"].Control.BackgroundImage.Tag);
                }
            }
            finally
            {
                // Puts the real manager back so later tests in the same process are unaffected.
                manager.SetValue(null, inner);
            }
        }
    }
}
