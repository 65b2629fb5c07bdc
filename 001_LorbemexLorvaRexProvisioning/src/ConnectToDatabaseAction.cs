/*
 * Stores SQL Server connection settings for the product in the current user's registry, as an OLE
 * DB string and an ODBC string under the MenuSettings key named after the assembly's product
 * attribute. IsExternalDataRequired decides whether settings must be supplied again. After logon
 * with a Connection set, it decides by querying a version row. Otherwise it asks whenever either
 * registry value is missing or the last state is not DatabaseConnectedState. Execute writes both
 * strings when MustExecute is set and otherwise only records the state. Failures while writing
 * become an ErrorState instead of propagating.
 */
using System;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Reflection;
using System.Xml.Serialization;
using Microsoft.Win32;
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class ConnectToDatabaseAction : ProvisioningAction
    {
        /// <summary>
        /// Registry subpath, rebuilt from the product name each time KeyNotExist is read and each
        /// time a writing Execute runs; it holds the last value computed.
        /// </summary>
        private string DMTREGISTRYPATH;
        private string database;
        private string server;
        private bool trustedConnection;
        private SqlConnection connection;
        /// <summary>
        /// Starts false, so IsExternalDataRequired runs no database query until a caller sets
        /// IsAfterLogon.
        /// </summary>
        private bool isAfterLogon = false;

        public ConnectToDatabaseAction()
            : base()
        {
            // Both constructors leave MustExecute false, so Execute only records the connected
            // state unless a caller turns execution on.
            MustExecute = false;
        }
        public ConnectToDatabaseAction(int position)
            : base(position, "ConnectToDatabaseAction")
        {
            MustExecute = false;
        }
        [XmlIgnore]
        public override bool IsExternalDataRequired
        {
            get
            {
                // The version check runs only when IsAfterLogon is set and a Connection was
                // supplied, and then its result alone decides, without the registry test.
                if (IsAfterLogon && Connection != null)
                    return CheckDBCompatibility();
                // Example: both registry values present and a last state of DatabaseConnectedState
                // gives false; a missing value or any other last state gives true.
                if (!KeyNotExist && LastExecutionState is DatabaseConnectedState)
                    return false;
                return true;
            }
        }
        [XmlIgnore]
        public bool IsAfterLogon
        {
            get
            {
                return isAfterLogon;
            }
            set
            {
                isAfterLogon = value;
            }
        }
        [XmlIgnore]
        private bool KeyNotExist
        {
            get
            {
                // The product name from the assembly's AssemblyProductAttribute picks the
                // per-product registry folder.
                AssemblyProductAttribute assemblyProductAttribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(
                    GetType().Assembly, typeof(AssemblyProductAttribute));
                DMTREGISTRYPATH = string.Format(@"Software\VB and VBA Program Settings\{0}\MenuSettings",
                    assemblyProductAttribute.Product);
                RegistryKey key = Registry.CurrentUser.OpenSubKey(DMTREGISTRYPATH);
                if (key == null)
                    return true;
                object connectionString = key.GetValue("ConnectionString");
                object odbcConnectionString = key.GetValue("OdbcConnectionString");
                // Both values must exist; having only one still counts as missing.
                if (connectionString == null || odbcConnectionString == null)
                    return true;
                return false;
            }
        }
        [XmlIgnore]
        public string Database
        {
            get
            {
                return database;
            }
            set
            {
                database = value;
            }
        }
        [XmlIgnore]
        public string Server
        {
            get
            {
                return server;
            }
            set
            {
                server = value;
            }
        }
        [XmlIgnore]
        public bool TrustedConnection
        {
            get
            {
                return trustedConnection;
            }
            set
            {
                trustedConnection = value;
            }
        }
        [XmlIgnore]
        public SqlConnection Connection
        {
            get
            {
                return connection;
            }
            set
            {
                connection = value;
            }
        }
        public override State Execute(bool force)
        {
            if (!MustExecute)
            {
                // Without force, an earlier connected state is kept as long as both registry
                // values still exist. Otherwise a new DatabaseConnectedState replaces it, and
                // nothing is written to the registry.
                if (!force && LastExecutionState is DatabaseConnectedState && !KeyNotExist)
                    return LastExecutionState;
                LastExecutionState = new DatabaseConnectedState();
                return LastExecutionState;
            }
            else
            {
                try
                {
                    ProvisioningManager.TraceSource.TraceEvent(TraceEventType.Information, 6005,
                        "Action, {0}, Execute", new[] { Name });
                    AssemblyProductAttribute assemblyProductAttribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(GetType().Assembly, typeof(AssemblyProductAttribute));
                    DMTREGISTRYPATH = string.Format(@"Software\VB and VBA Program Settings\{0}\MenuSettings", assemblyProductAttribute.Product);
                    // Opens the key writable, or creates it when absent, so the SetValue calls
                    // below can store both strings.
                    RegistryKey key = Registry.CurrentUser.OpenSubKey(DMTREGISTRYPATH, true);
                    if (key == null)
                        key = Registry.CurrentUser.CreateSubKey(DMTREGISTRYPATH);
                    OdbcConnectionStringBuilder odbcConnectionStringBuilder = new OdbcConnectionStringBuilder();
                    // The ODBC string names the SQL Server driver with SERVER and DATABASE
                    // keywords. The OLE DB string below uses the SQLOLEDB.1 provider with Initial
                    // Catalog and Data Source.
                    odbcConnectionStringBuilder.Driver = "SQL Server";
                    odbcConnectionStringBuilder["SERVER"] = Server;
                    odbcConnectionStringBuilder["DATABASE"] = Database;
                    // A generic DbConnectionStringBuilder builds the OLE DB-style string from
                    // plain keyword pairs.
                    System.Data.Common.DbConnectionStringBuilder oleDbConnectionStringBuilder = new System.Data.Common.DbConnectionStringBuilder();
                    oleDbConnectionStringBuilder["Provider"] = "SQLOLEDB.1";
                    oleDbConnectionStringBuilder["Initial Catalog"] = Database;
                    oleDbConnectionStringBuilder["Data Source"] = Server;
                    // A trusted connection adds Windows authentication to both strings; otherwise
                    // neither string carries any credential keywords.
                    if (TrustedConnection)
                    {
                        oleDbConnectionStringBuilder["Integrated Security"] = "SSPI";
                        odbcConnectionStringBuilder["Trusted_Connection"] = "Yes";
                    }
                    // Both values are written before the state changes, so a later KeyNotExist
                    // reports false.
                    key.SetValue("OdbcConnectionString", odbcConnectionStringBuilder.ConnectionString, RegistryValueKind.String);
                    key.SetValue("ConnectionString", oleDbConnectionStringBuilder.ConnectionString, RegistryValueKind.String);
                    LastExecutionState = new DatabaseConnectedState();
                }
                catch (Exception ex)
                {
                    // Any failure, including registry access, is traced at Information level and
                    // stored as an ErrorState that carries the exception message.
                    ProvisioningManager.TraceSource.TraceEvent(TraceEventType.Information, 6006,
                        "Action, {0}, Execute", new[] { Name });
                    LastExecutionState = new ErrorState(ex, ex.Message);
                }
                return LastExecutionState;
            }
        }
        /// <summary>
        /// Runs on Connection exactly as given, so the caller must have opened it. Returns false
        /// only when the scalar is longer than three characters and starts with "DMT". Null,
        /// shorter or other values return true, so settings are asked for again. Example: "DMT"
        /// followed by more text gives false; "DMT" alone gives true.
        /// </summary>
        private bool CheckDBCompatibility()
        {
            using (SqlCommand cmd = new SqlCommand("SELECT Descrizione FROM ComponenteSwAbilitata WHERE NomeCompSW = '**VERS__'", Connection))
            {
                cmd.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                string versionSas = (string)cmd.ExecuteScalar();
                if (versionSas != null && versionSas.Length > 3 && versionSas.Substring(0, 3).Equals("DMT"))
                    return false;
                else
                    return true;
            }
        }
    }
}
