/*
 * Copies the rows selected by IDModelloPDC from eight source tables (the ones suffixed
 * XModelloPDC) into the matching company tables, all inside one SQL transaction. Execute first
 * reads every source table, then resolves the company and branch ids from Anagrafica and the
 * fiscal-year id, and then runs the Insert methods in a fixed order. Each Insert method that
 * creates keys counts up from the current MAX of its key column. Some of them return maps from old
 * id to new id, which later steps use to rewrite foreign keys, so the order of the calls matters.
 * A failure rolls the transaction back and stores an ErrorState; success stores a
 * CompanyPDCCreatedState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Lorbemex.Provisioning;
using System.Xml.Serialization;
using System.Data;
using System.Diagnostics;

namespace Lorbemex.LorvaRex.Provisioning
{
    /// <summary>
    /// The connection builder, IDModelloPDC and Anagrafica are all marked XmlIgnore, so XML
    /// serialization does not keep them; a caller must set them on each instance before Execute
    /// does any database work.
    /// </summary>
    [Serializable]
    public class CreateCompanyPDCAction : ProvisioningAction
    {
        #region Members...

        /// <summary>
        /// Created in both constructors and exposed only through a getter, so callers fill in its
        /// properties rather than replace it; Execute also overwrites its ConnectTimeout on every
        /// run.
        /// </summary>
        private SqlConnectionStringBuilder databaseConnectionStringBuilder;
        /// <summary>
        /// A value of 0 makes Execute report success without touching the database.
        /// </summary>
        private int idModelloPDC;
        private string anagrafica;

        #endregion

        #region Constructors...

        /// <summary>
        /// MustExecute starts false in both constructors, so until a caller sets it true, Execute
        /// only records a CompanyPDCCreatedState and copies nothing.
        /// </summary>
        public CreateCompanyPDCAction()
        {
            databaseConnectionStringBuilder = new SqlConnectionStringBuilder();
            this.MustExecute = false;
        }

        public CreateCompanyPDCAction(int position)
            : base(position, "CreateCompanyPDCAction")
        {
            databaseConnectionStringBuilder = new SqlConnectionStringBuilder();
            this.MustExecute = false;
        }

        #endregion

        #region Overridden members...

        [XmlIgnore]
        public SqlConnectionStringBuilder DatabaseConnectionStringBuilder
        {
            get { return this.databaseConnectionStringBuilder; }
        }

        [XmlIgnore]
        public int IDModelloPDC
        {
            get { return idModelloPDC; }
            set { idModelloPDC = value; }
        }

        [XmlIgnore]
        public string Anagrafica
        {
            get { return anagrafica; }
            set { anagrafica = value; }
        }

        [XmlIgnore]
        public override bool IsExternalDataRequired
        {
            // The result is false when the action has never run or its last run succeeded; after
            // an ErrorState or any other state it is true.
            get
            {
                if ((LastExecutionState == null) || (LastExecutionState is CompanyPDCCreatedState))
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Returns the state it also stores in LastExecutionState. Exceptions are caught and turned
        /// into an ErrorState rather than thrown to the caller.
        /// </summary>
        public override State Execute(bool force)
        {
            if (MustExecute == false)
            {
                // When force is false and the last run succeeded, the same state object is
                // returned; otherwise a new success state replaces it. Neither path touches the
                // database.
                if (!force && (LastExecutionState is CompanyPDCCreatedState))
                    return LastExecutionState;
                else
                {
                    LastExecutionState = new CompanyPDCCreatedState();
                    return LastExecutionState;
                }
            }

            if (this.IDModelloPDC == 0)
            {
                LastExecutionState = new CompanyPDCCreatedState();
                return LastExecutionState;
            }

            // The timeout is written into the shared builder before the connection string is read,
            // so it applies to this connection.
            DatabaseConnectionStringBuilder.ConnectTimeout = Lorbemex.Provisioning.ProvisioningRegistrySettings.Instance.ConnectionTimeout; 
            using (SqlConnection databaseconnection = new SqlConnection(DatabaseConnectionStringBuilder.ConnectionString))
            {

                // The outer catch covers failures to open, trace or begin the transaction, and
                // also a Rollback that throws. Errors raised inside the inner try are handled
                // there and are not traced with event 8004.
                try
                {
                    databaseconnection.Open();

                    ProvisioningManager.TraceSource.TraceEvent(TraceEventType.Information, 8003, "Action, {0}, Execute", new object[] { Name });

                    using (SqlTransaction transaction = databaseconnection.BeginTransaction())
                    {
                        try
                        {
                            // All source tables are read through the same transaction before any
                            // insert, so they reflect the data as it was before this run wrote
                            // anything.
                            DataSet sourceDataSet = this.CreateDataSetSource(databaseconnection, transaction);

                            int idFiliale = 0;
                            int idAzienda = 0;
                            // If the lookup returns no row, both ids stay 0 and are written as 0
                            // into the new rows.
                            this.GetIDFilialeAzienda(databaseconnection, transaction, ref idFiliale, ref idAzienda);
                            int idEsercizio = GetIDEsercizio(databaseconnection, transaction, idAzienda);

                            // Each step needs the maps produced by the steps before it:
                            // ElementoPDC rewrites its IDPianoDeiConti, ContoPDC rewrites its
                            // ElementoPDC reference, and the later tables rewrite their ContoPDC
                            // and ElementoPDC references.
                            Dictionary<int, int> idPianoDeiContiMapped = this.InsertPianoDeiConti(sourceDataSet.Tables["PianoDeiContiXModelloPDC"], databaseconnection, transaction, idAzienda, idEsercizio);
                            Dictionary<int, int> idElementoPDCMapped = this.InsertElementoPDC(sourceDataSet.Tables["ElementoPDCXModelloPDC"], databaseconnection, transaction, idPianoDeiContiMapped);
                            Dictionary<int, int> idContoPDCMapped = this.InsertContoPDC(sourceDataSet.Tables["ContoPDCXModelloPDC"], databaseconnection, transaction, idElementoPDCMapped);
                            this.InsertContoPerPDC(sourceDataSet.Tables["ContoPerPDCXModelloPDC"], databaseconnection, transaction, idContoPDCMapped, idElementoPDCMapped);
                            this.InsertContoAutomatico(sourceDataSet.Tables["ContoAutomaticoXModelloPDC"], databaseconnection, transaction, idAzienda, idFiliale, idContoPDCMapped);
                            this.InsertElementoPDCAutomatico(sourceDataSet.Tables["ElementoPDCAutomaticoXModelloPDC"], databaseconnection, transaction, idAzienda, idEsercizio, idFiliale);
                            this.InsertPersonalizzazioneFiliale(sourceDataSet.Tables["PersonalizzazionePerFilialeXModelloPDC"], databaseconnection, transaction, idContoPDCMapped);
                            this.InsertContoPerCausaleContabile(sourceDataSet.Tables["ContoPerCausaleContabileXModelloPDC"], databaseconnection, transaction, idContoPDCMapped, idElementoPDCMapped, idAzienda, idEsercizio);

                            // Nothing is visible to other connections until this commit; any
                            // exception before it reaches the Rollback below.
                            transaction.Commit();

                            LastExecutionState = new CompanyPDCCreatedState();
                        }
                        catch (Exception ex)
                        {
                            transaction.Rollback();
                            LastExecutionState = new ErrorState(ex, ex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ProvisioningManager.TraceSource.TraceEvent(TraceEventType.Critical, 8004, "Action, {0}, Execute, {1}", new object[] { Name, ex });

                    LastExecutionState = new ErrorState(ex, ex.Message);
                }
                finally
                {
                    // The using block would dispose the connection anyway; this closes it
                    // explicitly on both the success path and the error path.
                    if (databaseconnection.State == ConnectionState.Open)
                        databaseconnection.Close();
                }

                return LastExecutionState;
            }
        }


        /// <summary>
        /// Only the first row of the lookup is read. When there is no row, the ref arguments keep
        /// the values the caller passed in.
        /// </summary>
        private void GetIDFilialeAzienda(SqlConnection connection, SqlTransaction transaction, ref int idFiliale,ref int idAzienda)
        {
            SqlCommand command = new SqlCommand();

            command.Connection = connection;
            command.CommandText = DbAreaUtility.GetScript("Lorbemex.LorvaRex.Provisioning.CompanyDataArea.SelectIDFromAnagrafica.sql");
            command.Transaction = transaction;
            command.CommandTimeout = Lorbemex.Provisioning.ProvisioningRegistrySettings.Instance.CommandTimeout;
            command.CommandType = CommandType.Text;
            command.Parameters.Add(new SqlParameter("@Anagrafica",Anagrafica));


            // The reader is closed explicitly below; if it were left open, later commands on this
            // connection would fail while it is still active.
            SqlDataReader sqlReader = command.ExecuteReader();

            if (sqlReader.Read())
            {
                idAzienda = Convert.ToInt32(sqlReader["IDAzienda"]);
                idFiliale = Convert.ToInt32(sqlReader["IDFiliale"]);
            }

            sqlReader.Close();
        }

        private int GetIDEsercizio(SqlConnection connection, SqlTransaction transaction,int idAzienda)
        {
            // idAzienda is put into the script text with string.Format, not passed as a parameter,
            // so the script must contain a {0} placeholder. The method returns 0 when no row comes
            // back.
            string statement = string.Format(DbAreaUtility.GetScript("Lorbemex.LorvaRex.Provisioning.CompanyDataArea.SelectIDEsercizio.sql"), idAzienda);
            SqlCommand command = new SqlCommand(statement, connection);
            command.Transaction = transaction;
            command.CommandType = CommandType.Text;
            command.CommandTimeout = Lorbemex.Provisioning.ProvisioningRegistrySettings.Instance.CommandTimeout;
            SqlDataReader sqlReader = command.ExecuteReader();
            int result = 0;
            if (sqlReader.Read())
                result = Convert.ToInt32(sqlReader["IDEsercizio"]);

            sqlReader.Close();
            return result;
        }

        /// <summary>
        /// Only the first two tables get an explicit ORDER BY. PianoDeiConti is ordered by its id
        /// and ElementoPDC by plan then element, so new ids follow the order of the old ids; the
        /// other tables keep whatever order the script returns.
        /// </summary>
        private DataSet CreateDataSetSource(SqlConnection connection, SqlTransaction transaction)
        {
            DataSet result = new DataSet();

            result.Tables.Add(this.CreateTableOrderd("PianoDeiContiXModelloPDC", connection, transaction, new string[] { "IDPianoDeiConti" }));
            result.Tables.Add(this.CreateTableOrderd("ElementoPDCXModelloPDC", connection, transaction, new string[] { "IDPianoDeiConti", "IDElementoPDC" }));
            result.Tables.Add(this.CreateTable("ContoPDCXModelloPDC", connection, transaction));
            result.Tables.Add(this.CreateTable("ContoPerPDCXModelloPDC", connection, transaction));
            result.Tables.Add(this.CreateTable("ContoAutomaticoXModelloPDC", connection, transaction));
            result.Tables.Add(this.CreateTable("ElementoPDCAutomaticoXModelloPDC", connection, transaction));
            result.Tables.Add(this.CreateTable("PersonalizzazionePerFilialeXModelloPDC", connection, transaction));
            result.Tables.Add(this.CreateTable("ContoPerCausaleContabileXModelloPDC", connection, transaction));
            return result;
        }

        private DataTable CreateTable(string tableName, SqlConnection connection, SqlTransaction transaction)
        {
            SqlDataAdapter adapter = new SqlDataAdapter(this.CreateSelectSourceCommand(connection, transaction, tableName));
            DataTable result = new DataTable(tableName);
            adapter.Fill(result);
            return result;
        }

        /// <summary>
        /// Adds an ORDER BY to the source query. For example, {"IDPianoDeiConti","IDElementoPDC"}
        /// yields " Order by  IDPianoDeiConti, IDElementoPDC," and the trailing comma is then
        /// trimmed off. The array needs at least one column, because the trim removes the last
        /// character whatever it is.
        /// </summary>
        private DataTable CreateTableOrderd(string tableName, SqlConnection connection, SqlTransaction transaction, string[] columOrderd)
        {
            string statement = string.Format(DbAreaUtility.GetScript("Lorbemex.LorvaRex.Provisioning.CompanyDataArea.SelectSource.sql"), tableName);

            statement += " Order by ";
            for (int i = 0; i < columOrderd.Length; i++)
                statement += " " + columOrderd[i] + ",";

            statement = statement.Remove(statement.Length - 1);

            SqlCommand command = new SqlCommand(statement, connection);
            command.CommandTimeout = Lorbemex.Provisioning.ProvisioningRegistrySettings.Instance.CommandTimeout;
            command.CommandType = CommandType.Text;
            command.Transaction = transaction;
            // The IDModelloPDC filter is bound as a parameter here, unlike tableName, which is
            // formatted into the script text.
            command.Parameters.Add(new SqlParameter("IDModelloPDC", IDModelloPDC));

            SqlDataAdapter adapter = new SqlDataAdapter(command);
            DataTable result = new DataTable(tableName);
            adapter.Fill(result);
            return result;
        }

        /// <summary>
        /// Builds the unordered form of the source query that CreateTable uses; it loads the same
        /// script and binds the same parameter as CreateTableOrderd.
        /// </summary>
        private SqlCommand CreateSelectSourceCommand(SqlConnection connection, SqlTransaction transaction, string tableName)
        {
            SqlCommand command = new SqlCommand(string.Format(DbAreaUtility.GetScript("Lorbemex.LorvaRex.Provisioning.CompanyDataArea.SelectSource.sql"), tableName), connection);
            command.CommandType = CommandType.Text;
            command.Transaction = transaction;
            command.CommandTimeout = Lorbemex.Provisioning.ProvisioningRegistrySettings.Instance.CommandTimeout;
            command.Parameters.Add(new SqlParameter("IDModelloPDC", IDModelloPDC));
            return command;
        }

        /// <summary>
        /// Despite its name, this returns the largest existing key, not a row count, and 0 when the
        /// table is empty (MAX gives DBNull). For example, if MAX is 41, the caller's first new row
        /// receives 42.
        /// </summary>
        private int GetRowCount(SqlConnection connection, SqlTransaction transaction, string tableName, string columName)
        {
            SqlCommand command = new SqlCommand(string.Format("SELECT MAX({0}) from {1}", columName, tableName));
            
            command.CommandType = CommandType.Text;
            command.CommandTimeout = Lorbemex.Provisioning.ProvisioningRegistrySettings.Instance.CommandTimeout;
            command.Connection = connection;
            command.Transaction = transaction;


            object result = command.ExecuteScalar();
            int val = 0;
            if (result != System.DBNull.Value)
                val = Convert.ToInt32(result);

            return val;
        }

        /// <summary>
        /// SELECT * is used so that FillSchema obtains every column of the target table, and so
        /// that SqlCommandBuilder can derive the INSERT and UPDATE commands that adapter.Update
        /// runs.
        /// </summary>
        private SqlCommand CreateSelectCommand(SqlConnection connection, SqlTransaction transaction, string tableName)
        {
            SqlCommand command = new SqlCommand(string.Format("SELECT * FROM {0}", tableName), connection);
            command.CommandType = CommandType.Text;
            command.CommandTimeout = Lorbemex.Provisioning.ProvisioningRegistrySettings.Instance.CommandTimeout;
            command.Transaction = transaction;

            return command;
        }


        /// <summary>
        /// Inserts one new PianoDeiConti row per source row, with sequential keys, and returns a
        /// map from the source IDPianoDeiConti to the new key.
        /// </summary>
        private Dictionary<int, int> InsertPianoDeiConti(DataTable table, SqlConnection connection, SqlTransaction transaction, int idAzienda, int idEsercizio)
        {
            string tableName = "PianoDeiConti";

            int count =  GetRowCount(connection, transaction, tableName, "IDPianoDeiConti");

            Dictionary<int, int> idMapped = new Dictionary<int, int>();

            DataTable dt = new DataTable();

            SqlDataAdapter adapter = new SqlDataAdapter(this.CreateSelectCommand(connection, transaction, tableName));
            // The builder is not used directly; creating it attaches generated insert and update
            // commands to the adapter.
            SqlCommandBuilder builder = new SqlCommandBuilder(adapter);

            // Only the schema is loaded, so dt starts empty and every row added below is sent to
            // the database as an INSERT.
            adapter.FillSchema(dt, SchemaType.Mapped);

            foreach (DataRow row in table.Rows)
            {
                DataRow newRow = dt.NewRow();

                count++;

                foreach (DataColumn column in table.Columns)
                    if (column.ColumnName.CompareTo("IDModelloPDC") != 0)
                        switch (column.ColumnName)
                        {
                            case "IDEsercizio":
                                // A source value that is non-null and 0 is kept as 0; any other
                                // value, including NULL, is replaced by idEsercizio. For example,
                                // 0 stays 0, while 5 or NULL becomes idEsercizio.
                                if (row[column.ColumnName] != DBNull.Value && Convert.ToInt32(row[column.ColumnName]) == 0)
                                    newRow[column.ColumnName] = row[column.ColumnName];
                                else
                                    newRow[column.ColumnName] = idEsercizio;
                                break;
                            case "IDPianoDeiConti":
                                newRow[column.ColumnName] = count;
                                break;
                            case "IDAzienda":
                                newRow[column.ColumnName] = idAzienda;
                                break;
                            case "DataUltimaVariazione":
                                newRow[column.ColumnName] = DateTime.Now;
                                break;
                            default:
                                newRow[column.ColumnName] = row[column.ColumnName];
                                break;
                        }


                // The map is keyed by the source id. A duplicate source id makes Dictionary.Add
                // throw, and Execute then rolls the whole transaction back.
                idMapped.Add(Convert.ToInt32(row["IDPianoDeiConti"]), count);
                dt.Rows.Add(newRow);
            }
            adapter.Update(dt);

            return idMapped;
        }

        /// <summary>
        /// Like InsertPianoDeiConti, but the IDPianoDeiConti values are rewritten through the plan
        /// map, and parent links are fixed in a second pass.
        /// </summary>
        private Dictionary<int, int> InsertElementoPDC(DataTable table, SqlConnection connection, SqlTransaction transaction, Dictionary<int, int> idPianoDeiContiMapped)
        {
            string tableName = "ElementoPDC";

            int count = GetRowCount(connection, transaction, tableName, "IDElementoPDC");

            Dictionary<int, int> idMapped = new Dictionary<int, int>();

            DataTable dt = new DataTable();

            SqlDataAdapter adapter = new SqlDataAdapter(this.CreateSelectCommand(connection, transaction, tableName));
            SqlCommandBuilder builder = new SqlCommandBuilder(adapter);

            adapter.FillSchema(dt, SchemaType.Mapped);

            foreach (DataRow row in table.Rows)
            {
                DataRow newRow = dt.NewRow();

                count++;

                foreach (DataColumn column in table.Columns)
                    if (column.ColumnName.CompareTo("IDModelloPDC") != 0)
                        switch (column.ColumnName)
                        {
                            case "IDElementoPDC":
                                newRow[column.ColumnName] = count;
                                break;
                            case "DataUltimaVariazione":
                                newRow[column.ColumnName] = DateTime.Now;
                                break;
                            case "IDPianoDeiConti":
                                SetRowCellValue(idPianoDeiContiMapped, row, newRow, column.ColumnName);
                                break;
                            default:
                                newRow[column.ColumnName] = row[column.ColumnName];
                                break;
                        }
                dt.Rows.Add(newRow);
                idMapped.Add(Convert.ToInt32(row["IDElementoPDC"]), count);
            }

            // Parent links are rewritten only after every row is in the map, because a parent can
            // come later in source order than its child. A parent id that is NULL or missing from
            // the map is kept as it was. The target schema must contain IDElementoPDCPadre.
            foreach (DataRow row in dt.Rows)
                SetRowCellValue(idMapped, row, row, "IDElementoPDCPadre");

             
            adapter.Update(dt);

            return idMapped;
        }

        /// <summary>
        /// Gives each ContoPDC row a new sequential key and rewrites its IDElementoPDCContropartita
        /// through the element map. It returns a map from the old ContoPDC id to the new one.
        /// </summary>
        private Dictionary<int, int> InsertContoPDC(DataTable table, SqlConnection connection, SqlTransaction transaction, Dictionary<int, int> idElementoPDCMapped)
        {
            string tableName = "ContoPDC";

            int count = GetRowCount(connection, transaction, tableName, "IDContoPDC");

            Dictionary<int, int> idMapped = new Dictionary<int, int>();

            DataTable dt = new DataTable();

            SqlDataAdapter adapter = new SqlDataAdapter(this.CreateSelectCommand(connection, transaction, tableName));
            SqlCommandBuilder builder = new SqlCommandBuilder(adapter);

            adapter.FillSchema(dt, SchemaType.Mapped);

            foreach (DataRow row in table.Rows)
            {
                DataRow newRow = dt.NewRow();

                count++;

                
                foreach (DataColumn column in table.Columns)
                    if (column.ColumnName.CompareTo("IDModelloPDC") != 0)
                        switch (column.ColumnName)
                        {
                            case "IDContoPDC":
                                newRow[column.ColumnName] = count;
                                break;
                            case "IDElementoPDCContropartita":
                                SetRowCellValue(idElementoPDCMapped, row, newRow, column.ColumnName);
                                break;
                            case "DataUltimaVariazione":
                                newRow[column.ColumnName] = DateTime.Now;
                                break;
                            default:
                                newRow[column.ColumnName] = row[column.ColumnName];
                                break;
                        }
               
                

                dt.Rows.Add(newRow);
                idMapped.Add(Convert.ToInt32(row["IDContoPDC"]), count);
            }
            adapter.Update(dt);

            return idMapped;
        }

        /// <summary>
        /// Generates no keys, so the table's key columns come from the copied or remapped source
        /// values. Only IDContoPDC and IDElementoPDC are rewritten through the maps.
        /// </summary>
        private void InsertContoPerPDC(DataTable table, SqlConnection connection, SqlTransaction transaction, Dictionary<int, int> idContoPDCMapped, Dictionary<int, int> idElementoPDCMapped)
        {
            string tableName = "ContoPerPDC";

            DataTable dt = new DataTable();

            SqlDataAdapter adapter = new SqlDataAdapter(this.CreateSelectCommand(connection, transaction, tableName));
            SqlCommandBuilder builder = new SqlCommandBuilder(adapter);

            adapter.FillSchema(dt, SchemaType.Mapped);

            foreach (DataRow row in table.Rows)
            {
                DataRow newRow = dt.NewRow();

                foreach (DataColumn column in table.Columns)
                    if (column.ColumnName.CompareTo("IDModelloPDC") != 0)
                        switch (column.ColumnName)
                        {
                            case "IDContoPDC":
                                SetRowCellValue(idContoPDCMapped, row, newRow, column.ColumnName);
                                break;
                            case "IDElementoPDC":
                                SetRowCellValue(idElementoPDCMapped, row, newRow, column.ColumnName);
                                break;
                            case "DataUltimaVariazione":
                                newRow[column.ColumnName] = DateTime.Now;
                                break;
                            default:
                                newRow[column.ColumnName] = row[column.ColumnName];
                                break;
                        }
                dt.Rows.Add(newRow);
            }
            adapter.Update(dt);
        }

        /// <summary>
        /// NULL stays NULL, and an id that is not in the map is copied unchanged. With the map
        /// {7→42}, for example, 7 becomes 42 and 9 stays 9.
        /// </summary>
        private static void SetRowCellValue(Dictionary<int, int> idMapped, DataRow row, DataRow newRow, String columName)
        {
            int id = 0;
            if (row[columName] != DBNull.Value && idMapped.TryGetValue(Convert.ToInt32(row[columName]), out id))
                newRow[columName] = id;
            else
                newRow[columName] = row[columName];
        }

        /// <summary>
        /// Every non-null column not excluded below is converted with Convert.ToInt32 and looked up
        /// in the ContoPDC map. A value that matches a source ContoPDC id is replaced; any other
        /// value is copied as it is.
        /// </summary>
        private void InsertContoAutomatico(DataTable table, SqlConnection connection, SqlTransaction transaction, int idAzienda, int idFiliale, Dictionary<int, int> idContoPDCMapped)
        {
            string tableName = "ContoAutomatico";
            int count = GetRowCount(connection, transaction, tableName, "IDContoAutomatico");

            DataTable dt = new DataTable();

            SqlDataAdapter adapter = new SqlDataAdapter(this.CreateSelectCommand(connection, transaction, tableName));
            SqlCommandBuilder builder = new SqlCommandBuilder(adapter);

            adapter.FillSchema(dt, SchemaType.Mapped);

            foreach (DataRow row in table.Rows)
            {
                DataRow newRow = dt.NewRow();

                count++;

                foreach (DataColumn column in table.Columns)
                    if (column.ColumnName.CompareTo("IDContoAutomatico") != 0 &&
                        column.ColumnName.CompareTo("IDModelloPDC") != 0 &&
                        column.ColumnName.CompareTo("IDFiliale") != 0 &&
                        column.ColumnName.CompareTo("IDAzienda") != 0 &&
                        column.ColumnName.CompareTo("DataUltimaVariazione") != 0 &&
                        row[column.ColumnName] != DBNull.Value)
                    {
                        int value = 0;
                        if (idContoPDCMapped.TryGetValue(Convert.ToInt32(row[column.ColumnName]), out value))
                            newRow[column.ColumnName] = value;
                        else
                            newRow[column.ColumnName] = row[column.ColumnName];
                    }
                // The key, the owner columns and the timestamp are set here because the loop above
                // skipped them.
                newRow["IDContoAutomatico"] = count;
                // The branch id takes precedence. If the source IDFiliale is greater than 0, only
                // IDFiliale is set; otherwise, if IDAzienda is greater than 0, only IDAzienda is
                // set. If neither holds, both columns keep the new row's defaults.
                if (row["IDFiliale"] != DBNull.Value && Convert.ToInt32(row["IDFiliale"]) > 0)
                    newRow["IDFiliale"] = idFiliale;
                else if (row["IDAzienda"] != DBNull.Value && Convert.ToInt32(row["IDAzienda"]) > 0)
                    newRow["IDAzienda"] = idAzienda;

                newRow["DataUltimaVariazione"] = DateTime.Now;

                dt.Rows.Add(newRow);
            }
            adapter.Update(dt);
        }


        /// <summary>
        /// Generates new keys but remaps no account ids. IDEsercizio is always replaced with the
        /// current fiscal year, and the owner columns follow the same branch-first rule as in
        /// ContoAutomatico.
        /// </summary>
        private void InsertElementoPDCAutomatico(DataTable table, SqlConnection connection, SqlTransaction transaction, int idAzienda, int idEsercizio, int idFiliale)
        {
            string tableName = "ElementoPDCAutomatico";
            int count = GetRowCount(connection, transaction, tableName, "IDElementoPDCAutomatico");

            DataTable dt = new DataTable();

            SqlDataAdapter adapter = new SqlDataAdapter(this.CreateSelectCommand(connection, transaction, tableName));
            SqlCommandBuilder builder = new SqlCommandBuilder(adapter);

            adapter.FillSchema(dt, SchemaType.Mapped);

            foreach (DataRow row in table.Rows)
            {
                count++;

                DataRow newRow = dt.NewRow();
                foreach (DataColumn column in table.Columns)
                    if (column.ColumnName.CompareTo("IDElementoPDCAutomatico") != 0 &&
                        column.ColumnName.CompareTo("IDModelloPDC") != 0 &&
                        column.ColumnName.CompareTo("IDEsercizio") != 0 &&
                        column.ColumnName.CompareTo("IDAzienda") != 0 &&
                        column.ColumnName.CompareTo("IDFiliale") != 0 &&
                        column.ColumnName.CompareTo("DataUltimaVariazione") != 0)
                        newRow[column.ColumnName] = row[column.ColumnName];

                newRow["IDElementoPDCAutomatico"] = count;
                newRow["IDEsercizio"] = idEsercizio;
                if (row["IDFiliale"] != DBNull.Value && Convert.ToInt32(row["IDFiliale"]) > 0)
                    newRow["IDFiliale"] = idFiliale;
                else if (row["IDAzienda"] != DBNull.Value && Convert.ToInt32(row["IDAzienda"]) > 0)
                    newRow["IDAzienda"] = idAzienda;

                newRow["DataUltimaVariazione"] = DateTime.Now;

                dt.Rows.Add(newRow);
            }
            adapter.Update(dt);
        }

        /// <summary>
        /// Unlike the other steps, this one loads the existing rows with IDFiliale = 1. If such a
        /// row exists, it is overwritten instead of a new one being added; a new key is generated
        /// only when none exists.
        /// </summary>
        private void InsertPersonalizzazioneFiliale(DataTable table, SqlConnection connection, SqlTransaction transaction, Dictionary<int, int> idContoPDCMapped)
        {
            string tableName = "PersonalizzazionePerFiliale";
            int count = GetRowCount(connection, transaction, tableName, "IDPersonalizzazionePerFiliale");

            DataTable dt = new DataTable();
            string statement = string.Format("SELECT * FROM {0}", tableName);
            statement += " WHERE IDFiliale = 1 ";
            SqlCommand command = new SqlCommand(statement, connection);
            command.CommandTimeout = Lorbemex.Provisioning.ProvisioningRegistrySettings.Instance.CommandTimeout;
            command.CommandType = CommandType.Text;
            command.Transaction = transaction;
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            SqlCommandBuilder builder = new SqlCommandBuilder(adapter);
            adapter.Fill(dt);

            foreach (DataRow row in table.Rows)
            {
                DataRow newRow;

                // After the first source row has been added, dt is no longer empty, so every later
                // source row overwrites the same single row.
                if ( dt.Rows.Count > 0 )
                { 
                    newRow = dt.Rows[0];
                }
                else
                {
                    count++;
                    newRow = dt.NewRow();
                    newRow["IDPersonalizzazionePerFiliale"] = count;
                }

                // Each non-null copied column, IDFiliale included, is first looked up in the
                // ContoPDC map, so any value equal to a source ContoPDC id is replaced by the new
                // id.
                foreach (DataColumn column in table.Columns)
                   if (column.ColumnName.CompareTo("IDModelloPDC") != 0 &&
                        column.ColumnName.CompareTo("IDPersonalizzazionePerFiliale") != 0 &&
                        column.ColumnName.CompareTo("DataUltimaVariazione") != 0)
                        if (row[column.ColumnName] != DBNull.Value)
                        {
                            int value = 0;
                            if (idContoPDCMapped.TryGetValue(Convert.ToInt32(row[column.ColumnName]), out value))
                                newRow[column.ColumnName] = value;
                            else
                                newRow[column.ColumnName] = row[column.ColumnName];
                        }

                newRow["DataUltimaVariazione"] = DateTime.Now;

                if ( dt.Rows.Count == 0 )
                   dt.Rows.Add(newRow);

                // Update runs once per source row. A row added on the first pass is inserted;
                // later passes, and a preloaded row, are sent as UPDATE statements.
                adapter.Update(dt);
            }
        }


        /// <summary>
        /// Inserts rows with new sequential keys. IDAzienda and IDEsercizio are always replaced,
        /// and IDContoPDC and IDElementoPDC are rewritten through the maps; the other columns are
        /// copied unchanged.
        /// </summary>
        private void InsertContoPerCausaleContabile(DataTable table, SqlConnection connection, SqlTransaction transaction, Dictionary<int, int> idContoPDCMapped, Dictionary<int, int> idElementoPDCMapped,int idAzienda, int idEsercizio)
        {
            string tableName = "ContoPerCausaleContabile";

            int count = GetRowCount(connection, transaction, tableName, "IDContoPerCausaleContabile");

            DataTable dt = new DataTable();

            SqlDataAdapter adapter = new SqlDataAdapter(this.CreateSelectCommand(connection, transaction, tableName));
            SqlCommandBuilder builder = new SqlCommandBuilder(adapter);

            adapter.FillSchema(dt, SchemaType.Mapped);

            foreach (DataRow row in table.Rows)
            {
                DataRow newRow = dt.NewRow();

                count++;


                foreach (DataColumn column in table.Columns)
                    if (column.ColumnName.CompareTo("IDModelloPDC") != 0)
                        switch (column.ColumnName)
                        {
                            case "IDAzienda":
                                newRow[column.ColumnName] = idAzienda;
                                break;
                            case "IDContoPerCausaleContabile":
                                newRow[column.ColumnName] = count;
                                break;
                            case "IDEsercizio":
                                newRow[column.ColumnName] = idEsercizio;
                                break;
                            case "IDContoPDC":
                                SetRowCellValue(idContoPDCMapped, row, newRow, column.ColumnName);
                                break;
                            case "IDElementoPDC":
                                SetRowCellValue(idElementoPDCMapped, row, newRow, column.ColumnName);
                                break;
                            case "DataUltimaVariazione":
                                newRow[column.ColumnName] = DateTime.Now;
                                break;
                            default:
                                newRow[column.ColumnName] = row[column.ColumnName];
                                break;
                        }

                dt.Rows.Add(newRow);
            }
            adapter.Update(dt);
        }
        #endregion
    }
}
