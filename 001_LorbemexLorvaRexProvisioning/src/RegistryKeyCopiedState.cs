/*
 * Empty State subclass recording that the previous registry settings were handled.
 */
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class RegistryKeyCopiedState : State
    {
        public RegistryKeyCopiedState()
            : base()
        {

        }
    }
}
