/*
 * Marker state that ModelFileCopyAction records after a successful copy.
 */
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class ModelFileCopiedState : State
    {
        public ModelFileCopiedState()
            : base()
        { }

    }
}
