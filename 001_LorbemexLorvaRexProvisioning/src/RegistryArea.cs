/*
 * Provisioning area with GlobalFault set that registers RegistryCopyPreviousKeyAction and then
 * RegistryAction, at positions 0 and 1.
 */
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class RegistryArea : ProvisioningArea
    {
        public RegistryArea()
            : base()
        { }

        public RegistryArea(int position)
            : base(position, "RegistryArea")
        { }

        public override void Initialize()
        {
            this.GlobalFault = true;
            this.Actions.Add(new RegistryCopyPreviousKeyAction(0));
            this.Actions.Add(new RegistryAction(1));
        }
    }
}
