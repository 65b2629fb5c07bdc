/*
 * Decides where the provisioning wizard goes from the backup scheduling step, choosing between the
 * activation page and the provisioning run page. Each target page is looked up by key in
 * Wizard.Pages, its control is set up, and then SetCurrentPage shows it.
 */
using System.Windows.Forms;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    /// <summary>
    /// Scheduling Backup Page
    /// </summary>
    public class SchedulingBackupPage : WizardPage
    {
        public SchedulingBackupPage(IWizard wizard, Control control)
            : base(wizard, control) { }

        public override void NextPage()
        {
            if (Wizard.FromPage is DatabaseBackupPage)
            {
                // Activation is shown when it was requested or when the license is not valid; for
                // example, not requested with an invalid license still gives true.
                bool goToActivation = Wizard.GoToActivationPage || !Wizard.ActivationLicenseValid;

                // Here goToActivation is true, so the activation control gets sysadmin connection
                // details and IsUpdate set to true.
                if (goToActivation)
                {
                    ((ActivationControl)Wizard.Pages["activationControl"].Control).ConnectionStringBuilder =
                        Wizard.GetSysAdminConnectionStringBuilder();
                    ((ActivationControl)Wizard.Pages["activationControl"].Control).IsUpdate = goToActivation;
                    Wizard.SetCurrentPage(Wizard.Pages["activationControl"]);
                }
                else
                {
                    ((ProvisioningRunningControl)Wizard.Pages["provisioningRunningControl"].Control).DatabaseOperationIndex =
                                Wizard.DatabaseOperationIndex;
                    // The operation index is passed to the running control before that page is
                    // shown.
                    Wizard.SetCurrentPage(Wizard.Pages["provisioningRunningControl"]);
                }
            }
            else {
                ((ActivationControl)Wizard.Pages["activationControl"].Control).IsUpdate = false;
                ((ActivationControl)Wizard.Pages["activationControl"].Control).Utente = Wizard.UserToRequestLicense;
                
                //INSERIMENTO STRINGA VUOTA
                ((ActivationControl)Wizard.Pages["activationControl"].Control).SetActivationDataOnUpdate(null,1, Wizard.ActivationLicensedTo,Wizard.CompanyEmail,string.Empty);
                
                // Coming from any page other than the database backup page, activation is set up
                // as a non-update request.
                Wizard.SetCurrentPage(Wizard.Pages["activationControl"]);
            }
        }

        public override void PreviousPage()
        {
            // Back goes to the backup page only when DatabaseOperationIndex is 1; any other value
            // goes to companyData2Control.
            if (Wizard.DatabaseOperationIndex == 1)
                Wizard.SetCurrentPage(Wizard.Pages["databaseBackupControl"]);
            else
                Wizard.SetCurrentPage(Wizard.Pages["companyData2Control"]);
        }
    }
}
