/*
 * Empty State subclass with no data; only its type sets it apart from the other states.
 */
using System.Data.SqlClient;
using System.Data.Sql;
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class DatabaseUpdatedState : State
    {
        public DatabaseUpdatedState()
            : base()
        {

        }
    }
}
