/*
 * Provisioning area with GlobalFault set that registers SecurityUsersAction as its only action, at
 * position 0.
 */
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class SecurityUsersArea : ProvisioningArea
    {
        public SecurityUsersArea()
            : base()
        { }

        public SecurityUsersArea(int position)
            : base(position, "SecurityUsersArea")
        { }

        public override void Initialize()
        {
            this.GlobalFault = true;
            Actions.Add(new SecurityUsersAction(0));
        }
    }
}
