/*
 * Opens and returns a connection to the master database of a server, using Windows authentication
 * or a SQL login; the caller owns the connection and must dispose it.
 */
using System.Data.SqlClient;

namespace Lorbemex.BackupScheduler
{
    /// <summary>
    /// Connessione al database master del server indicato.
    /// </summary>
    internal static class SqlServerConnection
    {
        internal static SqlConnection Open(string serverName, bool integratedSecurity, string userName, string password)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = serverName;
            builder.InitialCatalog = "master";
            builder.IntegratedSecurity = integratedSecurity;
            // The user name and password are set only for SQL authentication and are ignored
            // otherwise.
            if (!integratedSecurity)
            {
                builder.UserID = userName;
                builder.Password = password;
            }

            SqlConnection connection = new SqlConnection(builder.ConnectionString);
            connection.Open();
            return connection;
        }
    }
}
