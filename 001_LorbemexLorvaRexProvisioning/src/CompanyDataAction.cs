/*
 * Fills the placeholder company record, found by the anagrafica '*** AZIENDA NUOVA ***', with the
 * personal, address, activity, fiscal-year and VAT-period data that callers set through
 * properties. Execute reads four IDs from that record, binds them and the property values to seven
 * update scripts through small parameter helpers, and runs them in one transaction. Success stores
 * and returns CompanyDataCreatedState. Any failure, or a missing placeholder, stores and returns
 * an ErrorState.
 */
using System;
using System.Xml.Serialization;

using Lorbemex.Provisioning;

using System.Data;
using System.Data.SqlClient;

namespace Lorbemex.LorvaRex.Provisioning
{
    /// <summary>
    /// Every data property is marked XmlIgnore, so its values must be set at runtime before an
    /// executing run.
    /// </summary>
    public class CompanyDataAction : ProvisioningAction
    {
        #region Fields

        private DateTime endExercise;
        private SqlConnectionStringBuilder databaseConnectionStringBuilder;
        private int taxLiquidation;
        private DateTime startExercise;
        private int codActivity;
        private string companyActivity;
        private string cap;
        private int idComune;
        private string street;
        private string vatCode;
        private string taxCode;
        private string sex;
        private bool naturalPerson;
        private string firstName;
        private string lastName;

        //Dati email e telefono
        private string email;
        private string telefono;

        #endregion

        #region Constructors Region
        /// <summary>
        /// MustExecute starts false, so Execute only reports CompanyDataCreatedState until a caller
        /// sets it to true.
        /// </summary>
        public CompanyDataAction()
        {
            this.databaseConnectionStringBuilder = new SqlConnectionStringBuilder();
            this.MustExecute = false;
        }

        public CompanyDataAction(int position)
            : base(position, "CompanyDataAction")
        {
            this.databaseConnectionStringBuilder = new SqlConnectionStringBuilder();
            this.MustExecute = false;
        }
        #endregion

        #region Properties

        [XmlIgnore]
        public DateTime EndExercise
        {
            get { return endExercise; }
            set { endExercise = value; }
        }
        /// <summary>
        /// There is no setter, so callers configure the connection on the returned instance, and
        /// Execute sets its ConnectTimeout.
        /// </summary>
        [XmlIgnore]
        public SqlConnectionStringBuilder DatabaseConnectionStringBuilder
        {
            get { return databaseConnectionStringBuilder; }
        }

        [XmlIgnore]
        public int TaxLiquidation
        {
            get { return taxLiquidation; }
            set { taxLiquidation = value; }
        }

        [XmlIgnore]
        public DateTime StartExercise
        {
            get { return startExercise; }
            set { startExercise = value; }
        }

        [XmlIgnore]
        public int CodActivity
        {
            get { return codActivity; }
            set { codActivity = value; }
        }

        [XmlIgnore]
        public string CompanyActivity
        {
            get { return companyActivity; }
            set { companyActivity = value; }
        }

        [XmlIgnore]
        public string CAP
        {
            get { return cap; }
            set { cap = value; }
        }

        [XmlIgnore]
        public int IDComune
        {
            get { return idComune; }
            set { idComune = value; }
        }

        [XmlIgnore]
        public string Street
        {
            get { return street; }
            set { street = value; }
        }

        [XmlIgnore]
        public string VatCode
        {
            get { return vatCode; }
            set { vatCode = value; }
        }

        [XmlIgnore]
        public string TaxCode
        {
            get { return taxCode; }
            set { taxCode = value; }
        }

        [XmlIgnore]
        public string Sex
        {
            get { return sex; }
            set { sex = value; }
        }

        [XmlIgnore]
        public bool NaturalPerson
        {
            get { return naturalPerson; }
            set { naturalPerson = value; }
        }

        [XmlIgnore]
        public string FirstName
        {
            get { return firstName; }
            set { firstName = value; }
        }

        [XmlIgnore]
        public string LastName
        {
            get { return lastName; }
            set { lastName = value; }
        }

        [XmlIgnore]
        public string Email
        {
            get { return email; }
            set { email = value; }
        }

        [XmlIgnore]
        public string Telefono
        {
            get { return telefono; }
            set { telefono = value; }
        }

        /// <summary>
        /// False when the action has never run (null state) or last produced
        /// CompanyDataCreatedState. True for any other state, such as an ErrorState from a failed
        /// run.
        /// </summary>
        [XmlIgnore]
        public override bool IsExternalDataRequired
        {
            get
            {
                if (this.LastExecutionState == null || this.LastExecutionState is CompanyDataCreatedState)
                    return false;
                else
                    return true;
            }
        }

