/*
 * Brings the ComponenteSwAbilitata and ComponenteSwAttiva tables in line with a caller-supplied
 * table of licensed modules, as one action of a provisioning area. Callers fill the properties and
 * the shared connection-string builder, then call Execute, which stores its result in
 * LastExecutionState and also returns it. IsExternalDataRequired reads that stored state back.
 * Execute reports ActiveState without touching the module tables when MustExecute is false, when
 * activation is delayed or when the license is already flagged valid. Otherwise it merges the
 * module rows, rewrites the active-component rows from keys made by the native GetCheckValue, and
 * commits everything in one transaction.
 */
using System;
using System.Text;
using System.Xml.Serialization;

using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Data;

using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning
{
    /// <summary>
    /// Execute on this action yields either an ActiveState or an ErrorState that carries the
    /// exception; no other state is produced on any path.
    /// </summary>
    public class ActivationAction : ProvisioningAction
    {
        #region Fields

        /// <summary>
        /// When true, Execute skips the module merge and reports ActiveState. If VersionDescription
        /// is not empty, it is first written to the '**VERS__' row.
        /// </summary>
        private bool delayActivation;

        /// <summary>
        /// A single builder that callers reach through the read-only property. Execute sets
        /// ConnectTimeout on this same instance, so the value stays after the call.
        /// </summary>
        private SqlConnectionStringBuilder databaseConnectionStringBuilder;

        /// <summary>
        /// Rows are read by column name: NomeCompSW, Descrizione, NumeroLicenze and Visibile. It
        /// must be set before Execute reaches the merge; if it is null, the exception is caught and
        /// stored as an ErrorState.
        /// </summary>
        private DataTable activationModules;

        private int idAzienda;

        /// <summary>
        /// When true, Execute reports ActiveState without reading or writing the module tables.
        /// </summary>
        private bool activationLicenseValid;

        // Modifica per ritardare l'aggiornamento del pannello licenze
        private string versionDescription;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// MustExecute starts false, so Execute only reports ActiveState until a caller sets it.
        /// XmlSerializer needs this parameterless form to create the object.
        /// </summary>
        public ActivationAction()
        {
            this.databaseConnectionStringBuilder = new SqlConnectionStringBuilder();
            this.MustExecute = false;
            this.versionDescription = string.Empty;
        }

        /// <summary>
        /// Same initial state as the parameterless constructor, plus the position and the fixed
        /// name passed to the base action.
        /// </summary>
        public ActivationAction(int position)
            : base(position, "ActivationAction")
        {
            this.databaseConnectionStringBuilder = new SqlConnectionStringBuilder();
            this.MustExecute = false;
            this.versionDescription = string.Empty;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Like every property here, it is kept out of XML serialization, so a deserialized action
        /// starts with the default value.
        /// </summary>
        [XmlIgnore]
        public bool DelayActivation
        {
            get { return delayActivation; }
            set { delayActivation = value; }
        }

        /// <summary>
        /// True for any stored state other than ActiveState, including null before the first
        /// Execute.
        /// </summary>
        [XmlIgnore]
        public override bool IsExternalDataRequired
        {
            get
            {
                if (this.LastExecutionState is ActiveState)
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// There is no setter, so callers configure the server and credentials on the returned
        /// instance.
        /// </summary>
        [XmlIgnore]
        public SqlConnectionStringBuilder DatabaseConnectionStringBuilder
        {
            get { return databaseConnectionStringBuilder; }
        }

        [XmlIgnore]
        public DataTable ActivationModules
        {
            get { return activationModules; }
            set { activationModules = value; }
        }

        [XmlIgnore]
        public int IDAzienda
        {
            get { return idAzienda; }
            set { idAzienda = value; }
        }

        [XmlIgnore]
        public bool ActivationLicenseValid
        {
            get { return activationLicenseValid; }
            set { activationLicenseValid = value; }
        }

        // Modifica per ritardare l'aggiornamento del pannello licenze
        [XmlIgnore]
        public string VersionDescription
        {
            get { return versionDescription; }
            set { versionDescription = value; }

        }

        #endregion Properties


        #region public override State Execute(bool force)

        /// <summary>
        /// The order of the checks matters. The version update runs first, then the MustExecute
        /// shortcut, then the delay/license shortcut, and only after those the transactional merge.
        /// </summary>
        public override State Execute(bool force)
        {
            // Modifica per ritardare l'aggiornamento del pannello licenze

            if (this.delayActivation && this.VersionDescription != string.Empty)
            {
                // This update runs before the MustExecute check and outside any transaction, so it
                // commits on its own even when the rest of Execute changes nothing. It opens the
                // connection before ConnectTimeout is set further down.
                using (SqlConnection sqlConnection = new SqlConnection(this.DatabaseConnectionStringBuilder.ConnectionString))
                {
                    using (SqlCommand sqlCommand = new SqlCommand("UPDATE ComponenteSwAbilitata SET Descrizione = @Descrizione WHERE NomeCompSW = '**VERS__'", sqlConnection))
                    {
                        // The description is sent as a parameter, while the row key '**VERS__' is
                        // fixed in the SQL text.
                        sqlCommand.Parameters.Add(new SqlParameter("@Descrizione", this.VersionDescription));
                        sqlCommand.CommandType = CommandType.Text;
                        sqlConnection.Open();
                        sqlCommand.ExecuteNonQuery();
                        sqlConnection.Close();
                    }
                }
            }

            if (!MustExecute)
            {
                // With force false, an existing ActiveState object is returned unchanged. With
                // force true, or with any other stored state, a new ActiveState replaces it.
                if (!force && this.LastExecutionState is ActiveState)
                    return LastExecutionState;

                else
                {
                    LastExecutionState = new ActiveState();
                    return LastExecutionState;
                }
            }

            // Reached only when MustExecute is true. A delayed activation still reports success
            // here, after the version description above has been written.
            if (this.delayActivation || this.ActivationLicenseValid) // NEW per ritardare l'aggiornamento del pannello licenze
            {
                LastExecutionState = new ActiveState();
                return this.LastExecutionState;
            }

            // Bugfix #4119 "Installazioni MS SQL fallite per timeout aggiornamento DB"
            // Aggiunta di riferimenti a ProvisioningRegistrySettings per stabilire un periodo di tempo di attesa per la connessione e per il comando
            this.DatabaseConnectionStringBuilder.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;

            // ConnectTimeout was written to the shared builder just before ConnectionString is
            // read, so this connection uses the new timeout.
            using (SqlConnection connection = new SqlConnection(this.DatabaseConnectionStringBuilder.ConnectionString))
            {
                try
                {
                    connection.Open();

                    //Bugfix #1623 "Eccezioni non pubblicate"
                    ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Information,
                        (int)EventLog.ProvisioningEvent.ActivationAction,
                        "Action, {0}, Execute", Name);
                    // The select, update, delete and insert commands all join this transaction, so
                    // they commit or roll back together.
                    using (SqlTransaction transaction = connection.BeginTransaction())
                    {
                        SqlCommand selectClientiCommand = new SqlCommand();
                        selectClientiCommand.CommandText = string.Format("SELECT * FROM {0}", "ComponenteSwAbilitata");
                        selectClientiCommand.CommandType = CommandType.Text;
                        selectClientiCommand.Connection = connection;
                        selectClientiCommand.Transaction = transaction;
                        selectClientiCommand.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;

                        SqlCommand updateClientiCommand = new SqlCommand();
                        // The update SQL text comes from DbAreaUtility.GetScript under this name,
                        // and its parameters are declared below.
                        updateClientiCommand.CommandText = DbAreaUtility.GetScript("Lorbemex.LorvaRex.Provisioning.ActivationArea.UpdateComponenteSWAbilitata.sql");
                        updateClientiCommand.Connection = connection;
                        updateClientiCommand.Transaction = transaction;
                        updateClientiCommand.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;

                        updateClientiCommand.CommandType = CommandType.Text;
                        //Bugfix #1409 "Versione ritardata diventa attiva se gli vengono attivati nuovi moduli"
                        updateClientiCommand.Parameters.Add("@Descrizione", SqlDbType.VarChar, 255, "Descrizione");
                        // Each parameter names a source column, so the adapter fills it from that
                        // column of each changed row when Update runs.
                        updateClientiCommand.Parameters.Add("@NumeroLicenze", SqlDbType.Int, 4, "NumeroLicenze");

                        updateClientiCommand.Parameters.Add("@NomeCompSW", SqlDbType.VarChar, 255, "NomeCompSW");

                        SqlDataAdapter dataAdapter = new SqlDataAdapter();
                        dataAdapter.SelectCommand = selectClientiCommand;
                        dataAdapter.UpdateCommand = updateClientiCommand;

                        try
                        {
                            DataSet dataSet = new DataSet();
                            // Fill creates the result table as Tables[0], with columns taken from
                            // the query; the code below indexes them by name.
                            dataAdapter.Fill(dataSet);

                            //Bugfix #4121 "DBProvider non legge codice libreria"
                            // Il codice hardware viene trovato nella tabella dei componenti sw (era prima cercato nella tabella cliente)
                            string dBProviderHardwareKey = null;

                            using (DataView dataView = new DataView(dataSet.Tables[0]))
                            {
                                // DataView.Find needs a sort key. It searches NomeCompSW and
                                // returns -1 when no row matches.
                                dataView.Sort = "NomeCompSW";

                                // For example, if row 'A' already exists in the table and row 'B'
                                // does not, A's Descrizione and NumeroLicenze are overwritten in
                                // place and B is appended with its Visibile value. An existing row
                                // keeps its own Visibile.
                                foreach (DataRow dataRow in this.ActivationModules.Rows)
                                {
                                    // Bug #4331 “Errore installazione per pc non connesso ad internet – Fase installazione DBA e scrittura script iniziali “
                                    // Aggiunto colonna Visibile che informa l'applicazione quali moduli devono essere visibili
                                    int rowFound = dataView.Find(dataRow["NomeCompSW"]);

                                    if (rowFound >= 0)
                                    {
                                        DataRow clientiRow = dataView[rowFound].Row;
                                        clientiRow["Descrizione"] = dataRow["Descrizione"];
                                        clientiRow["NumeroLicenze"] = dataRow["NumeroLicenze"];

                                        // The Descrizione of the '*IDHW___' row is kept as input
                                        // for the keys below. If no incoming row carries that
                                        // name, the variable reaches GetCheckValue as null.
                                        if (string.Compare(((string)clientiRow["NomeCompSW"]), "*IDHW___") == 0)
                                            dBProviderHardwareKey = (string)clientiRow["Descrizione"];
                                    }
                                    else //Se non trova la riga del modulo questo viene messo
                                    {
                                        // NewRow takes the table's schema, but the row joins the
                                        // table only at Rows.Add.
                                        DataRow newRow = dataSet.Tables[0].NewRow();
                                        newRow["NomeCompSW"] = dataRow["NomeCompSW"];
                                        newRow["Descrizione"] = dataRow["Descrizione"];
                                        newRow["NumeroLicenze"] = dataRow["NumeroLicenze"];
                                        newRow["Visibile"] = dataRow["Visibile"];
                                        dataSet.Tables[0].Rows.Add(newRow);

                                        if (string.Compare(((string)newRow["NomeCompSW"]), "*IDHW___") == 0)
                                            dBProviderHardwareKey = (string)newRow["Descrizione"];

                                    }
                                }
                            }

                            // Writes the in-memory changes back through the adapter inside the
                            // transaction; modified rows go through UpdateCommand.
                            dataAdapter.Update(dataSet);

                            using (SqlCommand cancellaAttivazioniCommand = new SqlCommand())
                            {
                                // Removes every active-component row, so after commit the only
                                // rows left are the three inserted below.
                                cancellaAttivazioniCommand.CommandText = "DELETE FROM ComponenteSwAttiva";
                                cancellaAttivazioniCommand.CommandType = CommandType.Text;
                                cancellaAttivazioniCommand.Connection = connection;
                                cancellaAttivazioniCommand.Transaction = transaction;
                                cancellaAttivazioniCommand.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;

                                cancellaAttivazioniCommand.ExecuteNonQuery();
                            }

                            // Bugfix della sezione DBProvider
                            StringBuilder hardwareKey = new StringBuilder(21);
                            // Each StringBuilder, with capacity 21, is an output buffer that the
                            // native GetCheckValue writes into through P/Invoke marshalling.
                            StringBuilder educationalKey = new StringBuilder(21);
                            // The same hardware key is stored for both '*IDHW___' and '*IDHWEDU'.
                            GetCheckValue(hardwareKey, dBProviderHardwareKey);
                            using (SqlCommand insertAttivazioniCommand = new SqlCommand())
                            {
                                insertAttivazioniCommand.CommandText = "INSERT INTO ComponenteSwAttiva (NomeCompSW, IdHWPC) VALUES ( @NomeCompSW, @IdHWPC)";
                                insertAttivazioniCommand.CommandType = CommandType.Text;
                                insertAttivazioniCommand.Connection = connection;
                                insertAttivazioniCommand.Transaction = transaction;
                                insertAttivazioniCommand.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;

                                insertAttivazioniCommand.Parameters.Add(new SqlParameter("@NomeCompSW", "*IDHW___"));
                                insertAttivazioniCommand.Parameters.Add(new SqlParameter("@IdHWPC", hardwareKey.ToString()));
                                insertAttivazioniCommand.ExecuteNonQuery();

                                // The command is reused: only the parameter values change between
                                // the three executions.
                                insertAttivazioniCommand.Parameters["@NomeCompSW"].Value = "*IDHWEDU";
                                insertAttivazioniCommand.ExecuteNonQuery();

                                // A second key comes from the same function over the hardware
                                // string prefixed with RENTAL; for example, Descrizione 'K1' gives
                                // the input 'RENTALK1'. The result is stored under '*IDHWRRL'.
                                GetCheckValue(educationalKey, "RENTAL" + dBProviderHardwareKey);
                                insertAttivazioniCommand.Parameters["@NomeCompSW"].Value = "*IDHWRRL";
                                insertAttivazioniCommand.Parameters["@IdHWPC"].Value = educationalKey.ToString();
                                insertAttivazioniCommand.ExecuteNonQuery();
                            }

                            // Reached only after all three inserts succeed. Any earlier exception
                            // goes to the catch below and undoes the whole transaction.
                            transaction.Commit();

                            LastExecutionState = new ActiveState();
                        }
                        catch (Exception exc)
                        {
                            // Undoes the merge, the delete and the inserts together, then traces
                            // the exception as Critical and stores an ErrorState.
                            transaction.Rollback();

                            //Bugfix #1623 "Eccezioni non pubblicate"
                            ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Critical,
                            (int)EventLog.ProvisioningEvent.ActivationActionErrore,
                            "Action, {0}, Execute, {1}", Name, exc);

                            LastExecutionState = new ErrorState(exc, "Attivazione moduli non effettuata");
                        }
                        finally
                        {
                            // These two commands are not inside using blocks, so they are disposed
                            // here on both the success and the failure path.
                            selectClientiCommand.Dispose();
                            updateClientiCommand.Dispose();
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Catches failures from Open, from BeginTransaction, from the trace call and
                    // from Rollback. No trace event is written on this path.
                    LastExecutionState = new ErrorState(exc, "Attivazione moduli non effettuata");
                }
                finally
                {
                    // Runs on every path; the using block then disposes the connection.
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                }
            }

            return LastExecutionState;
        }

        #endregion public override State Execute(bool force)

        #region P/Invoke Functions


        /// <summary>
        /// Calculates the Hardware Key or the Administrator password, given the string with the information for the calculation.
        /// </summary>
        /// <param name="psCheckValue">the returned key of the given number</param>
        /// <param name="psIDHWPC">the given string which represents the number that will generate the key</param>
        [DllImport("dmtNETprchk.dll", EntryPoint = "GetCheckValue")]
        private static extern
            uint GetCheckValue(System.Text.StringBuilder psCheckValue, string psIDHWPC);

        #endregion P/Invoke Functions
    }
}
