using System;
using System.Globalization;
using Microsoft.Win32;

namespace Lorbemex.Provisioning
{
    /// <summary>
    /// Tempi di attesa (in secondi) del provisioning, letti dalla chiave HKCU impostata con
    /// SetProvisioningRegistryKey. Un valore assente o non numerico vale DefaultTimeout.
    /// </summary>
    public class ProvisioningRegistrySettings
    {
        private const int DefaultTimeout = 180;

        private static string registryKey;

        private readonly int connectionTimeout;
        private readonly int dbUpdateConnectionTimeout;
        private readonly int commandTimeout;
        private readonly int bulkcopyTimeout;

        private ProvisioningRegistrySettings()
        {
            using (RegistryKey key = registryKey == null ? null : Registry.CurrentUser.OpenSubKey(registryKey, false))
            {
                connectionTimeout = ReadTimeout(key, "ProvisioningConnectionTimeout");
                dbUpdateConnectionTimeout = ReadTimeout(key, "ProvisioningDBUpdateConnectionTimeout");
                commandTimeout = ReadTimeout(key, "ProvisioningCommandTimeout");
                bulkcopyTimeout = ReadTimeout(key, "ProvisioningBulkcopyTimeout");
            }
        }

        /// <summary>
        /// Impostazioni lette dal registro al momento della chiamata.
        /// </summary>
        public static ProvisioningRegistrySettings Instance
        {
            get { return new ProvisioningRegistrySettings(); }
        }

        public int ConnectionTimeout
        {
            get { return connectionTimeout; }
        }

        public int DBUpdateConnectionTimeout
        {
            get { return dbUpdateConnectionTimeout; }
        }

        public int CommandTimeout
        {
            get { return commandTimeout; }
        }

        public int BulkcopyTimeout
        {
            get { return bulkcopyTimeout; }
        }

        /// <summary>
        /// Imposta la sottochiave di HKEY_CURRENT_USER da cui leggere i tempi di attesa.
        /// </summary>
        public static void SetProvisioningRegistryKey(string subKey)
        {
            registryKey = subKey;
        }

        private static int ReadTimeout(RegistryKey key, string valueName)
        {
            object value = key == null ? null : key.GetValue(valueName);
            int timeout;
            if (value != null && int.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out timeout))
                return timeout;
            return DefaultTimeout;
        }
    }
}
