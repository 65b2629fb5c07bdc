/*
 * Marker state RegistryAction records after writing or skipping its settings.
 */
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class RegistryCreatedState : State
    {
        public RegistryCreatedState()
            : base()
        { }

    }
}
