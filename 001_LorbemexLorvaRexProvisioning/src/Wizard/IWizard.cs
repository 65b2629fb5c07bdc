using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    /// <summary>
    /// Contract between the wizard host form and its pages: shared state, navigation and the
    /// setters pages use to report choices.
    /// </summary>
    public interface IWizard
    {
        /// <summary>
        /// Pages keyed by name; the key is expected to match WizardPage.Name.
        /// </summary>
        Dictionary<string, WizardPage> Pages { get; }

        OBRAZOProvisioningManager ProvisioningManager { get; }

        /// <summary>
        /// Restituisce il risultato della provisioning manager (uno dei seguenti valori):
        ///    ProvisioningExecutionResult.resultCloseAppNeededAndDBUpdated - chiudere l'applicazione perchè sono stati aggiornati i dati dell'applicazione
        ///    ProvisioningExecutionResult.resultCloseAppNeeded - chiudere l'applicazione
        /// altrimenti NULL o uno dei valori seguenti
        ///    ProvisioningExecutionResult.resultDoNotContinueUpdateServer - non continuare con l'aggiornamento del Server
        ///    ProvisioningExecutionResult.resultSchedulingActive - lo Scheduling del Backup è attivo
        ///    ProvisioningExecutionResult.resultExit - uscire dal Wizard
        ///    ProvisioningExecutionResult.resultClientDBUpdate - eseguire l'aggiornamento del Client
        ///     altri valori di ProvisioningExecutionResult... se passato non nullo uscire dall'applicazione
        ///     (si sta concludendo un aggiornamento del dbOBRAZOComune e si deve uscire dall'applicazione in ogni caso)
        /// </summary>
        int ProvisioningExecutionResult { get; set; }
        string ActivationLicensedTo { get; }
        /// <summary>
        /// Holds an index value rather than an enum, so its meaning depends on the pages that set
        /// it.
        /// </summary>
        int DatabaseOperationIndex { get; set; }
        string DatabaseUpgradeName { get; }
        string DatabaseUpgradeRelease { get; }
        WizardPage FromPage { get; }
        bool ForceProvisioning { get; }
        bool GoToActivationPage { get; }
        bool ActivationLicenseValid { get; }
        string CompanyEmail { get; }
        string UserToRequestLicense { get; }
        /// <summary>
        /// Member name is spelled as it stands and must be kept that way for existing implementers.
        /// </summary>
        string SeverNameSuggest { get; }
        string LastUser { get; }
        string LastUserPwd { get; }
        bool ButtonExitVisible { get; set; }
        bool DelayActivation { get;}
        StartProvisioningFrom StartFrom { get; set; } 

        string DatabaseVersion { get; set; }

        string ClientVersion { get; set; }

        /// <summary>
        /// Returns a builder rather than a string so callers can change the database or credentials
        /// before connecting.
        /// </summary>
        SqlConnectionStringBuilder GetSysAdminConnectionStringBuilder();

        bool ActiveSchedulingBackup { get; set; }

        bool SqlAgentActive { get; }

        string UserName { get; }

        string Password { get; }

        void CloseForm();

        void SetCurrentPage(WizardPage page);

        void SetProvisioningManagerData();

        void StartProgress();

        /// <summary>
        /// Called with a phase and the area being worked on, so progress is reported per
        /// provisioning area.
        /// </summary>
        void ReportProgress(ReportProgressWhen when, ProvisioningArea currentArea);

        void SetAvailableOptionUpdatesList(DataTable dataTable, string errorDescription);
        void SetActivationDataOnUpdate(DataTable dataTable, int idActivationLicenseTo, string activationLicenseToName, string email, string seriale);
        void SetDatabaseBackupToScheduling(bool schedulingBackup);
        void SetDataBaseUpdateServer(string serverName);

        void SetDataBaseConnectServer(string serverName);

        void SetUserNameConnectServer(string userName);

        void SetTrustedConnectServer(bool trustedConnection);

        /// <summary>
        /// Passing a password with trustedConnection true is allowed by the signature; the flag
        /// decides which one applies.
        /// </summary>
        void SetConnectLastUser(string lastUser, string lastUserPwd, bool trustedConnection);

        void SetUpdateLastUser(string lastUser, string lastUserPwd, bool trustedConnection);
    }

    /// <summary>
    /// Why the wizard was opened; the values are numbered explicitly so stored or compared integers
    /// keep their meaning.
    /// </summary>
    public enum StartProvisioningFrom
    {
        FirstWelcome = 0,
        ClientGreaterServer = 1,
        ServerGreaterClient = 2,
        DBNoCompatible = 3, //Database non compatibile, il client non viene avviato per eseguire operazioni di aggiornamento
        CloudNoActivation = 4 //non è stata richiesta la Activation e quindi il Server e la Cloud potrebbero non essere compatibili
    }
}
