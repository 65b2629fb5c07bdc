/*
 * Wizard page step for the server search screen: Next moves to the page registered as
 * databaseStartControl, and Previous returns to welcomeControl.
 */
using System.Windows.Forms;

using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    public class ServerSearchPage : WizardPage
    {

        public ServerSearchPage(IWizard wizard, Control control)
            : base(wizard, control)
        {

        }

        public override void NextPage()
        {
            Wizard.SetCurrentPage(Wizard.Pages["databaseStartControl"]);
        }

        public override void PreviousPage()
        {
            Wizard.SetCurrentPage(Wizard.Pages["welcomeControl"]);
        }

    }

}
