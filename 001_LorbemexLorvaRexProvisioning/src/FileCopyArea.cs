/*
 * Provisioning area whose Initialize clears GlobalFault and registers two file-copy actions,
 * ModelFileCopyAction and WebOrderFileCoyAction, at positions 0 and 1.
 */
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class FileCopyArea : ProvisioningArea
    {
        public FileCopyArea()
            : base()
        { }

        public FileCopyArea(int position)
            : base(position, "FileCopyArea")
        { }

        public override void Initialize()
        {
            this.GlobalFault = false;
            Actions.Add(new ModelFileCopyAction(0));
            Actions.Add(new WebOrderFileCoyAction(1));
        }
    }
}
