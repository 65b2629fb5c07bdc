/*
 * Database provisioning area. Initialize registers four actions at positions 0 to 3 (create,
 * connect, update and backup scheduling) and sets GlobalFault to true, unlike ReportArea.
 */
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class DbArea : ProvisioningArea
    {
        public DbArea()
            : this(0)
        {

        }
        public DbArea(int position)
            : base(position, "DbArea")
        {

        }
        public override void Initialize()
        {
            GlobalFault = true;
            Actions.Add(new CreateDatabaseAction(0));
            Actions.Add(new ConnectToDatabaseAction(1));
            Actions.Add(new UpdateDatabaseAction(2));
            Actions.Add(new SchedulingBackupAction(3));
        }
    }
}
