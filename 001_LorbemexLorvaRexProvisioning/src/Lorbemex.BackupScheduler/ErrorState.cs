/*
 * Failure result that JobBackupManagement.Create returns in place of a plain State, carrying the
 * caught exception and a readable message.
 */
using System;

namespace Lorbemex.BackupScheduler
{
    public class ErrorState : State
    {
        private readonly Exception exception;
        private readonly string message;

        public ErrorState(Exception exception, string message)
        {
            this.exception = exception;
            this.message = message;
        }

        public Exception Exception
        {
            get { return exception; }
        }

        public string Message
        {
            get { return message; }
        }
    }
}
