/*
 * A provisioning area that sets GlobalFault, then registers CompanyDataAction at position 0 and
 * CreateCompanyPDCAction at position 1, in that order.
 */
namespace Lorbemex.LorvaRex.Provisioning
{
    public class CompanyDataArea : Lorbemex.Provisioning.ProvisioningArea
    {
        public CompanyDataArea()
            :base()
        {}
        public CompanyDataArea(int position)
            :base(position, "CompanyDataArea")
        {}

        public override void Initialize()
        {
            this.GlobalFault = true;
            Actions.Add(new CompanyDataAction(0));
            Actions.Add(new CreateCompanyPDCAction(1));
        }
    }
}
