/*
 * A marker state with no members of its own; CompanyDataAction tests for it with is.
 */
namespace Lorbemex.LorvaRex.Provisioning
{
    public class CompanyDataCreatedState : Lorbemex.Provisioning.State
    {
         public CompanyDataCreatedState():
            base()
        { }
    }
}
