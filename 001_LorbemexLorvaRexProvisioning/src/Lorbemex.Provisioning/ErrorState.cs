using System;

namespace Lorbemex.Provisioning
{
    /// <summary>
    /// Stato di una azione terminata con errore. In un'area con GlobalFault fa fallire
    /// l'intera esecuzione del provisioning.
    /// </summary>
    public class ErrorState : State
    {
        private readonly Exception exception;
        private readonly string message;

        /// <param name="exception">l'eccezione che ha causato l'errore, anche null</param>
        /// <param name="message">descrizione dell'errore</param>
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
