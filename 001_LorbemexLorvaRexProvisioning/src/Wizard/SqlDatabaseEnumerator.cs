/*
 * Lists the non-system databases of one SQL Server instance and sorts them for the wizard. The
 * constructor prepares a connection string on the master catalog. Each public method sets the
 * connect timeout from ProvisioningRegistrySettings and fills a DataTable with database names read
 * through master. It then opens a separate connection per database and inspects it through the
 * private helpers, which all run on an already open connection. GetCreatableDatabases marks empty
 * databases and appends a free new name, GetUpgradableDatabases keeps only empty or product
 * databases, and GetUseableDatabases flags which databases are reachable and match the expected
 * release.
 */
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;

using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    /// <summary>
    /// Fornisce metodi speciali per il recupero dei database presenti su di un'istanza.
    /// </summary>
    public class SqlDatabaseEnumerator
    {

        /// <summary>
        /// Shared base connection string; every per-database connection copies it, so credentials
        /// and the timeout set in each public method carry over, with only InitialCatalog changed.
        /// </summary>
        private SqlConnectionStringBuilder builder;

        /// <summary>
        /// Inizializza una nuova istanza di <see cref="SqlDatabaseEnumerator"/>.
        /// </summary>
        /// <param name="serverName">Nome del server.</param>
        /// <param name="integratedSecurity">Indica se la connessione utilizzerà sicurezza integrata.</param>
        /// <param name="userName">Nome utente da utilizzare per la connessione.</param>
        /// <param name="password">Password da utilizzare per la connessione.</param>
        public SqlDatabaseEnumerator(string serverName, bool integratedSecurity, string userName, string password)
        {
            //Inizializzazione del builder di stringhe di connessione
            builder = new SqlConnectionStringBuilder();
            //Impostazione del nome del server
            builder.DataSource = serverName;
            //Impostazione dell'uso della sicurezza integrata
            builder.IntegratedSecurity = integratedSecurity;
            // A null user name or password is skipped, so the builder keeps its default for that
            // key.
            if (userName != null)
                //Impostazione dell'utente
                builder.UserID = userName;
            if (password != null)
                //Impostazione della password
                builder.Password = password;
            // Impostazione del catalogo iniziale
            builder.InitialCatalog = "master";        //Inizializzazione del catalogo iniziale
        }

        /// <summary>
        /// Ottiene un <see cref="DataTable"/> contenente i dati dell'elenco dei database installati sull'istanza.
        /// </summary>
        public DataTable GetCreatableDatabases(string defaultDatabaseName)
        {

            // Returns one row per non-system database with DATABASE_PRESENT true, plus one
            // appended row with DATABASE_PRESENT false for a name not yet taken. Errors while
            // listing through master reach the caller; errors on a single database only affect
            // that row.
            DataTable dataTable = new DataTable("Databases");
            dataTable.Columns.Add("DATABASE_NAME", typeof(System.String));
            dataTable.Columns.Add("DATABASE_EMPTY", typeof(System.Boolean));
            dataTable.Columns.Add("DATABASE_PRESENT", typeof(System.Boolean));
            dataTable.Columns.Add("DATABASE_RELEASE", typeof(System.String));
            dataTable.Columns.Add("DATABASE_RELEASEID", typeof(System.Int32));

            // Set here rather than in the constructor, before the connection string is used for
            // the master query and copied for each database.
            builder.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;
            using (SqlConnection connection = new SqlConnection(builder.ConnectionString))
            {
                //Query per l'elenco dei database
                string sqlCommandText = "select [name] AS DATABASE_NAME from sys.databases WHERE [name] <> 'master' AND [name] <> 'tempdb' AND [name] <> 'model' AND [name] <> 'msdb'";
                using (SqlCommand command = new SqlCommand(sqlCommandText, connection))
                {
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                    {
                        // Fill opens and closes the connection itself, and with the adapter's
                        // default settings the filled rows are left Unchanged.
                        adapter.Fill(dataTable);
                    }
                }
            }

            //Reperimento delle propietà dei database
            foreach (DataRow row in dataTable.Rows)
            {
                // Set before the connection attempt, so even a database that cannot be opened
                // counts as present.
                row["DATABASE_PRESENT"] = true;
                // A fresh builder per database keeps the shared builder on master for the next
                // database and the next call.
                SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder(builder.ConnectionString);
                string initialCatalog = row["DATABASE_NAME"] as string;
                sqlConnectionStringBuilder.InitialCatalog = initialCatalog;
                using (SqlConnection connection = new SqlConnection(sqlConnectionStringBuilder.ConnectionString))
                {
                    try
                    {
                        // An open failure, a query failure in IsEmptyDatabase or a cast or
                        // missing-table failure in GetDatabaseVersion all land in the catch below.
                        connection.Open();
                        //
                        // Se non riesce ad aprire la connessione
                        //
                        if (IsEmptyDatabase(connection))
                        {
                            //Caso del database senza tabelle
                            row["DATABASE_EMPTY"] = true;
                        }
                        else
                        {
                            //Caso del database con tabelle (controllo esistenza)
                            row["DATABASE_EMPTY"] = false;
                            //ricerca della release del database
                            int idrelease;
                            string releaseString;
                            // A non-empty database takes the newest row of its Release table; with
                            // no rows it gets release null and id -2.
                            GetDatabaseVersion(connection, initialCatalog, out idrelease, out releaseString);
                            row["DATABASE_RELEASE"] = releaseString;
                            row["DATABASE_RELEASEID"] = idrelease;
                        }
                    }
                    catch
                    {
                        // Any failure keeps the row as present but non-empty, with both release
                        // columns left null, so it never counts as empty.
                        row["DATABASE_EMPTY"] = false;
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                            connection.Close();
                    }
                }
            }

            // Commits the edits, so every existing row is Unchanged before the new row is added.
            dataTable.AcceptChanges();

            int i = 0;
            string databaseName = defaultDatabaseName;

            // Finds the first free name by appending 1, 2, and so on: with default "Db" and
            // existing "Db" and "Db1", the loop tries "Db1" and stops at "Db2". Select filters the
            // loaded rows, not the server, and by default DataTable.CaseSensitive is false, so an
            // existing "db" also blocks "Db".
            DataRow[] result = dataTable.Select(string.Format("DATABASE_NAME = '{0}'", databaseName));
            while (result.Length > 0)
            {
                databaseName = defaultDatabaseName + (++i);
                result = dataTable.Select(string.Format("DATABASE_NAME = '{0}'", databaseName));
            }

            // The appended row stands for a database still to be created: empty, not present, with
            // no release values.
            DataRow rowNew = dataTable.NewRow();
            rowNew["DATABASE_NAME"] = databaseName;
            rowNew["DATABASE_EMPTY"] = true;
            rowNew["DATABASE_PRESENT"] = false;
            dataTable.Rows.Add(rowNew);
            // Accepted again, so the returned table reports no pending changes, the new row
            // included.
            dataTable.AcceptChanges();

            return dataTable;


        }

        /// <summary>
        /// Ottiene un <see cref="DataTable"/> contenente i dati dell'elenco dei database aggiornabili installati sull'istanza.
        /// </summary>
        public DataTable GetUpgradableDatabases()
        {

            // Returns the databases an upgrade can target: empty ones with DATABASE_RELEASEID -1,
            // and ones that have the Oggetto, VoceMenu and Release tables and pass
            // BelongToProduct, with their newest release. Databases that fail a check or cannot be
            // opened are removed.
            DataTable dataTable = new DataTable("Databases");
            dataTable.Columns.Add("DATABASE_NAME", typeof(System.String));
            dataTable.Columns.Add("DATABASE_RELEASE", typeof(System.String));
            dataTable.Columns.Add("DATABASE_RELEASEID", typeof(System.Int32));

            builder.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;
            // Errors while listing through master are not caught here and reach the caller.
            using (SqlConnection connection = new SqlConnection(builder.ConnectionString))
            {
                //Query per l'elenco dei database
                string sqlCommandText = "select [name] AS DATABASE_NAME from sys.sysdatabases WHERE [name] <> 'master' AND [name] <> 'tempdb' AND [name] <> 'model' AND [name] <> 'msdb'";
                using (SqlCommand command = new SqlCommand(sqlCommandText, connection))
                {
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                    {
                        adapter.Fill(dataTable);
                    }
                }
            }

            //Scansione dei Database per vedere se sono pronti o meno all'aggiornamento
            foreach (DataRow row in dataTable.Rows)
            {
                // Rows filled by the adapter are Unchanged, so row.Delete below only marks them
                // Deleted; the foreach keeps running, and the final AcceptChanges removes them.
                SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder(builder.ConnectionString);
                string initialCatalog = row["DATABASE_NAME"] as string;
                sqlConnectionStringBuilder.InitialCatalog = initialCatalog;
                using (SqlConnection connection = new SqlConnection(sqlConnectionStringBuilder.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        //
                        // Se non riesce ad aprire la connessione
                        //

                        //
                        // Controllo se il database è vuoto
                        //
                        if (IsEmptyDatabase(connection))
                        {
                            row["DATABASE_RELEASE"] = null;
                            // -1 marks an empty database, distinct from the -2 that
                            // GetDatabaseVersion reports when the Release table has no rows.
                            row["DATABASE_RELEASEID"] = -1;
                        }
                        else
                        {
                            //caso database contenente tabelle
                            //controllo delle tabelle del database
                            if (!RequiredTables(connection))
                                row.Delete();
                            else
                            {
                                // Runs only after RequiredTables passes, so ComponenteSwAbilitata
                                // is queried only in databases that have the three required
                                // tables.
                                if (!BelongToProduct(connection))
                                    row.Delete();
                                else
                                {
                                    int idrelease;
                                    string releaseString;
                                    GetDatabaseVersion(connection, initialCatalog, out idrelease, out releaseString);
                                    row["DATABASE_RELEASE"] = releaseString;
                                    row["DATABASE_RELEASEID"] = idrelease;
                                }
                            }
                        }
                    }
                    catch
                    {
                        //Caso di problema su database, non propongo nel elenco
                        row.Delete();
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                            connection.Close();
                    }
                }
            }

            // Removes every row marked by Delete, leaving only the upgradable databases.
            dataTable.AcceptChanges();
            return dataTable;

        }

        /// <summary>
        /// Ottiene un <see cref="DataTable"/> contenente i dati dell'elenco dei database utilizzabili installati sull'istanza.
        /// </summary>
        public DataTable GetUseableDatabases()
        {

            // Returns null when the names cannot be read through master; otherwise one row per
            // non-system database, removed only when BelongToProduct runs and returns false, with
            // DATABASE_ACCESSIBLE and DATABASE_USEABLE flags and, where readable, the newest
            // release.
            DataTable dataTable = new DataTable("Databases");
            dataTable.Columns.Add("DATABASE_NAME", typeof(System.String));
            dataTable.Columns.Add("DATABASE_USEABLE", typeof(System.Boolean));
            dataTable.Columns.Add("DATABASE_ACCESSIBLE", typeof(System.Boolean));
            dataTable.Columns.Add("DATABASE_RELEASE", typeof(System.String));
            dataTable.Columns.Add("DATABASE_RELEASEID", typeof(System.Int32));

            builder.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;
            // Any failure while listing, including a failed connection to master, returns null
            // instead of a table, so callers must handle null.
            try
            {
                using (SqlConnection connection = new SqlConnection(builder.ConnectionString))
                {
                    //Query per l'elenco dei database
                    string sqlCommandText = "select [name] AS DATABASE_NAME from sys.databases WHERE [name] <> 'master' AND [name] <> 'tempdb' AND [name] <> 'model' AND [name] <> 'msdb'";
                    using (SqlCommand command = new SqlCommand(sqlCommandText, connection))
                    {
                        command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                        using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                        {
                            adapter.Fill(dataTable);
                        }
                    }
                }
            }
            catch
            {
                //Caso d'errore per esecuzione di query fallita (mancanza DB istanze desktop).
                return null;
            }

            // Source of the ReleaseVersion and IDRelease values that each accessible database is
            // compared with below.
            DatabaseConfigurationData databaseConfigurationData = new DatabaseConfigurationData();

            //Scansione dei Database per vedere se sono pronti o meno all'aggiornamento
            foreach (DataRow row in dataTable.Rows)
            {
                SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder(builder.ConnectionString);
                string initialCatalog = row["DATABASE_NAME"] as string;
                sqlConnectionStringBuilder.InitialCatalog = initialCatalog;
                using (SqlConnection connection = new SqlConnection(sqlConnectionStringBuilder.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        row["DATABASE_ACCESSIBLE"] = true;
                    }
                    catch
                    {
                        // A database that cannot be opened stays in the table, flagged
                        // inaccessible and unusable, with no release values.
                        row["DATABASE_ACCESSIBLE"] = false;
                        row["DATABASE_USEABLE"] = false;
                    }
                    // Reached only when Open succeeded; otherwise the database is not inspected
                    // further.
                    if (connection.State == ConnectionState.Open)
                    {
                        try
                        {
                            //
                            // Controllo del database
                            //
                            int idrelease;
                            string releaseString;
                            GetDatabaseVersion(connection, initialCatalog, out idrelease, out releaseString);
                            row["DATABASE_RELEASE"] = releaseString;
                            row["DATABASE_RELEASEID"] = idrelease;
                            // Both must match: the release text, and the id as text, so idrelease
                            // 42 is compared as "42" with IDRelease.
                            if (databaseConfigurationData.ReleaseVersion.CompareTo(releaseString) == 0 &&
                                databaseConfigurationData.IDRelease.CompareTo(idrelease.ToString()) == 0)
                                row["DATABASE_USEABLE"] = true;
                            else
                                row["DATABASE_USEABLE"] = false;
                            // The order matters, because writing to a row after Delete throws; if
                            // BelongToProduct throws instead, the row stays and the catch marks it
                            // unusable.
                            if (!BelongToProduct(connection)) row.Delete();
                        }
                        catch
                        {
                            // A database without a readable Release table also ends here and stays
                            // in the list as accessible but unusable.
                            row["DATABASE_USEABLE"] = false;
                        }
                        finally
                        {
                            if (connection.State == ConnectionState.Open)
                                connection.Close();
                        }
                    }
                }
            }

            // Removes the rows deleted above; inaccessible and unusable rows remain.
            dataTable.AcceptChanges();
            return dataTable;
        }

        /// <summary>
        /// Reads the row with the highest IDRelease from dbo.Release in the connection's database.
        /// With no rows it leaves idrelease -2 and release null; a missing table or a NULL value in
        /// either column throws, and each caller catches that.
        /// </summary>
        private void GetDatabaseVersion(SqlConnection connection, string database_Name, out int idrelease, out string release)
        {
            idrelease = -2; release = null;
            string sqlCommandText = "SELECT TOP 1 [IDRelease], [Release] FROM dbo.[Release] ORDER BY [IDRelease] DESC";
            using (SqlCommand command = new SqlCommand(sqlCommandText, connection))
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                using (IDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        idrelease = (int)reader[0];
                        release = (string)reader[1];
                    }
                }
            }
        }

        /// <summary>
        /// All three TableExists calls run because &amp; does not short-circuit; the database
        /// qualifies only when every one returns true.
        /// </summary>
        private bool RequiredTables(SqlConnection connection)
        {

            // Il database rispetta le caratteristiche richieste se contiene le seguenti tabelle:
            // - Tabella Release
            // - Vista Oggetto
            // - VoceMenu

            if (TableExists(connection, "Oggetto") & TableExists(connection, "VoceMenu") & TableExists(connection, "Release"))
                return true;

            return false;
        }

        /// <summary>
        /// Calls sys.sp_tables in the connection's database and reports whether it returns at least
        /// one row for the name. The type filter includes single quotes because sp_tables takes a
        /// comma-separated list of quoted type names.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "Lorbemex.Provisioning.ProvisioningRegistrySettings.get_Instance")]
        private static bool TableExists(SqlConnection connection, string tableName)
        {
            using (SqlCommand command = new SqlCommand("sys.sp_tables", connection))
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.CommandType = CommandType.StoredProcedure;
                SqlParameter tableType = new SqlParameter("@table_type", "'TABLE'");
                command.Parameters.Add(tableType);
                SqlParameter nameTable = new SqlParameter("@table_name", tableName);
                command.Parameters.Add(nameTable);
                using (IDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                        return true;
                    else
                        return false;
                }
            }
        }

        /// <summary>
        /// Counts the rows of sys.tables in the connection's database; zero user tables means
        /// empty. COUNT(*) always yields an int, so the cast holds.
        /// </summary>
        private static bool IsEmptyDatabase(SqlConnection connection)
        {
            string sqlCommandText = "SELECT COUNT(*) AS TABLE_COUNT FROM sys.tables";
            using (SqlCommand command = new SqlCommand(sqlCommandText, connection))
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                int tableCount = (int)command.ExecuteScalar();
                if (tableCount == 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Reads Descrizione of the '**VERS__' row in ComponenteSwAbilitata and accepts text longer
        /// than three characters that starts with "DMT", compared ordinally and case-sensitively:
        /// "DMT 7.1" passes, while "DMT" alone or "dmt 7.1" fails. No row gives null and false; a
        /// missing table or a NULL value throws to the caller.
        /// </summary>
        private bool BelongToProduct(SqlConnection connection)
        {
            //verifica presenza del componente di versione
            string sqlCommandText = "SELECT Descrizione FROM ComponenteSwAbilitata WHERE NomeCompSW = '**VERS__'";
            using (SqlCommand command = new SqlCommand(sqlCommandText, connection))
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                string versione = (string)command.ExecuteScalar();
                if (versione != null && versione.Length > 3)
                    if (versione.Substring(0, 3).Equals("DMT"))
                        return true;
                return false;
            }
        }

    }

}
