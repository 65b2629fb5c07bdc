namespace Lorbemex.Provisioning
{
    /// <summary>
    /// Nome e versione del prodotto di cui si esegue il provisioning.
    /// </summary>
    public abstract class ProvisioningInfo
    {
        private string name;
        private string version;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        public abstract void Initialize();
    }
}
