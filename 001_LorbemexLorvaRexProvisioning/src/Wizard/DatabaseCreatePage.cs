using System.Windows.Forms;
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    public class DatabaseCreatePage : WizardPage
    {
        public DatabaseCreatePage(IWizard wizard, Control control)
            : base(wizard, control)
        {
        }

        #region IWizardPage Members

        /// <summary>
        /// Manages the transition to the next page when the Next button is clicked
        /// </summary>
        public override void NextPage()
        {
            // Integrated security skips the SQL users page; SQL sign-in first passes the sysadmin
            // connection to that page so it can manage logins.
            if (this.Wizard.GetSysAdminConnectionStringBuilder().IntegratedSecurity)
                this.Wizard.SetCurrentPage(this.Wizard.Pages["companyData1Control"]);
            else
            {
                ((SecurityUsersControl)this.Wizard.Pages["securityUsersControl"].Control).SysAdministratorStringBuilder = this.Wizard.GetSysAdminConnectionStringBuilder();
                this.Wizard.SetCurrentPage(this.Wizard.Pages["securityUsersControl"]);
            }

        }

        /// <summary>
        /// Manages the transition to the next page when the Previous button is clicked
        /// </summary>
        public override void PreviousPage()
        {
            this.Wizard.SetCurrentPage(this.Wizard.Pages["databaseStartControl"]);
        }

        #endregion
    }
}
