using System;
using System.IO;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

using Microsoft.Win32;

using Lorbemex.Provisioning;
using Lorbemex.LorvaRex.Provisioning.Wizard;
using Lorbemex.LorvaRex.Provisioning.Properties;
using Lorbemex.Provisioning.FileDat;

namespace Lorbemex.LorvaRex.Provisioning
{
    /// <summary>
    /// Callers set the per-run inputs before calling Execute: ConnectionString, DatabaseName,
    /// BackupRequired, DatabaseBackupFilePath, IDVoceList, OptionalUpdates and
    /// IDUtenteAmministratore. Execute reads them and turns the result into a State. StartFrom,
    /// ClientVersion and DatabaseVersion are outputs that only CheckVersionCompatibility fills in.
    /// </summary>
    public class UpdateDatabaseAction : ProvisioningAction
    {

        #region Private Fields

        /// <summary>
        /// Id boundary shared by several copies. CopyDMTTable deletes and reloads only rows whose
        /// ID column is below 10000. CopyFunctionProcesses and CopySections read their current
        /// maximum only below it. CopyUserMenu treats menu entries whose IDFunzione is 10000 or
        /// more as the entries to keep across a menu rebuild.
        /// </summary>
        private const int DMT_LIMIT_ID = 10000;

        /// <summary>
        /// Backing field for IsAfterLogon. When it is true and Connection is set,
        /// IsExternalDataRequired runs the version check instead of looking at LastExecutionState.
        /// </summary>
        bool isAfterLogon = false;
        /// <summary>
        /// When true, Execute calls BackupDatabase after switching database and before the
        /// transaction starts, so the backup shows the database before any upgrade step.
        /// </summary>
        bool _backupRequired = false;
        /// <summary>
        /// Starts empty. BackupDatabase reads empty as "build a file name from DatabaseName and the
        /// current time".
        /// </summary>
        string _databaseBackupFilePath = string.Empty;
        /// <summary>
        /// Item ids to process. The caller can fill it, and SelectMandatoryUpdates appends the
        /// pending mandatory ones. Execute only tests Contains, so a duplicate id has no extra
        /// effect.
        /// </summary>
        List<int> _idVoceList = new List<int>();
        /// <summary>
        /// Execute rewrites this with a Connection Timeout suffix before opening, so after a run
        /// the property holds the suffixed string.
        /// </summary>
        string _connectionString;
        /// <summary>
        /// Used by name in the sys.databases lookup, in sp_dbcmptlevel, in the USE statement and in
        /// BACKUP DATABASE.
        /// </summary>
        string _databaseName;
        /// <summary>
        /// Connection supplied from outside. Only CheckVersionCompatibility uses it, and it must
        /// already be open. Execute never touches it and opens its own connection.
        /// </summary>
        SqlConnection connection;
        // indica le cause del propagarsi dell' esigenza ddi fare l'update
        StartProvisioningFrom startFrom;
        /// <summary>
        /// Raw "Client" registry value as read by CheckVersionCompatibility. It stays null when
        /// that value is missing.
        /// </summary>
        string clientVersion;
        /// <summary>
        /// Release text of the row with the highest IDRelease, as read by
        /// CheckVersionCompatibility. It is left unchanged when the Release table has no rows.
        /// </summary>
        string databaseVersion;
        // H5-068 viene usato per decidere se mostrare solo gli aggiornamenti obbligatori oppure anche quelli opzionali
        bool optionalUpdates;
        /// <summary>
        /// Nullable id. Execute calls UpdateUtenteAdmin only when it holds a value greater than
        /// zero. A null fails the lifted comparison, so null skips the admin change.
        /// </summary>
        int? idUtenteAmministratore;

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves the base name and position at their defaults, unlike the positional constructor.
        /// Both constructors set MustExecute to false, so an unforced Execute does no database
        /// work.
        /// </summary>
        public UpdateDatabaseAction()
        {
            MustExecute = false; // L'operazione di updateDB non dovrebbe essere effettuata mai di default
            optionalUpdates = false;
        }

        /// <summary>
        /// Registers the action with the base under the fixed name "UpdateDatabaseAction" and the
        /// given position. The name later appears in the trace lines written by Execute.
        /// </summary>
        public UpdateDatabaseAction(int position)
            : base(position, "UpdateDatabaseAction")
        {
            MustExecute = false; // L'operazione di updateDB non dovrebbe essere effettuata mai di default
            optionalUpdates = false;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Read by the provisioning flow to decide whether this action needs input. After logon,
        /// with a live Connection, the answer comes from CheckVersionCompatibility, which also
        /// fills StartFrom, ClientVersion and DatabaseVersion as a side effect. Otherwise the
        /// answer is false only when the last run ended in DatabaseUpdatedState.
        /// </summary>
        [XmlIgnore]
        public override bool IsExternalDataRequired
        {
            get
            {
                // Controlla se viene chiamata dal pannello di loginDialog
                if (IsAfterLogon && Connection != null)
                    return CheckVersionCompatibility();
                else
                    if (LastExecutionState is DatabaseUpdatedState)
                        return false;
                    else
                        return true;
            }
        }

        [XmlIgnore]
        public bool IsAfterLogon
        {
            get { return isAfterLogon; }
            set { isAfterLogon = value; }
        }

        [XmlIgnore]
        public bool BackupRequired
        {
            get { return _backupRequired; }
            set { _backupRequired = value; }
        }

        [XmlIgnore]
        public string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value; }
        }

        [XmlIgnore]
        public string DatabaseBackupFilePath
        {
            get { return _databaseBackupFilePath; }
            set { _databaseBackupFilePath = value; }
        }

        [XmlIgnore]
        public string DatabaseName
        {
            get { return _databaseName; }
            set { _databaseName = value; }
        }

        [XmlIgnore]
        private string IDRelease
        {
            // A new DatabaseConfigurationData is built on every read. UpdateScripts converts the
            // returned text with Convert.ToInt32 and uses it as the last release id whose script
            // must run, so it has to be a plain integer string.
            get
            {
                DatabaseConfigurationData dbData = new DatabaseConfigurationData();
                return dbData.IDRelease;
            }
        }

        [XmlIgnore]
        public List<int> IDVoceList
        {
            // The setter replaces the list, so ids added earlier by SelectMandatoryUpdates are
            // lost if a caller assigns a new list between runs.
            get { return _idVoceList; }
            set { _idVoceList = value; }
        }

        [XmlIgnore]
        public SqlConnection Connection
        {
            // Must be open before IsExternalDataRequired is read after logon, because
            // CheckVersionCompatibility runs a reader on it without opening it.
            get { return connection; }
            set { connection = value; }
        }

        [XmlIgnore]
        public StartProvisioningFrom StartFrom
        {
            // Only CheckVersionCompatibility assigns the field, and it does so only when the two
            // version numbers differ. With equal versions the previous value stays.
            get { return startFrom; }
        }

        [XmlIgnore]
        public string ClientVersion
        {
            get { return clientVersion; }
        }

        public string DatabaseVersion
        {
            get { return databaseVersion; }
        }

        // H5-068 viene usato per decidere se mostrare solo gli aggiornamenti obbligatori oppure anche quelli opzionali
        [XmlIgnore]
        public bool OptionalUpdates
        {
            // False makes Execute also run UpdatePostScriptCurrentRelease after marking the
            // release as done. True skips that script.
            get { return optionalUpdates; }
            set { optionalUpdates = value; }
        }

        /// <summary>
        /// Utente da rendere amministratore al termine dell'aggiornamento
        /// </summary>
        [XmlIgnore]
        public int? IDUtenteAmministratore
        {
            get { return idUtenteAmministratore; }
            set { idUtenteAmministratore = value; }
        }

        #endregion

        #region Execute Methods

