/*
 * A marker state with no data beyond the base State; only its type distinguishes it.
 */
namespace Lorbemex.LorvaRex.Provisioning
{
    public class NotActiveState : Lorbemex.Provisioning.State
    {
         public NotActiveState():
            base()
        { }
    }
}
