/*
 * Asks a SQL Server, through the master database and the supplied credentials, whether the
 * connecting login belongs to the sysadmin server role, and keeps the answer as a read-only flag.
 * The static factory opens one connection, runs the single query, closes the connection and
 * returns the filled instance, so the flag reflects only the moment of that call.
 */
using System.Data.SqlClient;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    public class SqlServerSecurity
    {
        private bool isSysAdmin;

        /// <summary>
        /// A null userName or password leaves the builder's default in place; connectionTimeout
        /// bounds opening the connection, commandTimeout bounds the query, and errors from either
        /// propagate to the caller.
        /// </summary>
        public static SqlServerSecurity CreateInstance(string serverName, bool integratedSecurity, string userName, string password, int connectionTimeout, int commandTimeout)
        {
            SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder();
            stringBuilder.DataSource = serverName;
            stringBuilder.IntegratedSecurity = integratedSecurity;
            if (userName != null) stringBuilder.UserID = userName;
            if (password != null) stringBuilder.Password = password;
            stringBuilder.InitialCatalog = "master";
            stringBuilder.ConnectTimeout = connectionTimeout;

            using (SqlConnection connection = new SqlConnection(stringBuilder.ConnectionString))
            {
                using (SqlCommand command = new SqlCommand("SELECT IS_SRVROLEMEMBER('sysadmin');", connection))
                {
                    command.CommandTimeout = commandTimeout;
                    connection.Open();
                    try
                    {
                        // Any nonzero result counts as sysadmin: 1 gives true, 0 gives false.
                        int isSysAdminValue = (int)command.ExecuteScalar();
                        SqlServerSecurity serverSecurity = new SqlServerSecurity();
                        if (isSysAdminValue == 0)
                            serverSecurity.isSysAdmin = false;
                        else
                            serverSecurity.isSysAdmin = true;
                        return serverSecurity;
                    }
                    finally
                    {
                        connection.Close();
                    }
                }
            }
        }

        public bool IsSysAdmin
        {
            get { return this.isSysAdmin; }
        }
    }
}
