namespace Lorbemex.Provisioning
{
    /// <summary>
    /// Gruppo di azioni di provisioning. Initialize aggiunge le azioni; con GlobalFault un errore
    /// in una azione dell'area fa fallire l'intera esecuzione.
    /// </summary>
    public abstract class ProvisioningArea
    {
        private readonly int position;
        private readonly string name;
        private readonly ProvisioningActionCollection actions = new ProvisioningActionCollection();
        private bool globalFault;
        private bool mustExecute = true;

        protected ProvisioningArea()
        {
        }

        protected ProvisioningArea(int position, string name)
        {
            this.position = position;
            this.name = name;
        }

        public int Position
        {
            get { return position; }
        }

        /// <summary>
        /// Nome dell'area, chiave della collezione Areas del manager.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        public ProvisioningActionCollection Actions
        {
            get { return actions; }
        }

        public bool GlobalFault
        {
            get { return globalFault; }
            set { globalFault = value; }
        }

        public bool MustExecute
        {
            get { return mustExecute; }
            set { mustExecute = value; }
        }

        /// <summary>
        /// Aggiunge le azioni dell'area; chiamato da ProvisioningManager.Initialize.
        /// </summary>
        public abstract void Initialize();
    }
}
