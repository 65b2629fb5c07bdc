using System.Windows.Forms;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
	public class CompanyData2Page : WizardPage
	{
		public CompanyData2Page(IWizard wizard, Control control) : base(wizard, control)
		{
		}

		public override void NextPage()
		{
			// Backup scheduling is offered only when SQL Agent runs on the server; otherwise the
			// wizard goes straight to activation as a new, non-update request.
			if (this.Wizard.SqlAgentActive)
			{
				// On the create path scheduling is always followed by activation.
				((SchedulingBackupControl)this.Wizard.Pages["schedulingBackupControl"].Control).NextPageEnabled = true;
				this.Wizard.SetCurrentPage(this.Wizard.Pages["schedulingBackupControl"]);
			}
			else
			{
				((ActivationControl)this.Wizard.Pages["activationControl"].Control).IsUpdate = false;
				((ActivationControl)this.Wizard.Pages["activationControl"].Control).Utente = this.Wizard.UserToRequestLicense;
				((ActivationControl)this.Wizard.Pages["activationControl"].Control).SetActivationDataOnUpdate(null, 1, this.Wizard.ActivationLicensedTo, this.Wizard.CompanyEmail, string.Empty);
				this.Wizard.SetCurrentPage(this.Wizard.Pages["activationControl"]);
			}
		}

		public override void PreviousPage()
		{
			this.Wizard.SetCurrentPage(this.Wizard.Pages["companyData1Control"]);
		}
	}
}
