/*
 * The wizard's starting page, shown before any real page. NextPage goes to the welcome page when
 * the wizard starts from the first welcome. For any other start mode, it first passes that mode to
 * the compatibility check page and then switches to that page. PreviousPage throws, because
 * nothing comes before this page.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    public class NoCurrentPage : WizardPage
    {
        public NoCurrentPage(IWizard wizard) : base(wizard, "NoCurrentPage") { }

        public override void NextPage()
        { 
            if (Wizard.StartFrom == StartProvisioningFrom.FirstWelcome)
                Wizard.SetCurrentPage( Wizard.Pages["welcomeControl"]);
            else
            {
                ((DatabaseCompatibleControl)Wizard.Pages["databaseCompatibleControl"].Control).SetStartControl(Wizard.StartFrom);
                Wizard.SetCurrentPage(Wizard.Pages["databaseCompatibleControl"]);
            }
        }

        public override void PreviousPage()
        {
            throw new NotSupportedException();
        }
    }
}
