using System;

namespace Lorbemex.Provisioning
{
    /// <summary>
    /// Singola operazione di un'area di provisioning. Il manager esegue le azioni di un'area in
    /// ordine di Position e conserva lo stato restituito in LastExecutionState.
    /// </summary>
    public abstract class ProvisioningAction
    {
        private readonly int position;
        private readonly string name;
        private bool mustExecute = true;
        private State lastExecutionState;

        protected ProvisioningAction()
        {
        }

        protected ProvisioningAction(int position, string name)
        {
            this.position = position;
            this.name = name;
        }

        public int Position
        {
            get { return position; }
        }

        /// <summary>
        /// Nome dell'azione, chiave della collezione Actions dell'area.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        public bool MustExecute
        {
            get { return mustExecute; }
            set { mustExecute = value; }
        }

        public State LastExecutionState
        {
            get { return lastExecutionState; }
            set { lastExecutionState = value; }
        }

        /// <summary>
        /// True finché l'azione necessita di dati esterni (cioè non ha ancora raggiunto il suo
        /// stato di successo).
        /// </summary>
        public abstract bool IsExternalDataRequired { get; }

        /// <summary>
        /// Esegue l'azione e restituisce lo stato raggiunto.
        /// </summary>
        /// <param name="force">riesegue anche se l'azione risulta già eseguita</param>
        public abstract State Execute(bool force);

        /// <summary>
        /// Mostra la finestra propria dell'azione. Le azioni senza finestra proseguono.
        /// </summary>
        /// <returns>un valore di FormExitCode</returns>
        public virtual int ShowWizardDialog(IntPtr owner, params object[] actionParams)
        {
            return (int)FormExitCode.Continue;
        }
    }
}
