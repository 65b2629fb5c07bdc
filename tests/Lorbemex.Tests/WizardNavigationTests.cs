/*
 * Each test builds WizardDialog with no manager, takes the WizardControl it holds as its first
 * control, makes a page current with SetCurrentPage and presses Next or Previous on it, then
 * checks which page's control is enabled.
 */
using Lorbemex.LorvaRex.Provisioning.Wizard;
using Xunit;

namespace Lorbemex.Tests
{
    /// <summary>
    /// The wizard's paths through the pages, driven through WizardControl as WizardDialog hosts it.
    /// A page is the current one when its control is the enabled one.
    /// </summary>
    public class WizardNavigationTests
    {
        /// <summary>
        /// Operation 0 leads to creation, 1 to update and 2 to connecting.
        /// </summary>
        [Theory]
        [InlineData(0, "databaseCreateControl")]
        [InlineData(1, "databaseUpdateControl")]
        [InlineData(2, "databaseConnectControl")]
        public void DatabaseStartGoesToTheChosenOperationAndBackToServerSearch(int operation, string next)
        {
            using (var dialog = new WizardDialog(null))
            {
                var wizard = (WizardControl)dialog.Controls[0];
                var start = wizard.Pages["databaseStartControl"];
                wizard.SetCurrentPage(start);
                // Set after the page is current and before Next, so the route follows the value at
                // the moment Next is pressed.
                wizard.DatabaseOperationIndex = operation;

                start.NextPage();
                Assert.True(wizard.Pages[next].Control.Enabled);
                Assert.False(start.Control.Enabled);

                // The start page is made current again because Next left it; Previous then goes
                // back to server search whatever the operation.
                wizard.SetCurrentPage(start);
                start.PreviousPage();
                Assert.True(wizard.Pages["serverSearchControl"].Control.Enabled);
            }
        }

        [Fact]
        public void CompanyData2WithoutSqlAgentGoesToActivationAndBackToCompanyData1()
        {
            using (var dialog = new WizardDialog(null))
            {
                var wizard = (WizardControl)dialog.Controls[0];
                var companyData2 = wizard.Pages["companyData2Control"];
                wizard.DatabaseOperationIndex = 0;
                wizard.SetCurrentPage(companyData2);
                // With the agent flag false, Next from the second company page must skip straight
                // to activation.
                Assert.False(wizard.SqlAgentActive);

                companyData2.NextPage();
                Assert.True(wizard.Pages["activationControl"].Control.Enabled);

                wizard.SetCurrentPage(companyData2);
                companyData2.PreviousPage();
                Assert.True(wizard.Pages["companyData1Control"].Control.Enabled);
            }
        }
    }
}
