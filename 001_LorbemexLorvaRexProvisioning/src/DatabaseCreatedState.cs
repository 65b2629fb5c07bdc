/*
 * Empty State subclass whose type tells CreateDatabaseAction the database was built.
 */
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class DatabaseCreatedState : State
    {
        public DatabaseCreatedState()
            : base()
        {

        }
    }
}
