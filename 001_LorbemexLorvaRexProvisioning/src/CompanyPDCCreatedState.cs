/*
 * A marker state with no data beyond the base State; only its type distinguishes it.
 */
namespace Lorbemex.LorvaRex.Provisioning
{
    public class CompanyPDCCreatedState : Lorbemex.Provisioning.State
    {
        public CompanyPDCCreatedState()
            : base()
        { }
    }
}
