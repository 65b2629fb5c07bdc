namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    /// <summary>
    /// Server name and credentials read from the editors on the UI thread and handed to the
    /// background workers, so the workers never touch the controls.
    /// </summary>
    public class DatabaseServerWorkerArgs
    {
        private readonly string serverName;
        private readonly string userName;
        private readonly string password;
        private readonly bool integratedSecurity;

        /// <summary>
        /// The values may be editor EditValues (string, WizardServerInfo, null) or plain Text.
        /// </summary>
        public DatabaseServerWorkerArgs(object serverName, object userName, object password, bool integratedSecurity)
        {
            this.serverName = GetStringFromEditValue(serverName);
            this.userName = GetStringFromEditValue(userName);
            this.password = GetStringFromEditValue(password);
            this.integratedSecurity = integratedSecurity;
        }

        public string ServerName
        {
            get { return serverName; }
        }

        public bool IntegratedSecurity
        {
            get { return integratedSecurity; }
        }

        public string UserName
        {
            get { return userName; }
        }

        public string Password
        {
            get { return password; }
        }

        /// <summary>
        /// Null stays null, so an editor never filled in leaves the connection default in place;
        /// a WizardServerInfo gives "SERVER\INSTANCE".
        /// </summary>
        public static string GetStringFromEditValue(object editValue)
        {
            if (editValue == null)
                return null;
            return editValue.ToString();
        }
    }
}
