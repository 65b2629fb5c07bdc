/*
 * Reports whether the SQL Server Agent service on a server is running, using the same connection
 * settings as the job code.
 */
using System.Data.SqlClient;

namespace Lorbemex.BackupScheduler
{
    /// <summary>
    /// Stato del servizio SQL Server Agent di un server.
    /// </summary>
    public class SqlAgent
    {
        /// <summary>
        /// Compared exactly, trailing period included, with the text the state query returns.
        /// </summary>
        private const string RunningState = "Running.";

        private string serverName;
        private bool integratedSecurity;
        private string userName;
        private string password;

        public string ServerName
        {
            get { return serverName; }
            set { serverName = value; }
        }

        public bool IntegratedSecurity
        {
            get { return integratedSecurity; }
            set { integratedSecurity = value; }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// True se il servizio SQL Server Agent è in esecuzione.
        /// </summary>
        public bool IsRunning()
        {
            // A fresh connection to master is opened for each call, and connection or permission
            // errors propagate to the caller instead of yielding false.
            using (SqlConnection connection = SqlServerConnection.Open(serverName, integratedSecurity, userName, password))
            using (SqlCommand command = new SqlCommand("EXEC master.dbo.xp_servicecontrol 'QUERYSTATE', 'SQLServerAGENT'", connection))
            {
                // A null or non-string first column becomes null through as, so any other result
                // reads as not running.
                return (command.ExecuteScalar() as string) == RunningState;
            }
        }
    }
}
