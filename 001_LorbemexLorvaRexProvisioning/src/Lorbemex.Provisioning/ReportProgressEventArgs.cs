using System;

namespace Lorbemex.Provisioning
{
    /// <summary>
    /// Fase dell'esecuzione di un'area segnalata da ProvisioningManager.ReportProgress.
    /// </summary>
    public enum ReportProgressWhen
    {
        /// <summary>l'area sta per essere eseguita</summary>
        Before,
        /// <summary>l'area è stata eseguita senza errori</summary>
        After,
        /// <summary>l'area è terminata con almeno una azione in ErrorState</summary>
        Failed
    }

    public class ReportProgressEventArgs : EventArgs
    {
        private readonly ReportProgressWhen when;
        private readonly object currentObject;

        public ReportProgressEventArgs(ReportProgressWhen when, object currentObject)
        {
            this.when = when;
            this.currentObject = currentObject;
        }

        public ReportProgressWhen When
        {
            get { return when; }
        }

        /// <summary>
        /// L'oggetto in esecuzione (la ProvisioningArea).
        /// </summary>
        public object CurrentObject
        {
            get { return currentObject; }
        }
    }
}
