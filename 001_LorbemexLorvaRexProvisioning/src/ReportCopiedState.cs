/*
 * Empty State subclass recording that report files from the previous release were handled.
 */
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class ReportCopiedState : State
    {
        public ReportCopiedState()
            : base()
        {

        }
    }
}
