/*
 * Sets up a SQL Server Agent job that backs up one database on a recurring schedule and rotates
 * over a fixed set of backup files. Each public call opens its own connection to master through
 * SqlServerConnection.Open, using the credential fields, so those must be set first. Create runs
 * the existence check, delete, add job, step, schedule and server target inside one transaction.
 * Every statement goes through Execute, which supplies the shared @job_name taken from JobName.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Lorbemex.BackupScheduler
{
    /// <summary>
    /// Crea sul server il job di SQL Server Agent che esegue il backup del database ogni
    /// IntervalDaysNumber giorni all'ora di StartTime. I backup ruotano su tanti file quanti
    /// ne servono a coprire WeeksNumberOldBackup settimane, nella cartella di backup del server.
    /// </summary>
    public class JobBackupManagement
    {
        private string databaseName;
        /// <summary>
        /// Create and GetBackupCommand treat any value below 1 as 1.
        /// </summary>
        private int intervalDaysNumber = 1;
        private bool integratedSecurity;
        private string password;
        private string serverName;
        private string userName;
        private DateTime startTime;
        private int weeksNumberOldBackup = 1;

        #region Properties

        public string DatabaseName
        {
            get { return databaseName; }
            set { databaseName = value; }
        }

        public int IntervalDaysNumber
        {
            get { return intervalDaysNumber; }
            set { intervalDaysNumber = value; }
        }

        public bool IntegratedSecurity
        {
            get { return integratedSecurity; }
            set { integratedSecurity = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public string ServerName
        {
            get { return serverName; }
            set { serverName = value; }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public int WeeksNumberOldBackup
        {
            get { return weeksNumberOldBackup; }
            set { weeksNumberOldBackup = value; }
        }

        #endregion

        /// <summary>
        /// Serves as the job name, the schedule name and the sysjobs lookup key, so two instances
        /// with the same database name address the same job.
        /// </summary>
        private string JobName
        {
            get { return "Backup " + databaseName; }
        }

        /// <summary>
        /// True se sul server esiste già il job di backup del database.
        /// </summary>
        public bool JobExist()
        {
            using (SqlConnection connection = SqlServerConnection.Open(serverName, integratedSecurity, userName, password))
                return JobExist(connection, null);
        }

        /// <summary>
        /// Crea (o ricrea) il job di backup; un errore viene restituito come ErrorState.
        /// </summary>
        public State Create()
        {
            // Any exception, including failure to open the connection, becomes an ErrorState.
            // Leaving the using blocks before Commit disposes the uncommitted transaction, which
            // rolls back a partial delete or add.
            try
            {
                using (SqlConnection connection = SqlServerConnection.Open(serverName, integratedSecurity, userName, password))
                using (SqlTransaction transaction = connection.BeginTransaction())
                {
                    // An existing job with the same name is deleted first, so repeated calls
                    // replace the job instead of failing on a duplicate name.
                    if (JobExist(connection, transaction))
                        Execute(connection, transaction, "EXEC msdb.dbo.sp_delete_job @job_name = @job_name");

                    Execute(connection, transaction, "EXEC msdb.dbo.sp_add_job @job_name = @job_name");
                    // The step runs in master, and the BACKUP statement names the target database
                    // itself.
                    Execute(connection, transaction, "EXEC msdb.dbo.sp_add_jobstep @job_name = @job_name, @step_name = @step_name, @subsystem = @subsystem, @database_name = @database_name, @command = @command",
                        new SqlParameter("@step_name", SqlDbType.NVarChar, 128) { Value = "Backup" },
                        new SqlParameter("@subsystem", SqlDbType.NVarChar, 40) { Value = "TSQL" },
                        new SqlParameter("@database_name", SqlDbType.NVarChar, 128) { Value = "master" },
                        new SqlParameter("@command", SqlDbType.NVarChar, -1) { Value = GetBackupCommand() });
                    // The start time is packed as HHMMSS: 14:30:05 gives 14*10000 + 30*100 + 5 =
                    // 143005. The date part of StartTime is ignored.
                    Execute(connection, transaction, "EXEC msdb.dbo.sp_add_jobschedule @job_name = @job_name, @name = @name, @freq_type = @freq_type, @freq_interval = @freq_interval, @active_start_time = @active_start_time",
                        new SqlParameter("@name", SqlDbType.NVarChar, 128) { Value = JobName },
                        new SqlParameter("@freq_type", SqlDbType.Int) { Value = 4 },
                        new SqlParameter("@freq_interval", SqlDbType.Int) { Value = Math.Max(1, intervalDaysNumber) },
                        new SqlParameter("@active_start_time", SqlDbType.Int) { Value = startTime.Hour * 10000 + startTime.Minute * 100 + startTime.Second });
                    Execute(connection, transaction, "EXEC msdb.dbo.sp_add_jobserver @job_name = @job_name, @server_name = @server_name",
                        new SqlParameter("@server_name", SqlDbType.NVarChar, 128) { Value = "(local)" });

                    transaction.Commit();
                }
                return new State();
            }
            catch (Exception ex)
            {
                return new ErrorState(ex, string.Format("Creazione del job '{0}' non riuscita", JobName));
            }
        }

        /// <summary>
        /// Istruzione del passo del job: il file di backup è scelto a rotazione fra quelli che
        /// coprono WeeksNumberOldBackup settimane e viene sovrascritto.
        /// </summary>
        private string GetBackupCommand()
        {
            int interval = Math.Max(1, intervalDaysNumber);
            // This is the number of rotation slots, at least one. With 2 weeks and a 1-day
            // interval it is 14; with 1 week and a 3-day interval, 7 / 3 = 2; with a 10-day
            // interval, 0 is raised to 1, so one file is always overwritten.
            int files = Math.Max(1, weeksNumberOldBackup * 7 / interval);
            // The slot is the day count since day 0 divided by the interval, modulo the slot
            // count, so WITH INIT overwrites the file for that slot. Quotes are doubled for the
            // string literal, and ] is doubled for the bracketed identifier.
            return string.Format(
                "DECLARE @file nvarchar(260); SET @file = N'{0}_' + CAST(DATEDIFF(day, 0, GETDATE()) / {1} % {2} AS nvarchar(10)) + N'.bak'; BACKUP DATABASE [{3}] TO DISK = @file WITH INIT",
                databaseName.Replace("'", "''"), interval, files, databaseName.Replace("]", "]]"));
        }

        private bool JobExist(SqlConnection connection, SqlTransaction transaction)
        {
            // When called from Create the command must be enlisted in the transaction, because the
            // connection has one pending; the public overload passes null.
            using (SqlCommand command = new SqlCommand("SELECT COUNT(*) FROM msdb.dbo.sysjobs WHERE name = @name", connection, transaction))
            {
                command.Parameters.Add(new SqlParameter("@name", SqlDbType.NVarChar, 128) { Value = JobName });
                return (int)command.ExecuteScalar() > 0;
            }
        }

        private void Execute(SqlConnection connection, SqlTransaction transaction, string commandText, params SqlParameter[] parameters)
        {
            using (SqlCommand command = new SqlCommand(commandText, connection, transaction))
            {
                command.Parameters.Add(new SqlParameter("@job_name", SqlDbType.NVarChar, 128) { Value = JobName });
                command.Parameters.AddRange(parameters);
                command.ExecuteNonQuery();
            }
        }
    }
}