        #endregion Properties

        /// <summary>
        /// Without force, an existing CompanyDataCreatedState is returned as is when MustExecute is
        /// false. Otherwise a new one is stored.
        /// </summary>
        public override State Execute(bool force)
        {
            if (!MustExecute)
            {
                if (!force && LastExecutionState is CompanyDataCreatedState)
                    return LastExecutionState;

                else
                {
                    LastExecutionState = new CompanyDataCreatedState();
                    return LastExecutionState;
                }
            }

            // Bugfix #4119 "Installazioni MS SQL fallite per timeout aggiornamento DB"
            // Aggiunta di riferimenti a ProvisioningRegistrySettings per stabilire un periodo di tempo di attesa per la connessione e per il comando
            this.DatabaseConnectionStringBuilder.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;

            // The connection string read here already includes the ConnectTimeout just written to
            // the shared builder.
            using (SqlConnection connection = new SqlConnection(this.DatabaseConnectionStringBuilder.ConnectionString))
            {
                try
                {
                    connection.Open();

                    //Bugfix #1623 "Eccezioni non pubblicate"
                    ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Information,
                        (int)EventLog.ProvisioningEvent.CompanyDataAction,
                        "Action, {0}, Execute", Name);
                    // All eight commands built below join this transaction.
                    using (SqlTransaction transaction = connection.BeginTransaction())
                    {
                        try
                        {
                            // CreateCommand loads each script by name and applies the shared
                            // command timeout; parameters are added later.
                            SqlCommand selectIdFromAnagraficaCommand = CreateCommand("Lorbemex.LorvaRex.Provisioning.CompanyDataArea.SelectIDFromAnagrafica.sql", connection, transaction);
                            SqlCommand updateAnagraficaCommand = CreateCommand("Lorbemex.LorvaRex.Provisioning.CompanyDataArea.UpdateAnagrafica.sql", connection, transaction);
                            SqlCommand updateMagazzinoCommand = CreateCommand("Lorbemex.LorvaRex.Provisioning.CompanyDataArea.UpdateMagazzino.sql", connection, transaction);
                            SqlCommand updateAttivitaAziendaCommand = CreateCommand("Lorbemex.LorvaRex.Provisioning.CompanyDataArea.UpdateAttivitaAzienda.sql", connection, transaction);
                            SqlCommand updateAttivitaAziedaPerPeriodoIvaCommand = CreateCommand("Lorbemex.LorvaRex.Provisioning.CompanyDataArea.UpdateAttivitaAziedaPerPeriodoIva.sql", connection, transaction);
                            SqlCommand updateEsercizioCommand = CreateCommand("Lorbemex.LorvaRex.Provisioning.CompanyDataArea.UpdateEsercizio.sql", connection, transaction);
                            SqlCommand updatePeriodoIVACommand = CreateCommand("Lorbemex.LorvaRex.Provisioning.CompanyDataArea.UpdatePeriodoIVA.sql", connection, transaction);
                            SqlCommand updateFilialeCommand = CreateCommand("Lorbemex.LorvaRex.Provisioning.CompanyDataArea.UpdateFiliale.sql", connection, transaction);

                            // The placeholder record is located by this fixed anagrafica value,
                            // and its IDs drive every update below.
                            selectIdFromAnagraficaCommand.Parameters.Add(new SqlParameter("@Anagrafica", "*** AZIENDA NUOVA ***"));
                            int idAzienda;
                            int idAnagrafica;
                            int idAttivitaAzienda;
                            int idFiliale;
                            using (SqlDataReader reader = selectIdFromAnagraficaCommand.ExecuteReader())
                            {
                                // Only the first row returned is used.
                                if (reader.Read())
                                {
                                    idAzienda = Convert.ToInt32(reader["IDAzienda"]);
                                    idAnagrafica = Convert.ToInt32(reader["IDAnagrafica"]);
                                    idAttivitaAzienda = Convert.ToInt32(reader["IDAttivitaAzienda"]);
                                    idFiliale = Convert.ToInt32(reader["IDFiliale"]);

                                    // The reader must be closed before the updates run. An open
                                    // SqlDataReader blocks other commands on the same connection
                                    // unless multiple active result sets are enabled.
                                    reader.Close();
                                }
                                else
                                {
                                    // Returning here leaves the using blocks. The transaction is
                                    // disposed without a commit, which rolls it back, and the
                                    // outer finally closes the connection.
                                    LastExecutionState = new ErrorState(null, "Empty firm not found.");
                                    return LastExecutionState;
                                }

                            }

                            // Each update is keyed by one of the IDs just read: anagrafica by
                            // IDAnagrafica, the per-VAT-period activity row by IDAttivitaAzienda,
                            // filiale by IDFiliale, and the rest by IDAzienda.
                            AddUpdateAnagraficaParameters(updateAnagraficaCommand, idAnagrafica);
                            AddUpdateMagazzinoParameter(updateMagazzinoCommand, idAzienda);
                            AddUpdateAttivitaAziendaParameter(updateAttivitaAziendaCommand, idAzienda);
                            AddUpdateAttivitaAziendaPerPeriodoIvaParameter(updateAttivitaAziedaPerPeriodoIvaCommand, idAttivitaAzienda);
                            AddUpdateEsercizioParameter(updateEsercizioCommand, idAzienda);
                            AddUpdatePeriodoIvaParameter(updatePeriodoIVACommand, idAzienda);
                            AddUpdateFilialeParameter(updateFilialeCommand, idFiliale);

                            // The updates run in a different order from the one they were bound
                            // in. Because they share one transaction, either all seven commit or
                            // none do.
                            updateAnagraficaCommand.ExecuteNonQuery();
                            updateAttivitaAziendaCommand.ExecuteNonQuery();
                            updateAttivitaAziedaPerPeriodoIvaCommand.ExecuteNonQuery();
                            updateEsercizioCommand.ExecuteNonQuery();
                            updateMagazzinoCommand.ExecuteNonQuery();
                            updatePeriodoIVACommand.ExecuteNonQuery();
                            updateFilialeCommand.ExecuteNonQuery();

                            transaction.Commit();
                            LastExecutionState = new CompanyDataCreatedState();
                        }
                        catch (Exception exc)
                        {
                            // Any failure while building, binding or running the commands rolls
                            // the transaction back. This path stores an ErrorState without writing
                            // a trace event.
                            transaction.Rollback();

                            LastExecutionState = new ErrorState(exc, "Non è stato possibile creare i dati dell'azienda");
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Reached when Open, BeginTransaction or Rollback throws. Unlike the inner
                    // catch, this one traces the exception as Critical.
                    ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Critical,
                        (int)EventLog.ProvisioningEvent.CompanyDataActionErrore,
                        "Action, {0}, Execute, {1}", Name, exc);
                    LastExecutionState = new ErrorState(exc, "Non è stato possibile creare i dati dell'azienda");
                }
                finally
                {
                    // Runs on every path, including the early return for a missing placeholder.
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                }
            }
            return LastExecutionState;
        }

