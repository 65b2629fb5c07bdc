/*
 * Wizard step for the compatibility screen that can only go forward, to the page registered as
 * "databaseStartControl".
 */
using System;
using System.Windows.Forms;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    public class DatabaseCompatiblePage : WizardPage
    {
        public DatabaseCompatiblePage(IWizard wizard, Control control):base(wizard, control)
        {
           
        }

        public override void NextPage()
        {
            WizardPage nextPage = this.Wizard.Pages["databaseStartControl"];
            this.Wizard.SetCurrentPage(nextPage);
        }

        public override void PreviousPage()
        {
            // Going back from this page is not supported.
            throw new NotSupportedException();
        }
       
    }
}
