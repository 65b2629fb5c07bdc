using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;

namespace Lorbemex.Provisioning
{
    /// <summary>
    /// Base del provisioning di un prodotto: contiene le aree, le inizializza ed esegue le loro
    /// azioni in ordine di Position. I punti di ingresso per l'host sono definiti dal prodotto.
    /// </summary>
    public abstract class ProvisioningManager
    {
        private static readonly TraceSource traceSource = new TraceSource("Lorbemex.Provisioning");

        private readonly ProvisioningAreaCollection areas = new ProvisioningAreaCollection();
        private string version;

        /// <summary>
        /// Sollevato prima e dopo l'esecuzione di ogni area, sul thread che chiama Execute.
        /// </summary>
        public event EventHandler<ReportProgressEventArgs> ReportProgress;

        public static TraceSource TraceSource
        {
            get { return traceSource; }
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        public ProvisioningAreaCollection Areas
        {
            get { return areas; }
        }

        /// <summary>
        /// Inizializza le aree già aggiunte, che a loro volta aggiungono le proprie azioni.
        /// </summary>
        public virtual void Initialize()
        {
            foreach (ProvisioningArea area in areas)
                area.Initialize();
        }

        /// <summary>
        /// Esegue, in ordine di Position, le aree con MustExecute e tutte le loro azioni,
        /// conservando in ogni azione lo stato restituito.
        /// </summary>
        /// <param name="force">passato ad ogni azione con MustExecute</param>
        /// <returns>false se una azione di un'area con GlobalFault termina in ErrorState; in tal
        /// caso l'esecuzione si ferma a quell'azione</returns>
        public bool Execute(bool force)
        {
            foreach (ProvisioningArea area in areas.Where(a => a.MustExecute).OrderBy(a => a.Position).ToList())
            {
                OnReportProgress(ReportProgressWhen.Before, area);
                bool areaFailed = false;

                foreach (ProvisioningAction action in area.Actions.OrderBy(a => a.Position).ToList())
                {
                    // force riesegue solo le azioni scelte: un'azione esclusa (MustExecute false)
                    // riceve false, così UpdateDatabaseAction non aggiorna un database che il
                    // percorso di creazione o di connessione non gli ha indicato.
                    State state = action.Execute(force && action.MustExecute);
                    action.LastExecutionState = state;

                    ErrorState error = state as ErrorState;
                    if (error != null)
                    {
                        TraceSource.TraceEvent(TraceEventType.Error, 0, "Area, {0}, Action, {1}, {2}, {3}", area.Name, action.Name, error.Message, error.Exception);
                        areaFailed = true;
                        if (area.GlobalFault)
                            break;
                    }
                }

                OnReportProgress(areaFailed ? ReportProgressWhen.Failed : ReportProgressWhen.After, area);
                if (areaFailed && area.GlobalFault)
                    return false;
            }
            return true;
        }

        private void OnReportProgress(ReportProgressWhen when, object currentObject)
        {
            EventHandler<ReportProgressEventArgs> handler = ReportProgress;
            if (handler != null)
                handler(this, new ReportProgressEventArgs(when, currentObject));
        }

        #region entry points

        public abstract int ShowWizardDialog(IntPtr owner);

        public abstract int ShowWizardDialogFromScratch(IntPtr owner);

        public abstract int ShowWizardDialogFromSpecificExternalDataRequired(IntPtr owner, SqlConnection connection, ref bool isTrustedConnection, ref string userName, ref string password);

        public abstract int ShowWizardDialogFromSpecificExternalDataRequired(IntPtr owner, SqlConnection connection, string customerKey, ref bool isTrustedConnection, ref string userName, ref string password);

        public abstract bool GDPRModuleEnabled(SqlConnection connection, ref string userName, ref string password, ref bool isTrustedConnection);

        public abstract bool TSIDAuthentication(SqlConnection connection, ref string tsID, ref string tsPwd, out string message);

        public abstract bool VerifyContract(SqlConnection connection, ref string tsID, ref string tspwd, bool gdprModuleEnabled, out string message);

        #endregion
    }
}
