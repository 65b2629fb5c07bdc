/*
 * Report provisioning area with one action, ReportCopyAction at position 0. GlobalFault is false
 * here, unlike DbArea.
 */
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class ReportArea : ProvisioningArea
    {
        public ReportArea()
            : base()
        {

        }
        public ReportArea(int position)
            : base(position, "ReportArea")
        {

        }
        public override void Initialize()
        {
            GlobalFault = false;
            Actions.Add(new ReportCopyAction(0));
        }
    }
}
