/*
 * Runs provisioning on a background thread from a wizard page. When the wizard's database
 * operation index is 1, it also inserts a row into the Semaforo table before the run and deletes
 * it afterwards. DoWork checks for and takes that lock, packs the wizard's manager and force flag
 * into ProvisioningWorkerArgs, and starts the BackgroundWorker. DoWorkAsync calls the manager's
 * Execute and wraps its outcome, or any exception, in a ProvisioningWorkerResult. Manager progress
 * events are relayed to the wizard through the worker. RunWorkerCompleted removes the lock row,
 * rethrows any captured failure, records the outcome, and then either closes the form or shows the
 * exit button.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using Lorbemex.Provisioning;
using DMTProvisioningManager = Lorbemex.LorvaRex.Provisioning.OBRAZOProvisioningManager;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{

    /// <summary>
    /// Carries the worker's outcome back to the UI side. RunWorkerCompleted casts ExecutionResult
    /// to bool, so every producer must store a bool there. CurrentException is non-null only when
    /// Execute threw.
    /// </summary>
    public class ProvisioningWorkerResult
    {
        private object executionResult;
        private Exception currentException;

        public ProvisioningWorkerResult(object executionResult, Exception currentException)
        {
            this.executionResult = executionResult;
            this.currentException = currentException;
        } 

        public object ExecutionResult
        {
            get { return executionResult; }
            set { executionResult = value; }
        }

        public Exception CurrentException
        {
            get { return currentException; }
        }

    }

    /// <summary>
    /// Read-only bundle handed to RunWorkerAsync, so DoWorkAsync gets the manager and force flag
    /// from e.Argument instead of reading the wizard itself.
    /// </summary>
    public class ProvisioningWorkerArgs
    {
        private DMTProvisioningManager provisioningManager;
        private bool force;

        public ProvisioningWorkerArgs(DMTProvisioningManager provisioningManager, bool force)
        {
            this.provisioningManager = provisioningManager;
            this.force = force;
        }

        public DMTProvisioningManager ProvisioningManager
        {
            get { return provisioningManager; }
        }

        public bool Force
        {
            get { return force; }
        }
    }

    public class ProvisioningRunningPage : WizardPage
    {
        #region "State and Behaviors"

        /// <summary>
        /// Created once per page. Its DoWork, ProgressChanged and RunWorkerCompleted handlers are
        /// the three stages of a single provisioning run.
        /// </summary>
        private BackgroundWorker provisioningWorker;

        public ProvisioningRunningPage(IWizard wizard, Control control)
            : base(wizard, control)
        {
            provisioningWorker = new BackgroundWorker();
            // Progress reporting must be enabled, or the ReportProgress call in
            // ProvisioningManagerReportProgress throws InvalidOperationException. Cancellation is
            // off, so a started run always goes to completion.
            provisioningWorker.WorkerReportsProgress = true;
            provisioningWorker.WorkerSupportsCancellation = false;
            provisioningWorker.DoWork += new DoWorkEventHandler(DoWorkAsync);
            provisioningWorker.RunWorkerCompleted += RunWorkerCompleted;
            provisioningWorker.ProgressChanged += ProgressChanged;
        }

        public bool IsBusy
        {
            get { return provisioningWorker.IsBusy; }
        }

        /// <summary>
        /// This page cannot be left through normal navigation. It ends only through CloseForm or
        /// the exit button set in RunWorkerCompleted.
        /// </summary>
        public override void NextPage()
        {
            throw new NotSupportedException();
        }

        public override void PreviousPage()
        {
            throw new NotSupportedException();
        }

        public override void DoWork()
        {
            // If the lock cannot be taken, or the user cancels the lock dialog, the form closes
            // and no provisioning runs.
            if (AvailableDatabaseManager())
            {
                Wizard.SetProvisioningManagerData();
                Wizard.StartProgress();
                // The wizard's manager data is set and progress started before the worker begins,
                // because the worker uses the manager instance taken here.
                provisioningWorker.RunWorkerAsync(new ProvisioningWorkerArgs(Wizard.ProvisioningManager, Wizard.ForceProvisioning));
            }
            else Wizard.CloseForm();
        }

        /// <summary>
        /// Raised on the thread that created the worker. Each UserState is the
        /// ReportProgressEventArgs relayed by ProvisioningManagerReportProgress.
        /// </summary>
        private void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var reporter = (ReportProgressEventArgs)e.UserState;
            // Only events whose current object is a ProvisioningArea reach the wizard. Any other
            // object type is dropped without notice.
            if (reporter.CurrentObject is Lorbemex.Provisioning.ProvisioningArea)
                Wizard.ReportProgress(reporter.When, (Lorbemex.Provisioning.ProvisioningArea)reporter.CurrentObject);
        }

        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The lock row is removed before the result is inspected. Because of this order, it is
            // deleted even when the next step rethrows the worker's exception.
            if (Wizard.DatabaseOperationIndex == 1)
                UnlockDatabase();

            // Failures reach this handler through Result, not e.Error, because DoWorkAsync catches
            // everything and stores it in the result.
            var workerResult = (ProvisioningWorkerResult)e.Result;
            if (workerResult.CurrentException != null)
                throw new ApplicationException("Provisioning background worker failed", workerResult.CurrentException);

            // A true result maps to WithoutErrors and closes the wizard. A false result, including
            // the false stored on exception, maps to WithErrors and leaves the form open with the
            // exit button visible.
            if ((bool)workerResult.ExecutionResult)
                Wizard.ProvisioningExecutionResult = ProvisioningExecutionResult.WithoutErrors;
            else Wizard.ProvisioningExecutionResult = ProvisioningExecutionResult.WithErrors;
            if ((bool)workerResult.ExecutionResult)
                Wizard.CloseForm();
            else Wizard.ButtonExitVisible = true;
        }

        private void DoWorkAsync(object sender, DoWorkEventArgs e)
        {
            ProvisioningWorkerArgs workerArgs = (ProvisioningWorkerArgs)e.Argument;
            DMTProvisioningManager manager = workerArgs.ProvisioningManager;
            // Subscribes to the manager's progress events for this run, so they are forwarded
            // through the worker.
            manager.ReportProgress += new EventHandler<ReportProgressEventArgs>(ProvisioningManagerReportProgress);
            try
            {
                e.Result = new ProvisioningWorkerResult(manager.Execute(workerArgs.Force), null);
            }
            catch (Exception ex)
            {
                // The exception is paired with a false result so that RunWorkerCompleted can still
                // cast ExecutionResult to bool.
                e.Result = new ProvisioningWorkerResult(false, ex);
            }
        }

        private void ProvisioningManagerReportProgress(object sender, ReportProgressEventArgs e)
        {
            // The percentage is always 0; only the event args are used downstream.
            provisioningWorker.ReportProgress(0, e);
        }
        #endregion

        #region "Extend Objects"

        /// <summary>
        /// Returns true without touching the database unless the operation index is 1. In that case
        /// an existing lock prompts a DatabaseLockDialog. Cancel returns false; any other dialog
        /// result falls through and tries LockDatabase.
        /// </summary>
        private Boolean AvailableDatabaseManager()
        {
            Boolean result = true;
            if (Wizard.DatabaseOperationIndex == 1)
            {
                if (IsLockedDatabase())
                {
                    var sqlConnectionStringBuilder = Wizard.GetSysAdminConnectionStringBuilder();
                    using (var databaseLockDialog = new DatabaseLockDialog(sqlConnectionStringBuilder.ConnectionString, Wizard.DatabaseUpgradeName))
                    { if (databaseLockDialog.ShowDialog() == DialogResult.Cancel) result = false; }
                }

                if (result) result = LockDatabase();
            }
            return result;
        }

        /// <summary>
        /// Starts by assuming a lock. Any error, such as an unreachable server, is logged and
        /// reported as locked, which routes the caller to the lock dialog.
        /// </summary>
        private Boolean IsLockedDatabase()
        {
            Boolean result = true;

            var sqlConnectionStringBuilder = Wizard.GetSysAdminConnectionStringBuilder();
            // The connection and command timeouts come from registry settings, so each of the SQL
            // helpers here waits equally long.
            sqlConnectionStringBuilder.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;
            using (var connection = new SqlConnection(sqlConnectionStringBuilder.ConnectionString))
            {
                try
                {
                    connection.Open();
                    using (var command = new SqlCommand())
                    {
                        command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                        command.Connection = connection;
                        command.CommandType = CommandType.Text;
                        command.CommandText = string.Format("SELECT Semaforo.IDUtente FROM Semaforo WHERE Semaforo.IDTipoOggetto IN ({0}, {1})", 120, 167);
                        object temp = command.ExecuteScalar();
                        // ExecuteScalar yields the first row's IDUtente. No rows gives null, and a
                        // NULL column gives DBNull; both count as unlocked. Only an int value
                        // counts as locked.
                        result = temp is int;
                    }
                }
                catch (Exception ex)
                {
                    ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Critical, 5002, "Wizard, {0}, IsLockedDatabase, {1}", Name, ex);
                    result = true;
                }
                finally
                {
                    if (connection.State == ConnectionState.Open) connection.Close();
                }
            }
            return result;
        }

        private Boolean LockDatabase()
        {
            Boolean result = true;
            var sqlConnectionStringBuilder = Wizard.GetSysAdminConnectionStringBuilder();
            sqlConnectionStringBuilder.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;
            using (var connection = new SqlConnection(sqlConnectionStringBuilder.ConnectionString))
            {
                try
                {
                    connection.Open();

                    // The next IDSemaforo is the current maximum plus one. GetNewID runs on the
                    // same open connection as the insert.
                    int idSemaforo = GetNewID(connection, "SELECT MAX(IDSemaforo) FROM Semaforo");

                    using (var command = new SqlCommand("INSERT INTO Semaforo (IDSemaforo, IDUtente, IDFunzione, IDAzione, IDFiliale, IDTipoOggetto, IDOggetto, MachineID, Variato, DataAttivazione) VALUES (@idsemaforo, @idutente, @idfunzione, @idazione, @idfiliale, @idtipooggetto, @idoggetto, @machineid, @variato, GETDATE())", connection))
                    {
                        command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                        var paramIDSemaforo = new SqlParameter("@idsemaforo", SqlDbType.Int);
                        var paramIDUtente = new SqlParameter("@idutente", SqlDbType.Int);
                        var paramIDFunzione = new SqlParameter("@idfunzione", SqlDbType.Int);
                        var paramIDAzione = new SqlParameter("@idazione", SqlDbType.Int);
                        var paramIDFiliale = new SqlParameter("@idfiliale", SqlDbType.Int);
                        var paramIDTipoOggetto = new SqlParameter("@idtipooggetto", SqlDbType.Int);
                        var paramIDOggetto = new SqlParameter("@idoggetto", SqlDbType.Int);
                        var paramMachineID = new SqlParameter("@machineid", SqlDbType.VarChar, 40);
                        var paramVariato = new SqlParameter("@variato", SqlDbType.Bit);

                        paramIDSemaforo.Value = idSemaforo;
                        // IDUtente -1 together with IDTipoOggetto 167 are the values
                        // UnlockDatabase deletes on, so they must stay in step with that query.
                        paramIDUtente.Value = -1;
                        paramIDFunzione.Value = 0;
                        paramIDAzione.Value = 1;
                        paramIDFiliale.Value = 0;
                        paramIDTipoOggetto.Value = 167;
                        paramIDOggetto.Value = -1;
                        paramMachineID.Value = "Administrator";
                        paramVariato.Value = 0;

                        command.Parameters.AddRange(new[] {
                            paramIDSemaforo, 
                            paramIDUtente, 
                            paramIDFunzione,
                            paramIDAzione,
                            paramIDFiliale,
                            paramIDTipoOggetto,
                            paramIDOggetto,
                            paramMachineID,
                            paramVariato
                        });
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Critical, 5002, "Wizard, {0}, LockDatabase, {1}", Name, ex);
                    // Any failure while inserting is logged and returns false.
                    // AvailableDatabaseManager then returns false, and DoWork closes the form.
                    result = false;
                }
                finally
                {
                    if (connection.State == ConnectionState.Open) connection.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Runs the given scalar query on an already open connection. It does not open or close the
        /// connection itself.
        /// </summary>
        private int GetNewID(SqlConnection connection, string sqlSelect)
        {
            object temp;
            using (var command = new SqlCommand())
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.Connection = connection;
                command.CommandType = CommandType.Text;
                command.CommandText = sqlSelect;
                temp = command.ExecuteScalar();
            }
            // For example, a MAX of 41 gives 42. An empty table makes MAX return DBNull, which is
            // not an int, so the first ID is 1.
            int result = (temp is int ? (int)temp + 1 : 1);
            return result;
        }

        /// <summary>
        /// Deletes every row matching the lock values from LockDatabase, not just the one inserted.
        /// Failures are only traced, so completion handling continues even if the row remains.
        /// </summary>
        private void UnlockDatabase()
        {
            var sqlConnectionStringBuilder = Wizard.GetSysAdminConnectionStringBuilder();
            sqlConnectionStringBuilder.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;
            using (var connection = new SqlConnection(sqlConnectionStringBuilder.ConnectionString))
            {
                try
                {
                    connection.Open();
                    using (var command = new SqlCommand("DELETE FROM Semaforo WHERE IDUtente= -1 AND IDTipoOggetto = 167", connection))
                    {
                        command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Critical, 5002, "Wizard, {0}, UnlockDatabase, {1}", Name, ex);
                }
                finally
                {
                    if (connection.State == ConnectionState.Open) connection.Close();
                }
            }
        }
        #endregion
    }
}
