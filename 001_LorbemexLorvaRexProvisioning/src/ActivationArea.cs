/*
 * A provisioning area that sets GlobalFault and registers a single ActivationAction at position 0
 * when initialized.
 */
namespace Lorbemex.LorvaRex.Provisioning
{
    public class ActivationArea : Lorbemex.Provisioning.ProvisioningArea
    {
        public ActivationArea()
            :base()
        {}
        public ActivationArea(int position)
            :base(position, "ActivationArea")
        {}

        public override void Initialize()
        {
            this.GlobalFault = true;
            Actions.Add(new ActivationAction(0));
        }
    }
}