        #region helper functions
        /// <summary>
        /// Builds a command bound to the given connection and transaction, with the script text and
        /// the registry command timeout. Callers add the parameters afterwards.
        /// </summary>
        private SqlCommand CreateCommand(string scriptFileName, SqlConnection connection, SqlTransaction transaction)
        {
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
            command.Transaction = transaction;
            command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
            command.CommandText = DbAreaUtility.GetScript(scriptFileName);
            command.CommandType = CommandType.Text;
            return command;
        }

        private SqlParameter CreateParameter(string name, object value, System.Data.SqlDbType type, int size)
        {
            SqlParameter parameter = new SqlParameter("@" + name, type, size, name);

            // ADO.NET treats a null Value as a parameter that was not supplied. DBNull.Value sends
            // SQL NULL instead, for example when Email was never set.
            if (value == null)
                parameter.Value = System.DBNull.Value;
            else
                parameter.Value = value;

            return parameter;
        }

        private void AddUpdatePeriodoIvaParameter(SqlCommand command, int idAzienda)
        {
            command.Parameters.Add(CreateParameter("PeriodoIva", "Periodo IVA " + StartExercise.Year.ToString(), SqlDbType.VarChar, 40));
            command.Parameters.Add(CreateParameter("Anno", StartExercise.Year, SqlDbType.Int, 4));
            command.Parameters.Add(CreateParameter("IDAzienda", idAzienda, SqlDbType.Int, 4));
        }

        /// <summary>
        /// Binds the activity code and the VAT liquidation type to the row identified by
        /// IDAttivitaAzienda.
        /// </summary>
        private void AddUpdateAttivitaAziendaPerPeriodoIvaParameter(SqlCommand command, int idAttivitaAzienda)
        {
            command.Parameters.Add(CreateParameter("IDCodiceAttivita", CodActivity, SqlDbType.Int, 40));
            command.Parameters.Add(CreateParameter("TipoLiquidazioneIva", TaxLiquidation, SqlDbType.Int, 4));
            command.Parameters.Add(CreateParameter("IDAttivitaAzienda", idAttivitaAzienda, SqlDbType.Int, 4));
        }

