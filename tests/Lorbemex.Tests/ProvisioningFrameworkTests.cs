/*
 * Runs the provisioning framework through a real manager and checks the results its areas and
 * actions leave behind. NewManager subscribes to ReportProgress and logs each area event as "When
 * Name", so a test can assert the exact order of the run and where it stopped. Two tests point
 * ProvisioningRegistrySettings at a throwaway HKCU key to set timeouts, and they delete that key
 * in finally. The last test reads the embedded .dat resources into typed DataTables.
 */
using System.Collections.Generic;
using System.Data;
using Lorbemex.LorvaRex.Provisioning;
using Lorbemex.Provisioning;
using Lorbemex.Provisioning.FileDat;
using Microsoft.Win32;
using Xunit;

namespace Lorbemex.Tests
{
    /// <summary>
    /// The provisioning framework run through the product's own manager, areas and actions.
    /// Actions left with MustExecute false report success without touching a server.
    /// </summary>
    public class ProvisioningFrameworkTests
    {
        /// <summary>
        /// Relative to HKEY_CURRENT_USER; the tests delete its parent, Software\Lorbemex.Tests, so
        /// nothing is left behind.
        /// </summary>
        private const string TestKey = @"Software\Lorbemex.Tests\MenuSettings";

        private static OBRAZOProvisioningManager NewManager(List<string> progress)
        {
            var manager = new OBRAZOProvisioningManager();
            manager.Initialize();
            // Every ReportProgress event carries a ProvisioningArea as CurrentObject; the cast
            // would throw for any other object.
            manager.ReportProgress += (s, e) => progress.Add(e.When + " " + ((ProvisioningArea)e.CurrentObject).Name);
            return manager;
        }

        [Fact]
        public void ExecuteRunsTheChosenAreasInOrderAndKeepsEachState()
        {
            var progress = new List<string>();
            var manager = NewManager(progress);
            // Areas switched off raise no events, so the list holds only the five other areas,
            // each with a Before then an After entry.
            manager.Areas["SecurityUsersArea"].MustExecute = false;
            manager.Areas["FileCopyArea"].MustExecute = false;

            Assert.True(manager.Execute(false));

            Assert.Equal(new[] { "Before DbArea", "After DbArea", "Before RegistryArea", "After RegistryArea", "Before ReportArea", "After ReportArea",
                "Before CompanyDataArea", "After CompanyDataArea", "Before ActivationArea", "After ActivationArea" }, progress);
            Assert.IsType<DatabaseUpdatedState>(manager.Areas["DbArea"].Actions["UpdateDatabaseAction"].LastExecutionState);
            Assert.IsType<BackupSchedulatedState>(manager.Areas["DbArea"].Actions["SchedulingBackupAction"].LastExecutionState);
            // A null LastExecutionState shows that the action of a skipped area never ran.
            Assert.Null(manager.Areas["SecurityUsersArea"].Actions["SecurityUsersAction"].LastExecutionState);
        }

        [Fact]
        public void AnErrorInAGlobalFaultAreaStopsTheRun()
        {
            var progress = new List<string>();
            var manager = NewManager(progress);
            var activation = (ActivationAction)manager.Areas["ActivationArea"].Actions["ActivationAction"];
            activation.MustExecute = true;
            // Port 1 on the loopback address refuses the connection, so the activation fails at
            // once.
            activation.DatabaseConnectionStringBuilder.DataSource = "127.0.0.1,1";
            activation.DatabaseConnectionStringBuilder.InitialCatalog = "Nessuno";
            // A short connection timeout from the registry keeps the refused connection quick.
            using (RegistryKey settings = Registry.CurrentUser.CreateSubKey(TestKey))
                settings.SetValue("ProvisioningConnectionTimeout", "2");
            // Registers the key only after its values are written and before Execute, so the
            // 2-second timeout is in effect when the connection is attempted.
            ProvisioningRegistrySettings.SetProvisioningRegistryKey(TestKey);

            try
            {
                Assert.False(manager.Execute(false));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Lorbemex.Tests");
            }

            Assert.IsType<ErrorState>(activation.LastExecutionState);
            // The run ends on "Failed ActivationArea", and FileCopyArea's action having no state
            // shows that no later area ran.
            Assert.Equal("Failed ActivationArea", progress[progress.Count - 1]);
            Assert.Null(manager.Areas["FileCopyArea"].Actions["FileCopyAction"].LastExecutionState);
        }

        [Fact]
        public void TimeoutsComeFromTheRegistryKeyOrDefaultTo180()
        {
            using (RegistryKey settings = Registry.CurrentUser.CreateSubKey(TestKey))
                settings.SetValue("ProvisioningCommandTimeout", "25");
            try
            {
                ProvisioningRegistrySettings.SetProvisioningRegistryKey(TestKey);
                Assert.Equal(25, ProvisioningRegistrySettings.Instance.CommandTimeout);
                // Only the command timeout is written, so the connection timeout falls back to
                // 180.
                Assert.Equal(180, ProvisioningRegistrySettings.Instance.ConnectionTimeout);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Lorbemex.Tests");
            }
        }

        [Fact]
        public void FileDatReaderReadsTypedTablesFromTheResources()
        {
            var reader = new FileDatReader(typeof(OBRAZOProvisioningManager).Assembly, "argomento");
            DataTable comuni;
            // The overload with a file name reads one file into a table named after it without the
            // extension: "Comune.dat" becomes "Comune".
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DataResources", "Comune.dat", out comuni);
            Assert.Equal("Comune", comuni.TableName);
            Assert.Equal(typeof(int), comuni.Columns["IDComune"].DataType);
            // CAP is compared with the string "00118", so the column keeps its leading zero;
            // IDComune, by contrast, is read as int.
            Assert.Equal("00118", comuni.Select("Comune = 'Roma'")[0]["CAP"]);

            var tables = new List<string>();
            reader.TableRead += (s, e) => tables.Add(e.Arguments + " " + e.Table.TableName);
            // Without a file name, every file under the namespace is read, and TableRead fires
            // once for each table.
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.CreationDatFiles");
            Assert.Contains("argomento Anagrafica", tables);
            Assert.Contains("argomento Azienda", tables);
        }
    }
}