        /// <summary>
        /// Returns the state it also stores in LastExecutionState. Without force, two early exits
        /// apply when MustExecute is false: an earlier DatabaseUpdatedState is returned as it is,
        /// and otherwise a new DatabaseUpdatedState is returned without contacting the database.
        /// When MustExecute is true or force is set, the full upgrade runs. Any exception,
        /// including the one rethrown after a rollback, is traced and turned into an ErrorState
        /// instead of reaching the caller.
        /// </summary>
        public override State Execute(bool force)
        {
            // Se lo stato è stato marcato come DatabaseUpdated ed il provisioning non dovrebbe essere forzato, allora non faccio nulla
            if (!force && LastExecutionState is DatabaseUpdatedState && !MustExecute)
                return LastExecutionState;
            
            // Non va eseguito e non va forzato (quindi non proviene da wizard)
            if(!MustExecute && !force)
            // Ritorno uno stato fittizio di database aggiornato
            {
                // No database work happens on this path, yet the stored state reports the database
                // as updated.
                LastExecutionState = new DatabaseUpdatedState();
                return LastExecutionState;
            }

            try
            {
                // Aggiungo il timeout di connessione alla stringa di connessione
                ConnectionString = string.Format(ConnectionString + ";Connection Timeout={0};", ProvisioningRegistrySettings.Instance.ConnectionTimeout.ToString());

                // The connection is disposed at the end of the using block, after commit or
                // rollback.
                using (SqlConnection dbConnection = new SqlConnection(ConnectionString))
                {
                    dbConnection.Open();

                    ProvisioningManager.TraceSource.TraceEvent(TraceEventType.Information, (int)EventType.Information, "Action, {0}, Execute", Name);

                    // Runs first on the fresh connection. The date format is a session setting, so
                    // it stays in force for the following statements on this connection.
                    using (SqlCommand command = new SqlCommand("set dateformat mdy", dbConnection))//il dateformat deve essere mdy, perchè è necessario che la sp sp_dbcmptlevel sia eseguita con il formato data Americano
                    {
                        command.CommandType = CommandType.Text;
                        command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                        command.ExecuteNonQuery();
                    }

                    // Reads the current compatibility level of DatabaseName from sys.databases.
                    // This happens before USE, so the database is looked up by name.
                    SqlCommand com = new SqlCommand();
                    try
                    {
                        com.Connection = dbConnection;
                        com.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                        com.CommandType = CommandType.Text;
                        com.CommandText = "Select compatibility_level from sys.databases where name = @name";
                        // A null DatabaseName is sent as DBNull.
                        com.Parameters.AddWithValue("@name", (object)DatabaseName ?? DBNull.Value);
                        object result = com.ExecuteScalar();
                        // If no row matches, ExecuteScalar returns null and Convert.ToInt32 makes
                        // it 0, which takes the branch below.
                        int dbVer = Convert.ToInt32(result);
                        // Levels below 100 are set to 90 by the system procedure. Levels of 100
                        // and above are left alone. Example: 80 becomes 90, 110 stays 110.
                        if (dbVer < 100)
                        {
                            using (SqlCommand command = new SqlCommand("EXEC dbo.sp_dbcmptlevel @dbname=@dbname, @new_cmptlevel=90", dbConnection))
                            {
                                command.CommandType = CommandType.Text;
                                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                                command.Parameters.AddWithValue("@dbname", (object)DatabaseName ?? DBNull.Value);
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                    finally
                    {
                        if (com != null)
                            com.Dispose();
                    }

                    // Issues USE, so every later command on this connection targets DatabaseName
                    // whatever catalog the connection string named.
                    SelectDatabase(dbConnection);

                    // Runs before BeginTransaction, because SQL Server does not allow BACKUP
                    // DATABASE inside an explicit transaction. Its own changes are therefore
                    // committed even if the upgrade later fails.
                    if (BackupRequired)
                        BackupDatabase(dbConnection);

                    // Serializable isolation for the whole upgrade. Every step below passes this
                    // transaction to its commands, and nothing is committed until all of them have
                    // succeeded.
                    using (SqlTransaction transaction = dbConnection.BeginTransaction(IsolationLevel.Serializable))
                    {
                        try
                        {
                            // Release scripts run first, so the copy steps below work against the
                            // schema those scripts produce.
                            UpdateScripts(dbConnection, transaction);

                            // Must precede the Contains checks below. It appends the mandatory,
                            // not yet done items to whatever the caller put in IDVoceList.
                            SelectMandatoryUpdates(dbConnection, transaction);

                            //H5-0065: Punto 1.1.2.1 MENU' (SOLO AREA UFFICIO) da eseguire prima della copia dei file
                            if (this.IDVoceList.Contains((int)VoceDaAggiornare.MenuArea))
                            {
                                // Source branch -1: copies the VoceMenu.dat rows of branch -1 that
                                // are newer than the last imported release into every existing
                                // branch. Because the source is negative, CopyMenu returns before
                                // rebuilding user entries or deleting old rows.
                                UpdateVoceMenu(dbConnection, transaction, -1);
                                // Sets Stato = 1 for the item right after its copy, still inside
                                // the transaction, so the flag commits or rolls back together with
                                // the data.
                                UpdateVoceDaAggiornare(dbConnection, transaction, (int)VoceDaAggiornare.MenuArea);
                            }

                            //H5-0065: Punto 1.1.2.2 MENU' (SOLO AREA PERSONALE) da eseguire prima della copia dei file
                            if (IDVoceList.Contains((int)VoceDaAggiornare.MenuAreaPersonale))
                            {
                                // Destination 0 and source 0: all branch-0 rows of VoceMenu.dat
                                // are inserted into branch 0, the user entries are re-linked, and
                                // the branch's previous entries are then deleted.
                                CopyMenu(dbConnection, transaction, 0, 0);
                                UpdateVoceDaAggiornare(dbConnection, transaction, (int)VoceDaAggiornare.MenuAreaPersonale);
                            }
                            
                            //H5-0065: Punto 1.1.3 MENU' (TASTIERE) da eseguire prima della copia dei file
                            if (IDVoceList.Contains((int)VoceDaAggiornare.Tastiere))
                            {
                                // Overload with source 0: the same rebuild as above, but for every
                                // branch that has menu entries.
                                UpdateVoceMenu(dbConnection, transaction);
                                UpdateVoceDaAggiornare(dbConnection, transaction, (int)VoceDaAggiornare.Tastiere);
                            }

                            //H5-0065: Punto 1.1.4 MODELLI DI LAYOUT
                            if (IDVoceList.Contains((int)VoceDaAggiornare.LayoutVecchi))
                            {
                                // Passing true selects the ModelloLayout.dat models whose
                                // IDRelease is above the last imported release, and rewrites each
                                // one.
                                UpdateModelloLayout(dbConnection, transaction, true);
                                UpdateVoceDaAggiornare(dbConnection, transaction, (int)VoceDaAggiornare.LayoutVecchi);
                            }

                            //H5-0065: Punto 1.1.5 NUOVI MODELLI DI LAYOUT
                            if (IDVoceList.Contains((int)VoceDaAggiornare.LayoutNuovi))
                            {
                                // Passing false selects the models whose IDRelease is at or below
                                // the last imported release.
                                UpdateModelloLayout(dbConnection, transaction, false);
                                UpdateVoceDaAggiornare(dbConnection, transaction, (int)VoceDaAggiornare.LayoutNuovi);
                            }

                            //H5-0065: Punto 1.1.6 SCHEDE OGGETTO
                            if (IDVoceList.Contains((int)VoceDaAggiornare.Schede))
                            {
                                // Replaces the object-definition tables below the 10000 boundary
                                // and appends the new process links and import/export headers.
                                UpdateValoriProprietari(dbConnection, transaction);
                                UpdateVoceDaAggiornare(dbConnection, transaction, (int)VoceDaAggiornare.Schede);
                            }

                            //H5-0065: Punto 1.1.7 REPORT
                            if (IDVoceList.Contains((int)VoceDaAggiornare.Report))
                            {
                                // Inserts the report definitions newer than the last imported
                                // release, skipping those already present.
                                UpdateReports(dbConnection, transaction);
                                UpdateVoceDaAggiornare(dbConnection, transaction, (int)VoceDaAggiornare.Report);
                            }

                            //H5-0065: Categoria contributiva
                            if (IDVoceList.Contains((int)VoceDaAggiornare.CategoriaContributiva))
                            {
                                // Appends every row of CategoriaContributiva.dat, with fresh ids.
                                UpdateCategoriaContributiva(dbConnection, transaction);
                                UpdateVoceDaAggiornare(dbConnection, transaction, (int)VoceDaAggiornare.CategoriaContributiva);
                            }

                            //H5-0065: Nomenclatura Combinata
                            if (IDVoceList.Contains((int)VoceDaAggiornare.NomenclaturaCombinata))
                            {
                                // Appends every row of NomenclaturaCombinata.dat, with fresh ids.
                                UpdateNomenclaturaCombinata(dbConnection, transaction);
                                UpdateVoceDaAggiornare(dbConnection, transaction, (int)VoceDaAggiornare.NomenclaturaCombinata);
                            }

                            //H5-058 Punto 1.1.8 Memo
                            if (IDVoceList.Contains((int)VoceDaAggiornare.Memo))
                            {
                                // Overwrites the field values listed in Memo.dat on existing rows.
                                UpdateMemo(dbConnection, transaction);
                                UpdateVoceDaAggiornare(dbConnection, transaction, (int)VoceDaAggiornare.Memo);
                            }

                            //H5-061 Punto 1.1.9 Merce di proprieta' presso terzi
                            if (IDVoceList.Contains((int)VoceDaAggiornare.MerceContoVisione))
                            {
                                // Duplicates qualifying stock movements and re-links them.
                                UpdateMerceContoVisione(dbConnection, transaction);
                                UpdateVoceDaAggiornare(dbConnection, transaction, (int)VoceDaAggiornare.MerceContoVisione);
                            }

                            // Must follow all copy steps. It sets DBUPEseguito on every Release
                            // row, which raises the "last imported release" those steps compare
                            // against.
                            UpdateRelease(dbConnection, transaction);
                            // The overall database item is marked done unconditionally. The
                            // release post script (when OptionalUpdates is false) and the admin
                            // change (when IDUtenteAmministratore is set) follow in the same
                            // transaction.
                            UpdateVoceDaAggiornare(dbConnection, transaction, (int)VoceDaAggiornare.AggiornamentoDatabase);

                            // Update postScript della release corrente se la procedura viene chiamata nell'update classico di Tustena
                            //  (H5-068: se non vengono mostrati gli updates opzionali 
                            //      => siamo nell'update di Tustena => bisogna eseguire anche le operazioni finali )
                            if(!OptionalUpdates)
                                UpdatePostScriptCurrentRelease(dbConnection, transaction);

                            // Aggiorno l'utente amministratore
                            if(IDUtenteAmministratore > 0)
                                UpdateUtenteAdmin(dbConnection, transaction);

                            // Single commit point. Everything from the release scripts to the
                            // admin change becomes visible together.
                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            // Undoes every step in this transaction and passes the exception on to
                            // the outer catch, which records it as an ErrorState.
                            transaction.Rollback();
                            throw ex;
                        }
                    }
                }

                // Se è andato tutto bene marco lo stato con DatabaseUpdated
                LastExecutionState = new DatabaseUpdatedState();
            }
            catch (Exception ex)
            {
                // Logs at Critical level with the action name and the full exception text before
                // the state is replaced.
                ProvisioningManager.TraceSource.TraceEvent(TraceEventType.Critical, (int)EventType.Failure, "Action, {0}, Execute, {1}", Name, ex);

                // Se è successo un problema marco lo stato lo stato con ErrorState 
                LastExecutionState = new ErrorState(ex, "Si è verificato un errore nel corso del backup o dell'aggiornamento del database");
            }

            // The same object is stored in LastExecutionState, so callers can read it back later.
            return LastExecutionState;
        }

        /// <summary>
        /// Return due valori possibili
        /// - 2000 -> Faccio eseguire il provisioning
        /// - 1000	-> Skippa il provisioning			
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="actionParams"></param>
        /// <returns></returns>
        public override int ShowWizardDialog(IntPtr owner, params object[] actionParams)
        {
            // The first two action parameters are passed to the form as strings, so at least two
            // non-null values are required. The form decides through AvailableUpdate whether there
            // is anything optional to offer.
            using (UpdateDatabaseForm updateDatabaseForm = new UpdateDatabaseForm(actionParams[0].ToString(), actionParams[1].ToString())) // provo a lanciare l'update del database
            {
                // Se ci sono aggiornamenti che possono essere eseguiti 
                #region BUG000399 (0002240)
                if (updateDatabaseForm.AvailableUpdate)
                {
                    // Without an owner handle the dialog opens unowned. Otherwise the handle is
                    // wrapped with NativeWindow.FromHandle and used as owner.
                    if (owner == IntPtr.Zero)
                        updateDatabaseForm.ShowDialog();
                    else
                        updateDatabaseForm.ShowDialog(NativeWindow.FromHandle(owner));

                    // Returns Continue however the dialog was closed.
                    return (int)FormExitCode.Continue;
                }
                else
                {
                    // The product name from the assembly attribute becomes the message box
                    // caption, and the wizard is told to skip this action.
                    AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)(Attribute.GetCustomAttribute(GetType().Assembly, typeof(AssemblyProductAttribute)));
                    MessageBox.Show("Non sono presenti moduli opzionali da aggiornare.", productAttribute.Product, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return (int)FormExitCode.Skip;
                }
                #endregion
            }
        }

        #endregion

        #region Update methods

        #region Scripts

        /// <summary>
        /// Brings the schema from the database's highest Release id up to IDRelease by running one
        /// embedded script per missing release, in ascending order. Example: MAX(IDRelease) 60 and
        /// IDRelease "63" give three passes, for ids 61, 62 and 63. When the database is already at
        /// or above IDRelease, the count is zero or negative and no script runs.
        /// </summary>
        private void UpdateScripts(SqlConnection connection, SqlTransaction transaction)
        {
            // Declared outside the release loop, so a "DISABLE ERRORS" marker left open in one
            // script keeps suppressing errors into the next script.
            bool disableError = false;

            int iMaxRelease = 0;
            using (SqlCommand command = new SqlCommand())
            {
                command.Connection = connection;
                command.Transaction = transaction;
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.CommandType = CommandType.Text;
                command.CommandText = "SELECT MAX(IDRelease) FROM Release";

                // Uses the caller's transaction, so the read sees the same state as the later
                // statements.
                object oResult = command.ExecuteScalar();

                // An empty Release table gives DBNull, which is not an int, so the start point
                // becomes 0.
                iMaxRelease = oResult is int ? (int)oResult : 0;
            }

            // Convert.ToInt32 throws if IDRelease is not a plain integer string.
            int iCounter = Convert.ToInt32(IDRelease) - iMaxRelease;

            // Si aggiungono queste righe per compilare gli script sql per il cambio DATE_FORMAT lato SQL Server
            string commandsFormat = "SET QUOTED_IDENTIFIER OFF;SET ANSI_NULLS ON;";
            // Session settings applied once before any script: double-quoted text is read as
            // string literals, and NULL comparisons follow ANSI rules for everything that follows
            // on this connection.
            using (SqlCommand _com = new SqlCommand(commandsFormat, connection, transaction))
            {
                _com.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                _com.ExecuteNonQuery();
            }

            // Release ids are iMaxRelease+1 through iMaxRelease+iCounter, which ends at IDRelease.
            for (int i = 1; i <= iCounter; i++)
            {
                // GetScriptName turns the release id into an embedded resource name.
                // DbAreaUtility.GetScript loads the script text.
                string commands = DbAreaUtility.GetScript(GetScriptName(iMaxRelease + i));

                // Cuts the script into batches wherever "GO" is directly followed by CRLF. The
                // match is case-sensitive, and empty pieces are dropped.
                string[] splitCommands = commands.Split(new string[] { "GO\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string splitCommand in splitCommands)
                {
                    StringBuilder sbCommand = new StringBuilder();

                    // Each batch is split into lines, and the kept lines are joined with single
                    // spaces into one statement string.
                    string[] nCommands = splitCommand.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string command in nCommands)
                    {
                        // Lines starting with "VERSION:" in any letter case are header lines and
                        // are dropped. The length test guarantees the 8-character Substring is in
                        // range.
                        if ((command.Length > 7 && command.Substring(0, 8).ToUpper().Equals("VERSION:")))
                        {
                            continue;
                        }

                        // Drops lines whose first two characters are "//". Indented lines starting
                        // with "//" are kept.
                        if (command.Length > 1 && command.Substring(0, 2).Equals("//"))
                        {
                            continue;
                        }
                        sbCommand.Append(command);
                        sbCommand.Append(" ");
                    }

                    // Trim removes the trailing space added after the last line. A batch made only
                    // of dropped lines ends up empty and is skipped.
                    string currentCommand = sbCommand.Replace("\r\n", " ").ToString().Trim();

                    if (currentCommand == String.Empty)
                    {
                        continue;
                    }

                    // Marker batches must contain exactly "DISABLE ERRORS" or "ENABLE ERRORS", in
                    // upper case and alone in their batch. They are not sent to the server and
                    // only switch how later batches are executed.
                    if (currentCommand.Equals("DISABLE ERRORS"))
                    {
                        disableError = true;
                    }
                    else if (currentCommand.Equals("ENABLE ERRORS"))
                    {
                        disableError = false;
                    }
                    else
                    {
                        // Each batch runs as its own command inside the upgrade transaction.
                        using (SqlCommand command = new SqlCommand(currentCommand, connection, transaction))
                        {
                            command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                            // While errors are disabled, a failing batch is skipped and the script
                            // continues. Otherwise the exception ends the upgrade and triggers the
                            // rollback in Execute.
                            if (disableError)
                                ExecuteCommandCatchError(command);
                            else
                                command.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the command and discards any exception it raises. The caller gets no signal that
        /// the statement failed.
        /// </summary>
        private void ExecuteCommandCatchError(SqlCommand command)
        {
            try
            {
                command.ExecuteNonQuery();
            }
            catch { }
        }

        /// <summary>
        /// Maps a release id to the manifest name of its script. Release ids 29 to 65 each have one
        /// script. Example: 32 maps to UpdateScript320.sql. Any other id yields an empty name.
        /// </summary>
        private string GetScriptName(int idRelease)
        {
            string filePath = string.Empty;
            switch (idRelease)
            {
                case 29: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript310.sql"; break;
                case 30: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript311.sql"; break;
                case 31: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript312.sql"; break;
                case 32: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript320.sql"; break;
                case 33: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript321.sql"; break;
                case 34: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript330.sql"; break;
                case 35: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript340.sql"; break;
                case 36: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript341.sql"; break;
                case 37: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript342.sql"; break;
                case 38: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript350.sql"; break;
                case 39: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript351.sql"; break;
                case 40: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript352.sql"; break;
                case 41: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript353.sql"; break;
                case 42: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript360.sql"; break;
                case 43: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript361.sql"; break;
                case 44: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript362.sql"; break;
                case 45: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript363.sql"; break;
                case 46: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript370.sql"; break;
                case 47: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript371.sql"; break;
                case 48: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript372.sql"; break;
                case 49: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript373.sql"; break;
                case 50: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript374.sql"; break;
                case 51: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript380.sql"; break;
                case 52: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript381.sql"; break;
                case 53: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript382.sql"; break;
                case 54: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript383.sql"; break;
                case 55: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript390.sql"; break;
                case 56: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript391.sql"; break;
                case 57: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript392.sql"; break;
                case 58: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript393.sql"; break;
                case 59: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript394.sql"; break;
                case 60: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript395.sql"; break;
                case 61: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript396.sql"; break;
                case 62: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript397.sql"; break;
                case 63: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript398.sql"; break;
                case 64: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript399.sql"; break;
                case 65: filePath = "Lorbemex.LorvaRex.Provisioning.DbArea.UpdateScript3910.sql"; break;
                default: break;
            }
            return filePath;
        }

        #endregion

        #region Copia Tabella Memo

        /// <summary>
        /// Writes field values from Memo.dat into existing rows. Each .dat row names a table
        /// (NomeTabella), its key column (NomeCampoChiave), the key value (ID), a field
        /// (NomeCampo), its type (TipoCampo) and the value (Valore, or ValoreBlob when Valore is
        /// null). Rows are grouped by table, so each table is loaded once into a DataTable and
        /// saved back through a SqlDataAdapter with a command builder.
        /// </summary>
        private void UpdateMemo(SqlConnection connection, SqlTransaction transaction)
        {
            string currentTable = string.Empty;
            // Decides for the current .dat row whether the target field is overwritten. It is
            // reassigned for every row before being read.
            bool modificati = false;
            DataTable dtTable = null;
            SqlDataAdapter sda = null;
            SqlCommandBuilder scb = null;

            FileDatReader reader = new FileDatReader(Assembly.GetExecutingAssembly(), null);

            // Carico tutti i campi per i quali fare l'update
            DataTable dt = new DataTable();
            // Loads the whole Memo.dat content as a DataTable from the manifest resources.
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.UpgradeDatFiles", "Memo.dat", out dt);

            // Sorting by NomeTabella makes rows of the same table consecutive, so the table-switch
            // check below loads each table once.
            DataRow[] drs = dt.Select("", "NomeTabella");

            foreach (DataRow dr in drs)
            {
                // Triggers on the first row and on every change of table name. Any pending changes
                // were already saved row by row with sda.Update.
                if (dr["NomeTabella"].ToString() != currentTable)
                {
                    dtTable = new DataTable();
                    sda = new SqlDataAdapter();
                    // The table name comes from the .dat file and is placed into the SELECT text.
                    // The command builder derives UPDATE statements from this SELECT, which needs
                    // a primary key or unique column on the table.
                    using (SqlCommand command = new SqlCommand(String.Format("SELECT * FROM {0}", dr["NomeTabella"].ToString()), connection, transaction))
                    {
                        command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                        sda.SelectCommand = command;
                        // The builder is kept alive with the adapter. It supplies the update
                        // commands that sda.Update uses for this table.
                        scb = new SqlCommandBuilder(sda);
                        // Fills the whole target table into memory under the transaction.
                        sda.Fill(dtTable);
                        currentTable = dr["NomeTabella"].ToString();
                    }
                }

                // Builds a DataTable filter such as "IDCliente = 12" from the key column name and
                // id in the .dat row.
                DataRow[] targetRow = dtTable.Select(string.Format("{0} = {1}", dr["NomeCampoChiave"], dr["ID"]));

                // A .dat row whose key is not in the database is ignored.
                if (targetRow.Length ==0)
                    continue;

                // Formula2 follows its own rule: FormulaOriginale is always refreshed, but the
                // visible formula is overwritten only if it has not been changed locally.
                if(dr["NomeCampo"].ToString() == "Formula2")
                {
                    // FormulaModificata false means overwrite Formula2 as well. True keeps the
                    // local formula. The cast fails if the column holds DBNull.
                    if (!(bool)targetRow[0]["FormulaModificata"])
                        modificati = true;
                    else
                        modificati = false;

                    // Stored as bytes: UTF-16 for a string value, BinaryFormatter output otherwise
                    // (see ObjectToByteArray).
                    targetRow[0]["FormulaOriginale"] = ObjectToByteArray(dr["Valore"]);
                    // Saves at once, so the FormulaOriginale change is written even when Formula2
                    // itself is left alone.
                    sda.Update(dtTable);
                }
                else
                {
                    // Fields other than Formula2 are always overwritten.
                    modificati = true;
                }

                if (modificati)
                {

                    // The braceless if/else pairs like this: when Valore is present, the varchar
                    // check applies to Valore; the trailing else applies the same check to
                    // ValoreBlob.
                    if (!(dr["Valore"] == DBNull.Value))

                        if ((((string)dr["TipoCampo"]).CompareTo("varchar")) == 0)
                        {
                            // A varchar field takes the value as it is. Any other TipoCampo gets
                            // the byte form.
                            targetRow[0][dr["NomeCampo"].ToString()] = dr["Valore"];
                        }
                        else
                        {
                            targetRow[0][dr["NomeCampo"].ToString()] = ObjectToByteArray(dr["Valore"]);
                        }

                    else
                    {
                        // Fallback when Valore is null: ValoreBlob is written with the same
                        // varchar/bytes rule.
                        if ((((string)dr["TipoCampo"]).CompareTo("varchar")) == 0)
                        {
                            targetRow[0][dr["NomeCampo"].ToString()] = dr["ValoreBlob"];
                        }
                        else
                        {
                            targetRow[0][dr["NomeCampo"].ToString()] = ObjectToByteArray(dr["ValoreBlob"]);
                        }
                    }
                    // Saves after each changed row, so a failure stops at that row and leaves the
                    // earlier ones pending in the transaction.
                    sda.Update(dtTable);
                }
            }

            // Final save of the current table. The row-count guard also keeps sda from being used
            // while still null when Memo.dat is empty.
            if (dt.Rows.Count > 0)
                sda.Update(dtTable);

        }

        #endregion

        #region Copia Tabelle Report

        /// <summary>
        /// Appends report definitions from ReportTipoOggetto.dat whose IDRelease is above the last
        /// imported release. A row is skipped when a report with the same IDTipoOggetto and
        /// ReportTipoOggetto name already exists. The two (int) casts need a non-empty
        /// ReportTipoOggetto table and at least one Release row with DBUPEseguito set. New ids
        /// continue from the current maximum.
        /// </summary>
        private void UpdateReports(SqlConnection connection, SqlTransaction transaction)
        {
            //Ricerca del massimo dell'identity nel database corrente della tabella "ReportTipoOggetto"
            int maxIDReportDiAppoggio = (int)GetMaxID(connection, transaction, "SELECT MAX(IDReportTipoOggetto) FROM ReportTipoOggetto");

            //Ricerca ultima release importata
            int maxReleaseImportata = (int)GetMaxID(connection, transaction, "SELECT IDRelease FROM Release WHERE DBUPEseguito <> 0 ORDER BY IDRelease DESC");

            // Filled from the manifest file below. The filter then keeps only the newer releases.
            DataTable dtReportTipoOggetto = new DataTable();

            FileDatReader reader = new FileDatReader(Assembly.GetExecutingAssembly(), null);
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.UpgradeDatFiles", "ReportTipoOggetto.dat", out dtReportTipoOggetto);

            // Example: with last imported release 40, the filter is "IDRelease > 40".
            DataRow[] drs = dtReportTipoOggetto.Select(string.Format("IDRelease > {0}", maxReleaseImportata));

            if (drs.Length > 0)
            {

                // One prepared command is reused for all rows. Only the parameter values change on
                // each pass.
                using (SqlCommand insertCommand = new SqlCommand("INSERT INTO ReportTipoOggetto (IDReportTipoOggetto, IDTipoOggetto, ReportTipoOggetto, IDTipoFoglio, Larghezza, Altezza, NumeroCopie, Orientamento, IDCategoriaReport) VALUES (@idreporttipoOggetto, @idtipooggetto, @reporttipooggetto, @idtipofoglio, @larghezza, @altezza, @numerocopie, @orientamento, @idcategoriareport)", connection, transaction))
                {
                    insertCommand.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    SqlParameter insertParameter1 = new SqlParameter("@idreporttipoOggetto", System.Data.SqlDbType.Int);
                    SqlParameter insertParameter2 = new SqlParameter("@idtipooggetto", System.Data.SqlDbType.Int);
                    SqlParameter insertParameter3 = new SqlParameter("@reporttipooggetto", System.Data.SqlDbType.VarChar, 255);
                    SqlParameter insertParameter4 = new SqlParameter("@idtipofoglio", System.Data.SqlDbType.Int);
                    SqlParameter insertParameter5 = new SqlParameter("@larghezza", System.Data.SqlDbType.Int);
                    SqlParameter insertParameter6 = new SqlParameter("@altezza", System.Data.SqlDbType.Int);
                    SqlParameter insertParameter7 = new SqlParameter("@numerocopie", System.Data.SqlDbType.SmallInt);
                    SqlParameter insertParameter8 = new SqlParameter("@orientamento", System.Data.SqlDbType.SmallInt);
                    SqlParameter insertParameter9 = new SqlParameter("@idcategoriareport", System.Data.SqlDbType.Int);

                    insertCommand.Parameters.AddRange(new SqlParameter[] { insertParameter1, insertParameter2, insertParameter3, insertParameter4, insertParameter5, insertParameter6, insertParameter7, insertParameter8, insertParameter9 });

                    // ExecuteScalar returns null when no row matches name and object type, and
                    // only then does the insert run.
                    using (SqlCommand checkCommand = new SqlCommand("SELECT IDTipoOggetto, ReportTipoOggetto FROM ReportTipoOggetto WHERE IDTipoOggetto = @idtipooggetto AND ReportTipoOggetto = @reporttipooggetto", connection, transaction))
                    {
                        checkCommand.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                        SqlParameter checkParameter1 = new SqlParameter("@idtipooggetto", System.Data.SqlDbType.Int);
                        SqlParameter checkParameter2 = new SqlParameter("@reporttipooggetto", System.Data.SqlDbType.VarChar, 255);

                        checkCommand.Parameters.AddRange(new SqlParameter[] { checkParameter1, checkParameter2 });

                        foreach (DataRow dr in drs)
                        {
                            // The id advances before the duplicate check, so skipped rows leave
                            // gaps. Example: max 120, three rows with the middle one skipped,
                            // inserted ids 121 and 123.
                            insertParameter1.Value = ++maxIDReportDiAppoggio;
                            // The chained assignment gives the insert and the check the same
                            // values for object type and report name.
                            insertParameter2.Value = checkParameter1.Value = dr["IDTipoOggetto"];
                            insertParameter3.Value = checkParameter2.Value = dr["ReportTipoOggetto"];
                            insertParameter4.Value = dr["IDTipoFoglio"];
                            insertParameter5.Value = dr["Larghezza"];
                            insertParameter6.Value = dr["Altezza"];
                            insertParameter7.Value = dr["NumeroCopie"];
                            insertParameter8.Value = dr["Orientamento"];
                            insertParameter9.Value = dr["IDCategoriaReport"];

                            //Verifica se il record che si vuole inserire è già presente sul database di destinazione
                            if (checkCommand.ExecuteScalar() == null)
                                insertCommand.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        #endregion

        #region Copia Tabelle projectValoriOggetto

        private void UpdateValoriProprietari(SqlConnection connection, SqlTransaction transaction)
        {
            List<string> lstDmtTable = new List<string>();
            // First group: these tables are emptied below the id boundary and refilled from their
            // .dat files, in this order.
            lstDmtTable.AddRange(new string[]{ "Gestore", "TipoOggetto", "Processo", "ParametroProcesso", "Funzione" });

            foreach (string tableName in lstDmtTable)
                CopyDMTTable(connection, transaction, tableName);

            // ProcessoPerFunzione rows are appended between the two groups, each with its
            // parameter rows.
            CopyFunctionProcesses(connection, transaction);

            lstDmtTable.Clear();
            // Second group, same delete-and-reload treatment, after the process links exist.
            lstDmtTable.AddRange(new string[] { "FlussoFunzione", "ViewPerTipoOggetto", "ReportDMPerTipoOggetto", "ColPerReportDMPerTipoOggetto" });
            foreach (string tableName in lstDmtTable)
                CopyDMTTable(connection, transaction, tableName);

            // Import/export headers are appended last.
            CopyTestataIE(connection, transaction);
        }

        /// <summary>
        /// Replaces the low-id part of a table. Rows with ID{table} below 10000 are deleted, then
        /// every row of {table}.dat is added and saved through a command builder, so they come back
        /// with the ids stored in the file. Rows at or above 10000 survive. Example: "Gestore" runs
        /// DELETE FROM Gestore WHERE IDGestore &lt; 10000 and then reads Gestore.dat.
        /// </summary>
        private void CopyDMTTable(SqlConnection connection, SqlTransaction transaction, string tableName)
        {
            //Elimino le tabelle dello specifico TableName
            using (SqlCommand command = new SqlCommand(string.Format("DELETE FROM {0} WHERE ID{0} < {1}", tableName, DMT_LIMIT_ID), connection, transaction))
            {
                // Runs the delete inside the upgrade transaction, so it is undone if any later
                // step fails.
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.ExecuteNonQuery();
            }

            //Reimposto tutto il TableName
            DataTable dtDmtTable = new DataTable();
            FileDatReader reader = new FileDatReader(Assembly.GetExecutingAssembly(), null);
            // File name is the table name plus ".dat".
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.UpgradeDatFiles", string.Format("{0}.dat", tableName), out dtDmtTable);

            // SELECT * fixes the column order of dt1, which the ordinal copy below relies on.
            using (SqlCommand command = new SqlCommand(string.Format("SELECT * FROM {0}", tableName), connection, transaction))
            {
                try
                {
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;

                    DataTable dt1 = new DataTable();
                    // The command builder derives the INSERT used for the added rows from this
                    // SELECT.
                    SqlDataAdapter sda1 = new SqlDataAdapter(command);
                    SqlCommandBuilder scb = new SqlCommandBuilder(sda1);
                    sda1.Fill(dt1);

                    // Every .dat row becomes an Added row in dt1, so sda1.Update turns each into
                    // an INSERT.
                    foreach (DataRow dr in dtDmtTable.Rows)
                    {
                        DataRow newRow = dt1.NewRow();
                        // Values are copied by position, so the .dat columns must match the
                        // table's columns in order, and the file may not have more columns than
                        // the table.
                        for (int i = 0; i < dr.ItemArray.Length; i++)
                            newRow[i] = dr.ItemArray[i];
                        dt1.Rows.Add(newRow);
                    }

                    // Makes the builder generate its commands now. The insert command used by
                    // Update comes from the same builder.
                    scb.GetUpdateCommand();
                    sda1.Update(dt1);
                }
                catch (Exception ex)
                {
                    // Rolls back here and rethrows to the caller.
                    transaction.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Appends ProcessoPerFunzione rows from the .dat file whose IDRelease is above the last
        /// imported release. Each gets a new id below the 10000 boundary, user 1 and VirtualDelete
        /// 0, and its parameter rows are then copied under the new id. Both (int) casts need a row
        /// to exist: one ProcessoPerFunzione id below 10000 and one flagged Release row.
        /// </summary>
        private void CopyFunctionProcesses(SqlConnection connection, SqlTransaction transaction)
        {
            //Ricerca del massimo dell'identity nel database corrente della tabella "ProcessoPerFunzione"
            int maxID = (int)GetMaxID(connection, transaction, string.Format("SELECT MAX(IDProcessoPerFunzione) FROM ProcessoPerFunzione WHERE IDProcessoPerFunzione < {0}", DMT_LIMIT_ID));

            //Ricerca ultima release importata
            int maxReleaseImportata = (int)GetMaxID(connection, transaction, "SELECT IDRelease FROM Release WHERE DBUPEseguito <> 0 ORDER BY IDRelease DESC");

            // The maximum is taken only below 10000. Example: existing ids 500 and 10003 give max
            // 500, so the first new row gets 501.
            DataTable dt = new DataTable();
            FileDatReader reader = new FileDatReader(Assembly.GetExecutingAssembly(), null);
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.UpgradeDatFiles", "ProcessoPerFunzione.dat", out dt);

            // Sorted by release and then source id, so the new ids are handed out in a stable
            // order.
            DataRow[] drs = dt.Select(string.Format("IDRelease > {0}", maxReleaseImportata), "IDRelease ASC, IDProcessoPerFunzione ASC");

            //Ciclo i records da importare
            if (drs.Length > 0)
            {
                // One command is reused for all rows. Only parameter values change.
                using (SqlCommand command = new SqlCommand("INSERT INTO ProcessoPerFunzione (IDProcessoPerFunzione, IDProcesso, IDFunzione, Sequenza, DataUltimaVariazione, IDUtenteUltimaVariazione, VirtualDelete) VALUES (@idprocessoperfunzione, @idprocesso, @idfunzione, @sequenza, @dataultimavariazione, @idutenteultimavariazione, @virtualdelete)", connection, transaction))
                {
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    SqlParameter parameter1 = new SqlParameter("@idprocessoperfunzione", System.Data.SqlDbType.Int);
                    SqlParameter parameter2 = new SqlParameter("@idprocesso", System.Data.SqlDbType.Int);
                    SqlParameter parameter3 = new SqlParameter("@idfunzione", System.Data.SqlDbType.Int);
                    SqlParameter parameter4 = new SqlParameter("@sequenza", System.Data.SqlDbType.TinyInt);
                    SqlParameter parameter5 = new SqlParameter("@dataultimavariazione", System.Data.SqlDbType.DateTime);
                    SqlParameter parameter6 = new SqlParameter("@idutenteultimavariazione", System.Data.SqlDbType.Int);
                    SqlParameter parameter7 = new SqlParameter("@virtualdelete", System.Data.SqlDbType.Int);

                    command.Parameters.AddRange(new SqlParameter[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7 });

                    foreach (DataRow dr in drs)
                    {
                        //Aggiorno i campi della tabella
                        parameter1.Value = ++maxID;
                        // Process and function ids are copied from the file unchanged. Only the
                        // row's own id is renumbered.
                        parameter2.Value = dr["IDProcesso"];
                        parameter3.Value = dr["IDFunzione"];
                        parameter4.Value = dr["Sequenza"];
                        parameter5.Value = dr["DataUltimaVariazione"];
                        // Every copied link is stamped with user 1 and marked not deleted,
                        // whatever the file says.
                        parameter6.Value = 1;//BUG000592
                        parameter7.Value = 0;

                        // Inserted before its parameters, which refer to the new id.
                        command.ExecuteNonQuery();

                        // maxID now holds the id just inserted. The source id from the file
                        // selects the parameter rows that belong to it.
                        CopyFunctionProcessParameters(connection, transaction, maxID, (int)dr["IDProcessoPerFunzione"]);
                    }
                }
            }

        }

        /// <summary>
        /// Copies the ParametroProcessoPerFunzione rows that belong to source link sourceID and
        /// re-parents them under destID. New ids continue from the table's maximum, read on every
        /// call, so rows inserted for the previous link in the same transaction are counted. The
        /// (int) cast needs the table to be non-empty.
        /// </summary>
        private void CopyFunctionProcessParameters(SqlConnection connection, SqlTransaction transaction, int destID, int sourceID)
        {
            //Ricerca del massimo dell'identity nel database corrente della tabella ParametroProcessoPerFunzione
            int maxID = (int)GetMaxID(connection, transaction, "SELECT MAX(IDParametroProcessoPerFunzione) FROM ParametroProcessoPerFunzione");

            //Reimposto tutto il TableName
            DataTable dt = new DataTable();
            // The .dat file is read again on every call, once per copied link.
            FileDatReader reader = new FileDatReader(Assembly.GetExecutingAssembly(), null);
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.UpgradeDatFiles", "ParametroProcessoPerFunzione.dat", out dt);

            // Example: sourceID 77 keeps the rows whose IDProcessoPerFunzione is 77 in the file.
            DataRow[] drs = dt.Select(string.Format("IDProcessoPerFunzione = {0}", sourceID));

            //Ciclo i records da importare
            if (drs.Length > 0)
            {
                // One command per call, with parameter values swapped for each row.
                using (SqlCommand command = new SqlCommand("INSERT INTO ParametroProcessoPerFunzione (IDParametroProcessoPerFunzione, IDProcessoPerFunzione, IDParametroProcesso, ParametroProcessoPerFunzione, DataUltimaVariazione, IDUtenteUltimaVariazione, VirtualDelete) VALUES (@idparametroprocessoperfunzione, @idprocessoperfunzione, @idparametroprocesso, @parametroprocessoperfunzione, @dataultimavariazione, @idutenteultimavariazione, @virtualdelete)", connection, transaction))
                {
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    SqlParameter parameter1 = new SqlParameter("@idparametroprocessoperfunzione", System.Data.SqlDbType.Int);
                    SqlParameter parameter2 = new SqlParameter("@idprocessoperfunzione", System.Data.SqlDbType.Int);
                    SqlParameter parameter3 = new SqlParameter("@idparametroprocesso", System.Data.SqlDbType.Int);
                    SqlParameter parameter4 = new SqlParameter("@parametroprocessoperfunzione", System.Data.SqlDbType.VarChar, 255);
                    SqlParameter parameter5 = new SqlParameter("@dataultimavariazione", System.Data.SqlDbType.DateTime);
                    SqlParameter parameter6 = new SqlParameter("@idutenteultimavariazione", System.Data.SqlDbType.Int);
                    SqlParameter parameter7 = new SqlParameter("@virtualdelete", System.Data.SqlDbType.Int);

                    command.Parameters.AddRange(new SqlParameter[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7 });

                    foreach (DataRow dr in drs)
                    {
                        //Aggiorno i campi della tabella
                        parameter1.Value = ++maxID;
                        // Points each copied parameter at the newly inserted link instead of the
                        // source id.
                        parameter2.Value = destID;
                        parameter3.Value = dr["IDParametroProcesso"];
                        parameter4.Value = dr["ParametroProcessoPerFunzione"];
                        parameter5.Value = dr["DataUltimaVariazione"];
                        parameter6.Value = 1;//BUG000592
                        parameter7.Value = 0;

                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        #endregion

        #region Copia Tabelle Layout

        /// <summary>
        /// Chooses which layout models to rewrite by comparing each ModelloLayout.dat row's
        /// IDRelease with the last imported release. true selects releases above it, false those at
        /// or below it. Each chosen model is then rewritten, in ascending release order. The (int)
        /// cast needs a Release row with DBUPEseguito set.
        /// </summary>
        private void UpdateModelloLayout(SqlConnection connection, SqlTransaction transaction, bool newLayoutModels)
        {
            DataTable dt = new DataTable();
            FileDatReader reader = new FileDatReader(Assembly.GetExecutingAssembly(), null);
            // Loads only the model list here. CopyLayoutModel reads the file again for each model
            // it copies.
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.UpgradeDatFiles", "ModelloLayout.dat", out dt);

            string whereClause = string.Empty;
            // Highest Release id with DBUPEseguito set, taken from the first row of the descending
            // list.
            int maxReleaseImportata = (int)GetMaxID(connection, transaction, "SELECT IDRelease FROM Release WHERE DBUPEseguito <> 0 ORDER BY IDRelease DESC");
            
            // Example: last imported 40 and true give "IDRelease > 40". false gives "IDRelease <=
            // 40".
            if(newLayoutModels)
                whereClause = string.Format("IDRelease > {0}", maxReleaseImportata);
            else
                whereClause = string.Format("IDRelease <= {0}", maxReleaseImportata);

            // Ascending release order means older models are rewritten first.
            DataRow[] drs = dt.Select(whereClause, "IDRelease ASC");

            if (drs.Length > 0)
            {
                // The cast needs IDModelloLayout in the file to be an int.
                foreach (DataRow dr in drs)
                    CopyLayoutModel(connection, transaction, (int)dr["IDModelloLayout"]);
            }
        }

        /// <summary>
        /// Rewrites one layout model under its original id. Any existing copy and its children are
        /// removed first, the header row is inserted from ModelloLayout.dat, and sections, fields,
        /// details, buttons and field functions follow through CopySections. Sections are copied
        /// even when no header row is found in the file.
        /// </summary>
        private void CopyLayoutModel(SqlConnection connection, SqlTransaction transaction, int layoutModelID)
        {
            // Elimino il layout se gia' presente
            DeleteLayoutModel(connection, transaction, layoutModelID);

            //Reimposto tutto il TableName
            DataTable dt = new DataTable();
            // The file is reread for every model copied.
            FileDatReader reader = new FileDatReader(Assembly.GetExecutingAssembly(), null);
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.UpgradeDatFiles", "ModelloLayout.dat", out dt);

            // Looks up the model's own header row by id.
            DataRow[] drs = dt.Select(string.Format("IDModelloLayout = {0}", layoutModelID));

            if (drs.Length > 0)
            {
                // The header keeps the file's id, unlike sections and fields, which get new ids.
                using (SqlCommand command = new SqlCommand("INSERT INTO ModelloLayout (IDModelloLayout, IDTipoOggetto, ModelloLayout, Annotazioni, DataUltimaVariazione, IDUtenteUltimaVariazione, VirtualDelete) VALUES (@layoutmodelid, @idtipooggetto, @modellolayout, @annotazioni, @dataultimavariazione, @useridultimavariazione, @virtualdelete)", connection, transaction))
                {
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    SqlParameter parameter1 = new SqlParameter("@layoutmodelid", System.Data.SqlDbType.Int);
                    SqlParameter parameter2 = new SqlParameter("@idtipooggetto", System.Data.SqlDbType.Int);
                    SqlParameter parameter3 = new SqlParameter("@modellolayout", System.Data.SqlDbType.VarChar, 40);
                    SqlParameter parameter4 = new SqlParameter("@annotazioni", System.Data.SqlDbType.VarChar, 255);
                    SqlParameter parameter5 = new SqlParameter("@dataultimavariazione", System.Data.SqlDbType.DateTime);
                    SqlParameter parameter6 = new SqlParameter("@useridultimavariazione", System.Data.SqlDbType.Int);
                    SqlParameter parameter7 = new SqlParameter("@virtualdelete", System.Data.SqlDbType.Int);

                    // The id is not renumbered, so it replaces the header deleted above.
                    parameter1.Value = layoutModelID;
                    parameter2.Value = drs[0]["IDTipoOggetto"];
                    parameter3.Value = drs[0]["ModelloLayout"];
                    parameter4.Value = drs[0]["Annotazioni"];
                    parameter5.Value = drs[0]["DataUltimaVariazione"];
                    parameter6.Value = 1;//BUG000592
                    parameter7.Value = 0;

                    command.Parameters.AddRange(new SqlParameter[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7 });

                    command.ExecuteNonQuery();
                }
            }

            // Runs whether or not a header row was inserted.
            CopySections(connection, transaction, layoutModelID);
        }

        /// <summary>
        /// Copies the sections of one model from SezionePerModelloLayout.dat, each with a new id
        /// below the 10000 boundary. Fields are copied, then details, under each new section id.
        /// ISNULL makes the starting maximum 0 when no section exists below the boundary.
        /// </summary>
        private void CopySections(SqlConnection connection, SqlTransaction transaction, int layoutModelID)
        {
            //Ricerca del massimo dell'identity nel database corrente della tabella SezionePerModelloLayout
            int maxID = (int)GetMaxID(connection, transaction, string.Format("SELECT ISNULL(MAX(IDSezionePerModelloLayout),0) FROM SezionePerModelloLayout WHERE IDSezionePerModelloLayout < {0}", DMT_LIMIT_ID));

            //Reimposto tutto il TableName
            DataTable dt = new DataTable();
            // Read once per model.
            FileDatReader reader = new FileDatReader(Assembly.GetExecutingAssembly(), null);
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.UpgradeDatFiles", "SezionePerModelloLayout.dat", out dt);

            // Keeps only the sections that belong to this model in the file.
            DataRow[] drs = dt.Select(string.Format("IDModelloLayout = {0}", layoutModelID));

            if (drs.Length > 0)
            {
                // One prepared command for all sections of the model.
                using (SqlCommand command = new SqlCommand("INSERT INTO SezionePerModelloLayout (IDSezionePerModelloLayout, IDModelloLayout, SezionePerModelloLayout, Height_, Width_, Left_, Top_, BackColor_, Picture_, TabIndex_) VALUES (@idsezionepermodellolayout, @idmodellolayout, @sezionepermodellolayout, @height, @width, @left, @top, @backcolor, @picture, @tabIndex)", connection, transaction))
                {
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    SqlParameter parameter1 = new SqlParameter("@idsezionepermodellolayout", System.Data.SqlDbType.Int);
                    SqlParameter parameter2 = new SqlParameter("@idmodellolayout", System.Data.SqlDbType.Int);
                    SqlParameter parameter3 = new SqlParameter("@sezionepermodellolayout", System.Data.SqlDbType.VarChar, 40);
                    SqlParameter parameter4 = new SqlParameter("@height", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameter5 = new SqlParameter("@width", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameter6 = new SqlParameter("@left", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameter7 = new SqlParameter("@top", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameter8 = new SqlParameter("@backcolor", System.Data.SqlDbType.Int);
                    SqlParameter parameter9 = new SqlParameter("@picture", System.Data.SqlDbType.VarChar, 255);
                    SqlParameter parameter10 = new SqlParameter("@tabIndex", System.Data.SqlDbType.SmallInt);

                    command.Parameters.AddRange(new SqlParameter[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7, parameter8, parameter9, parameter10});

                    foreach (DataRow dr in drs)
                    {
                        //Aggiorno i campi della tabella
                        parameter1.Value = ++maxID;
                        // Sections are attached to the model id, which CopyLayoutModel keeps
                        // unchanged.
                        parameter2.Value = layoutModelID;
                        parameter3.Value = dr["SezionePerModelloLayout"];
                        parameter4.Value = dr["Height_"];
                        parameter5.Value = dr["Width_"];
                        parameter6.Value = dr["Left_"];
                        parameter7.Value = dr["Top_"];
                        parameter8.Value = dr["BackColor_"];
                        parameter9.Value = dr["Picture_"];
                        parameter10.Value = dr["TabIndex_"];

                        // The section must exist before its fields and details are inserted.
                        command.ExecuteNonQuery();

                        // Fields must be copied before details. CopySectionDetails re-points
                        // CampoPerSezione rows from the old detail id to the new one, and that
                        // UPDATE only finds fields that are already inserted.
                        CopySectionFields(connection, transaction, maxID, (int)dr["IDSezionePerModelloLayout"]);
                        // maxID is the new section id. The file's section id selects the children
                        // to copy.
                        CopySectionDetails(connection, transaction, maxID, (int)dr["IDSezionePerModelloLayout"]);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the fields of one section and renumbers them by a fixed offset (gap), so ids that
        /// refer to other fields of the same section can be shifted the same way. New ids come from
        /// ++maxID. This matches source id plus gap only when the section's field ids in the file
        /// are consecutive.
        /// </summary>
        private void CopySectionFields(SqlConnection connection, SqlTransaction transaction, int destID, int sourceID)
        {
            //Ricerca del massimo dell'identity nel database corrente della tabella CampoPerSezione
            int maxID = (int)GetMaxID(connection, transaction, "SELECT ISNULL(MAX(IDCampoPerSezione),0) FROM CampoPerSezione");

            //Reimposto tutto il TableName
            DataTable dt = new DataTable();
            // Reread for every section.
            FileDatReader reader = new FileDatReader(Assembly.GetExecutingAssembly(), null);
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.UpgradeDatFiles", "CampoPerSezione.dat", out dt);

            // Ascending id order makes drs[0] the lowest source id, which the offset is based on.
            DataRow[] drs = dt.Select(string.Format("IDSezionePerModelloLayout = {0}", sourceID), "IDCampoPerSezione ASC");

            // Stays 0 when the section has no fields. That 0 is then passed to
            // CopySectionFieldFunctions.
            int gap = 0;
            // Example: table maximum 500, lowest source id 20, gap 481. Source 20 becomes 501 and
            // source 21 becomes 502.
            if (drs.Length > 0)
                gap = maxID - (int)drs[0]["IDCampoPerSezione"] + 1;

            // One prepared command for all fields of the section.
            if (drs.Length > 0)
            {
                using (SqlCommand command = new SqlCommand("INSERT INTO CampoPerSezione (IDCampoPerSezione, IDCampoLorbemex, IDTipoOggetto, IDCampoAssociato, IDSezionePerModelloLayout, IDDettaglioPerSezione, Appearance_, BorderStyle_, Caption_, FormulaOrPicture_, Left_, Top_, Height_, Width_, Font_, BackColor_, ForColor_, TabIndex_, Visible_, BackStyle_) VALUES (@idcampopersezione, @idcampolorbemex, @idtipooggetto, @idcampoassociato, @idsezionepermodellolayout, @iddettagliopersezione, @appearance, @borderstyle, @caption, @formulaorpicture, @left, @top, @height, @width, @font, @backcolor, @forcolor, @tabindex, @visible, @backstyle)", connection, transaction))
                {
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    SqlParameter parameter1 = new SqlParameter("@idcampopersezione", System.Data.SqlDbType.Int);
                    SqlParameter parameter2 = new SqlParameter("@idcampolorbemex", System.Data.SqlDbType.Int);
                    SqlParameter parameter3 = new SqlParameter("@idtipooggetto", System.Data.SqlDbType.Int);
                    SqlParameter parameter4 = new SqlParameter("@idcampoassociato", System.Data.SqlDbType.Int);
                    SqlParameter parameter5 = new SqlParameter("@idsezionepermodellolayout", System.Data.SqlDbType.Int);
                    SqlParameter parameter6 = new SqlParameter("@iddettagliopersezione", System.Data.SqlDbType.Int);
                    SqlParameter parameter7 = new SqlParameter("@appearance", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameter8 = new SqlParameter("@borderstyle", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameter9 = new SqlParameter("@caption", System.Data.SqlDbType.VarChar, 255);
                    SqlParameter parameter10 = new SqlParameter("@formulaorpicture", System.Data.SqlDbType.VarChar, 255);
                    SqlParameter parameter11 = new SqlParameter("@left", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameter12 = new SqlParameter("@top", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameter13 = new SqlParameter("@height", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameter14 = new SqlParameter("@width", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameter15 = new SqlParameter("@font", System.Data.SqlDbType.VarChar, 40);
                    SqlParameter parameter16 = new SqlParameter("@backcolor", System.Data.SqlDbType.Int);
                    SqlParameter parameter17 = new SqlParameter("@forcolor", System.Data.SqlDbType.Int);
                    SqlParameter parameter18 = new SqlParameter("@tabindex", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameter19 = new SqlParameter("@visible", System.Data.SqlDbType.Bit);
                    SqlParameter parameter20 = new SqlParameter("@backstyle", System.Data.SqlDbType.SmallInt);

                    command.Parameters.AddRange(new SqlParameter[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7, parameter8, parameter9, parameter10, parameter11, parameter12, parameter13, parameter14, parameter15, parameter16, parameter17, parameter18, parameter19, parameter20 });

                    foreach (DataRow dr in drs)
                    {
                        //Aggiorno i campi della tabella
                        parameter1.Value = ++maxID;
                        // Field definition and object type are copied unchanged from the file.
                        parameter2.Value = dr["IDCampoLorbemex"];
                        parameter3.Value = dr["IDTipoOggetto"];
                        // A linked field id is shifted by the same gap (21 becomes 502 in the
                        // example above). A null link stays NULL.
                        if (dr["IDCampoAssociato"] is int)
                            parameter4.Value = (int)dr["IDCampoAssociato"] + gap;
                        else
                            parameter4.Value = DBNull.Value;
                        // Attaches the field to the new section id.
                        parameter5.Value = destID;
                        // Still the file's detail id. CopySectionDetails rewrites it to the new
                        // detail id afterwards.
                        parameter6.Value = dr["IDDettaglioPerSezione"];
                        parameter7.Value = dr["Appearance_"];
                        parameter8.Value = dr["BorderStyle_"];
                        parameter9.Value = dr["Caption_"];
                        parameter10.Value = dr["FormulaOrPicture_"];
                        parameter11.Value = dr["Left_"];
                        parameter12.Value = dr["Top_"];
                        parameter13.Value = dr["Height_"];
                        parameter14.Value = dr["Width_"];
                        parameter15.Value = dr["Font_"];
                        parameter16.Value = dr["BackColor_"];
                        parameter17.Value = dr["ForColor_"];
                        parameter18.Value = dr["TabIndex_"];
                        parameter19.Value = dr["Visible_"];
                        parameter20.Value = dr["BackStyle_"];

                        command.ExecuteNonQuery();
                    }
                }
            }

            // Runs even when the section had no fields, with gap 0.
            CopySectionFieldFunctions(connection, transaction, gap, sourceID);
        }

        /// <summary>
        /// Copies the details of one section with new ids. After each insert it re-points the
        /// copied fields from the old detail id to the new one, then copies that detail's buttons
        /// and columns. One command object is switched between the INSERT and the UPDATE, so its
        /// parameter collection is cleared after each use. The maximum starts at 0 when the table
        /// is empty.
        /// </summary>
        private void CopySectionDetails(SqlConnection connection, SqlTransaction transaction, int destID, int sourceID)
        {
            //Ricerca del massimo dell'identity nel database corrente della tabella DettaglioPerSezione
            int maxID = (int)GetMaxID(connection, transaction, "SELECT ISNULL(MAX(IDDettaglioPerSezione),0) FROM DettaglioPerSezione");

            //Reimposto tutto il TableName
            DataTable dt = new DataTable();
            // Reread for every section.
            FileDatReader reader = new FileDatReader(Assembly.GetExecutingAssembly(), null);
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.UpgradeDatFiles", "DettaglioPerSezione.dat", out dt);
            DataRow[] drs = dt.Select(string.Format("IDSezionePerModelloLayout = {0}", sourceID));

            if (drs.Length > 0)
            {
                // Shared command. Its text and parameters are replaced twice per detail.
                using (SqlCommand command = new SqlCommand())
                {
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    command.CommandType = CommandType.Text;
                    command.Connection = connection;
                    command.Transaction = transaction;

                    SqlParameter InsertParameter1 = new SqlParameter("@iddettagliopersezione", System.Data.SqlDbType.Int);
                    SqlParameter InsertParameter2 = new SqlParameter("@iddettagliopertipooggetto", System.Data.SqlDbType.Int);
                    SqlParameter InsertParameter3 = new SqlParameter("@dettagliopersezione", System.Data.SqlDbType.VarChar, 40);
                    SqlParameter InsertParameter4 = new SqlParameter("@idsezionepermodellolayout", System.Data.SqlDbType.Int);
                    SqlParameter InsertParameter5 = new SqlParameter("@left", System.Data.SqlDbType.SmallInt);
                    SqlParameter InsertParameter6 = new SqlParameter("@top", System.Data.SqlDbType.SmallInt);
                    SqlParameter InsertParameter7 = new SqlParameter("@width", System.Data.SqlDbType.SmallInt);
                    SqlParameter InsertParameter8 = new SqlParameter("@height", System.Data.SqlDbType.SmallInt);
                    SqlParameter InsertParameter9 = new SqlParameter("@tabindex", System.Data.SqlDbType.SmallInt);
                    // Parameters for the UPDATE that moves field rows from the old detail id to
                    // the new one.
                    SqlParameter DettailUpdateParameter1 = new SqlParameter("@newiddettagliopersezione", System.Data.SqlDbType.Int);
                    SqlParameter DettailUpdateParameter2 = new SqlParameter("@oldiddettagliopersezione", System.Data.SqlDbType.Int);

                    // One insert, one update and two child copies per detail.
                    foreach (DataRow dr in drs)
                    {
                        //Aggiorno i campi della tabella
                        InsertParameter1.Value = ++maxID;
                        InsertParameter2.Value = dr["IDDettaglioPerTipoOggetto"];
                        InsertParameter3.Value = dr["DettaglioPerSezione"];
                        // Attaches the detail to the new section id.
                        InsertParameter4.Value = destID;
                        InsertParameter5.Value = dr["Left_"];
                        InsertParameter6.Value = dr["Top_"];
                        InsertParameter7.Value = dr["Width_"];
                        InsertParameter8.Value = dr["Height_"];
                        InsertParameter9.Value = dr["TabIndex_"];
                        
                        // The text is reset on every pass, because the UPDATE below replaces it.
                        command.CommandText = "INSERT INTO DettaglioPerSezione (IDDettaglioPerSezione, IDDettaglioPerTipoOggetto, DettaglioPerSezione, IDSezionePerModelloLayout, Left_, Top_, Width_, Height_, TabIndex_) VALUES (@iddettagliopersezione, @iddettagliopertipooggetto, @dettagliopersezione, @idsezionepermodellolayout, @left, @top, @width, @height, @tabindex)";
                        command.Parameters.AddRange(new SqlParameter[] { InsertParameter1, InsertParameter2, InsertParameter3, InsertParameter4, InsertParameter5, InsertParameter6, InsertParameter7, InsertParameter8, InsertParameter9 });
                        command.ExecuteNonQuery();
                        // Cleared so the UPDATE parameters can be added next. The insert
                        // parameters are added again on the next pass, which needs an empty
                        // collection.
                        command.Parameters.Clear();

                        //Aggiorna l'ID dettaglio dei campi
                        DettailUpdateParameter1.Value = maxID;
                        // The file's detail id, as CopySectionFields wrote it into
                        // CampoPerSezione.
                        DettailUpdateParameter2.Value = dr["IDDettaglioPerSezione"];

                        // Moves every field row that still carries the old detail id to the new
                        // one.
                        command.CommandText = "UPDATE CampoPerSezione SET IDDettaglioPerSezione =  @newiddettagliopersezione WHERE IDDettaglioPerSezione = @oldiddettagliopersezione";
                        command.Parameters.AddRange(new SqlParameter[] { DettailUpdateParameter1, DettailUpdateParameter2 });
                        command.ExecuteNonQuery();
                        // Empties the collection again so the next iteration can add the insert
                        // parameters.
                        command.Parameters.Clear();

                        // The new detail id is passed as destination and the file's detail id
                        // selects the children.
                        CopySectionDetailButtons(connection, transaction, maxID, (int)dr["IDDettaglioPerSezione"]);
                        CopySectionDetailFields(connection, transaction, maxID, (int)dr["IDDettaglioPerSezione"]);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the buttons of one detail from PulsantePerDettaglio.dat under destID. The INSERT
        /// gives no button id, so only the column values from the file are written.
        /// </summary>
        public void CopySectionDetailButtons(SqlConnection connection, SqlTransaction transaction, int destID, int sourceID)
        {
            //Reimposto tutto il TableName
            DataTable dt = new DataTable();
            FileDatReader reader = new FileDatReader(Assembly.GetExecutingAssembly(), null);
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.UpgradeDatFiles", "PulsantePerDettaglio.dat", out dt);
            // The file is read for every detail copied.
            DataRow[] drs = dt.Select(string.Format("IDDettaglioPerSezione = {0}", sourceID));

            if (drs.Length > 0)
            {
                // One prepared command for all buttons of this detail.
                using (SqlCommand command = new SqlCommand("INSERT INTO PulsantePerDettaglio (IDDettaglioPerSezione, TipoPulsante, Caption_, Left_, Top_, Height_, Width_, Font_, Picture_, BackColor_, ForColor_, TabIndex_, Visible_) VALUES (@iddettagliopersezione, @tipopulsante, @caption, @left, @top, @height, @width, @font, @picture, @backcolor, @forcolor, @tabindex, @visible)", connection, transaction))
                {
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    SqlParameter parameter1 = new SqlParameter("@iddettagliopersezione", System.Data.SqlDbType.Int);
                    SqlParameter parameter2 = new SqlParameter("@tipopulsante", System.Data.SqlDbType.TinyInt);
                    SqlParameter parameter3 = new SqlParameter("@caption", System.Data.SqlDbType.VarChar, 255);
                    SqlParameter parameter4 = new SqlParameter("@left", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameter5 = new SqlParameter("@top", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameter6 = new SqlParameter("@height", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameter7 = new SqlParameter("@width", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameter8 = new SqlParameter("@font", System.Data.SqlDbType.VarChar, 40);
                    SqlParameter parameter9 = new SqlParameter("@picture", System.Data.SqlDbType.VarChar, 255);
                    SqlParameter parameter10 = new SqlParameter("@backcolor", System.Data.SqlDbType.Int);
                    SqlParameter parameter11 = new SqlParameter("@forcolor", System.Data.SqlDbType.Int);
                    SqlParameter parameter12 = new SqlParameter("@tabindex", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameter13 = new SqlParameter("@visible", System.Data.SqlDbType.Bit);

                    command.Parameters.AddRange(new SqlParameter[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7, parameter8, parameter9, parameter10, parameter11, parameter12, parameter13 });

                    foreach (DataRow dr in drs)
                    {
                        //Aggiorno i campi della tabella
                        parameter1.Value = destID;
                        // Everything but the owning detail id is taken from the file as it is.
                        parameter2.Value = dr["TipoPulsante"];
                        parameter3.Value = dr["Caption_"];
                        parameter4.Value = dr["Left_"];
                        parameter5.Value = dr["Top_"];
                        parameter6.Value = dr["Height_"];
                        parameter7.Value = dr["Width_"];
                        parameter8.Value = dr["Font_"];
                        parameter9.Value = dr["Picture_"];
                        parameter10.Value = dr["BackColor_"];
                        parameter11.Value = dr["ForColor_"];
                        parameter12.Value = dr["TabIndex_"];
                        parameter13.Value = dr["Visible_"];
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Copies the grid columns of one detail from CampoPerDettaglio.dat under destID. As with
        /// buttons, no row id is written.
        /// </summary>
        private void CopySectionDetailFields(SqlConnection connection, SqlTransaction transaction, int destID, int sourceID)
        {
            //Reimposto tutto il TableName
            DataTable dt = new DataTable();
            FileDatReader reader = new FileDatReader(Assembly.GetExecutingAssembly(), null);
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.UpgradeDatFiles", "CampoPerDettaglio.dat", out dt);
            // Keeps only the columns that belong to the source detail.
            DataRow[] drs = dt.Select(string.Format("IDDettaglioPerSezione = {0}", sourceID));

            if (drs.Length > 0)
            {
                // One prepared command for all columns of this detail.
                using (SqlCommand command = new SqlCommand("INSERT INTO CampoPerDettaglio (IDDettaglioPerSezione, IDTipoOggetto, IDCampoLorbemex, Caption_, Width_, Font_, BackColor_, ForColor_, HeaderFont_, HeaderBackColor_, HeaderForColor_, Visible_, Index_) VALUES (@iddettagliopersezione, @idtipooggetto, @idcampolorbemex, @caption, @width, @font, @backcolor, @forcolor, @headerfont, @headerbackcolor, @headerforcolor, @visible, @index)", connection, transaction))
                {
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    SqlParameter parameter1 = new SqlParameter("@iddettagliopersezione", System.Data.SqlDbType.Int);
                    SqlParameter parameter2 = new SqlParameter("@idtipooggetto", System.Data.SqlDbType.Int);
                    SqlParameter parameter3 = new SqlParameter("@idcampolorbemex", System.Data.SqlDbType.Int);
                    SqlParameter parameter4 = new SqlParameter("@caption", System.Data.SqlDbType.VarChar, 255);
                    // Width is sent as Decimal, unlike the SmallInt widths used elsewhere.
                    SqlParameter parameter5 = new SqlParameter("@width", System.Data.SqlDbType.Decimal);
                    SqlParameter parameter6 = new SqlParameter("@font", System.Data.SqlDbType.VarChar, 40);
                    SqlParameter parameter7 = new SqlParameter("@backcolor", System.Data.SqlDbType.Int);
                    SqlParameter parameter8 = new SqlParameter("@forcolor", System.Data.SqlDbType.Int);
                    SqlParameter parameter9 = new SqlParameter("@headerfont", System.Data.SqlDbType.VarChar, 40);
                    SqlParameter parameter10 = new SqlParameter("@headerbackcolor", System.Data.SqlDbType.Int);
                    SqlParameter parameter11 = new SqlParameter("@headerforcolor", System.Data.SqlDbType.Int);
                    SqlParameter parameter12 = new SqlParameter("@visible", System.Data.SqlDbType.Bit);
                    SqlParameter parameter13 = new SqlParameter("@index", System.Data.SqlDbType.SmallInt);

                    command.Parameters.AddRange(new SqlParameter[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7, parameter8, parameter9, parameter10, parameter11, parameter12, parameter13 });

                    foreach (DataRow dr in drs)
                    {
                        //Aggiorno i campi della tabella
                        parameter1.Value = destID;
                        parameter2.Value = dr["IDTipoOggetto"];
                        parameter3.Value = dr["IDCampoLorbemex"];
                        parameter4.Value = dr["Caption_"];
                        parameter5.Value = dr["Width_"];
                        parameter6.Value = dr["Font_"];
                        parameter7.Value = dr["BackColor_"];
                        parameter8.Value = dr["ForColor_"];
                        parameter9.Value = dr["HeaderFont_"];
                        parameter10.Value = dr["HeaderBackColor_"];
                        parameter11.Value = dr["HeaderForColor_"];
                        parameter12.Value = dr["Visible_"];
                        parameter13.Value = dr["Index_"];
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Copies the field-function links of one section from the join file, shifting each field
        /// id by the same gap CopySectionFields used. The links then point at the renumbered
        /// fields. Example: gap 481 maps field 20 to 501.
        /// </summary>
        private void CopySectionFieldFunctions(SqlConnection connection, SqlTransaction transaction, int gap, int sourceSectionID)
        {
            //Reimposto tutto il TableName
            DataTable dt = new DataTable();
            FileDatReader reader = new FileDatReader(Assembly.GetExecutingAssembly(), null);
            // The join file carries the section id, so links can be filtered per section.
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.UpgradeDatFiles", "Join_FunzionalitaPerCampoPerSezione_CampoPerSezione.dat", out dt);

            // Keeps only the links of the source section.
            DataRow[] drs = dt.Select(string.Format("IDSezionePerModelloLayout = {0}", sourceSectionID));

            if (drs.Length > 0)
            {
                // One prepared command for all links.
                using (SqlCommand command = new SqlCommand("INSERT INTO FunzionalitaPerCampoPerSezione (IDFunzionalita, IDCampoPerSezione) VALUES (@idfunzionalita, @idcampopersezione)", connection, transaction))
                {
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    SqlParameter parameter1 = new SqlParameter("@idfunzionalita", System.Data.SqlDbType.Int);
                    SqlParameter parameter2 = new SqlParameter("@idcampopersezione", System.Data.SqlDbType.Int);

                    command.Parameters.AddRange(new SqlParameter[] { parameter1, parameter2 });

                    foreach (DataRow dr in drs)
                    {
                        //Aggiorno i campi della tabella
                        parameter1.Value = dr["IDFunzionalita"];
                        // Uses the same offset as the field insert. It matches the new field ids
                        // only when those were consecutive in the file.
                        parameter2.Value = (int)dr["IDCampoPerSezione"] + gap;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Removes a layout model and every row that hangs off it. Leaf tables are deleted first,
        /// because each statement finds its rows through the SezionePerModelloLayout and
        /// DettaglioPerSezione rows that are deleted later. Deleting sections earlier would leave
        /// their fields and details unreachable by these subqueries. Nothing is deleted when the id
        /// does not exist.
        /// </summary>
        private void DeleteLayoutModel(SqlConnection connection, SqlTransaction transaction, int layoutModelID)
        {
            using (SqlCommand command = new SqlCommand())
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                // A single parameter serves all seven statements, since only the command text
                // changes.
                SqlParameter layoutParameter = new SqlParameter("@layoutmodelid", System.Data.SqlDbType.Int);
                layoutParameter.Value = layoutModelID;

                command.Connection = connection;
                command.Transaction = transaction;
                command.Parameters.Add(layoutParameter);

                // Fucnzioni campi sezioni
                command.CommandText = @"DELETE FROM FunzionalitaPerCampoPerSezione WHERE IDCampoPerSezione IN 
                                            (SELECT IDCampoPerSezione FROM CampoPerSezione WHERE IDSezionePerModelloLayout IN 
                                            (SELECT IDSezionePerModelloLayout FROM SezionePerModelloLayout WHERE IDModelloLayout = @layoutmodelid))";
                // Links from section fields to functions go first, found through field, section
                // and model.
                command.ExecuteNonQuery();

                // Campi dettagli
                command.CommandText = @"DELETE FROM CampoPerDettaglio WHERE IDDettaglioPerSezione IN 
                                        (SELECT IDDettaglioPerSezione FROM DettaglioPerSezione WHERE IDSezionePerModelloLayout IN 
                                        (SELECT IDSezionePerModelloLayout FROM SezionePerModelloLayout WHERE IDModelloLayout = @layoutmodelid))";
                // Grid columns of the model's details.
                command.ExecuteNonQuery();

                // Pulsanti per i dettagli
                command.CommandText = @"DELETE FROM PulsantePerDettaglio WHERE IDDettaglioPerSezione IN 
                                        (SELECT IDDettaglioPerSezione FROM DettaglioPerSezione WHERE IDSezionePerModelloLayout IN
                                        (SELECT IDSezionePerModelloLayout FROM SezionePerModelloLayout WHERE IDModelloLayout = @layoutmodelid))";
                // Buttons of the model's details.
                command.ExecuteNonQuery();

                // Dettagli
                command.CommandText = @"DELETE FROM DettaglioPerSezione WHERE IDSezionePerModelloLayout IN 
                                        (SELECT IDSezionePerModelloLayout FROM SezionePerModelloLayout WHERE IDModelloLayout = @layoutmodelid)";
                // Details can go once their columns and buttons are gone.
                command.ExecuteNonQuery();

                // Tutti i campi delle sezioni
                command.CommandText = @"DELETE FROM CampoPerSezione WHERE IDSezionePerModelloLayout IN 
                                        (SELECT IDSezionePerModelloLayout FROM SezionePerModelloLayout WHERE IDModelloLayout = @layoutmodelid)";
                // Section fields, whose function links were removed first.
                command.ExecuteNonQuery();

                // Sezioni
                command.CommandText = "DELETE FROM SezionePerModelloLayout WHERE IDModelloLayout = @layoutmodelid";
                // Sections, after everything that was reached through them.
                command.ExecuteNonQuery();

                // Layout
                command.CommandText = "DELETE FROM ModelloLayout WHERE IDModelloLayout = @layoutmodelid";
                // Finally the model header itself.
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Appends import/export header rows from TestataIE.dat whose IDRelease is above the last
        /// imported release. Ids continue from the current maximum, which is 0 when the table is
        /// empty. The release lookup needs a Release row with DBUPEseguito set.
        /// </summary>
        private void CopyTestataIE(SqlConnection connection, SqlTransaction transaction)
        {
            //Ricerca del massimo dell'identity nel database corrente della tabella TestataIE
            int maxIDTestataIEDiAppoggio = (int)GetMaxID(connection, transaction, "SELECT ISNULL(MAX(IDTestataIE), 0) FROM TestataIE");

            //Ricerca ultima release importata
            int maxReleaseImportata = (int)GetMaxID(connection, transaction, "SELECT IDRelease FROM Release WHERE DBUPEseguito <> 0 ORDER BY IDRelease DESC");

            // Filled from the manifest file, then filtered below.
            DataTable dt = new DataTable();
            FileDatReader reader = new FileDatReader(Assembly.GetExecutingAssembly(), null);
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.UpgradeDatFiles", "TestataIE.dat", out dt);

            // Sorted by release, then by source id, so new ids follow that order.
            DataRow[] drs = dt.Select(string.Format("IDRelease > {0}", maxReleaseImportata), "IDRelease ASC, IDTestataIE ASC");

            //Ciclo i records da importare
            if (drs.Length > 0)
            {
                // One prepared command for all rows. Only the id is renumbered.
                using (SqlCommand command = new SqlCommand("INSERT INTO TestataIE (IDTestataIE, TestataIE, NomeClasseOggetto, NomeClasseFormato, ConfigurazioneOggetto, ConfigurazioneFormato, FileMappaturaDMT, DataCreazione, DataUltimaImportazione, DataUltimaEsportazione, ConfigurazioneDiSistema, ConfigurazioneTustena, MappaturaDMT) VALUES (@idtestataie, @testataie, @nomeclasseoggetto, @nomeclasseformato, @configurazioneoggetto, @configurazioneformato, @filemappaturadmt, @datacreazione, @dataultimaimportazione, @dataultimaesportazione, @configurazionedisistema, @configurazionetustena, @mappaturadmt)", connection, transaction))
                {
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    SqlParameter parameter1 = new SqlParameter("@idtestataie", System.Data.SqlDbType.Int);
                    SqlParameter parameter2 = new SqlParameter("@testataie", System.Data.SqlDbType.VarChar, 255);
                    SqlParameter parameter3 = new SqlParameter("@nomeclasseoggetto", System.Data.SqlDbType.VarChar, 100);
                    SqlParameter parameter4 = new SqlParameter("@nomeclasseformato", System.Data.SqlDbType.VarChar, 100);
                    // Configuration columns are declared with int.MaxValue length, so long texts
                    // go through without a fixed size.
                    SqlParameter parameter5 = new SqlParameter("@configurazioneoggetto", System.Data.SqlDbType.VarChar, int.MaxValue);
                    SqlParameter parameter6 = new SqlParameter("@configurazioneformato", System.Data.SqlDbType.VarChar, int.MaxValue);
                    SqlParameter parameter7 = new SqlParameter("@filemappaturadmt", System.Data.SqlDbType.VarChar, 255);
                    SqlParameter parameter8 = new SqlParameter("@datacreazione", System.Data.SqlDbType.DateTime);
                    SqlParameter parameter9 = new SqlParameter("@dataultimaimportazione", System.Data.SqlDbType.DateTime);
                    SqlParameter parameter10 = new SqlParameter("@dataultimaesportazione", System.Data.SqlDbType.DateTime);
                    SqlParameter parameter11 = new SqlParameter("@configurazionedisistema", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameter12 = new SqlParameter("@configurazionetustena", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameter13 = new SqlParameter("@mappaturadmt", System.Data.SqlDbType.VarChar, int.MaxValue);

                    command.Parameters.AddRange(new SqlParameter[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7, parameter8, parameter9, parameter10, parameter11, parameter12, parameter13 });

                    foreach (DataRow dr in drs)
                    {
                        //Aggiorno i campi della tabella
                        parameter1.Value = ++maxIDTestataIEDiAppoggio;
                        // Every other column comes from the file as it is.
                        parameter2.Value = dr["TestataIE"];
                        parameter3.Value = dr["NomeClasseOggetto"];
                        parameter4.Value = dr["NomeClasseFormato"];
                        parameter5.Value = dr["ConfigurazioneOggetto"];
                        parameter6.Value = dr["ConfigurazioneFormato"];
                        parameter7.Value = dr["FileMappaturaDMT"];
                        parameter8.Value = dr["DataCreazione"];
                        parameter9.Value = dr["DataUltimaImportazione"];
                        parameter10.Value = dr["DataUltimaEsportazione"];
                        parameter11.Value = dr["ConfigurazioneDiSistema"];
                        parameter12.Value = dr["ConfigurazioneTustena"];
                        parameter13.Value = dr["MappaturaDMT"];

                        // No duplicate check: rows with the same name are added again.
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        #endregion

        #region Copia Tabelle Menu

        /// <summary>
        /// Rebuilds every branch's menu from branch 0 of VoceMenu.dat.
        /// </summary>
        private void UpdateVoceMenu(SqlConnection connection, SqlTransaction transaction)
        {
            // Source branch 0 means the full rebuild path in CopyMenu.
            UpdateVoceMenu(connection, transaction, 0);
        }

        /// <summary>
        /// Runs CopyMenu once for each distinct branch id of 0 or more that currently has menu
        /// entries. The branch list is read once, before any insert.
        /// </summary>
        private void UpdateVoceMenu(SqlConnection connection, SqlTransaction transaction, int sourceBranchID)
        {
            // Cicla tutte le filiali a partire dalla posizione corrente e copia il menu aggiornato
            DataSet dsBranches = new DataSet();

            // Adapter used only to read the branch list into a DataSet.
            SqlDataAdapter sda = new SqlDataAdapter();
            // GROUP BY returns each branch id once.
            sda.SelectCommand = new SqlCommand("SELECT IDFiliale FROM VoceMenu WHERE IDFiliale >= 0 GROUP BY IDFiliale", connection, transaction);
            sda.SelectCommand.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
            // Runs under the upgrade transaction.
            sda.Fill(dsBranches);

            // Each call recomputes the maximum menu id, so each branch gets its own block of new
            // ids.
            foreach (DataRow row in dsBranches.Tables[0].Rows)
                CopyMenu(connection, transaction, (int)row["IDFiliale"], sourceBranchID);
        }

        /// <summary>
        /// Inserts menu rows from VoceMenu.dat into branch destBranchID, taking them from branch
        /// sourceBranchID of the file and shifting ids and parent ids by one offset. With a
        /// negative source it stops after the insert. Otherwise CopyUserMenu re-creates the
        /// branch's entries for functions at or above 10000 in the new tree, and every branch entry
        /// with an id up to the old maximum is then deleted. This leaves the new rows plus the
        /// re-created user entries.
        /// </summary>
        private void CopyMenu(SqlConnection connection, SqlTransaction transaction, int destBranchID, int sourceBranchID)
        {
            // Carico il nuovo menu delle funzioni da inserire
            DataTable dt = new DataTable();
            // The file is reread on every call, once per branch.
            FileDatReader reader = new FileDatReader(Assembly.GetExecutingAssembly(), null);
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.UpgradeDatFiles", "VoceMenu.dat", out dt);

            // Costruisce le clausole where e ricava le filiali
            string whereClause = string.Empty;
            
            // Source 0 takes every branch-0 row of the file. Any other source also requires
            // IDRelease above the last imported release, and that lookup needs a flagged Release
            // row.
            if (sourceBranchID == 0)
                whereClause = string.Format("IDFiliale = {0}", sourceBranchID);
            else
                whereClause = string.Format("IDFiliale = {0} AND IDRelease > {1}", sourceBranchID, (int)GetMaxID(connection, transaction, "SELECT IDRelease FROM Release WHERE DBUPEseguito <> 0 ORDER BY IDRelease DESC"));

            // Ascending order makes drs[0] the lowest source id, which the offset is based on.
            DataRow[] drs = dt.Select(whereClause, "IDVoceMenu ASC");

            //Ricerca dell'ultimo menu
            object mmn = GetMaxID(connection, transaction, "SELECT MAX(IDVoceMenu) from VoceMenu");
            // An empty VoceMenu table gives DBNull, so the old maximum becomes 0.
            int maxMenuID = mmn is int ? (int)mmn : 0;

            // Stays 0 when the file yields no rows.
            int gap = 0;
            // Example: old maximum 800 and lowest source id 1 give gap 800. Source 1 becomes 801,
            // and source 5 with parent 1 becomes 805 with parent 801.
            if (drs.Length > 0)
                gap = maxMenuID - (int)drs[0]["IDVoceMenu"] + 1;

            // inserisce le nuove voci di menu nelle varie filiali
            using (SqlCommand command = new SqlCommand(@"INSERT INTO VoceMenu (IDVoceMenu, IDVoceMenuPadre, IDFiliale, IDFunzione, VoceMenu, Progressivo, IdentificativoIconaRisorsa, Descrizione)
                        VALUES
                    (@idvocemenu, @idvocemenupadre, @idfiliale, @idfunzione, @vocemenu, @progressivo, @identificativoiconarisorsa, @descrizione)", 
            connection, transaction))
            {
                // DisabledForUser, DisabledForInterfaceLogon, IDCausaleContributoRagione saranno valori di default
                // creo i parametri
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                // The INSERT names only these columns.
                SqlParameter parameter1 = new SqlParameter("@idvocemenu", System.Data.SqlDbType.Int);
                SqlParameter parameter2 = new SqlParameter("@idvocemenupadre", System.Data.SqlDbType.Int);
                SqlParameter parameter3 = new SqlParameter("@idfiliale", System.Data.SqlDbType.Int);
                SqlParameter parameter4 = new SqlParameter("@idfunzione", System.Data.SqlDbType.Int);
                SqlParameter parameter5 = new SqlParameter("@vocemenu", System.Data.SqlDbType.VarChar, 64);
                SqlParameter parameter6 = new SqlParameter("@progressivo", System.Data.SqlDbType.SmallInt);
                SqlParameter parameter7 = new SqlParameter("@identificativoiconarisorsa", System.Data.SqlDbType.SmallInt);
                SqlParameter parameter8 = new SqlParameter("@descrizione", System.Data.SqlDbType.VarChar, 255);

                // aggiungo
                command.Parameters.AddRange(new SqlParameter[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7, parameter8 });

                // The file keeps parent ids inside the same id range, so shifting both by gap
                // keeps the tree links.
                foreach (DataRow dr in drs)
                {
                    // calcolo i valori e i nuovo parent ID
                    parameter1.Value = (int)dr["IDVoceMenu"] + gap;
                    // A root entry keeps a NULL parent. Other parents are shifted by the same gap.
                    if (dr["IDVoceMenuPadre"] == DBNull.Value)
                        parameter2.Value = DBNull.Value;
                    else
                        parameter2.Value = (int)dr["IDVoceMenuPadre"] + gap;
                    // Every row goes to the destination branch, whatever branch the file row had.
                    parameter3.Value = destBranchID;
                    parameter4.Value = dr["IDFunzione"];
                    parameter5.Value = dr["VoceMenu"];
                    parameter6.Value = dr["Progressivo"];
                    parameter7.Value = dr["IdentificativoIconaRisorsa"];
                    parameter8.Value = dr["Descrizione"];

                    // Rows go in ascending source id order.
                    command.ExecuteNonQuery();
                }

                // pulisco
                command.Parameters.Clear();
            }

            //H5-0051
            //Se la funzione si riferisce all'area personale, svolge solo i punti successivi, in caso contrario esce
            if (sourceBranchID < 0)
                return;

            //H5-0051
            //Aggiornamento Area Personale

            // Aggiorna la sezione User
            CopyUserMenu(connection, transaction, destBranchID, maxMenuID);

            // Elimina tutta la sezione obsoleta dell'Area Ufficio (quella del filiale di destinazione)
            using (SqlCommand command = new SqlCommand("DELETE FROM VoceMenu WHERE IDFiliale = @idfiliale AND IDVoceMenu <= @idvocemenu", connection, transaction))
            {
                // This delete runs after CopyUserMenu, which still needs the old rows to read
                // their text and parents. It removes every entry of the branch with an id up to
                // the pre-insert maximum, which covers all the entries that existed before this
                // call.
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                SqlParameter parameter1 = new SqlParameter("@idfiliale", System.Data.SqlDbType.Int);
                SqlParameter parameter2 = new SqlParameter("@idvocemenu", System.Data.SqlDbType.Int);

                // aggiungo
                command.Parameters.AddRange(new SqlParameter[] { parameter1, parameter2 });

                parameter1.Value = destBranchID;
                // The old maximum separates old entries from those inserted in this call.
                parameter2.Value = maxMenuID;

                // Runs even when the file yielded no rows for this branch.
                command.ExecuteNonQuery();

                // pulisco
                command.Parameters.Clear();
            }
        }

        /// <summary>
        /// Collects the branch's entries whose IDFunzione is 10000 or more and passes each to
        /// CopyUserMenuVoice. That method re-creates the entry, and its parent chain, in the new
        /// part of the menu. firstID is the old maximum menu id, so anything at or below it counts
        /// as old.
        /// </summary>
        private void CopyUserMenu(SqlConnection connection, SqlTransaction transaction, int branchID, int firstID)
        {
            // Carica il menu Area Personale per quanto riguarda le sole funzioni Tustena (IDFunzione >= 10.000) di una certa filiale
            DataSet ds;
            using (SqlCommand command = new SqlCommand(@"SELECT * FROM VoceMenu WHERE VoceMenu.IDFiliale = @idfiliale AND VoceMenu.IDFunzione >= @idfunzione ORDER BY IDVoceMenuPadre", connection, transaction))
            {
                // creo i parametri
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                // Branch id and function threshold are sent as parameters.
                SqlParameter parameter1 = new SqlParameter("@idfiliale", System.Data.SqlDbType.Int);
                SqlParameter parameter2 = new SqlParameter("@idfunzione", System.Data.SqlDbType.Int);

                // aggiungo
                command.Parameters.AddRange(new SqlParameter[] { parameter1, parameter2 });

                // setto il sourceID in modo che catturi tutto il menu Tustena
                parameter1.Value = branchID;
                // The same 10000 boundary used by the other copies marks the entries to keep.
                parameter2.Value = DMT_LIMIT_ID;
                
                // creo il dataset
                ds = new DataSet();

                // riempio
                SqlDataAdapter sda = new SqlDataAdapter(command);
                // Results are ordered by parent id, so entries with the same parent are handled
                // together.
                sda.Fill(ds);

                // pulisco
                command.Parameters.Clear();
            }

            // Each entry is handled on its own, and shared parents are found again on later
            // passes.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                // A null id is passed as 0, which matches no entry and makes CopyUserMenuVoice
                // return 0.
                if (row["IDVoceMenu"] != DBNull.Value)
                    CopyUserMenuVoice(connection, transaction, (int)row["IDVoceMenu"], branchID, firstID);
                else
                    CopyUserMenuVoice(connection, transaction, 0, branchID, firstID);
            }
        }

        /// <summary>
        /// Returns the id the entry menuID has, or now has, in the new part of branch branchID's
        /// menu. It first resolves the parent chain by recursion. It then looks for an entry in the
        /// branch with the same text and function, under either the new or the old parent, newest
        /// first. If the newest match is old (id up to startOldID), a copy is inserted with the
        /// next free id and that id is returned. If it is already new, its id is returned. When the
        /// entry or a match is missing, it returns 0.
        /// </summary>
        private int CopyUserMenuVoice(SqlConnection connection, SqlTransaction transaction, int menuID, int branchID, int startOldID)
        {
            // Si veda CopyMenu per i commenti del metodo
            DataSet ds;
            using (SqlCommand command = new SqlCommand("SELECT IDVoceMenuPadre, VoceMenu, IDFunzione FROM VoceMenu WHERE VoceMenu.IDVoceMenu = @idvocemenu", connection, transaction))
            {
                // creo i parametri
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                // Reads the source entry's parent, text and function.
                SqlParameter parameter = new SqlParameter("@idvocemenu", System.Data.SqlDbType.Int);

                // aggiungo
                command.Parameters.Add(parameter);

                parameter.Value = menuID;

                ds = new DataSet();

                // riempio
                SqlDataAdapter sda = new SqlDataAdapter(command);
                // Runs under the upgrade transaction, so it sees rows inserted earlier in this
                // run.
                sda.Fill(ds);

                // pulisco
                command.Parameters.Clear();
            }

            // Restituisco il codice presente in IDVoceMenu
            int parentID = 0;
            // No row means the id is unknown, and the method falls through to return 0.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Parents are resolved first. A result of 0 means the copy is placed at root
                // level.
                if (ds.Tables[0].Rows[0]["IDVoceMenuPadre"] != DBNull.Value)
                    parentID = CopyUserMenuVoice(connection, transaction, (int)ds.Tables[0].Rows[0]["IDVoceMenuPadre"], branchID, startOldID);

                // Search for an entry equal to the source entry inside the branch.
                DataSet ds1;
                using (SqlCommand command = new SqlCommand())
                {
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    // creo i parametri
                    SqlParameter parameter1 = new SqlParameter("@idfiliale", System.Data.SqlDbType.Int);
                    SqlParameter parameter2 = new SqlParameter("@vocemenu", System.Data.SqlDbType.VarChar, 64);
                    SqlParameter parameter3 = new SqlParameter("@idfunzione", System.Data.SqlDbType.Int);
                    SqlParameter parameter4 = new SqlParameter("@parentid", System.Data.SqlDbType.Int);
                    SqlParameter parameter5 = new SqlParameter("@idvocemenupadre", System.Data.SqlDbType.Int);

                    command.Connection = connection;
                    command.Transaction = transaction;
                    command.CommandType = CommandType.Text;
                    parameter1.Value = branchID;
                    command.Parameters.Add(parameter1);

                    // A null text is matched with IS NULL, because "= NULL" never matches.
                    if (ds.Tables[0].Rows[0]["VoceMenu"] != DBNull.Value)
                    {
                        command.Parameters.Add(parameter2);

                        parameter2.Value = ds.Tables[0].Rows[0]["VoceMenu"];

                        command.CommandText = "SELECT * FROM VoceMenu WHERE IDFiliale = @idfiliale AND VoceMenu = @vocemenu";
                    }
                    else
                        command.CommandText = "SELECT * FROM VoceMenu WHERE IDFiliale = @idfiliale AND VoceMenu IS NULL";

                    // A function id that is null or not positive is matched as IS NULL.
                    if (ds.Tables[0].Rows[0]["IDFunzione"] != DBNull.Value && (int)ds.Tables[0].Rows[0]["IDFunzione"] > 0)
                    {
                        command.Parameters.Add(parameter3);

                        parameter3.Value = ds.Tables[0].Rows[0]["IDFunzione"];

                        command.CommandText += " AND IDFunzione = @idfunzione";
                    }
                    else
                        command.CommandText += " AND IDFunzione IS NULL";

                    // With a resolved parent, the match may hang under the new parent or the old
                    // one. With no parent, only root entries match.
                    if (parentID > 0)
                    {
                        command.Parameters.Add(parameter4);

                        parameter4.Value = parentID;

                        command.Parameters.Add(parameter5);

                        if (ds.Tables[0].Rows[0]["IDVoceMenuPadre"] == DBNull.Value)
                            parameter5.Value = 0;
                        else
                            parameter5.Value = ds.Tables[0].Rows[0]["IDVoceMenuPadre"];

                        // Accepting both parent ids finds the old row as well as any row already
                        // created under the new parent.
                        command.CommandText += " AND (IDVoceMenuPadre = @parentid OR IDVoceMenuPadre = @idvocemenupadre)";
                    }
                    else
                        command.CommandText += " AND IDVoceMenuPadre IS NULL";

                    // Newest first, so a row already created in the new range is chosen over the
                    // old one.
                    command.CommandText += " ORDER BY IDVoceMenu DESC";

                    ds1 = new DataSet();

                    // riempio
                    SqlDataAdapter sda = new SqlDataAdapter(command);
                    sda.Fill(ds1);

                    // pulisco
                    command.Parameters.Clear();
                }

                // Without a match nothing is inserted and the method returns 0.
                if (ds1.Tables[0].Rows.Count > 0)
                {
                    // An id at or below the old maximum means the match belongs to the old menu,
                    // which CopyMenu deletes afterwards. The entry is therefore re-created.
                    if ((int)ds1.Tables[0].Rows[0]["IDVoceMenu"] <= startOldID)
                    {
                        int newID;
                        object mmn = GetMaxID(connection, transaction, "SELECT MAX(IDVoceMenu) from VoceMenu");
                        // Next free id, or 1 for an empty table. Example: maximum 905 gives 906.
                        newID = mmn is int ? (int)mmn + 1 : 1;
                        using (SqlCommand command = new SqlCommand(@"INSERT INTO VoceMenu (IDVoceMenu, IDVoceMenuPadre, IDFiliale, IDFunzione, VoceMenu, Progressivo, IdentificativoIconaRisorsa, Descrizione)
                                VALUES
                            (@newid, @idvocemenupadre, @idfiliale, @idfunzione, @vocemenu, @progressivo, @identificativoiconarisorsa, @descrizione)", 
                                connection, transaction))
                        {
                            // creo i parametri
                            command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                            SqlParameter parameter1 = new SqlParameter("@newid", System.Data.SqlDbType.Int);
                            SqlParameter parameter2 = new SqlParameter("@idvocemenupadre", System.Data.SqlDbType.Int);
                            SqlParameter parameter3 = new SqlParameter("@idfiliale", System.Data.SqlDbType.Int);
                            SqlParameter parameter4 = new SqlParameter("@vocemenu", System.Data.SqlDbType.VarChar, 64);
                            SqlParameter parameter5 = new SqlParameter("@idfunzione", System.Data.SqlDbType.Int);
                            SqlParameter parameter6 = new SqlParameter("@progressivo", System.Data.SqlDbType.SmallInt);
                            SqlParameter parameter7 = new SqlParameter("@identificativoiconarisorsa", System.Data.SqlDbType.SmallInt);
                            SqlParameter parameter8 = new SqlParameter("@descrizione", System.Data.SqlDbType.VarChar, 255);

                            // aggiungo
                            command.Parameters.AddRange(new SqlParameter[] { parameter1, parameter2, parameter3, parameter5, parameter4, parameter6, parameter7, parameter8 });

                            parameter1.Value = newID;
                            // Parent 0 stands for "no parent" and is stored as NULL.
                            if (parentID == 0)
                                parameter2.Value = DBNull.Value;
                            else
                                parameter2.Value = parentID;
                            parameter3.Value = branchID;
                            // Values are taken from the matched row, not from the source row.
                            parameter5.Value = ds1.Tables[0].Rows[0]["IDFunzione"];
                            parameter4.Value = ds1.Tables[0].Rows[0]["VoceMenu"];
                            parameter6.Value = ds1.Tables[0].Rows[0]["Progressivo"];
                            parameter7.Value = ds1.Tables[0].Rows[0]["IdentificativoIconaRisorsa"];
                            parameter8.Value = ds1.Tables[0].Rows[0]["Descrizione"];

                            command.ExecuteNonQuery();

                            // pulisco
                            command.Parameters.Clear();
                        }

                        // The new id lets children resolved later attach to this copy.
                        return newID;
                    }
                    else
                        return (int)ds1.Tables[0].Rows[0]["IDVoceMenu"];
                }
            }

            // 0 is read by callers as "no parent" or "nothing copied".
            return 0;
        }

        #endregion

        #region Copia Tabelle CategoriaContributiva

        /// <summary>
        /// Appends every row of CategoriaContributiva.dat, with no release filter and no duplicate
        /// check. Ids run from the current maximum plus one upwards. Example: maximum 14 gives 15,
        /// 16 and so on; an empty table starts at 1.
        /// </summary>
        private void UpdateCategoriaContributiva(SqlConnection connection, SqlTransaction transaction)
        {
            // Si carica le nuove CategoriaContributiva da inserire/aggiornare.
            DataTable dt = new DataTable();
            FileDatReader reader = new FileDatReader(Assembly.GetExecutingAssembly(), null);
            // Read once and inserted row by row.
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.UpgradeDatFiles", "CategoriaContributiva.dat", out dt);

            // Ricerca del massimo dell'identity nel database corrente della tabella "CategoriaContributiva"
            int maxID;
            // Reads the current maximum inside the transaction.
            using (SqlCommand command = new SqlCommand())
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.Connection = connection;
                command.Transaction = transaction;
                command.CommandType = CommandType.Text;
                command.CommandText = "SELECT MAX(IDCategoriaContributiva) FROM CategoriaContributiva";

                object oResult = command.ExecuteScalar();
                // maxID already holds the first new id, so the loop adds the row index to it.
                maxID = oResult is int ? (int)oResult + 1 : 1;
            }

            // Parameters are created once and reused for every row.
            SqlParameter parameter1 = new SqlParameter("@idcategoriacontributiva", System.Data.SqlDbType.Int);
            SqlParameter parameter2 = new SqlParameter("@codice", System.Data.SqlDbType.VarChar, 10);
            SqlParameter parameter3 = new SqlParameter("@categoriacontributiva", System.Data.SqlDbType.VarChar, 255);
            SqlParameter parameter4 = new SqlParameter("@scaglione1", System.Data.SqlDbType.Decimal);
            SqlParameter parameter5 = new SqlParameter("@scaglione2", System.Data.SqlDbType.Decimal);
            SqlParameter parameter6 = new SqlParameter("@scaglione3", System.Data.SqlDbType.Decimal);
            SqlParameter parameter7 = new SqlParameter("@scaglione4", System.Data.SqlDbType.Decimal);
            SqlParameter parameter8 = new SqlParameter("@aliquota1", System.Data.SqlDbType.Decimal);
            SqlParameter parameter9 = new SqlParameter("@aliquota2", System.Data.SqlDbType.Decimal);
            SqlParameter parameter10 = new SqlParameter("@aliquota3", System.Data.SqlDbType.Decimal);
            SqlParameter parameter11 = new SqlParameter("@aliquota4", System.Data.SqlDbType.Decimal);
            SqlParameter parameter12 = new SqlParameter("@anno", System.Data.SqlDbType.SmallInt);
            SqlParameter parameter13 = new SqlParameter("@contributoinps4", System.Data.SqlDbType.Bit);
            SqlParameter parameter14 = new SqlParameter("@contributoinps10", System.Data.SqlDbType.Bit);
            SqlParameter parameter15 = new SqlParameter("@abbattimento1", System.Data.SqlDbType.Decimal);
            SqlParameter parameter16 = new SqlParameter("@abbattimento2", System.Data.SqlDbType.Decimal);
            SqlParameter parameter17 = new SqlParameter("@abbattimento3", System.Data.SqlDbType.Decimal);
            SqlParameter parameter18 = new SqlParameter("@abbattimento4", System.Data.SqlDbType.Decimal);
            SqlParameter parameter19 = new SqlParameter("@scaglione1euro", System.Data.SqlDbType.Decimal);
            SqlParameter parameter20 = new SqlParameter("@scaglione2euro", System.Data.SqlDbType.Decimal);
            SqlParameter parameter21 = new SqlParameter("@scaglione3euro", System.Data.SqlDbType.Decimal);
            SqlParameter parameter22 = new SqlParameter("@scaglione4euro", System.Data.SqlDbType.Decimal);
            SqlParameter parameter23 = new SqlParameter("@idtipocausalecontributo", System.Data.SqlDbType.Int);

            using (SqlCommand command = new SqlCommand())
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.Connection = connection;
                command.Transaction = transaction;
                command.CommandType = CommandType.Text;

                // aggiungo
                command.Parameters.AddRange(new SqlParameter[]{parameter1, parameter2, parameter3, parameter4, parameter5, parameter6,
                                                                    parameter7, parameter8, parameter9, parameter10, parameter11, parameter12,
                                                                    parameter13, parameter14, parameter15, parameter16, parameter17, parameter18,
                                                                    parameter19, parameter20, parameter21, parameter22, parameter23});

                // Row index i gives id maxID + i.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // calcolo i valori e i nuovo parent ID
                    parameter1.Value = maxID + i;
                    parameter2.Value = dt.Rows[i]["Codice"];
                    parameter3.Value = dt.Rows[i]["CategoriaContributiva"];
                    parameter4.Value = dt.Rows[i]["Scaglione1"];
                    parameter5.Value = dt.Rows[i]["Scaglione2"];
                    parameter6.Value = dt.Rows[i]["Scaglione3"];
                    parameter7.Value = dt.Rows[i]["Scaglione4"];
                    parameter8.Value = dt.Rows[i]["Aliquota1"];
                    parameter9.Value = dt.Rows[i]["Aliquota2"];
                    parameter10.Value = dt.Rows[i]["Aliquota3"];
                    parameter11.Value = dt.Rows[i]["Aliquota4"];
                    parameter12.Value = dt.Rows[i]["Anno"];
                    parameter13.Value = dt.Rows[i]["ContributoINPS4"];
                    parameter14.Value = dt.Rows[i]["ContributoINPS10"];
                    parameter15.Value = dt.Rows[i]["Abbattimento1"];
                    parameter16.Value = dt.Rows[i]["Abbattimento2"];
                    parameter17.Value = dt.Rows[i]["Abbattimento3"];
                    parameter18.Value = dt.Rows[i]["Abbattimento4"];
                    parameter19.Value = dt.Rows[i]["Scaglione1Euro"];
                    parameter20.Value = dt.Rows[i]["Scaglione2Euro"];
                    parameter21.Value = dt.Rows[i]["Scaglione3Euro"];
                    parameter22.Value = dt.Rows[i]["Scaglione4Euro"];
                    parameter23.Value = dt.Rows[i]["IDTipoCausaleContributo"];

                    command.CommandText = @"INSERT INTO CategoriaContributiva
                                                    (IDCategoriaContributiva, Codice, CategoriaContributiva, Scaglione1, Scaglione2, Scaglione3,
                                                        Scaglione4, Aliquota1, Aliquota2, Aliquota3, Aliquota4, Anno, ContributoINPS4, ContributoINPS10,
                                                        Abbattimento1, Abbattimento2, Abbattimento3, Abbattimento4, Scaglione1Euro, Scaglione2Euro, 
                                                        Scaglione3Euro, Scaglione4Euro, IDTipoCausaleContributo) 
                                                    VALUES  
                                                        (@idcategoriacontributiva, @codice, @categoriacontributiva, @scaglione1, @scaglione2, @scaglione3,
                                                            @scaglione4, @aliquota1, @aliquota2, @aliquota3, @aliquota4, @anno, @contributoinps4, @contributoinps10,
                                                            @abbattimento1, @abbattimento2, @abbattimento3, @abbattimento4, @scaglione1euro, @scaglione2euro,
                                                            @scaglione3euro, @scaglione4euro, @idtipocausalecontributo)";
                    // One INSERT per file row.
                    command.ExecuteNonQuery();
                }
            }
        }

        #endregion

        #region Copia Tabella NomenclaturaCombinata

        /// <summary>
        /// Appends every row of NomenclaturaCombinata.dat with ids from the current maximum plus
        /// one, the same way as the contribution categories. There is no filter and no duplicate
        /// check.
        /// </summary>
        private void UpdateNomenclaturaCombinata(SqlConnection connection, SqlTransaction transaction)
        {
            // Ricerca del massimo dell'identity nel database corrente della tabella "NomenclaturaCombinata"
            int maxID;
            using (SqlCommand command = new SqlCommand())
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.Connection = connection;
                command.Transaction = transaction;
                command.CommandType = CommandType.Text;
                command.CommandText = "SELECT MAX(IDNomenclaturaCombinata) FROM NomenclaturaCombinata";

                object oResult = command.ExecuteScalar();
                // Example: maximum 2000 gives 2001 for the first file row. An empty table starts
                // at 1.
                maxID = oResult is int ? (int)oResult + 1 : 1;
            }

            // Si carica le nuove NomenclaturaCombinata da inserire/aggiornare.
            DataTable dt = new DataTable();
            FileDatReader reader = new FileDatReader(Assembly.GetExecutingAssembly(), null);
            // The file is read after the maximum has been taken.
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.UpgradeDatFiles", "NomenclaturaCombinata.dat", out dt);

            SqlParameter parameter1 = new SqlParameter("@newid", System.Data.SqlDbType.Int);
            SqlParameter parameter2 = new SqlParameter("@nomenclaturacombinata", System.Data.SqlDbType.VarChar, 255);
            SqlParameter parameter3 = new SqlParameter("@codicedoganale", System.Data.SqlDbType.Char, 16);
            SqlParameter parameter4 = new SqlParameter("@anno", System.Data.SqlDbType.SmallInt);
            SqlParameter parameter5 = new SqlParameter("@unitasupplementare", System.Data.SqlDbType.Bit);
            SqlParameter parameter6 = new SqlParameter("@descrizioneunitasupplementare", System.Data.SqlDbType.VarChar, 40);
            SqlParameter parameter7 = new SqlParameter("@servizio", System.Data.SqlDbType.Bit);

            using (SqlCommand command = new SqlCommand())
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.Connection = connection;
                command.Transaction = transaction;
                command.CommandType = CommandType.Text;

                // aggiungo
                command.Parameters.AddRange(new SqlParameter[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7 });

                // Row index i gives id maxID + i.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // calcolo i valori e i nuovo parent ID
                    parameter1.Value = maxID + i;
                    parameter2.Value = dt.Rows[i]["NomenclaturaCombinata"];
                    parameter3.Value = dt.Rows[i]["CodiceDoganale"];
                    parameter4.Value = dt.Rows[i]["Anno"];
                    parameter5.Value = dt.Rows[i]["UnitaSupplementare"];
                    parameter6.Value = dt.Rows[i]["DescrizioneUnitaSupplementare"];
                    parameter7.Value = dt.Rows[i]["Servizio"];

                    command.CommandText = @"INSERT INTO NomenclaturaCombinata (IDNomenclaturaCombinata, NomenclaturaCombinata, CodiceDoganale, Anno, UnitaSupplementare, DescrizioneUnitaSupplementare, Servizio)
                                                    VALUES  (@newid, @nomenclaturacombinata, @codicedoganale, @anno, @unitasupplementare, @descrizioneunitasupplementare, @servizio)";
                    command.ExecuteNonQuery();
                } 
            }
        }

        #endregion

        #region Merce in conto visione

        /// <summary>
        /// Duplicates the stock movements picked by the query below with new ids after the current
        /// maximum. Each copy gets its process-per-function id remapped and DataUltimaVariazione
        /// set to the current time. The link columns of the copies are then re-pointed from old ids
        /// to new ones wherever the linked movement was copied too. A temporary table holds the
        /// old-to-new id map for that last step. Links to movements that were not copied keep the
        /// original ids.
        /// </summary>
        private void UpdateMerceContoVisione(SqlConnection connection, SqlTransaction transaction)
        {
            //Ricerca del massimo dell'identity nel database corrente della tabella "Movimento"
            int idFirstMax = (int)GetMaxID(connection, transaction, "SELECT ISNULL(MAX(IDMovimento), 0) FROM Movimento");

            // The counter starts at the old maximum, which also marks where the copies begin.
            int movimentoID = idFirstMax;

            // Dataset di appoggio per caricamento dei movimenti di carico di merce in conto visione
            DataSet dsMovimenti = new DataSet();

            // Selezioso i movimenti di carico per processi contenuti in Conto visione e hanno un movimento di scarico collegato
            SqlDataAdapter sda = new SqlDataAdapter();
            // Inner joins keep only movements with an existing Oggetto and ProcessoPerFunzione
            // row. The filter is a fixed object type, not deleted, and processes outside a fixed
            // list, in ascending id order.
            sda.SelectCommand = new SqlCommand(@"SELECT Movimento.*, ProcessoPerFunzione.IDProcesso FROM (Movimento INNER JOIN Oggetto ON Movimento.IDOggetto = Oggetto.IDOggetto)
                INNER JOIN ProcessoPerFunzione ON Movimento.IDProcessoPerFunzione  = ProcessoPerFunzione.IDProcessoPerFunzione 
                WHERE Movimento.IDTipoOggetto = 189 AND Movimento.VirtualDelete = 0 
                AND ProcessoPerFunzione.IDProcesso NOT IN (318,371,372,395) ORDER BY IDMovimento", connection, transaction);
            // Runs under the upgrade transaction.
            sda.SelectCommand.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
            sda.Fill(dsMovimenti);

            // With nothing selected, no temporary table is created and nothing changes.
            if (dsMovimenti.Tables[0].Rows.Count > 0)
            {

                #region Creo temporaneamente una tabella nel db per le opportune ricerche
                // The # prefix makes it a session temporary table on this connection, dropped when
                // the connection closes. Its primary key on the old id allows one mapping per
                // original movement.
                using (SqlCommand command = new SqlCommand(@"CREATE TABLE [dbo].[#TmpMovimento](
                                                            [IDMovimentoOld] [int] NOT NULL,[IDMovimentoNew] [int] NOT NULL
                                                            CONSTRAINT [PK_TmpMovimento] PRIMARY KEY CLUSTERED 
                                                            (
	                                                            [IDMovimentoOld] ASC
                                                            )WITH (IGNORE_DUP_KEY = OFF) ON [PRIMARY]
                                                            ) ON [PRIMARY]", connection, transaction))
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    command.ExecuteNonQuery();
                }
                #endregion

                // One prepared INSERT reused for every copied movement.
                using (SqlCommand command = new SqlCommand(
                        @"INSERT INTO Movimento 
                        (IDMovimento, IDTipoMovimento, IDUnitaDiMisura, IDMagazzino, IDCambio, IDMovimentoCollegato, 
                        IDAnagrafica, IDTipoAnagrafica, IDAzienda, IDOggetto, IDTipoOggetto, IDFunzione, IDProcessoPerFunzione, 
                        IDArticolo, Oggetto, DataMovimento, DataDocumento, DescrizioneArticolo, QuantitaTotale, Importo, 
                        GeneratoDaKit, GeneratoDaCessione, QuantitaMovimentata, DataUltimaVariazione, IDUtenteUltimaVariazione, 
                        VirtualDelete, IDLottoArticolo, IDMatricolaArticolo, IDMovimentoKitCollegato, IDValoriOggettoDettaglio, 
                        LivelloKit, Nascosto, IDMovimentoVarianteCollegato, ScontoPerc1, ScontoPerc2, ScontoPerc3, ScontoPerc4, ScontoPerc5, 
                        ScontoImporto1, ScontoImporto2, ScontoImporto3, ScontoImporto4, ScontoImporto5, 
                        PrezzoUnitario, PrezzoScontato, IDArticoloFiscale, NumeroDocumento, IDInventario) 
                        VALUES (@IDMovimento, @IDTipoMovimento, @IDUnitaDiMisura, @IDMagazzino, @IDCambio, @IDMovimentoCollegato, 
                        @IDAnagrafica, @IDTipoAnagrafica, @IDAzienda, @IDOggetto, @IDTipoOggetto, @IDFunzione, @IDProcessoPerFunzione, 
                        @IDArticolo, @Oggetto, @DataMovimento, @DataDocumento, @DescrizioneArticolo, @QuantitaTotale, @Importo, 
                        @GeneratoDaKit, @GeneratoDaCessione, @QuantitaMovimentata, @DataUltimaVariazione, @IDUtenteUltimaVariazione, 
                        @VirtualDelete, @IDLottoArticolo, @IDMatricolaArticolo, @IDMovimentoKitCollegato, @IDValoriOggettoDettaglio, 
                        @LivelloKit, @Nascosto, @IDMovimentoVarianteCollegato, @ScontoPerc1, @ScontoPerc2, @ScontoPerc3, @ScontoPerc4, @ScontoPerc5, 
                        @ScontoImporto1, @ScontoImporto2, @ScontoImporto3, @ScontoImporto4, @ScontoImporto5, 
                        @PrezzoUnitario, @PrezzoScontato, @IDArticoloFiscale, @NumeroDocumento, @IDInventario)", connection, transaction))
                {
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;

                    // carico i parametri
                    SqlParameter parameterIDMovimento = new SqlParameter("@IDMovimento", System.Data.SqlDbType.Int);
                    SqlParameter parameterIDTipoMovimento = new SqlParameter("@IDTipoMovimento", System.Data.SqlDbType.Int);
                    SqlParameter parameterIDUnitaDiMisura = new SqlParameter("@IDUnitaDiMisura", System.Data.SqlDbType.Int);
                    SqlParameter parameterIDMagazzino = new SqlParameter("@IDMagazzino", System.Data.SqlDbType.Int);
                    SqlParameter parameterIDCambio = new SqlParameter("@IDCambio", System.Data.SqlDbType.Int);
                    SqlParameter parameterIDMovimentoCollegato = new SqlParameter("@IDMovimentoCollegato", System.Data.SqlDbType.Int);
                    SqlParameter parameterIDAnagrafica = new SqlParameter("@IDAnagrafica", System.Data.SqlDbType.Int);
                    SqlParameter parameterIDTipoAnagrafica = new SqlParameter("@IDTipoAnagrafica", System.Data.SqlDbType.Int);
                    SqlParameter parameterIDAzienda = new SqlParameter("@IDAzienda", System.Data.SqlDbType.Int);
                    SqlParameter parameterIDOggetto = new SqlParameter("@IDOggetto", System.Data.SqlDbType.Int);
                    SqlParameter parameterIDTipoOggetto = new SqlParameter("@IDTipoOggetto", System.Data.SqlDbType.Int);
                    SqlParameter parameterIDFunzione = new SqlParameter("@IDFunzione", System.Data.SqlDbType.Int);
                    SqlParameter parameterIDProcessoPerFunzione = new SqlParameter("@IDProcessoPerFunzione", System.Data.SqlDbType.Int);
                    SqlParameter parameterIDArticolo = new SqlParameter("@IDArticolo", System.Data.SqlDbType.Int);
                    SqlParameter parameterOggetto = new SqlParameter("@Oggetto", System.Data.SqlDbType.VarChar, 100);
                    SqlParameter parameterDataMovimento = new SqlParameter("@DataMovimento", System.Data.SqlDbType.DateTime);
                    SqlParameter parameterDataDocumento = new SqlParameter("@DataDocumento", System.Data.SqlDbType.DateTime);
                    SqlParameter parameterDescrizioneArticolo = new SqlParameter("@DescrizioneArticolo", System.Data.SqlDbType.VarChar, 255);
                    SqlParameter parameterQuantitaTotale = new SqlParameter("@QuantitaTotale", System.Data.SqlDbType.Decimal);
                    SqlParameter parameterImporto = new SqlParameter("@Importo", System.Data.SqlDbType.Decimal);
                    SqlParameter parameterGeneratoDaKit = new SqlParameter("@GeneratoDaKit", System.Data.SqlDbType.Bit);
                    SqlParameter parameterGeneratoDaCessione = new SqlParameter("@GeneratoDaCessione", System.Data.SqlDbType.TinyInt);
                    SqlParameter parameterQuantitaMovimentata = new SqlParameter("@QuantitaMovimentata", System.Data.SqlDbType.Decimal);
                    SqlParameter parameterDataUltimaVariazione = new SqlParameter("@DataUltimaVariazione", System.Data.SqlDbType.DateTime);
                    SqlParameter parameterIDUtenteUltimaVariazione = new SqlParameter("@IDUtenteUltimaVariazione", System.Data.SqlDbType.Int);
                    SqlParameter parameterVirtualDelete = new SqlParameter("@VirtualDelete", System.Data.SqlDbType.Int);
                    SqlParameter parameterIDLottoArticolo = new SqlParameter("@IDLottoArticolo", System.Data.SqlDbType.Int);
                    SqlParameter parameterIDMatricolaArticolo = new SqlParameter("@IDMatricolaArticolo", System.Data.SqlDbType.Int);
                    SqlParameter parameterIDMovimentoKitCollegato = new SqlParameter("@IDMovimentoKitCollegato", System.Data.SqlDbType.Int);
                    SqlParameter parameterIDValoriOggettoDettaglio = new SqlParameter("@IDValoriOggettoDettaglio", System.Data.SqlDbType.Int);
                    SqlParameter parameterLivelloKit = new SqlParameter("@LivelloKit", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameterNascosto = new SqlParameter("@Nascosto", System.Data.SqlDbType.SmallInt);
                    SqlParameter parameterIDMovimentoVarianteCollegato = new SqlParameter("@IDMovimentoVarianteCollegato", System.Data.SqlDbType.Int);
                    SqlParameter parameterScontoPerc1 = new SqlParameter("@ScontoPerc1", System.Data.SqlDbType.Decimal);
                    SqlParameter parameterScontoPerc2 = new SqlParameter("@ScontoPerc2", System.Data.SqlDbType.Decimal);
                    SqlParameter parameterScontoPerc3 = new SqlParameter("@ScontoPerc3", System.Data.SqlDbType.Decimal);
                    SqlParameter parameterScontoPerc4 = new SqlParameter("@ScontoPerc4", System.Data.SqlDbType.Decimal);
                    SqlParameter parameterScontoPerc5 = new SqlParameter("@ScontoPerc5", System.Data.SqlDbType.Decimal);
                    SqlParameter parameterScontoImporto1 = new SqlParameter("@ScontoImporto1", System.Data.SqlDbType.Decimal);
                    SqlParameter parameterScontoImporto2 = new SqlParameter("@ScontoImporto2", System.Data.SqlDbType.Decimal);
                    SqlParameter parameterScontoImporto3 = new SqlParameter("@ScontoImporto3", System.Data.SqlDbType.Decimal);
                    SqlParameter parameterScontoImporto4 = new SqlParameter("@ScontoImporto4", System.Data.SqlDbType.Decimal);
                    SqlParameter parameterScontoImporto5 = new SqlParameter("@ScontoImporto5", System.Data.SqlDbType.Decimal);
                    SqlParameter parameterPrezzoUnitario = new SqlParameter("@PrezzoUnitario", System.Data.SqlDbType.Decimal);
                    SqlParameter parameterPrezzoScontato = new SqlParameter("@PrezzoScontato", System.Data.SqlDbType.Decimal);
                    SqlParameter parameterIDArticoloFiscale = new SqlParameter("@IDArticoloFiscale", System.Data.SqlDbType.Int);
                    SqlParameter parameterNumeroDocumento = new SqlParameter("@NumeroDocumento", System.Data.SqlDbType.VarChar, 40);
                    SqlParameter parameterIDInventario = new SqlParameter("@IDInventario", System.Data.SqlDbType.Int);

                    // aggiungo
                    command.Parameters.AddRange(new SqlParameter[]{parameterIDMovimento, parameterIDTipoMovimento, parameterIDUnitaDiMisura, parameterIDMagazzino, parameterIDCambio,
                                                                           parameterIDMovimentoCollegato, parameterIDAnagrafica, parameterIDTipoAnagrafica, parameterIDAzienda, parameterIDOggetto,
                                                                           parameterIDTipoOggetto, parameterIDFunzione, parameterIDProcessoPerFunzione, parameterIDArticolo, parameterOggetto,
                                                                           parameterDataMovimento, parameterDataDocumento, parameterDescrizioneArticolo, parameterQuantitaTotale, parameterImporto,
                                                                           parameterGeneratoDaKit, parameterGeneratoDaCessione, parameterQuantitaMovimentata, parameterDataUltimaVariazione,
                                                                           parameterIDUtenteUltimaVariazione, parameterVirtualDelete, parameterIDLottoArticolo, parameterIDMatricolaArticolo,
                                                                           parameterIDMovimentoKitCollegato, parameterIDValoriOggettoDettaglio, parameterLivelloKit, parameterNascosto,
                                                                           parameterIDMovimentoVarianteCollegato, parameterScontoPerc1, parameterScontoPerc2, parameterScontoPerc3,
                                                                           parameterScontoPerc4, parameterScontoPerc5, parameterScontoImporto1, parameterScontoImporto2, parameterScontoImporto3,
                                                                           parameterScontoImporto4, parameterScontoImporto5, parameterPrezzoUnitario, parameterPrezzoScontato,
                                                                           parameterIDArticoloFiscale, parameterNumeroDocumento, parameterIDInventario});

                    // Second command that records the old-to-new id pair after each insert.
                    using (SqlCommand command1 = new SqlCommand(
                                @"INSERT INTO #TmpMovimento 
                                                    (IDMovimentoOld, IDMovimentoNew)
                                                    VALUES (@IDMovimentoOld, @IDMovimentoNew)", connection, transaction))
                    {
                        command1.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;

                        // carico i parametri
                        SqlParameter parameterIDMovimentoOld = new SqlParameter("@IDMovimentoOld", System.Data.SqlDbType.Int);
                        SqlParameter parameterIDMovimentoNew = new SqlParameter("@IDMovimentoNew", System.Data.SqlDbType.Int);

                        // aggiungo
                        command1.Parameters.AddRange(new SqlParameter[] { parameterIDMovimentoOld, parameterIDMovimentoNew });

                        // Ascending order from the query, so new ids follow the original id order.
                        foreach (DataRow dr in dsMovimenti.Tables[0].Rows)
                        {
                            // calcolo i valori e i nuovo parent ID
                            parameterIDMovimento.Value = ++movimentoID;
                            parameterIDTipoMovimento.Value = dr["IDTipoMovimento"];
                            parameterIDUnitaDiMisura.Value = dr["IDUnitaDiMisura"];
                            parameterIDMagazzino.Value = dr["IDMagazzino"];
                            parameterIDCambio.Value = dr["IDCambio"];
                            // Still the original linked id. The UPDATEs after the loop rewrite it.
                            parameterIDMovimentoCollegato.Value = dr["IDMovimentoCollegato"];
                            parameterIDAnagrafica.Value = dr["IDAnagrafica"];
                            parameterIDTipoAnagrafica.Value = dr["IDTipoAnagrafica"];
                            parameterIDAzienda.Value = dr["IDAzienda"];
                            parameterIDOggetto.Value = dr["IDOggetto"];
                            parameterIDTipoOggetto.Value = dr["IDTipoOggetto"];
                            parameterIDFunzione.Value = dr["IDFunzione"];
                            // The only value remapped during the insert. The new
                            // ProcessoPerFunzione comes from the same function, with the process
                            // the switch in GetProcessForFunctionID maps to.
                            parameterIDProcessoPerFunzione.Value = GetProcessForFunctionID(connection, transaction, (int)dr["IDProcessoPerFunzione"], (int)dr["IDProcesso"]);
                            parameterIDArticolo.Value = dr["IDArticolo"];
                            parameterOggetto.Value = dr["Oggetto"];
                            parameterDataMovimento.Value = dr["DataMovimento"];
                            parameterDataDocumento.Value = dr["DataDocumento"];
                            parameterDescrizioneArticolo.Value = dr["DescrizioneArticolo"];
                            parameterQuantitaTotale.Value = dr["QuantitaTotale"];
                            parameterImporto.Value = dr["Importo"];
                            parameterGeneratoDaKit.Value = dr["GeneratoDaKit"];
                            parameterGeneratoDaCessione.Value = dr["GeneratoDaCessione"];
                            parameterQuantitaMovimentata.Value = dr["QuantitaMovimentata"];
                            // The copy gets the current local time instead of the source value.
                            parameterDataUltimaVariazione.Value = System.DateTime.Now;
                            parameterIDUtenteUltimaVariazione.Value = dr["IDUtenteUltimaVariazione"];
                            parameterVirtualDelete.Value = dr["VirtualDelete"];
                            parameterIDLottoArticolo.Value = dr["IDLottoArticolo"];
                            parameterIDMatricolaArticolo.Value = dr["IDMatricolaArticolo"];
                            parameterIDMovimentoKitCollegato.Value = dr["IDMovimentoKitCollegato"];
                            parameterIDValoriOggettoDettaglio.Value = dr["IDValoriOggettoDettaglio"];
                            parameterLivelloKit.Value = dr["LivelloKit"];
                            parameterNascosto.Value = dr["Nascosto"];
                            parameterIDMovimentoVarianteCollegato.Value = dr["IDMovimentoVarianteCollegato"];
                            parameterScontoPerc1.Value = dr["ScontoPerc1"];
                            parameterScontoPerc2.Value = dr["ScontoPerc2"];
                            parameterScontoPerc3.Value = dr["ScontoPerc3"];
                            parameterScontoPerc4.Value = dr["ScontoPerc4"];
                            parameterScontoPerc5.Value = dr["ScontoPerc5"];
                            parameterScontoImporto1.Value = dr["ScontoImporto1"];
                            parameterScontoImporto2.Value = dr["ScontoImporto2"];
                            parameterScontoImporto3.Value = dr["ScontoImporto3"];
                            parameterScontoImporto4.Value = dr["ScontoImporto4"];
                            parameterScontoImporto5.Value = dr["ScontoImporto5"];
                            parameterPrezzoUnitario.Value = dr["PrezzoUnitario"];
                            parameterPrezzoScontato.Value = dr["PrezzoScontato"];
                            parameterIDArticoloFiscale.Value = dr["IDArticoloFiscale"];
                            parameterNumeroDocumento.Value = dr["NumeroDocumento"];
                            parameterIDInventario.Value = dr["IDInventario"];

                            // The movement is inserted before its mapping is recorded.
                            command.ExecuteNonQuery();

                            // The original id and the id just assigned form the mapping row.
                            parameterIDMovimentoOld.Value = dr["IDMovimento"];
                            parameterIDMovimentoNew.Value = parameterIDMovimento.Value;
                            command1.ExecuteNonQuery();
                        }
                    }
                }

                // Re-links the copies after all of them exist, so links between copied movements
                // point at the new rows.
                using (SqlCommand command = new SqlCommand())
                {
                    SqlParameter parameteridFirstMax = new SqlParameter("@idFirstMax", System.Data.SqlDbType.Int);
                    parameteridFirstMax.Value = idFirstMax;
                    // aggiorno movimenti collegati
                    
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    command.Connection = connection;
                    command.Transaction = transaction;
                    command.CommandType = CommandType.Text;
                    command.Parameters.Add(parameteridFirstMax);
                    // Applies only to rows above idFirstMax, so original movements keep their
                    // links.
                    command.CommandText = @"UPDATE Movimento SET Movimento.IDMovimentoCollegato = #TmpMovimento.IDMovimentoNew 
                                                FROM Movimento INNER JOIN #TmpMovimento ON Movimento.IDMovimentoCollegato = #TmpMovimento.IDMovimentoOld
                                                WHERE Movimento.IDMovimento > @idFirstMax";
                    command.ExecuteNonQuery();

                    // Same remap for the kit link.
                    command.CommandText = @"UPDATE Movimento SET Movimento.IDMovimentoKitCollegato = #TmpMovimento.IDMovimentoNew 
                                                FROM Movimento INNER JOIN #TmpMovimento ON Movimento.IDMovimentoKitCollegato = #TmpMovimento.IDMovimentoOld
                                                WHERE Movimento.IDMovimento > @idFirstMax";
                    command.ExecuteNonQuery();

                    // Same remap for the variant link.
                    command.CommandText = @"UPDATE Movimento SET Movimento.IDMovimentoVarianteCollegato = #TmpMovimento.IDMovimentoNew 
                                                FROM Movimento INNER JOIN #TmpMovimento ON Movimento.IDMovimentoVarianteCollegato = #TmpMovimento.IDMovimentoOld
                                                WHERE Movimento.IDMovimento > @idFirstMax";
                    command.ExecuteNonQuery();
                     
                }
            }
        }

        /// <summary>
        /// Returns the ProcessoPerFunzione id, from the same function as idProcessForFunction,
        /// whose process is the target that idProcess maps to. The result is null when no such row
        /// exists. Example: a movement row with function 40 and process 75 looks for the row of
        /// function 40 with process 318.
        /// </summary>
        private object GetProcessForFunctionID(SqlConnection connection, SqlTransaction transaction, int idProcessForFunction, int idProcess)
        {
            object result;
            // Process ids not listed in the switch keep 0 as target.
            int idProcessoContoVisione = 0;
            // Each case maps a pair of source process ids to one target process id.
            switch (idProcess)
            {
                case 75: case 319: 
                    idProcessoContoVisione = 318;
                    break;
                case 366: case 373: 
                    idProcessoContoVisione = 371;
                    break;
                case 76: case 374: 
                    idProcessoContoVisione = 372;
                    break;
                case 393: case 396:
                    idProcessoContoVisione = 395;
                    break;
            }

            using (SqlCommand command = new SqlCommand())
            {
                SqlParameter parameterIDProcessForFunction = new SqlParameter("@IDProcessoPerFunzione", System.Data.SqlDbType.Int);
                parameterIDProcessForFunction.Value = idProcessForFunction;
                SqlParameter parameterIDProcessoContoVisione = new SqlParameter("@IDProcessoContoVisione", System.Data.SqlDbType.Int);
                parameterIDProcessoContoVisione.Value = idProcessoContoVisione;

                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.Connection = connection;
                command.Transaction = transaction;
                command.CommandType = CommandType.Text;
                // Self-join: the movement's own ProcessoPerFunzione row supplies the function, and
                // the other side is filtered by the target process.
                command.CommandText = @"SELECT ProcessoPerFunzione.IDProcessoPerFunzione
                                        FROM ProcessoPerFunzione INNER JOIN ProcessoPerFunzione AS ProcessoPerFunzioneMovimento ON ProcessoPerFunzione.IDFunzione  = ProcessoPerFunzioneMovimento.IDFunzione
                                        WHERE ProcessoPerFunzioneMovimento.IDProcessoPerFunzione = @IDProcessoPerFunzione
                                        AND ProcessoPerFunzione.IDProcesso = @IDProcessoContoVisione";
                command.Parameters.AddRange(new SqlParameter[] { parameterIDProcessForFunction,parameterIDProcessoContoVisione});

                result = command.ExecuteScalar();
            }

            // ExecuteScalar's raw result is returned: an int id or null.
            return result;
        }
        #endregion

        #region Usefull Methods

        /// <summary>
        /// Empties Semaforo and writes a full backup of DatabaseName. Neither statement is part of
        /// the upgrade transaction, so both stay in effect if the upgrade later fails.
        /// </summary>
        private void BackupDatabase(SqlConnection connection)
        {
            // Svuoto la tabella Semaforo
            using (SqlCommand command = new SqlCommand("DELETE FROM Semaforo", connection))
            {
                // Runs with no transaction attached, so the delete is committed at once.
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.CommandType = CommandType.Text;
                command.ExecuteNonQuery();
            }

            // Se viene fornito il percorso allora mi salvo il file con il nome fornito da wizard
            string filePath = string.Empty;
            // A supplied path is passed to SQL Server unchanged.
            if (DatabaseBackupFilePath != String.Empty)
            {
                filePath = DatabaseBackupFilePath;
            }
            else
            {
                // altrimenti me lo creo con la data corrente
                CultureInfo cultureIT = new CultureInfo("it-IT", false);
                // The invariant culture with empty date and time separators. With the Italian
                // short-date pattern, "G" formatting yields digits in day, month, year order, then
                // a space and hour, minute, second digits.
                CultureInfo culture = new CultureInfo("");
                culture.DateTimeFormat.DateSeparator = "";
                culture.DateTimeFormat.TimeSeparator = "";
                // Gives day-month-year order in place of the invariant month-day-year.
                culture.DateTimeFormat.ShortDatePattern = cultureIT.DateTimeFormat.ShortDatePattern;
                 // The space is removed, giving "DatabaseName_ddMMyyyyHHmmss.bak". This is a bare
                 // file name that SQL Server resolves on the server side.
                 filePath = string.Format("{0}_{1}.bak", DatabaseName, DateTime.Now.ToString(culture).Replace(" ",""));
            }

            using (SqlCommand command = new SqlCommand())
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.Connection = connection;
                command.CommandType = CommandType.Text;
                // Doubling "]" keeps the name a single bracketed identifier. WITH INIT overwrites
                // any backup sets already in the target file.
                command.CommandText = string.Format("BACKUP DATABASE [{0}] TO DISK = @filepath WITH INIT", (DatabaseName ?? string.Empty).Replace("]", "]]"));
                command.Parameters.AddWithValue("@filepath", (object)filePath ?? DBNull.Value);
                // BACKUP runs on the server, so the path must be valid on the server machine.
                command.ExecuteNonQuery();
            }

        }

        /// <summary>
        /// Turns a value into bytes for binary columns: null stays null, a string becomes UTF-16
        /// little-endian bytes, and anything else is serialized with BinaryFormatter. Example: "ab"
        /// gives 4 bytes. DBNull.Value is not null, so it goes to the serializer.
        /// </summary>
        private byte[] ObjectToByteArray(object obj)
        {
            if (obj == null)
                return null;

            // Strings get plain UTF-16 bytes, 2 per character.
            if (obj is string)
            {
                UnicodeEncoding UEconcoding = new UnicodeEncoding();
                return UEconcoding.GetBytes((string)obj);
            }
            // Any other type, including DBNull and numbers, becomes a serialized object stream.
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();

            bf.Serialize(ms, obj);

            return ms.ToArray();
        }

        /// <summary>
        /// Runs any scalar query in the upgrade transaction and returns the raw object. A query
        /// with no rows gives null, and MAX over an empty set gives DBNull. Callers that cast with
        /// (int) need a real value. The others use ISNULL or an "is int" check.
        /// </summary>
        private object GetMaxID(SqlConnection connection, SqlTransaction transaction, string sqlSelect)
        {
            object oResult;
            using (SqlCommand command = new SqlCommand())
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.Connection = connection;
                command.Transaction = transaction;
                command.CommandType = CommandType.Text;
                command.CommandText = sqlSelect;
                // Only the first column of the first row is returned.
                oResult = command.ExecuteScalar();
            }

            return oResult;
        }

        /// <summary>
        /// Metodo privato che aggiorna lo stato di una voce da aggiornare
        /// </summary>
        /// <param name="connection">Connessione</param>
        /// <param name="transaction">Transazione</param>
        /// <param name="idVoceDaAggiornare">Id della voce da aggiornare</param>
        private void UpdateVoceDaAggiornare(SqlConnection connection, SqlTransaction transaction, int idVoceDaAggiornare)
        {
            // The item id is passed in as an int.
            SqlParameter parameterIDVoceDaAggiornare = new SqlParameter("@idvocedaaggiornare", System.Data.SqlDbType.Int);
            parameterIDVoceDaAggiornare.Value = idVoceDaAggiornare;

            using (SqlCommand command = new SqlCommand())
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.Connection = connection;
                command.Transaction = transaction;
                command.CommandType = CommandType.Text;
                command.Parameters.Add(parameterIDVoceDaAggiornare);

                // Stato 1 means done. SelectMandatoryUpdates picks only items with Stato 0.
                command.CommandText = "UPDATE VoceDaAggiornare SET Stato = 1 WHERE IDVoce = @idvocedaaggiornare";
                command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Metodo privato che aggiorna lo stato di DBUPversion per la release corrente
        /// </summary>
        /// <param name="connection">Connessione</param>
        /// <param name="transaction">Transazione</param>
        private void UpdateRelease(SqlConnection connection, SqlTransaction transaction)
        {
            // Marks the release as imported. This moves the "last imported release" seen by the
            // copy steps.
            using (SqlCommand command = new SqlCommand())
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.Connection = connection;
                command.Transaction = transaction;
                command.CommandType = CommandType.Text;
                // There is no WHERE clause, so every Release row gets DBUPEseguito = 1.
                command.CommandText = "UPDATE Release SET DBUPEseguito = 1";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Metodo privato che esegue gli updates postScript per la release 320  
        /// </summary>
        /// <param name="connection">Connessione</param>
        /// <param name="transaction">Transazione</param>
        private void UpdatePostScriptCurrentRelease(SqlConnection connection, SqlTransaction transaction)
        {
            // Starts with errors enabled on every call.
            bool disableError = false;
            // Always the same embedded script, with no release check.
            string commands = DbAreaUtility.GetScript("Lorbemex.LorvaRex.Provisioning.DbArea.UpdatePostScript320.sql");

            // Same batch and line rules as UpdateScripts: split at "GO"+CRLF, drop "VERSION:" and
            // "//" lines, join the rest with spaces.
            string[] splitCommands = commands.Split(new string[] { "GO\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string splitCommand in splitCommands)
            {
                StringBuilder sbCommand = new StringBuilder();

                string[] nCommands = splitCommand.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string command in nCommands)
                {
                    if ((command.Length > 7 && command.Substring(0, 8).ToUpper().Equals("VERSION:")))
                    {
                        continue;
                    }

                    if (command.Length > 1 && command.Substring(0, 2).Equals("//"))
                    {
                        continue;
                    }
                    sbCommand.Append(command);
                    sbCommand.Append(" ");
                }

                string currentCommand = sbCommand.Replace("\r\n", " ").ToString().Trim();

                if (currentCommand == String.Empty)
                {
                    continue;
                }

                // The same exact markers switch error suppression for the following batches.
                if (currentCommand.Equals("DISABLE ERRORS"))
                {
                    disableError = true;
                }
                else if (currentCommand.Equals("ENABLE ERRORS"))
                {
                    disableError = false;
                }
                else
                {
                    using (SqlCommand command = new SqlCommand(currentCommand, connection, transaction))
                    {
                        command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                        // Suppressed errors skip the batch. Otherwise the exception aborts the
                        // upgrade.
                        if (disableError)
                            ExecuteCommandCatchError(command);
                        else
                            command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Aggiorna il campo Amministratore della tabella utente
        /// </summary>
        /// <param name="connection">Connessione</param>
        /// <param name="transaction">Transazione</param>
        private void UpdateUtenteAdmin(SqlConnection connection, SqlTransaction transaction)
        {
            // Both statements run in the upgrade transaction, so the change of admin commits
            // together with the rest.
            using (SqlCommand command = new SqlCommand())
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.Connection = connection;
                command.Transaction = transaction;
                command.CommandType = CommandType.Text;

                // azzero l'amministratore precedente
                command.CommandText = "UPDATE Utente SET Amministratore = 0";
                // Clears the flag on every user first, so exactly the chosen user holds it
                // afterwards, if that id exists.
                command.ExecuteNonQuery();

                // dichiaro il nuovo amministratore
                command.CommandText = "UPDATE Utente SET Amministratore = 1 WHERE IDUtente = @IDUtenteAmministratore";
                // Execute calls this only when the nullable id is greater than zero, so a value is
                // always present here.
                command.Parameters.Add(new SqlParameter("@IDUtenteAmministratore", IDUtenteAmministratore));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds to IDVoceList every item with a positive id, Richiesto set and Stato 0, in id
        /// order. Ids already in the list are added again, which the Contains checks ignore.
        /// </summary>
        private void SelectMandatoryUpdates(SqlConnection connection, SqlTransaction transaction)
        {
            // Recupera i punti DMT da aggiornare obbligatoriamente
            using (SqlCommand command = new SqlCommand())
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.Connection = connection;
                command.Transaction = transaction;
                command.CommandType = CommandType.Text;

                // selezione delle voci obbligatorie
                command.CommandText = @"SELECT IDVoce FROM VoceDaAggiornare WHERE VoceDaAggiornare.IDVoce > 0 AND VoceDaAggiornare.Richiesto <> 0 AND VoceDaAggiornare.Stato = 0 ORDER BY IDVoce";

                // The reader is closed before the next command runs on this connection.
                using (SqlDataReader rdr = command.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        // Convert.ToInt32 accepts any numeric column type for IDVoce.
                        IDVoceList.Add(Convert.ToInt32(rdr["IDVoce"]));
                    }
                }
            }
        }

        /// <summary>
        /// Issues USE on the connection before the transaction starts. The switch stays for the
        /// rest of the session.
        /// </summary>
        private void SelectDatabase(SqlConnection connection)
        {
            // Database di riferimento
            using (SqlCommand command = new SqlCommand())
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.Connection = connection;
                command.CommandType = CommandType.Text;
                // Doubling "]" keeps the name a single bracketed identifier. A null name becomes
                // "USE [];".
                command.CommandText = string.Format("USE [{0}];", (DatabaseName ?? string.Empty).Replace("]", "]]"));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Compares the installed client version with the database's latest release and returns
        /// true when they differ. StartFrom records which side is newer. Dots are removed from both
        /// version strings before parsing, so "3.9.8" becomes 398. Example: client "3.9.8" and
        /// database "3.9.7" give ClientGreaterServer. A missing registry value or an empty Release
        /// table counts as 0.
        /// </summary>
        private bool CheckVersionCompatibility()
        {
            // The product name is part of the registry path below.
            AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)(Attribute.GetCustomAttribute(GetType().Assembly, typeof(AssemblyProductAttribute)));
            AssemblyCompanyAttribute companyAttribute = (AssemblyCompanyAttribute)(Attribute.GetCustomAttribute(GetType().Assembly, typeof(AssemblyCompanyAttribute)));

            // Key under HKEY_LOCAL_MACHINE\SOFTWARE built from the company name resource and the
            // product name.
            string regPath = string.Format(@"HKEY_LOCAL_MACHINE\SOFTWARE\{0}\{1}", Resources.ApplicationCompanyName, productAttribute.Product);
            // Registry.GetValue returns the given default, null, when the key or value is missing.
            clientVersion = (string)Registry.GetValue(regPath, "Client", null);
            int clientIntVer = 0;

            // int.Parse throws if anything besides digits and dots is left in the version.
            if (clientVersion != null)
                clientIntVer = int.Parse(clientVersion.Replace(".", ""));

            int dbIntVer = 0;

            using (SqlCommand command = new SqlCommand())
            {
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                // Uses the caller's open connection, with no transaction.
                command.Connection = Connection;
                command.CommandType = CommandType.Text;
                // The row with the highest IDRelease supplies the database version text.
                command.CommandText = "SELECT TOP 1 Release FROM Release ORDER BY IDRelease DESC";
                // The reader is closed explicitly after the read.
                SqlDataReader rdr = command.ExecuteReader();
                if (rdr.Read())
                {
                    databaseVersion = rdr.GetString(0);
                    // The text must be digits and dots. Example: "3.9.7" becomes 397.
                    dbIntVer = int.Parse(databaseVersion.Replace(".", ""));
                }
                rdr.Close();
            }

            // A larger client number means the client is ahead of the server.
            if (clientIntVer > dbIntVer)
            {
                startFrom = StartProvisioningFrom.ClientGreaterServer;
                return true;
            }
            else
            {
                // With equal numbers it returns false and leaves StartFrom unchanged.
                if (dbIntVer > clientIntVer)
                {
                    startFrom = StartProvisioningFrom.ServerGreaterClient;
                    return true;
                }
                else
                    return false;
            }
        }

        #endregion

        #endregion
    }
}
