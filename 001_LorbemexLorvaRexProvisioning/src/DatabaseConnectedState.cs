/*
 * Empty State subclass whose type alone marks the connection settings as stored.
 */
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class DatabaseConnectedState : State
    {
        public DatabaseConnectedState()
            : base()
        {

        }
    }
}
