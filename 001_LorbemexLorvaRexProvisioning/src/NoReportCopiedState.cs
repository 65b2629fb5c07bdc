/*
 * Empty State subclass that ReportCopyAction returns when there is no previous report data to
 * copy.
 */
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class NoReportCopiedState : State
    {
        public NoReportCopiedState()
            : base()
        {

        }
    }
}
