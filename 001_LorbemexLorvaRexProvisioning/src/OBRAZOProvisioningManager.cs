/*
 * Runs a provisioning wizard and the login-time checks around it. Initialize fills Areas with
 * seven areas, and the ShowWizard methods open a modal WizardDialog and return its
 * ProvisioningExecutionResult. The external-data overload first asks the DbArea connect and update
 * actions whether the wizard must run. If neither needs it, the method reads the user's TSID
 * credentials from the database, authenticates them through tsidclnt and then calls
 * VerifyContract. VerifyContract builds XML requests, encrypts them with Encrypt, signs them with
 * CalculateMD5Hash, sends them through TsInterfaceWrapper, decrypts and parses the reply, and
 * writes the returned codes back to the database. Stored secrets pass through CryptString before
 * use.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Lorbemex.Provisioning;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Data.SqlClient;
using System.Data;
using Lorbemex.LorvaRex.Provisioning.Wizard;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Linq;
using Lorbemex.Obrazo.TsInterfaceWrapper;
using Lorbemex.LorvaRex.Provisioning.Properties;


namespace Lorbemex.LorvaRex.Provisioning
{
    /// <summary>
    /// Specify the provisioning settings.
    /// </summary>
    [XmlInclude(typeof(DbArea))]
    [XmlInclude(typeof(CreateDatabaseAction))]
    [XmlInclude(typeof(UpdateDatabaseAction))]
    [XmlInclude(typeof(ConnectToDatabaseAction))]
    [XmlInclude(typeof(SchedulingBackupAction))]
    [XmlInclude(typeof(DatabaseCreatedState))]
    [XmlInclude(typeof(DatabaseUpdatedState))]
    [XmlInclude(typeof(DatabaseConnectedState))]
    [XmlInclude(typeof(BackupSchedulatedState))]
    [XmlInclude(typeof(ReportArea))]
    [XmlInclude(typeof(ReportCopyAction))]
    [XmlInclude(typeof(ReportCopiedState))]
    [XmlInclude(typeof(NoReportCopiedState))]
    [XmlInclude(typeof(ActivationArea))]
    [XmlInclude(typeof(ActivationAction))]
    [XmlInclude(typeof(ActiveState))]
    [XmlInclude(typeof(NotActiveState))]
    [XmlInclude(typeof(CompanyDataArea))]
    [XmlInclude(typeof(CompanyDataAction))]
    [XmlInclude(typeof(CreateCompanyPDCAction))]
    [XmlInclude(typeof(CompanyDataCreatedState))]
    [XmlInclude(typeof(CompanyPDCCreatedState))]
    [XmlInclude(typeof(CompanyPDCNotCreatedState))]
    [XmlInclude(typeof(RegistryArea))]
    [XmlInclude(typeof(RegistryCopyPreviousKeyAction))]
    [XmlInclude(typeof(RegistryAction))]
    [XmlInclude(typeof(RegistryKeyCopiedState))]
    [XmlInclude(typeof(RegistryCreatedState))]
    [XmlInclude(typeof(SecurityUsersArea))]
    [XmlInclude(typeof(SecurityUsersAction))]
    [XmlInclude(typeof(SecurityUserCreatedState))]
    [XmlInclude(typeof(FileCopyArea))]
    [XmlInclude(typeof(ModelFileCopyAction))]
    [XmlInclude(typeof(ModelFileCopiedState))]
    [XmlInclude(typeof(WebOrderFileCoyAction))]
    [XmlInclude(typeof(WebOrderFileCopiedState))]

    public class OBRAZOProvisioningManager : ProvisioningManager
    {
        // Trace event ids are grouped in numeric blocks: 5000s and 6000s for the database area,
        // 7000s activation, 8000s company data, 9000s file copy, 10000s registry, 11000s security
        // users and 12000s reports.
        public const int TraceEventDbAreaConnectionOpen = 5000;
        public const int TraceEventDbAreaConnectionFailed = 5001;
        public const int TraceEventDbAreaFailed = 5002;

        public const int TraceEventDBAreaConnectedToExistingDatabase = 6005;
        public const int TraceEventDBAreaConnectedToExistingDatabaseFailed = 6006;
        public const int TraceEventDBAreaSchedulingBackupDatabase = 6007;
        public const int TraceEventDBAreaSchedulingBackupDatabaseFailed = 6008;

        public const int TraceEventActivationAreaActivationActionConnectionOpen = 7001;
        public const int TraceEventActivationAreaActivationFailed = 7002;

        public const int TraceEventCompanyDataAreaCompanyDataActionConnectionOpen = 8001;
        public const int TraceEventCompanyDataAreaCompanyDataActionFailed = 8002;
        public const int TraceEventCompanyDataAreaCreateCompanyPDCActionConnectionOpen = 8003;
        public const int TraceEventCompanyDataAreaCreateCompanyPDCFailed = 8004;

        public const int TraceEventFileCopyAreaFileCopied = 9001;
        public const int TraceEventFileCopyAreaCopiedFailed = 9002;

        public const int TraceEventRegistryAreaRegistryKeyCreated = 10001;

        public const int TraceEventSecurityUsersAreaConnectionOpen = 11001;
        public const int TraceEventSecurityUsersAreaCreateUserFailed = 11002;

        public const int TraceEventReportAreaReportDirectoryCreated = 12001;
        public const int TraceEventReportAreaReportPathKeyNotExists = 12002;
        public const int TraceEventReportAreaReportCopied = 12003;
        public const int TraceEventReportAreaReportCopyFailed = 12004;

        // StringToByteArray turns these into key and IV bytes at one byte per character. The IV
        // must be 16 characters to match the 128-bit block. The key must be 16, 24 or 32
        // characters, or setting alg.Key throws.
        public const string IV = "IV_PLACEHOLDER16";
        public const string AesPassword = "AES_KEY_PLACEHOLDER_32_CHARS_XXX";

        // Holds the last tsidclnt result. It starts at TSID_OK and is overwritten by every
        // TSIDAuthentication call, so after a call it reflects either the online or the offline
        // attempt.
        public tsidclnt.RESULT apiResult = tsidclnt.RESULT.TSID_OK;

        /// <summary>
        /// Esito del wizard restituito all'host; ExecutedSuccessfully vale come
        /// ProvisioningExecutionResult.WithoutErrors.
        /// </summary>
        public enum DMTExecutionResult
        {
            NotExecuted = 0,
            ExecuteCanceled = 1000,
            ExecutedSuccessfully = ProvisioningExecutionResult.WithoutErrors,
            DelayActivation = 2001
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OBRAZOProvisioningManager"/> class.
        /// </summary>
        public OBRAZOProvisioningManager()
        {
            // If the assembly has no AssemblyProductAttribute, GetCustomAttribute returns null and
            // reading Product throws during construction.
            AssemblyProductAttribute assemblyProductAttributes = (AssemblyProductAttribute)Attribute.GetCustomAttribute(this.GetType().Assembly, typeof(AssemblyProductAttribute));
            // Example: a product named Foo gives the subkey Software\VB and VBA Program
            // Settings\Foo\MenuSettings.
            string registrySubKey = string.Format(@"Software\VB and VBA Program Settings\{0}\MenuSettings", assemblyProductAttributes.Product);

            // The key is set in the constructor, so it is in place before any method of this
            // instance reads ProvisioningRegistrySettings.Instance.CommandTimeout.
            ProvisioningRegistrySettings.SetProvisioningRegistryKey(registrySubKey);
        }

        /// <summary>
        /// Initializes the ProvisioningManager.
        /// </summary>
        public override void Initialize()
        {
            // Version is set before the areas are created. The numbers passed to the area
            // constructors follow insertion order, 0 to 6.
            Version = "3.9.0";

            // Later code looks up Areas["DbArea"] by name, so the external-data overloads depend
            // on this DbArea entry. base.Initialize runs only after all seven areas are added.
            Areas.Add(new DbArea(0));
            Areas.Add(new SecurityUsersArea(1));
            Areas.Add(new RegistryArea(2));
            Areas.Add(new ReportArea(3));
            Areas.Add(new CompanyDataArea(4));
            Areas.Add(new ActivationArea(5));
            Areas.Add(new FileCopyArea(6));
            base.Initialize();
        }

        /// <summary>
        /// Shows the provisioning dialog.
        /// </summary>
        /// <param name="owner">provisioning dialog parent window</param>
        /// <returns>the provisioning execution result</returns>
        public override int ShowWizardDialog(IntPtr owner)
        {
            // The result is read inside the using block, after ShowDialog returns and before the
            // dialog is disposed.
            using (WizardDialog wizard = new WizardDialog(this))
            {
                // IntPtr.Zero means the caller supplied no parent window, so the dialog is shown
                // without an owner.
                if (owner == IntPtr.Zero)
                {
                    wizard.ShowDialog();
                }
                else
                {
                    // A non-zero handle is looked up with NativeWindow.FromHandle, and the window
                    // found is used as the modal owner.
                    wizard.ShowDialog(NativeWindow.FromHandle(owner));
                }

                return wizard.ProvisioningExecutionResult;
            }
        }

        /// <summary>
        /// Shows the provisioning dialog.
        /// </summary>
        /// <param name="owner">provisioning dialog parent window</param>
        /// <returns>the provisioning execution result</returns>
        public override int ShowWizardDialogFromScratch(IntPtr owner)
        {
            // Identical to ShowWizardDialog except that true is passed as the second WizardDialog
            // constructor argument.
            using (WizardDialog wizard = new WizardDialog(this, true))
            {
                if (owner == IntPtr.Zero)
                {
                    wizard.ShowDialog();
                }
                else
                {
                    wizard.ShowDialog(NativeWindow.FromHandle(owner));
                }

                return wizard.ProvisioningExecutionResult;
            }
        }

        /// <summary>
        /// Shows the provisioning dialog.
        /// </summary>
        /// <param name="owner">provisioning dialog parent window</param>
        /// <param name="connection">connection with parameters gived from integration</param>
        /// <param name="isTrustedConnection">true if the client is trusted</param>
        /// <param name="userName">user for SqlServer connection</param>
        /// <param name="password">password for SqlServer connection</param>
        /// <returns>the provisioning execution result</returns>
        public override int ShowWizardDialogFromSpecificExternalDataRequired(IntPtr owner, SqlConnection connection, ref bool isTrustedConnection, ref string userName, ref string password)
        {
            // Forwards with string.Empty as the customer key. The ref parameters pass straight
            // through, so the caller sees any credentials the wizard writes back.
            int ret = this.ShowWizardDialogFromSpecificExternalDataRequired(owner, connection, string.Empty, ref isTrustedConnection, ref userName, ref password);
            return ret;
        }

        /// <summary>
        /// Shows the provisioning dialog.
        /// </summary>
        /// <param name="owner">The handle of the Provisioning Dialog Parent window</param>
        /// <param name="connection">SQL Server database connection with the parameters obtained from the integration</param>
        /// <param name="customerKey">Identification of the customer</param>
        /// <param name="isTrustedConnection">If the user is trusted, this value must be set to TRUE</param>
        /// <param name="userName">User used for SQL Server Connection</param>
        /// <param name="password">Password used for SQL Server Connection</param>
        /// <returns>The integration returns a value that identifies the current error.</returns>
        public override int ShowWizardDialogFromSpecificExternalDataRequired(IntPtr owner, SqlConnection connection, string customerKey, ref bool isTrustedConnection, ref string userName, ref string password)
        {
            // 2000 is returned unless a branch replaces it: 1001 or 1002 when no TSID is stored,
            // 1003 for the administrator case, 1004 when authentication fails, or whatever the
            // wizard returns.
            int retValue = 2000;

            string tsID = string.Empty;
            string tspwd = string.Empty;
            DateTime dataULtimoAccessoTSID = DateTime.MinValue;
            bool uttsidUser = false;
            bool ttsidAll = false;
            bool useraAmministratore = false;
            string sMessage = string.Empty;

            // The connection is opened before the actions receive it, so it must arrive closed;
            // calling Open on an open SqlConnection throws InvalidOperationException.
            connection.Open();
            ((ConnectToDatabaseAction)Areas["DbArea"].Actions["ConnectToDatabaseAction"]).Connection = connection;
            ((ConnectToDatabaseAction)Areas["DbArea"].Actions["ConnectToDatabaseAction"]).IsAfterLogon = true;

            // When the connect action needs external data, the connection is closed and the wizard
            // starts from DBNoCompatible with DatabaseOperationIndex 2. The method returns the
            // wizard result without checking TSID.
            if (Areas["DbArea"].Actions["ConnectToDatabaseAction"].IsExternalDataRequired)
            {
                connection.Close();
                using (WizardDialog wizard = new WizardDialog(this, true))
                {
                    wizard.DatabaseOperationIndex = 2;
                    retValue = this.ShowDialogWithStartState(owner, wizard, StartProvisioningFrom.DBNoCompatible);

                    // Credentials are copied into the ref parameters only when the wizard returns
                    // 2000. For any other result the caller's values stay as they were.
                    if (retValue == 2000)
                    {
                        isTrustedConnection = wizard.IsTrustedConnection;
                        userName = wizard.UserName;
                        password = wizard.Password;

                        if (uttsidUser)
                            retValue = 1003;
                    }

                    return retValue;
                }
            }
            else
            {
                ((UpdateDatabaseAction)Areas["DbArea"].Actions["UpdateDatabaseAction"]).Connection = connection;
                ((UpdateDatabaseAction)Areas["DbArea"].Actions["UpdateDatabaseAction"]).IsAfterLogon = true;

                if (Areas["DbArea"].Actions["UpdateDatabaseAction"].IsExternalDataRequired)
                {
                    connection.Close();
                    using (WizardDialog wizard = new WizardDialog(this, true))
                    {
                        // Versions and StartFrom are read from the update action before the dialog
                        // opens. DatabaseOperationIndex 1 marks this as the update path, as
                        // opposed to 2 for the connect path.
                        wizard.DatabaseVersion = ((UpdateDatabaseAction)Areas["DbArea"].Actions["UpdateDatabaseAction"]).DatabaseVersion;
                        wizard.ClientVersion = ((UpdateDatabaseAction)Areas["DbArea"].Actions["UpdateDatabaseAction"]).ClientVersion;
                        wizard.DatabaseOperationIndex = 1;

                        retValue = this.ShowDialogWithStartState(owner, wizard, ((UpdateDatabaseAction)Areas["DbArea"].Actions["UpdateDatabaseAction"]).StartFrom);
                        if (uttsidUser && retValue == 2000)
                            retValue = 1003;
                        return retValue;
                    }
                }
                else
                {
                    // Neither action needs the wizard, so the connection stays open for all
                    // queries below. The user is matched by the Windows user name for trusted
                    // connections, otherwise by userName, together with the matching AutentificaNT
                    // bit.
                    using (SqlCommand siaccount = new SqlCommand(
                    "SELECT SolraDexID, SolraDexPassword, ISNULL(SolraDexUltimoAccesso, '01/01/1900') SolraDexUltimoAccesso, Amministratore FROM Utente WHERE Utente = @utente AND AutentificaNT = @autentificaNT", connection))
                    {
                        siaccount.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                        SqlParameter sqlParUtente = new SqlParameter("@utente", SqlDbType.VarChar, 40);
                        SqlParameter sqlParAutenNT = new SqlParameter("@autentificaNT", SqlDbType.Bit);

                        if (isTrustedConnection)
                            sqlParUtente.Value = SystemInformation.UserName;
                        else
                            sqlParUtente.Value = userName;
                        sqlParAutenNT.Value = isTrustedConnection;

                        siaccount.Parameters.Add(sqlParUtente);
                        siaccount.Parameters.Add(sqlParAutenNT);

                        DataTable dataTable = new DataTable();
                        SqlDataAdapter dataAdapter = new SqlDataAdapter(siaccount);

                        dataAdapter.Fill(dataTable);

                        // With no matching row, tsID stays empty and the last-access date stays
                        // DateTime.MinValue. The date check below is therefore entered and ends in
                        // 1001 or 1002.
                        if (dataTable.Rows.Count > 0)
                        {
                            tsID = dataTable.Rows[0]["SolraDexID"].ToString();
                            tspwd = dataTable.Rows[0]["SolraDexPassword"].ToString();

                            // The ISNULL in the query turns a NULL last access into 1900-01-01.
                            // That date is earlier than today, so a user who never logged in still
                            // goes through authentication.
                            if (dataTable.Rows[0]["SolraDexUltimoAccesso"] != null)
                                dataULtimoAccessoTSID = Convert.ToDateTime(dataTable.Rows[0]["SolraDexUltimoAccesso"]);

                            useraAmministratore = Convert.ToBoolean(dataTable.Rows[0]["Amministratore"]);

                        }
                        siaccount.Parameters.Clear();
                    }
                    // Authentication runs at most once per day per user. Example: last access
                    // yesterday gives Date < Today, so authentication runs. Last access earlier
                    // today skips straight to VerifyContract.
                    if (dataULtimoAccessoTSID.Date == DateTime.MinValue || dataULtimoAccessoTSID.Date < DateTime.Today)
                    {
                        // Reads a flag from the first ConfigurazioneMenu row, with NULL treated as
                        // 0. When the table is empty, ttsidAll stays false.
                        using (SqlCommand ttsid = new SqlCommand(
                           "SELECT ISNULL(UsoInterno1, 0) AS TSIDxTutti FROM ConfigurazioneMenu", connection))
                        {
                            ttsid.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;

                            DataTable dataTable = new DataTable();
                            SqlDataAdapter dataAdapter = new SqlDataAdapter(ttsid);

                            dataAdapter.Fill(dataTable);

                            if (dataTable.Rows.Count > 0)
                            {
                                ttsidAll = Convert.ToBoolean(dataTable.Rows[0]["TSIDxTutti"]);
                            }
                            ttsid.Parameters.Clear();
                        }
                        // An empty TSID returns immediately, 1001 when the flag is set and 1002
                        // otherwise. VerifyContract is not called on this path.
                        if (tsID.Length == 0)
                        {

                            if (ttsidAll)
                            {
                                retValue = 1001;
                            }
                            else
                            {
                                retValue = 1002;
                            }

                            return retValue;
                        }
                        else
                        {
                            // tspwd is passed by ref, and TSIDAuthentication replaces it with its
                            // CryptString form, so the caller's variable changes here.
                            bool bReturnValue = TSIDAuthentication(connection, ref tsID, ref tspwd, out sMessage);
                            if (bReturnValue)
                            {
                                // Only a successful authentication stamps the last access with the
                                // server's GETDATE(). This is what makes a later call on the same
                                // day skip the block above.
                                using (SqlCommand command = new SqlCommand("UPDATE Utente SET SolraDexUltimoAccesso = GETDATE() WHERE Utente = @utente AND AutentificaNT = @autentificaNT", connection))
                                {
                                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                                    command.CommandType = CommandType.Text;

                                    SqlParameter sqlParUtente = new SqlParameter("@utente", SqlDbType.VarChar, 40);
                                    SqlParameter sqlParAutenNT = new SqlParameter("@autentificaNT", SqlDbType.Bit);

                                    if (isTrustedConnection)
                                        sqlParUtente.Value = SystemInformation.UserName;
                                    else
                                        sqlParUtente.Value = userName;
                                    sqlParAutenNT.Value = isTrustedConnection;

                                    command.Parameters.Add(sqlParUtente);
                                    command.Parameters.Add(sqlParAutenNT);

                                    command.ExecuteNonQuery();

                                    // An administrator, when the flag is not set for everyone,
                                    // gets 1003 returned at once. The last-access update has
                                    // already run, and VerifyContract is skipped.
                                    if (!ttsidAll && useraAmministratore)
                                        uttsidUser = true;

                                    if (uttsidUser && retValue == 2000)
                                    {
                                        retValue = 1003;
                                        return retValue;
                                    }

                                }
                            }
                            else
                            {
                                // A failed authentication sets 1004. Execution falls through, but
                                // VerifyContract runs only for 2000, so 1004 is returned without
                                // contacting the contract service.
                                retValue = 1004;
                            }
                        }
                    }
                    // VerifyContract's boolean result and its message are discarded, so the return
                    // value here stays 2000 whatever the contract check reports.
                    sMessage = string.Empty;
                    //Update del client con messaggio sulla posta
                    if (retValue == 2000)
                        VerifyContract(connection, ref tsID, ref tspwd, true, out sMessage);

                    return retValue;
                }
            }
        }



        // XORs each character code with 150. Example: 'A' (65) becomes 215. Applying the method
        // twice restores the input. An empty string returns null, because strCrypt starts null and
        // the loop never runs. A null input throws.
        private string CryptString(string strInput)
        {
            string strCrypt = null;
            for (int x = 0; x < strInput.Length; x++)
                strCrypt += Convert.ToChar(Convert.ToInt32(strInput.Substring(x, 1).ToCharArray(0, 1)[0]) ^ 150);

            return strCrypt;

        }

        // Shared by both external-data branches. StartFrom is assigned before the modal call, and
        // ProvisioningExecutionResult is read after it returns.
        private int ShowDialogWithStartState(IntPtr owner, WizardDialog dialog, StartProvisioningFrom startState)
        {
            dialog.StartFrom = startState;

            if (owner == IntPtr.Zero)
            {
                dialog.ShowDialog();
            }
            else
            {
                dialog.ShowDialog(NativeWindow.FromHandle(owner));
            }

            return dialog.ProvisioningExecutionResult;
        }

        /// <summary>
        /// Verifica se il modulo GDPR è abilitato
        /// </summary>
        /// <param name="connection">connessione sql server</param>
        /// <returns>esito della verifica</returns>
        public override bool GDPRModuleEnabled(SqlConnection connection, ref string userName, ref string password, ref bool isTrustedConnection)
        {
            // Returns true only when a MODGDPR_ row with a licence count above zero exists;
            // ExecuteScalar gives null when there are no rows. Any exception, including Open on an
            // already open connection, leaves the current value. finally always closes the
            // connection.
            bool gdprModuleEnabled = false;
            try
            {
                connection.Open();

                using (SqlCommand gdprCommand = new SqlCommand("SELECT NumeroLicenze FROM ComponenteSwAbilitata WHERE NomeCompSW = 'MODGDPR_' AND NumeroLicenze > 0", connection))
                {
                    Object gdpr = gdprCommand.ExecuteScalar();
                    if (gdpr != null)
                        gdprModuleEnabled = true;
                }
                using (SqlCommand CruscottoSoleCommand = new SqlCommand("SELECT NumeroLicenze FROM ComponenteSwAbilitata WHERE NomeCompSW = 'MODNOTS_' AND NumeroLicenze = 0", connection))
                {
                    CruscottoSoleCommand.ExecuteScalar();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                connection.Close();
            }
            return gdprModuleEnabled;
        }

        /// <summary>
        /// Authenticates with TSID
        /// </summary>
        /// <param name="tsID">TSID credential</param>
        /// <param name="tsPwd">TSID password, modified calling method</param>
        /// <param name="message">TsIDMessageStatus</param>
        public override bool TSIDAuthentication(SqlConnection connection, ref string tsID, ref string tsPwd, out string message)
        {
            // Returns true only when the final tsidclnt result is TSID_OK, and also stores that
            // result in apiResult.
            message = String.Empty;

            System.Text.StringBuilder sErrMsg = new System.Text.StringBuilder(1024);

            string aESKey_TSID = String.Empty;
            string aESIV_TSID = String.Empty;
            string APP_CODE_TSID = String.Empty;

            // The transformed password is written back through ref, so the caller holds the
            // CryptString form after this call.
            tsPwd = CryptString(tsPwd);

            // Settings come from the HUB_Servizi row with ID 1. The stored key and IV are passed
            // through CryptString. If the row is missing, all three values stay empty and are
            // still passed to tsidclnt.
            using (SqlCommand getOptionsCommand = new SqlCommand(
                "SELECT AESKey_TSID, AESIV_TSID, APP_CODE_TSID FROM HUB_Servizi WHERE ID = 1", connection))
            {
                DataTable dataTable = new DataTable();
                SqlDataAdapter dataAdapter = new SqlDataAdapter(getOptionsCommand);
                dataAdapter.Fill(dataTable);

                if (dataTable.Rows.Count > 0)
                {
                    aESKey_TSID = CryptString(dataTable.Rows[0]["AESKey_TSID"].ToString());
                    aESIV_TSID = CryptString(dataTable.Rows[0]["AESIV_TSID"].ToString());
                    APP_CODE_TSID = dataTable.Rows[0]["APP_CODE_TSID"].ToString();
                }
            }

            // The USE_STAGE flag is set to 1 only when the stored application code equals the
            // literal compared here; any other value sets 0.
            tsidclnt.SetConfig(tsidclnt.FLAGS.USE_STAGE, APP_CODE_TSID == @"SOLRADEX\LORBEMEX" ? 1 : 0);
            this.apiResult = tsidclnt.CheckService(); //controllo se internet è disponibile

            // OnlineAuth receives the key and IV, but OfflineAuth receives only the application
            // code, ID and password.
            if (this.apiResult == tsidclnt.RESULT.TSID_OK) //se internet è disponibile controllo l'utenza sul server
            {
                this.apiResult = tsidclnt.OnlineAuth(APP_CODE_TSID, aESKey_TSID, aESIV_TSID, tsID, tsPwd);
            }
            else // altrimenti provo l'autenticazione in locale
            {
                this.apiResult = tsidclnt.OfflineAuth(APP_CODE_TSID, tsID, tsPwd);
            }

            // 0x400 is 1024, the capacity sbErrMsg was created with. The error text is fetched for
            // every result, including TSID_OK, and returned through message.
            tsidclnt.GetErrorMessage(this.apiResult, sErrMsg, 0x400);

            message = sErrMsg.ToString();

            if (this.apiResult != tsidclnt.RESULT.TSID_OK)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Verify contract and register user activity for communication
        /// </summary>
        public override bool VerifyContract(SqlConnection connection, ref string tsID, ref string tspwd, bool gdprModuleEnabled, out string message)
        {
            // Returns false only when the service rejects or fails a request. It returns true when
            // the service is unreachable, when no check is due, or when all sends succeed.
            message = String.Empty;
            string licenseNbr = string.Empty;
            string verificaContrattoUrl = string.Empty;
            string pwdContrattoUrl = string.Empty;
            string userCode = string.Empty;
            string sessionToken = string.Empty;
            string partitaIVA = string.Empty;
            string codiceFiscale = string.Empty;
            int contrattoFirmato = 0;
            DateTime dataVerificaContratto = DateTime.MinValue;
            bool isCruscottoAbilitato = false;
            bool isTSIDAbilitato = false;
            string companyCode = string.Empty;
            string installationCode = string.Empty;
            string environmentCode = string.Empty;

            // Builds an XML declaration for ISO-8859-1 followed by CRLF. It is prepended to every
            // serialized document because XDocument.ToString() omits the declaration.
            string production_header = "<?xml version=" + @"""" + "1.0" + @"""" + " encoding=" + @"""" + "ISO-8859-1" + @"""" + "?>" + "\r\n";
            string sContract = string.Empty;
            string cContract = string.Empty;
            string sMessage = string.Empty;

            string APP_CODE_TSID = string.Empty;

            System.Text.StringBuilder sErrMsg = new System.Text.StringBuilder(1024);

            // The password is passed through CryptString once more. Because the transformation is
            // its own inverse, this reverses an earlier application.
            tspwd = CryptString(tspwd);

            using (SqlCommand getOptionsCommand = new SqlCommand(
                "SELECT VerificaContrattoUrl, PWD_Contracts, APP_CODE_TSID FROM HUB_Servizi WHERE ID = 1", connection))
            {
                DataTable dataTable = new DataTable();
                SqlDataAdapter dataAdapter = new SqlDataAdapter(getOptionsCommand);
                dataAdapter.Fill(dataTable);

                // When the HUB_Servizi row is missing, the URL, contract password and application
                // code all stay empty.
                if (dataTable.Rows.Count > 0)
                {
                    verificaContrattoUrl = dataTable.Rows[0]["VerificaContrattoUrl"].ToString();
                    verificaContrattoUrl = verificaContrattoUrl.Replace("https:", "http:").Replace("?wsdl","");
                    pwdContrattoUrl = CryptString(dataTable.Rows[0]["PWD_Contracts"].ToString());
                    APP_CODE_TSID = dataTable.Rows[0]["APP_CODE_TSID"].ToString();
                }
            }

            // Same staging switch as in TSIDAuthentication. If CheckService does not report
            // TSID_OK, the method returns true before any query or remote call.
            tsidclnt.SetConfig(tsidclnt.FLAGS.USE_STAGE, APP_CODE_TSID == @"SOLRADEX\LORBEMEX" ? 1 : 0);
            tsidclnt.RESULT serviceResult = tsidclnt.CheckService();

            if (serviceResult != tsidclnt.RESULT.TSID_OK)
                return true;

            // Each value is taken from sErrMsg only when GetUserData returns 0. Otherwise userCode
            // or sessionToken stays empty, which changes the request bodies built below.
            if (tsidclnt.GetUserData(@"SOLRADEX\LORBEMEX", tsID, tspwd, "UserCode", sErrMsg, 0x400) == 0)
                userCode = sErrMsg.ToString();

            if (tsidclnt.GetUserData(@"SOLRADEX\LORBEMEX", tsID, tspwd, "SessionToken", sErrMsg, 0x400) == 0)
                sessionToken = sErrMsg.ToString();

            // Reads the first licence-holder row joined to its company and registry. ISNULL maps a
            // missing check date to 1900-01-01 and a missing signed flag to 0.
            using (SqlCommand validateCommand = new SqlCommand(
                "SELECT PartitaIva, CodiceFiscale, ISNULL(DataVerificaContratto, '01/01/1900') DataVerificaContratto, ISNULL(ContrattoFirmato, 0) ContrattoFirmato FROM TitolareLicenza TL INNER JOIN Azienda Az ON TL.IDAziendaTitolareLicenza = Az.IDAzienda INNER JOIN Anagrafica An ON Az.IDAnagrafica = An.IDAnagrafica", connection))
            {
                DataTable dataTable = new DataTable();
                SqlDataAdapter dataAdapter = new SqlDataAdapter(validateCommand);
                dataAdapter.Fill(dataTable);

                if (dataTable.Rows.Count > 0)
                {
                    partitaIVA = dataTable.Rows[0]["PartitaIva"].ToString();
                    codiceFiscale = dataTable.Rows[0]["CodiceFiscale"].ToString();
                    contrattoFirmato = Convert.ToInt32(dataTable.Rows[0]["ContrattoFirmato"]);
                    if (dataTable.Rows[0]["DataVerificaContratto"] != null)
                        dataVerificaContratto = Convert.ToDateTime(dataTable.Rows[0]["DataVerificaContratto"]);
                }
            }
            using (SqlCommand getTSIDOption = new SqlCommand(
                "SELECT ISNULL(UsoInterno1, 0) AS TSIDxTutti FROM ConfigurazioneMenu", connection))
            {
                DataTable dataTable = new DataTable();
                SqlDataAdapter dataAdapter = new SqlDataAdapter(getTSIDOption);

                dataAdapter.Fill(dataTable);

                // Reads the same ConfigurazioneMenu flag used in the caller. It stays false when
                // the table has no rows.
                if (dataTable.Rows.Count > 0)
                    isTSIDAbilitato = Convert.ToBoolean(dataTable.Rows[0]["TSIDxTutti"]);
            }
            using (SqlCommand getCruscottoSoleOption = new SqlCommand(
                "SELECT ISNULL(Campo1, 0) AS Campo1 FROM EdizioneBilancioEuropeoSole", connection))
            {
                DataTable dataTable = new DataTable();
                SqlDataAdapter dataAdapter = new SqlDataAdapter(getCruscottoSoleOption);

                dataAdapter.Fill(dataTable);

                // Campo1 of the first EdizioneBilancioEuropeoSole row. A successful message send
                // at the end of this method sets it to 1.
                if (dataTable.Rows.Count > 0)
                    isCruscottoAbilitato = Convert.ToBoolean(dataTable.Rows[0]["Campo1"]);
            }
            using (SqlCommand getMessageRegistry = new SqlCommand(
                "SELECT CompanyCode, InstallationCode, EnvironmentCode FROM TitolareLicenza", connection))
            {
                DataTable dataTable = new DataTable();
                SqlDataAdapter dataAdapter = new SqlDataAdapter(getMessageRegistry);

                dataAdapter.Fill(dataTable);

                // Codes earlier returned by the contract service. When empty, the request omits
                // TRegistry and the body omits these codes.
                if (dataTable.Rows.Count > 0)
                {
                    companyCode = dataTable.Rows[0]["CompanyCode"].ToString();
                    installationCode = dataTable.Rows[0]["InstallationCode"].ToString();
                    environmentCode = dataTable.Rows[0]["EnvironmentCode"].ToString();
                }
            }

            bool bReturnValue = false;
            // A check is due if the contract is unsigned, if it is signed and was last checked at
            // least 5 days ago, or if Campo1 is off while the TSID flag is on. Example: signed and
            // checked 3 days ago, with Campo1 on, gives false. Checked 5 days ago gives true.
            if (contrattoFirmato == 0 || (contrattoFirmato == 1 && DateTime.Today.Subtract(dataVerificaContratto.Date).TotalDays >= 5) ||
                (!isCruscottoAbilitato && isTSIDAbilitato))
                bReturnValue = true;

            // When no check is due, nothing is sent and the method falls through to return true.
            if (bReturnValue == true)
            {
                XDeclaration dec = new XDeclaration("1.0", "ISO-859-1", "true");
                if (gdprModuleEnabled)
                {
                    // The licence identifier comes from the Descrizione of the *IDSW___ row. It
                    // stays empty if that row is missing.
                    using (SqlCommand getIDSWCommand = new SqlCommand("SELECT Descrizione FROM ComponenteSwAbilitata WHERE NomeCompSW = '*IDSW___'", connection))
                    {
                        DataTable dataTable = new DataTable();
                        SqlDataAdapter dataAdapter = new SqlDataAdapter(getIDSWCommand);

                        dataAdapter.Fill(dataTable);

                        if (dataTable.Rows.Count > 0)
                        {
                            licenseNbr = dataTable.Rows[0]["Descrizione"].ToString();
                        }
                    }

                    dec = new XDeclaration("1.0", "ISO-859-1", "true");
                    // The header is built in steps. Elements appear in the order added: caller,
                    // code, version, optional User, Module, Command.
                    XDocument contractRequest = new XDocument(dec,
                        new XElement("Head",
                        new XAttribute(XNamespace.Xmlns + "xsd", @"http://www.w3.org/2001/XMLSchema"),
                        new XAttribute(XNamespace.Xmlns + "xsi", @"http://www.w3.org/2001/XMLSchema-instance"),
                        new XElement("ApplicationCaller", @"EXTERNAL\LORBEMEX"),
                        new XElement("ApplicationCode", @"SOLRADEX\MDAL"),
                        new XElement("Version", "02.001.001")
                        )
                    );

                    if (tsID.Length > 0)
                        contractRequest.Descendants("Head").Last().Add(
                            new XElement("User", tsID)
                        );

                    contractRequest.Descendants("Head").Last().Add(
                        new XElement("Module", "Contracts")
                    );

                    contractRequest.Descendants("Head").Last().Add(
                        new XElement("Command", "VerifyStatus")
                    );

                    // The body identifies the installation as OnPremises, using the licence number
                    // read above as its Identifier.
                    XDocument message_body = new XDocument(dec,
                        new XElement("ContractDataRequest",
                            new XAttribute(XNamespace.Xmlns + "xsd", @"http://www.w3.org/2001/XMLSchema"),
                            new XAttribute(XNamespace.Xmlns + "xsi", @"http://www.w3.org/2001/XMLSchema-instance"),
                            new XElement("Application",
                                new XElement("Alias", "LORBEMEX"),
                                new XElement("Environment",
                                    new XElement("Identifier", licenseNbr),
                                    new XElement("Type", "OnPremises")
                                )
                            )
                        )
                    );

                    // CUser is added only when GetUserData produced a user code. SessionToken is
                    // then sent even if that second lookup failed and left it empty.
                    if (userCode.Length > 0)
                    {
                        message_body.Descendants("ContractDataRequest").Last().Add(
                            new XElement("CUser",
                                new XElement("Code", userCode),
                                new XElement("SessionToken", sessionToken)
                            )
                        );
                    }

                    message_body.Descendants("ContractDataRequest").Last().Add(
                        new XElement("Company",
                            new XElement("VatCode", partitaIVA),
                            new XElement("FiscalCode", codiceFiscale)
                        )
                    );

                    // TRegistry is sent only when all three stored codes are non-empty. On a first
                    // check none are stored, and the reply supplies them.
                    if (companyCode.Length > 0 && installationCode.Length > 0 && environmentCode.Length > 0)
                    {
                        message_body.Descendants("ContractDataRequest").Last().Add(
                            new XElement("TRegistry",
                                new XElement("CompanyCode", companyCode),
                                new XElement("InstallationCode", installationCode),
                                new XElement("EnvironmentCode", environmentCode)
                            )
                        );
                    }

                    message_body.Descendants("ContractDataRequest").Last().Add(
                        new XElement("Contract",
                            new XElement("Name", Resources.MessageBoxTitle)
                        )
                    );

                    try
                    {
                        // Header and body are encrypted separately. The signature is the MD5 of
                        // the plaintext header plus the contract password, so the body is not part
                        // of it.
                        sContract = Encrypt(production_header + contractRequest.ToString());
                        cContract = Encrypt(production_header + message_body.ToString());
                        sMessage = CalculateMD5Hash(production_header + contractRequest.ToString() + pwdContrattoUrl);

                        TsInterfaceWrapper wrapper = new TsInterfaceWrapper(verificaContrattoUrl);

                        // The reply is base64 AES text. If a searched element is missing,
                        // FirstOrDefault yields null, and reading Value throws into the catch
                        // below, which returns false.
                        string result = Decrypt(wrapper.SendMessage(sContract, cContract, sMessage));
                        XDocument jdoc = XDocument.Parse(result);

                        XElement newCompanyCode = (from doc in jdoc.Descendants("CompanyCode") select doc).FirstOrDefault();
                        XElement newInstallationCode = (from doc in jdoc.Descendants("InstallationCode") select doc).FirstOrDefault();
                        XElement newEnvironmentCode = (from doc in jdoc.Descendants("EnvironmentCode") select doc).FirstOrDefault();
                        XElement uri = (from doc in jdoc.Descendants("Uri") select doc).FirstOrDefault();
                        XElement contractCode = (from doc in jdoc.Descendants("Code") select doc).FirstOrDefault();
                        XElement contractDescription = (from doc in jdoc.Descendants("Description") select doc).FirstOrDefault();

                        message = contractDescription.Value;
                        //Qui salviamo i codici perché se si va in gdpr poi quella procedura rifà la verifica ma non avrà più il token che ha avuto questa
                        companyCode = newCompanyCode.Value;
                        installationCode = newInstallationCode.Value;
                        environmentCode = newEnvironmentCode.Value;

                        // Only codes "0" and "1" are stored. Any other code returns false without
                        // writing to the database.
                        if (contractCode.Value == "0" || contractCode.Value == "1")
                        {
                            if (connection.State == ConnectionState.Closed)
                                connection.Open();

                            // The UPDATE has no WHERE clause, so every TitolareLicenza row
                            // receives the same values.
                            using (SqlCommand command = new SqlCommand("UPDATE TitolareLicenza SET ContrattoFirmato = @parContrattoFirmato, CompanyCode = @parCompanyCode, InstallationCode = @parInstallationCode, EnvironmentCode = @parEnvironmentCode, DataVerificaContratto = @parDataVerificaContratto", connection))
                            {
                                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                                command.CommandType = CommandType.Text;

                                SqlParameter sqlParContrattoFirmato = new SqlParameter("@parContrattoFirmato", SqlDbType.Int);
                                SqlParameter sqlParCompanyCode = new SqlParameter("@parCompanyCode", SqlDbType.VarChar, 255);
                                SqlParameter sqlParInstallationCode = new SqlParameter("@parInstallationCode", SqlDbType.VarChar, 255);
                                SqlParameter sqlParEnvironmentCode = new SqlParameter("@parEnvironmentCode", SqlDbType.VarChar, 255);
                                SqlParameter sqlParDataVerificaContratto = new SqlParameter("@parDataVerificaContratto", SqlDbType.DateTime);

                                // Code "0" is stored as ContrattoFirmato 1 and code "1" as 0.
                                // Example: a reply of "1" leaves the contract counted as unsigned,
                                // so the next call checks again.
                                sqlParContrattoFirmato.Value = contractCode.Value == "0" ? 1 : 0; ;
                                sqlParCompanyCode.Value = newCompanyCode.Value;
                                sqlParInstallationCode.Value = newInstallationCode.Value;
                                sqlParEnvironmentCode.Value = newEnvironmentCode.Value;
                                // The check date is set to the local time now, which starts a new
                                // 5-day window for the condition above.
                                sqlParDataVerificaContratto.Value = DateTime.Now;

                                command.Parameters.Add(sqlParContrattoFirmato);
                                command.Parameters.Add(sqlParCompanyCode);
                                command.Parameters.Add(sqlParInstallationCode);
                                command.Parameters.Add(sqlParEnvironmentCode);
                                command.Parameters.Add(sqlParDataVerificaContratto);

                                command.ExecuteNonQuery();
                            }
                            // The returned URI is opened only if it parses as an absolute http or
                            // https address. An empty value opens nothing.
                            if (uri.Value.Length > 0)
                            {
                                Uri contractUri;
                                if (Uri.TryCreate(uri.Value, UriKind.Absolute, out contractUri) &&
                                    (contractUri.Scheme == Uri.UriSchemeHttp || contractUri.Scheme == Uri.UriSchemeHttps))
                                    System.Diagnostics.Process.Start(contractUri.AbsoluteUri);
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch (Exception e)
                    {
                        // On any failure in the exchange, the exception text becomes the message
                        // and the method returns false, skipping the communication send below.
                        Console.WriteLine("Error: {0}", e.Message);
                        message = e.Message;
                        return false;
                    }
                }

                // && binds tighter than ||, so this reads (!isCruscottoAbilitato &&
                // isTSIDAbilitato) || !gdprModuleEnabled. Example: with GDPR enabled and Campo1
                // already 1, no message is sent. With GDPR disabled, a message is always attempted
                // when a check is due.
                if (!isCruscottoAbilitato && isTSIDAbilitato || !gdprModuleEnabled)
                {
                    // The header follows the same layout as the contract header, but uses the
                    // communications application code and the SendMessage command.
                    XDocument message_header = new XDocument(dec,
                        new XElement("Head",
                        new XAttribute(XNamespace.Xmlns + "xsd", @"http://www.w3.org/2001/XMLSchema"),
                        new XAttribute(XNamespace.Xmlns + "xsi", @"http://www.w3.org/2001/XMLSchema-instance"),
                        new XElement("ApplicationCaller", @"EXTERNAL\LORBEMEX"),
                        new XElement("ApplicationCode", @"SOLRADEX\COMMUNICATIONS"),
                        new XElement("Version", "02.001.001")
                        )
                    );

                    if (tsID.Length > 0)
                        message_header.Descendants("Head").Last().Add(
                            new XElement("User", tsID)
                        );

                    message_header.Descendants("Head").Last().Add(
                        new XElement("Module", "Application.Messages")
                    );

                    message_header.Descendants("Head").Last().Add(
                        new XElement("Command", "SendMessage")
                    );

                    // Without a TSID nothing is sent, Campo1 is not touched, and the method
                    // returns true.
                    if (tsID.Length > 0)
                    {
                        XDocument message_body = new XDocument(dec,
                            new XElement("SendMessageRequest",
                                new XAttribute(XNamespace.Xmlns + "xsd", @"http://www.w3.org/2001/XMLSchema"),
                                new XAttribute(XNamespace.Xmlns + "xsi", @"http://www.w3.org/2001/XMLSchema-instance"),
                                        new XElement("Type",
                                            new XElement("Id", "10")
                                        ),
                                        new XElement("Priority",
                                            "Medium"
                                        )
                            )
                        );

                        // The recipient is identified by user code when GetUserData supplied one.
                        // Otherwise the TSID itself is sent as UserEmail.
                        if (userCode.Length > 0){
                            message_body.Descendants("SendMessageRequest").Last().Add(new XElement("UserCode", userCode));
                        }
                        else{
                            message_body.Descendants("SendMessageRequest").Last().Add(new XElement("UserEmail", tsID));
                        }

                        message_body.Descendants("SendMessageRequest").Last().Add(
                                new XElement("Message", gdprModuleEnabled ? "GDPR attivato" : "GDPR richiesta attivazione, licenza mancante"),
                                new XElement("Description", "Attivazione GDPR"),
                                new XElement("Subject", "Attivazione GDPR"),
                                new XElement("Company",
                                    new XElement("VatCode", partitaIVA),
                                    new XElement("FiscalCode", codiceFiscale)
                                )
                        );

                        // Codes are attached only for the GDPR-enabled message. They are the ones
                        // just saved from the contract reply, or the stored ones if that reply was
                        // not needed.
                        if (gdprModuleEnabled)
                        {
                            message_body.Descendants("SendMessageRequest").Last().Add(
                                new XElement("TRegistry",
                                    new XElement("CompanyCode", companyCode),
                                    new XElement("InstallationCode", installationCode),
                                    new XElement("EnvironmentCode", environmentCode)
                                )
                            );
                        }

                        // "n" formats the GUID as 32 hex digits with no dashes. The first 16 are
                        // kept, so every request carries a fresh value.
                        message_body.Descendants("SendMessageRequest").Last().Add(
                            new XElement("RandomValue", Guid.NewGuid().ToString("n").Substring(0, 16))
                        );

                        try
                        {
                            sContract = Encrypt(production_header + message_header.ToString());
                            cContract = Encrypt(production_header + message_body.ToString());
                            // Signed like the contract request: the MD5 covers the plaintext
                            // header plus the contract password.
                            sMessage = CalculateMD5Hash(production_header + message_header.ToString() + pwdContrattoUrl);

                            TsInterfaceWrapper wrapper = new TsInterfaceWrapper(verificaContrattoUrl);

                            string result = Decrypt(wrapper.SendMessage(sContract, cContract, sMessage));
                            XDocument jdoc = XDocument.Parse(result);

                            // Any reply code other than "0" returns false, with the reply's
                            // description in message.
                            XElement errorCode = (from doc in jdoc.Descendants("Code") select doc).FirstOrDefault();
                            XElement errorDescription = (from doc in jdoc.Descendants("Description") select doc).FirstOrDefault();

                            message = errorDescription.Value;
                            if (errorCode.Value != "0")
                                return false;
                        }
                        catch (Exception e)
                        {
                            // Unlike the contract catch, this one does not change message, so
                            // message keeps any earlier value.
                            Console.WriteLine("Error: {0}", e.Message);
                            return false;
                        }

                        // After a successful send, Campo1 is set to 1 so the next call sees
                        // isCruscottoAbilitato true. If the table is empty, a row keyed by the
                        // current year is inserted instead.
                        using (SqlCommand command = new SqlCommand("SELECT COUNT(EdizioneBilancioEuropeoSole) FROM EdizioneBilancioEuropeoSole", connection))
                        {
                            command.CommandType = CommandType.Text;

                            // The COUNT result comes back as an int, so the direct cast holds.
                            int counter = (int)command.ExecuteScalar();

                            string sTSQL = string.Empty;
                            if (counter > 0)
                                sTSQL = "UPDATE EdizioneBilancioEuropeoSole SET Campo1 = 1";
                            else
                                sTSQL = "INSERT INTO EdizioneBilancioEuropeoSole (EdizioneBilancioEuropeoSole, Campo1) VALUES (" + DateTime.Now.Year.ToString() + ", 1)";

                            using (SqlCommand commandUpdate = new SqlCommand(sTSQL, connection))
                            {
                                commandUpdate.CommandType = CommandType.Text;
                                commandUpdate.ExecuteNonQuery();
                            }
                            // The connection is closed here. A later caller that reuses it, such
                            // as the update at the contract step, has to reopen it.
                            connection.Close();
                        }
                        if (connection.State == ConnectionState.Open)
                            connection.Close();
                    }

                }
            }
            // Reached whenever no step returned false, including when nothing was sent at all.
            return true;
        }

        // Non-ASCII characters become '?' under ASCII encoding before hashing, so two inputs that
        // differ only in such characters give the same hash. The output is 32 uppercase hex
        // characters, for example byte 0x0A becomes "0A".
        public string CalculateMD5Hash(string input)
        {
            // step 1, calculate MD5 hash from input
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }

        // AES-style Rijndael with 128-bit blocks, CBC mode and PKCS7 padding. Output is rounded up
        // to a multiple of 16 bytes, and a 16-byte input gives 32 bytes because a full padding
        // block is added.
        static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();

            alg.BlockSize = 128;
            alg.Padding = PaddingMode.PKCS7;
            alg.Mode = CipherMode.CBC;

            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearData, 0, clearData.Length);
            // Closing the CryptoStream writes the final padded block. Reading ms before this would
            // lose the last block.
            cs.Close();
            byte[] encryptedData = ms.ToArray();
            return encryptedData;

        }

        // Latin-1 encoding gives one byte per character. Characters outside it become '?' before
        // encryption. The result is base64 text, as sent by VerifyContract.
        internal static string Encrypt(string clearText)
        {
            System.Text.Encoding iso = System.Text.Encoding.GetEncoding("ISO-8859-1");

            byte[] clearBytes = iso.GetBytes(clearText);
            // Passaggio di parametri dell'IV
            byte[] bytiv = StringToByteArray(IV);

            byte[] encryptedData = Encrypt(clearBytes, StringToByteArray(AesPassword), bytiv);
            return (Convert.ToBase64String(encryptedData));
        }

        // Must use the same mode, padding, key and IV as Encrypt. A wrong key or corrupted data
        // makes the padding check fail and throws CryptographicException when the stream is
        // closed.
        static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {

            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();

            alg.Padding = PaddingMode.PKCS7;
            alg.Mode = CipherMode.CBC;

            alg.BlockSize = 128;
            alg.Key = Key;
            alg.IV = IV;

            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            cs.Close();

            byte[] decryptedData = ms.ToArray();

            return decryptedData;
        }

        // Invalid base64 throws FormatException. In VerifyContract both kinds of error are caught,
        // and the method returns false.
        internal static string Decrypt(string cipherText)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);

            byte[] bytiv = StringToByteArray(IV);
            byte[] decryptedData = Decrypt(cipherBytes, StringToByteArray(AesPassword), bytiv);

            System.Text.Encoding iso = System.Text.Encoding.GetEncoding("ISO-8859-1");
            // Decodes with the same Latin-1 encoding Encrypt used, so every byte maps back to
            // exactly one character.
            return iso.GetString(decryptedData);

        }

        // Latin-1 maps each character to one byte, so a string's byte count equals its length.
        // This is what ties the IV and key string lengths to the 16- and 32-byte sizes.
        private static byte[] StringToByteArray(String str)
        {
            System.Text.Encoding iso = System.Text.Encoding.GetEncoding("ISO-8859-1");
            return iso.GetBytes(str);
        }
    }
}
