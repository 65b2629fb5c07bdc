/*
 * Builds the application database on SQL Server from scripts and data files embedded in this
 * assembly. Execute connects through the caller-filled SysAdminConnectionStringBuilder, which must
 * point at master, and creates the database when sys.databases lacks it. Then, inside one
 * serializable transaction, it switches to that database, runs the data-type, table, view and
 * procedure scripts, and bulk loads the embedded data. A commit leaves DatabaseCreatedState. Any
 * failure inside the try rolls back, is traced as Critical and becomes an ErrorState. When
 * MustExecute is false, Execute only records the created state.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Xml.Serialization;
using Lorbemex.Provisioning;
using Lorbemex.Provisioning.FileDat;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class CreateDatabaseAction : ProvisioningAction
    {
        /// <summary>
        /// Created empty by both constructors and exposed read-only, so callers fill in server and
        /// credentials on this instance rather than replacing it.
        /// </summary>
        private SqlConnectionStringBuilder sysAdminConnectionStringBuilder;
        private string databaseName;

        public CreateDatabaseAction()
            : base()
        {
            sysAdminConnectionStringBuilder = new SqlConnectionStringBuilder();
            // With MustExecute false, Execute takes the short path that touches no server.
            MustExecute = false;
        }
        public CreateDatabaseAction(int position)
            : base(position, "CreateDatabaseAction")
        {
            sysAdminConnectionStringBuilder = new SqlConnectionStringBuilder();
            MustExecute = false;
        }
        [XmlIgnore]
        public SqlConnectionStringBuilder SysAdminConnectionStringBuilder
        {
            get
            {
                return sysAdminConnectionStringBuilder;
            }
        }
        [XmlIgnore]
        public string DatabaseName
        {
            get
            {
                return databaseName;
            }
            set
            {
                databaseName = value;
            }
        }
        [XmlIgnore]
        public override bool IsExternalDataRequired
        {
            get
            {
                // Only an earlier DatabaseCreatedState makes the connection data unnecessary; any
                // other state, or none, asks for it.
                if (LastExecutionState is DatabaseCreatedState)
                    return false;
                return true;
            }
        }

        public override State Execute(bool force)
        {
            if (!MustExecute)
            {
                // Without force, an earlier success is returned as is; otherwise the created state
                // is recorded without contacting the server.
                if (!force && LastExecutionState is DatabaseCreatedState)
                    return LastExecutionState;
                LastExecutionState = new DatabaseCreatedState();
                return LastExecutionState;
            }
            else
            {
                // Precondition: the initial catalog must equal "master" under a case-sensitive
                // comparison. This check sits outside the try, so InitialCatalogMasterException
                // reaches the caller rather than becoming an ErrorState.
                if (String.Compare(SysAdminConnectionStringBuilder.InitialCatalog, "master") != 0)
                    throw new InitialCatalogMasterException();
                // The connect timeout from registry settings is written into the shared builder,
                // so it stays set on the instance after Execute.
                SysAdminConnectionStringBuilder.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;
                using (SqlConnection connection = new SqlConnection(SysAdminConnectionStringBuilder.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Information,
                            5000,
                            "Action, {0}, Execute", new[] { Name });
                        // Crea il database
                        if (!IsDatabasePresent(connection, DatabaseName))
                            CreateDatabase(connection, DatabaseName);
                        // CREATE DATABASE ran above outside this transaction. A rollback therefore
                        // removes the schema and data but leaves the empty database, which the
                        // next run finds present and does not create again.
                        using (SqlTransaction transaction = connection.BeginTransaction(IsolationLevel.Serializable))
                        {
                            try
                            {
                                // USE runs inside the transaction, so every later command on this
                                // connection targets the new database instead of master.
                                UseDatabase(connection, transaction, DatabaseName);
                                // Crea le Tabelle
                                CreateTables(connection, transaction);
                                // Crea le Viste
                                CreateViews(connection, transaction);
                                // Crea le Proceure
                                CreateProcedures(connection, transaction);
                                // Data is loaded after the procedures and inside the same
                                // transaction, so the tables exist before rows arrive and a load
                                // failure also undoes the schema.
                                CopyData(connection, transaction);
                                transaction.Commit();
                            }
                            catch (Exception ex)
                            {
                                // After the rollback, the exception goes to the outer catch, which
                                // turns it into an ErrorState.
                                transaction.Rollback();
                                throw ex;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Traced as Critical with the full exception text; the action returns the
                        // ErrorState at once instead of throwing.
                        ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Critical,
                            5002,
                            "Action, {0}, Execute, {1}", new[] { Name, ex.ToString() });
                        LastExecutionState = new ErrorState(ex, "CreateDatabaseAction Error");
                        return LastExecutionState;
                    }
                    finally
                    {
                        // Runs whether the build succeeded or failed, and before the using block
                        // disposes the connection.
                        if (connection.State == ConnectionState.Open)
                            connection.Close();
                    }
                }
                // Reached only after a commit, because every caught failure has already returned.
                LastExecutionState = new DatabaseCreatedState();
                return LastExecutionState;
            }
        }

        /// <summary>
        /// Counts rows in sys.databases with a matching name; a count of 1 means present. The name
        /// is sent as a parameter rather than being spliced into the SQL.
        /// </summary>
        private bool IsDatabasePresent(SqlConnection connection, string databaseName)
        {
            using (SqlCommand command = new SqlCommand("SELECT COUNT(*) AS PRESENT FROM sys.databases WHERE [name] = @name;", connection))
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                SqlParameter parameter = new SqlParameter();
                parameter.ParameterName = "@name";
                parameter.Value = databaseName;
                parameter.Direction = ParameterDirection.Input;
                command.Parameters.Add(parameter);


                int result = (int)command.ExecuteScalar();
                if (result == 1)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Wraps the name in square brackets and doubles each closing bracket: a]b becomes [a]]b],
        /// and null becomes [].
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }
        /// <summary>
        /// CREATE DATABASE does not accept a parameter for the name, so the quoted identifier is
        /// formatted into the text. The command runs with no transaction.
        /// </summary>
        private void CreateDatabase(SqlConnection connection, string databaseName)
        {
            using (SqlCommand command = new SqlCommand(String.Format("CREATE DATABASE {0};", QuoteIdentifier(databaseName)), connection))
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.ExecuteNonQuery();
            }
        }
        private void UseDatabase(SqlConnection connection, SqlTransaction transaction, string databaseName)
        {
            using (SqlCommand command = new SqlCommand(String.Format("USE {0};", QuoteIdentifier(databaseName)), connection, transaction))
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Runs two CREATE DEFAULT statements and the data-type script as single commands. It then
        /// splits the table script into batches on an uppercase GO followed by CRLF and runs them
        /// in file order. Line breaks inside a batch become spaces, so the scripts must not rely on
        /// -- comments, which would then swallow the rest of the batch.
        /// </summary>
        private void CreateTables(SqlConnection connection, SqlTransaction transaction)
        {
            // Create default
            string script = "CREATE DEFAULT [dbo].[SINO_DEFAULT] AS 0";
            // CREATE DEFAULT must start its own batch, so each default is sent as a separate
            // command.
            using (SqlCommand command = new SqlCommand(script, connection, transaction))
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.ExecuteNonQuery();
            }
            script = "CREATE DEFAULT [dbo].[IDDocumento_DEFAULT] AS 'D944F4EB-14F4-43FC-9F74-00EB716707B6'";
            using (SqlCommand command = new SqlCommand(script, connection, transaction))
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.ExecuteNonQuery();
            }
            // The data-type script is sent whole, with no GO splitting, so it must form one valid
            // batch.
            script = DbAreaUtility.GetScript("Lorbemex.LorvaRex.Provisioning.DbArea.CreateDataTypes.sql");
            using (SqlCommand command = new SqlCommand(script, connection, transaction))
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.ExecuteNonQuery();
            }
            // Create tables
            script = DbAreaUtility.GetScript("Lorbemex.LorvaRex.Provisioning.DbArea.CreateTables.sql");
            // Example: "A\r\nGO\r\nB\r\nGO\r\n" yields "A\r\n" and "B\r\n" (the trailing empty
            // piece is dropped). These become "A" and "B" after line breaks turn into spaces and
            // the text is trimmed.
            string[] scripts = script.Split(new[] { "GO\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string row in scripts)
            {
                string singleRow = row.Replace("\r\n", " ").Trim();
                // Batches that are empty after trimming, such as whitespace between two GO lines,
                // are not sent.
                if (singleRow == string.Empty)
                {
                    continue;
                }
                using (SqlCommand command = new SqlCommand(singleRow, connection, transaction))
                {
                    // Errors leave this method unchanged and reach Execute, which rolls back the
                    // whole transaction.
                    try
                    {
                        command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        string message = ex.ToString();
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// Sets QUOTED_IDENTIFIER OFF and ANSI_NULLS ON on the connection before the view batches,
        /// so the views are created under those settings. Batches are split, flattened and skipped
        /// the same way as the table script.
        /// </summary>
        private void CreateViews(SqlConnection connection, SqlTransaction transaction)
        {
            string script = "SET QUOTED_IDENTIFIER OFF;SET ANSI_NULLS ON;";
            using (SqlCommand command = new SqlCommand(script, connection, transaction))
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.ExecuteNonQuery();
            }
            script = DbAreaUtility.GetScript("Lorbemex.LorvaRex.Provisioning.DbArea.CreateViews.sql");
            string[] scripts = script.Split(new[] { "GO\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string row in scripts)
            {
                string singleRow = row.Replace("\r\n", " ").Trim();
                if (singleRow == string.Empty)
                {
                    continue;
                }
                using (SqlCommand command = new SqlCommand(singleRow, connection, transaction))
                {
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    command.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Procedure batches are split on the same GO marker, but each batch is sent with its
        /// original line breaks rather than the flattened text.
        /// </summary>
        private void CreateProcedures(SqlConnection connection, SqlTransaction transaction)
        {
            string script = DbAreaUtility.GetScript("Lorbemex.LorvaRex.Provisioning.DbArea.CreateProcedures.sql");
            string[] scripts = script.Split(new[] { "GO\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string row in scripts)
            {
                string singleRow = row.Replace("\r\n", " ").Trim();
                if (row == string.Empty)
                {
                    continue;
                }
                using (SqlCommand command = new SqlCommand(row, connection, transaction))
                {
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    command.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Reads the embedded data files under the CreationDatFiles resource prefix through
        /// FileDatReader. The handler is attached before reading starts and casts e.Arguments back
        /// to the SqlBulkCopy given to the reader, so every table is written inside the
        /// transaction.
        /// </summary>
        private void CopyData(SqlConnection connection, SqlTransaction transaction)
        {
            using (SqlBulkCopy bulkcopy = new SqlBulkCopy(connection, SqlBulkCopyOptions.Default, transaction))
            {
                bulkcopy.BulkCopyTimeout = ProvisioningRegistrySettings.Instance.BulkcopyTimeout;
                FileDatReader fileDataReader = new FileDatReader(Assembly.GetExecutingAssembly(), bulkcopy);
                fileDataReader.TableRead += FileDataReaderTableRead;
                fileDataReader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.CreationDatFiles");
            }                
        }
        /// <summary>
        /// Retargets the shared bulk copy for each table: it sets the destination to the table
        /// name, then clears and rebuilds the column mappings by name. As a result no mapping from
        /// the previous table carries over, and file column order need not match the server table.
        /// </summary>
        void FileDataReaderTableRead(object sender, TableReadEventArgs e)
        {
            SqlBulkCopy bulkcopy = (SqlBulkCopy)e.Arguments;
            bulkcopy.DestinationTableName = e.Table.TableName;
            bulkcopy.ColumnMappings.Clear();
            foreach (DataColumn column in e.Table.Columns)
                bulkcopy.ColumnMappings.Add(column.ColumnName, column.ColumnName);
            bulkcopy.WriteToServer(e.Table);
        }
    }
}
