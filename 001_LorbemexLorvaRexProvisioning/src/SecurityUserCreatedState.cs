/*
 * Marker state SecurityUsersAction records after creating or skipping the user.
 */
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class SecurityUserCreatedState : State
    {
        public SecurityUserCreatedState()
            : base()
        { }
    }
}
