/*
 * Welcome-screen wizard page: moving forward makes the wizard's page keyed "serverSearchControl"
 * current, while moving back throws NotSupportedException.
 */
using System;
using System.Windows.Forms;

using Lorbemex.LorvaRex.Provisioning.Wizard;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    public class WelcomePage: WizardPage
    {
        public WelcomePage(IWizard wizard, Control control)
            : base(wizard, control)
        {
        }
        public override void NextPage()
        {
            this.Wizard.SetCurrentPage(this.Wizard.Pages["serverSearchControl"]);
        }
        public override void PreviousPage()
        {
            throw new NotSupportedException();
        }
    }
}
