/*
 * Holds what a security worker produced: either a SqlServerSecurity and MsSqlServerVersioning
 * pair, or the exception that stopped the work.
 */
using System;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{

    public class SecurityWorkerResult
    {

        private readonly Exception exception;
        private readonly SqlServerSecurity sqlServerSecurity;
        private readonly MsSqlServerVersioning sqlServerVersioning;

        public SecurityWorkerResult(SqlServerSecurity sqlServerSecurity, MsSqlServerVersioning sqlServerVersioning)
        {
            this.sqlServerSecurity = sqlServerSecurity;
            this.sqlServerVersioning = sqlServerVersioning;
        }

        /// <summary>
        /// Only the exception is set here, so the other two properties read null; the other
        /// constructor leaves CurrentException null, which tells the two outcomes apart.
        /// </summary>
        public SecurityWorkerResult(Exception exception)
        {
            this.exception = exception;
        }

        public Exception CurrentException { get { return exception; } }
        public SqlServerSecurity SqlServerSecurity { get { return sqlServerSecurity; } }
        public MsSqlServerVersioning SqlServerVersioning { get { return sqlServerVersioning; } }

    }

}
