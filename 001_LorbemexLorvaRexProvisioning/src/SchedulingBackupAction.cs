/*
 * Provisioning action that creates a scheduled database backup job through JobBackupManagement
 * from server, credential, interval, start time and retention settings. The settings are marked
 * XmlIgnore, so they are not serialized with the action and must be set before each run. Execute
 * creates the job only when MustExecute is true; otherwise it just records a scheduled state. Job
 * results and exceptions are translated into provisioning states kept in LastExecutionState.
 */
#region Using

using System;
using Lorbemex.Provisioning;
using System.Xml.Serialization;
using Lorbemex.BackupScheduler;
#endregion

namespace Lorbemex.LorvaRex.Provisioning
{
    public class SchedulingBackupAction : ProvisioningAction
    {
        #region fields

        private string serverName;
        private string databaseName;
        private bool integratedSecurity;
        private string userName;
        private string password;
        /// <summary>
        /// Passed to the job as IntervalDaysNumber.
        /// </summary>
        private int daysNumber;
        private DateTime time;
        /// <summary>
        /// Passed to the job as WeeksNumberOldBackup.
        /// </summary>
        private int weeksNumber;

        #endregion
        #region properties
        /// <summary>
        /// XmlIgnore keeps this and every other setting below, the password included, out of the
        /// serialized action.
        /// </summary>
        [XmlIgnore]
        public string ServerName
        {
            get { return serverName; }
            set { serverName = value; }
        }
        [XmlIgnore]
        public string DatabaseName
        {
            get { return databaseName; }
            set { databaseName = value; }
        }
        [XmlIgnore]
        public bool IntegratedSecurity
        {
            get { return integratedSecurity; }
            set { integratedSecurity = value; }
        }
        [XmlIgnore]
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }
        [XmlIgnore]
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
        [XmlIgnore]
        public int DaysNumber
        {
            get { return daysNumber; }
            set { daysNumber = value; }
        }
        [XmlIgnore]
        public DateTime Time
        {
            get { return time; }
            set { time = value; }
        }
        [XmlIgnore]
        public int WeeksNumber
        {
            get { return weeksNumber; }
            set { weeksNumber = value; }
        }
        #endregion
        #region constructor
        public SchedulingBackupAction()
        {
            // With MustExecute false, Execute creates no job until a caller sets it.
            MustExecute = false;
        }

        public SchedulingBackupAction(int position)
            : base(position, "SchedulingBackupAction")
        {
            MustExecute = false;
        }
        #endregion

        #region public methods
        public override bool IsExternalDataRequired
        {
            // External data is needed until a run has stored a BackupSchedulatedState.
            get { return (LastExecutionState is BackupSchedulatedState) ? false : true; }
        }
        public override Lorbemex.Provisioning.State Execute(bool force)
        {
            // The else binds to the inner if: when not forced and already scheduled, the old state
            // is returned; when forced or not yet scheduled, the action is marked scheduled
            // without creating any job.
            if (!MustExecute)
                if (!force && (LastExecutionState is BackupSchedulatedState))
                    return LastExecutionState;
                else
                {
                    LastExecutionState = new BackupSchedulatedState();
                    return LastExecutionState;
                }
            try
            {
                ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 6007, "Action, {0}, Execute", Name);
                JobBackupManagement job = new JobBackupManagement();
                job.DatabaseName=DatabaseName;
                job.IntervalDaysNumber=DaysNumber;
                job.IntegratedSecurity=IntegratedSecurity;
                job.Password=Password;
                job.ServerName=ServerName;
                job.UserName=UserName;
                job.StartTime=Time;
                job.WeeksNumberOldBackup = WeeksNumber;

                // A BackupScheduler ErrorState becomes a provisioning ErrorState with the same
                // exception and message; any other result counts as scheduled.
                Lorbemex.BackupScheduler.State exit = job.Create();
                if (exit is Lorbemex.BackupScheduler.ErrorState)
                {
                    Lorbemex.BackupScheduler.ErrorState error = exit as Lorbemex.BackupScheduler.ErrorState;
                    LastExecutionState = new Lorbemex.Provisioning.ErrorState(error.Exception, error.Message);
                }
                else
                    LastExecutionState = new BackupSchedulatedState();
            }
            catch (Exception ex)
            {
                // Trace id 6008 marks the failure path, against 6007 on entry, so both paths can
                // be told apart in the trace.
                ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 6008, "Action, {0}, Execute", Name);
                   LastExecutionState = new Lorbemex.Provisioning.ErrorState(ex, "Fallita la creazione del job per la schedulazione del backup del database");
            }
            // Returns the state stored on either path, so callers and IsExternalDataRequired see
            // the same result.
            return LastExecutionState;
        }
        #endregion
    }
}
