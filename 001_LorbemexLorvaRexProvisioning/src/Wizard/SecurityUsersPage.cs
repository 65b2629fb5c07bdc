/*
 * Wizard page step that moves forward to the company data page and, when going back, first copies
 * the wizard's SeverNameSuggest into the DatabaseCreateControl, so that page receives the
 * suggested server name.
 */
using System.Windows.Forms;

using Lorbemex.Provisioning;
namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    public class SecurityUsersPage : WizardPage
    {
        public SecurityUsersPage(IWizard wizard, Control control)
            : base(wizard, control)
        { }

        public override void NextPage()
        {
            Wizard.SetCurrentPage(Wizard.Pages["companyData1Control"]);
        }

        public override void PreviousPage()
        {
            ((DatabaseCreateControl)Wizard.Pages["databaseCreateControl"].Control).ServerNameSuggest = Wizard.SeverNameSuggest;
            Wizard.SetCurrentPage(Wizard.Pages["databaseCreateControl"]);
        }
    }
}
