/*
 * A marker state with no members of its own; ActivationAction tests for it with is.
 */
namespace Lorbemex.LorvaRex.Provisioning
{
    public class ActiveState : Lorbemex.Provisioning.State
    {
         public ActiveState():
            base()
        { }
    }
}
