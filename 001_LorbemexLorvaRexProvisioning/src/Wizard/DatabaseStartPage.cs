using System.Windows.Forms;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    /// <summary>
    /// Wizard page for the choice between creating (0), updating (1) and connecting to (2) a
    /// database; each choice leads to its own page.
    /// </summary>
    public class DatabaseStartPage : WizardPage
    {
        public DatabaseStartPage(IWizard wizard, Control control)
            : base(wizard, control)
        {
        }

        #region IWizardPage Members

        /// <summary>
        /// Manages the transition to the next page when the Next button is clicked
        /// </summary>
        public override void NextPage()
        {
            // The server found by the search is suggested to the chosen page; the suggestion only
            // fills an empty server box.
            switch (this.Wizard.DatabaseOperationIndex)
            {
                case 0:
                    ((DatabaseCreateControl)this.Wizard.Pages["databaseCreateControl"].Control).ServerNameSuggest = this.Wizard.SeverNameSuggest;
                    this.Wizard.SetCurrentPage(this.Wizard.Pages["databaseCreateControl"]);
                    break;
                case 1:
                    ((DatabaseUpdateControl)this.Wizard.Pages["databaseUpdateControl"].Control).ServerNameSuggest = this.Wizard.SeverNameSuggest;
                    this.Wizard.SetCurrentPage(this.Wizard.Pages["databaseUpdateControl"]);
                    break;
                case 2:
                    ((DatabaseConnectControl)this.Wizard.Pages["databaseConnectControl"].Control).ServerNameSuggest = this.Wizard.SeverNameSuggest;
                    this.Wizard.SetCurrentPage(this.Wizard.Pages["databaseConnectControl"]);
                    break;
            }
        }

        /// <summary>
        /// Manages the transition to the next page when the Previous button is clicked
        /// </summary>
        public override void PreviousPage()
        {
            this.Wizard.SetCurrentPage(this.Wizard.Pages["serverSearchControl"]);
        }

        #endregion
    }
}