        /// <summary>
        /// Both dates are sent as DateTime. The label follows the same pattern as the VAT period:
        /// 'Esercizio ' plus the start year.
        /// </summary>
        private void AddUpdateEsercizioParameter(SqlCommand command, int idAzienda)
        {
            command.Parameters.Add(CreateParameter("DataInizio", StartExercise, SqlDbType.DateTime, 16));
            command.Parameters.Add(CreateParameter("DataFine", EndExercise, SqlDbType.DateTime, 16));
            command.Parameters.Add(CreateParameter("Esercizio", "Esercizio " + StartExercise.Year.ToString(), SqlDbType.VarChar, 40));
            command.Parameters.Add(CreateParameter("IDAzienda", idAzienda, SqlDbType.Int, 4));
        }

        private void AddUpdateAttivitaAziendaParameter(SqlCommand command, int idAzienda)
        {
            command.Parameters.Add(CreateParameter("AttivitaAzienda", CompanyActivity, SqlDbType.VarChar, 40));
            command.Parameters.Add(CreateParameter("IDAzienda", idAzienda, SqlDbType.Int, 4));
        }

        /// <summary>
        /// Ragione_Sociale joins LastName, a space and FirstName. A null part is concatenated as
        /// empty, so LastName 'X' with no FirstName gives 'X '. Street is declared with size 40
        /// here and 255 in the anagrafica update.
        /// </summary>
        private void AddUpdateMagazzinoParameter(SqlCommand command, int idAzienda)
        {
            command.Parameters.Add(CreateParameter("Ragione_Sociale", LastName + " " + FirstName, SqlDbType.VarChar, 255));
            command.Parameters.Add(CreateParameter("Indirizzo", Street, SqlDbType.VarChar, 40));
            command.Parameters.Add(CreateParameter("CAP", CAP, SqlDbType.VarChar, 5));
            command.Parameters.Add(CreateParameter("IDAzienda", idAzienda, SqlDbType.Int, 4));
            command.Parameters.Add(CreateParameter("IDComune", this.idComune, SqlDbType.Int, 4));
        }

        /// <summary>
        /// Binds the personal, fiscal, address and contact fields to the record identified by
        /// idAnagrafica. CreateParameter turns null strings into SQL NULL.
        /// </summary>
        private void AddUpdateAnagraficaParameters(SqlCommand command, int idAnagrafica)
        {
            command.Parameters.Add(CreateParameter("PersonaFisica", this.NaturalPerson, SqlDbType.Bit, 1));
            command.Parameters.Add(CreateParameter("Anagrafica", LastName, SqlDbType.VarChar, 255));
            command.Parameters.Add(CreateParameter("Nome", FirstName, SqlDbType.VarChar, 40));
            command.Parameters.Add(CreateParameter("Sesso", Sex, SqlDbType.Char, 1));
            command.Parameters.Add(CreateParameter("PartitaIva", VatCode, SqlDbType.VarChar, 14));
            command.Parameters.Add(CreateParameter("CodiceFiscale", TaxCode, SqlDbType.VarChar, 16));
            command.Parameters.Add(CreateParameter("Indirizzo", Street, SqlDbType.VarChar, 255));
            command.Parameters.Add(CreateParameter("IDComune", this.IDComune, SqlDbType.Int, 4));
            command.Parameters.Add(CreateParameter("Cap", CAP, SqlDbType.VarChar, 5));
            command.Parameters.Add(CreateParameter("IDAnagrafica", idAnagrafica, SqlDbType.Int, 4));

            command.Parameters.Add(CreateParameter("EMailInternet", Email, SqlDbType.VarChar, 255));
            command.Parameters.Add(CreateParameter("Telefono", Telefono, SqlDbType.VarChar, 18));
        }

        /// <summary>
        /// Applies the same street, comune and CAP to the filiale row identified by idFiliale.
        /// </summary>
        private void AddUpdateFilialeParameter(SqlCommand command, int idFiliale)
        {
            command.Parameters.Add(CreateParameter("Indirizzo", Street, SqlDbType.VarChar, 40));
            command.Parameters.Add(CreateParameter("IDComune", IDComune, SqlDbType.Int, 4));
            command.Parameters.Add(CreateParameter("CAP", CAP, SqlDbType.VarChar, 5));
            command.Parameters.Add(CreateParameter("IDFiliale", idFiliale, SqlDbType.Int, 4));
        }
        #endregion

    }
}
