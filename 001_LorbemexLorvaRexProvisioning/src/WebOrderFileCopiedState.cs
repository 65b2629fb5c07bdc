/*
 * State subclass with no members beyond a parameterless constructor.
 */
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class WebOrderFileCopiedState:State
    {
        public WebOrderFileCopiedState()
        {
        }

       
    }
}
