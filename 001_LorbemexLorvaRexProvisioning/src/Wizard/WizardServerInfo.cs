/*
 * Holds one server entry as four strings fixed at construction, with no setters. IsClustered and
 * Version are stored as given, without parsing. ToString builds the server\instance form.
 */
namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    class WizardServerInfo
    {
        private string serverName;
        private string instanceName;
        private string isClustered;
        private string version;

        public WizardServerInfo(string serverName, string instanceName, string isClustered, string version)
        {
            this.serverName = serverName;
            this.instanceName = instanceName;
            this.isClustered = isClustered;
            this.version = version;
        }

        public string ServerName
        {
            get { return serverName; }
        }

        public string InstanceName
        {
            get { return instanceName; }
        }

        public string IsClustered
        {
            get { return isClustered; }
        }

        public string Version
        {
            get { return version; }
        }

        /// <summary>
        /// A backslash is added only when an instance is present. ("SRV", "INST") gives SRV\INST,
        /// while a null or empty instance gives just SRV.
        /// </summary>
        public override string ToString()
        {
            if (this.InstanceName == null || this.InstanceName == string.Empty) return this.ServerName;
            else return string.Format("{0}\\{1}", this.ServerName, this.instanceName);
        }
    }
}
