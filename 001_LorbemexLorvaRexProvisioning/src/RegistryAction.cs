/*
 * Writes per-user settings under HKCU\Software\VB and VBA Program Settings\<product>\MenuSettings:
 * the startup path, defaults for values not yet set, a report folder, timeouts and, if requested,
 * connection credentials. Callers set IntegratedSecurity, User, PWD, DelayActivation and
 * UpdateCredential before Execute. These are XmlIgnore, so XmlSerializer leaves them out. When
 * MustExecute is false, Execute touches nothing and only reports RegistryCreatedState. Defaults
 * are written only when a value is missing or empty, so reruns keep existing settings. Path,
 * Assistant\Path and the credentials are rewritten on every run.
 */
using System;
using System.Diagnostics;
using Lorbemex.Provisioning;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Reflection;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class RegistryAction : ProvisioningAction
    {
        private const int ExecutingActionEventId = 10001;

        private bool integratedSecurity;
        private string user;
        private string pwd;
        private bool delayActivation;
        private bool updateCredential;

        /// <summary>
        /// Both constructors start with MustExecute false and UpdateCredential true, so the
        /// registry is written only after MustExecute is turned on.
        /// </summary>
        public RegistryAction()
            : base()
        {
            this.MustExecute = false;
            updateCredential = true;
        }

        public RegistryAction(int position)
            : base(position, "RegistryAction")
        {
            this.MustExecute = false;
            updateCredential = true;
        }

        [XmlIgnore]
        public override bool IsExternalDataRequired
        {
            // Reports that data is required until a RegistryCreatedState has been recorded,
            // including when no state exists yet.
            get { return LastExecutionState is RegistryCreatedState ? false : true; }
        }

        [XmlIgnore]
        public bool IntegratedSecurity
        {
            get { return integratedSecurity; }
            set { integratedSecurity = value; }
        }

        [XmlIgnore]
        public string User
        {
            get { return user; }
            set { user = value; }
        }

        [XmlIgnore]
        public string PWD
        {
            get { return pwd; }
            set { pwd = value; }
        }

        [XmlIgnore]
        public bool DelayActivation
        {
            get { return delayActivation; }
            set { delayActivation = value; }
        }

        [XmlIgnore]
        public bool UpdateCredential
        {
            get { return updateCredential; }
            set { updateCredential = value; }
        }


        #region IAction Membri di

        public override State Execute(bool force)
        {
            // With MustExecute false, force only decides whether a new RegistryCreatedState
            // replaces the stored one. The registry is not touched in either case.
            if (!this.MustExecute)
            {
                if (!force && LastExecutionState is RegistryCreatedState)
                    return LastExecutionState;
                else
                {
                    LastExecutionState = new RegistryCreatedState();
                    return LastExecutionState;
                }
            }

            ProvisioningManager.TraceSource.TraceEvent(TraceEventType.Information, ExecutingActionEventId, "Action, {0}, Execute", this.Name);

            AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(this.GetType().Assembly, typeof(AssemblyProductAttribute));
            AssemblyCompanyAttribute companyAttribute = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(this.GetType().Assembly, typeof(AssemblyCompanyAttribute));

            string subKeyPath = string.Format(@"Software\VB and VBA Program Settings\{0}\MenuSettings", productAttribute.Product);

            // The key is opened writable, or created if it is missing, and the using block below
            // disposes whichever handle was obtained.
            RegistryKey productRegistryKey = Registry.CurrentUser.OpenSubKey(subKeyPath, true); 
            if (productRegistryKey == null)
                productRegistryKey = Registry.CurrentUser.CreateSubKey(subKeyPath);
            using (productRegistryKey)
            {
                // Path follows the folder of the running executable, so moving the installation
                // updates it on the next run.
                string currPath = Application.StartupPath;
                productRegistryKey.SetValue("Path", currPath);

                // Using string.Empty as the default makes a missing value and an empty value look
                // the same, and both get the default.
                string dbType = productRegistryKey.GetValue("DBType", string.Empty).ToString();
                // The char is stored as its text, here "0", as a string value.
                if (dbType.Equals(string.Empty))
                    productRegistryKey.SetValue("DBType", '0');

                // Unlike the other defaults, this check uses as string, so a value that is not a
                // string also counts as missing. The default is
                // CommonApplicationData\<company>\<product>\Reports.
                if (string.IsNullOrEmpty(productRegistryKey.GetValue("Report") as string))
                    productRegistryKey.SetValue("Report", Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), companyAttribute.Company), Path.Combine(productAttribute.Product, "Reports")));

                // This local hides the integratedSecurity field and holds only the View2 value.
                // The IntegratedSecurity property plays no part in this default.
                string integratedSecurity = productRegistryKey.GetValue("View2", string.Empty).ToString();
                if (integratedSecurity.Equals(string.Empty))
                    productRegistryKey.SetValue("View2", '2');

                string dmtAvvioStarting = productRegistryKey.GetValue("DMTAvvioStarting", string.Empty).ToString();
                if (dmtAvvioStarting.Equals(string.Empty))
                    productRegistryKey.SetValue("DMTAvvioStarting", '1');

                string dmtFirstLaunch = productRegistryKey.GetValue("DMTFirstLaunch", string.Empty).ToString();
                if (dmtFirstLaunch.Equals(string.Empty))
                    productRegistryKey.SetValue("DMTFirstLaunch", '1');

                string lastBranch = productRegistryKey.GetValue("LASTBRANCH", string.Empty).ToString();
                if (lastBranch.Equals(string.Empty))
                    productRegistryKey.SetValue("LASTBRANCH", '1');

                // Each of the four timeout values defaults to the string "180" only when absent.
                // An existing "300" is kept.
                string connectionTimeout = productRegistryKey.GetValue("ProvisioningConnectionTimeout", string.Empty).ToString();
                if (connectionTimeout.Equals(string.Empty))
                    productRegistryKey.SetValue("ProvisioningConnectionTimeout", "180");

                string dbupdateConnectionTimeout = productRegistryKey.GetValue("ProvisioningDBUpdateConnectionTimeout", string.Empty).ToString();
                if (dbupdateConnectionTimeout.Equals(string.Empty))
                    productRegistryKey.SetValue("ProvisioningDBUpdateConnectionTimeout", "180");

                string commandTimeout = productRegistryKey.GetValue("ProvisioningCommandTimeout", string.Empty).ToString();
                if (commandTimeout.Equals(string.Empty))
                    productRegistryKey.SetValue("ProvisioningCommandTimeout", "180");

                string bulkcopyTimeout = productRegistryKey.GetValue("ProvisioningBulkcopyTimeout", string.Empty).ToString();
                if (bulkcopyTimeout.Equals(string.Empty))
                    productRegistryKey.SetValue("ProvisioningBulkcopyTimeout", "180");


                // CreateSubKey opens Assistant if it already exists, so its Path is refreshed on
                // every run.
                using (RegistryKey assistantRegistryKey = productRegistryKey.CreateSubKey(@"Assistant"))
                {
                    assistantRegistryKey.SetValue("Path", currPath);
                }

                if (UpdateCredential)
                {
                    // With integrated security, LASTUSER becomes the current Windows account and
                    // FIRSTUSER and FIRSTPASSWORD are left as they were.
                    if (IntegratedSecurity)
                    {
                        productRegistryKey.SetValue("TrustedConnection", "1");
                        productRegistryKey.SetValue("LASTUSER", Environment.UserName);
                    }
                    else
                    {
                        // PWD goes through XOrConverter before any check. A null PWD throws here
                        // even when DelayActivation would skip storing it.
                        string pwdcrypt = this.XOrConverter(PWD);
                        productRegistryKey.SetValue("TrustedConnection", "0");
                        // An empty User leaves the previous LASTUSER in place.
                        if (!string.IsNullOrEmpty(User))
                            productRegistryKey.SetValue("LASTUSER", User);
                        // DelayActivation skips FIRSTUSER and FIRSTPASSWORD and keeps their
                        // earlier values.
                        if (!DelayActivation)
                        {
                            productRegistryKey.SetValue("FIRSTUSER", User);
                            productRegistryKey.SetValue("FIRSTPASSWORD", pwdcrypt);
                        }
                    }
                }
            }

            LastExecutionState = new RegistryCreatedState();
            return LastExecutionState;
        }
        #endregion

        /// <summary>
        /// XORs every character with 0x96 (150) and keeps the length, so applying it twice gives
        /// back the input. For example, 'A' (0x41) becomes 0xD7, and an empty string stays empty.
        /// </summary>
        private string XOrConverter(string x)
        {
            char[] chars = new char[x.Length];
            char k = '\x96';
            for (int i = x.Length - 1; i >= 0; i--)
                chars[i] = (char)(k ^ x[i]);
            return new string(chars);
        }

    }
}
