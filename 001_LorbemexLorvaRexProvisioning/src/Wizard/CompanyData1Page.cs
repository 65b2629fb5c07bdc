/*
 * Wizard step that moves forward to the companyData2Control page and, on back, returns to one of
 * two earlier pages.
 */
using System.Windows.Forms;
using Lorbemex.LorvaRex.Provisioning.Wizard;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
	public class CompanyData1Page : WizardPage
	{
		public CompanyData1Page(IWizard wizard, Control control) : base(wizard, control)
		{
		}

		public override void NextPage()
		{
			this.Wizard.SetCurrentPage(this.Wizard.Pages["companyData2Control"]);
		}

		public override void PreviousPage()
		{
			// Integrated security goes back to the database creation page with the suggested
			// server name; otherwise the security users page receives the sysadmin connection
			// builder.
			if (this.Wizard.GetSysAdminConnectionStringBuilder().IntegratedSecurity)
			{
				((DatabaseCreateControl)this.Wizard.Pages["databaseCreateControl"].Control).ServerNameSuggest = this.Wizard.SeverNameSuggest;
				this.Wizard.SetCurrentPage(this.Wizard.Pages["databaseCreateControl"]);
			}
			else
			{
				((SecurityUsersControl)this.Wizard.Pages["securityUsersControl"].Control).SysAdministratorStringBuilder = this.Wizard.GetSysAdminConnectionStringBuilder();
				this.Wizard.SetCurrentPage(this.Wizard.Pages["securityUsersControl"]);
			}
		}
	}
}
