/*
 * Reads a SQL Server instance's product version and edition with a SERVERPROPERTY query and
 * exposes them as properties. The edition text is never stored: BuildHash turns it into a Base64
 * SHA-1 digest, and each IsEditionN property compares that digest with one of the stored constants
 * through CheckEdition. The three GetServerProperties overloads form a chain: the credentials
 * overload builds a connection string for the master database, the string overload adds a
 * connection timeout and opens the connection, and the connection overload runs the query, stores
 * the results and raises change events. Until a row has been read, ProductVersion is null and
 * every edition flag is false.
 */
#region Using

using System;
using System.Data;
using System.Data.SqlClient;
using Lorbemex.Provisioning;
using System.Security.Cryptography;
using System.Text;

#endregion

namespace Lorbemex.LorvaRex.Provisioning
{
    public class MsSqlServerVersioning
    {
        #region Editions Fields

        /// <summary>
        /// Each constant is a Base64 SHA-1 digest in the form BuildHash produces, so edition checks
        /// compare digests rather than edition names.
        /// </summary>
        public const string edition1 = "xCot91Q4pslCyeUfmZBbgcevkM8=";
        public const string edition2 = "eOgZVPXXFez9Rcf65ZXXkIxH2VY=";
        public const string edition3 = "gMA0tAHXvzStyodiBEKRyW3GwF8=";
        public const string edition4 = "WTR9k8/3k/E4+tlOul7OW2HionU=";
        public const string edition5 = "5UIUyehVtbdN1U4JUbQv94oGBzQ=";

        /// <summary>
        /// Base64 digest of the last edition read; it stays null until GetServerProperties reads a
        /// row.
        /// </summary>
        private string currentEdition;

        #endregion

        #region Events

        public event EventHandler IsEdition1Changed;
        public event EventHandler IsEdition2Changed;
        public event EventHandler ProductVersionChanged;

        #endregion

        #region Properties

        public bool IsEdition1
        {
            // The null check returns false before CheckEdition, which would otherwise pass null to
            // Convert.FromBase64String and throw.
            get { return currentEdition == null ? false : CheckEdition(edition1); }
        }

        public bool IsEdition2
        {
            get { return currentEdition == null ? false : CheckEdition(edition2); }
        }

        public bool IsEdition3
        {
            get { return currentEdition == null ? false : CheckEdition(edition3); }
        }

        public bool IsEdition4
        {
            get { return currentEdition == null ? false : CheckEdition(edition4); }
        }

        public bool IsEdition5
        {
            get { return currentEdition == null ? false : CheckEdition(edition5); }
        }

        private string currentProductVersion;

        public string ProductVersion
        {
            get { return currentProductVersion; }
        }

        private Version currentProductVersionNumber;

        /// <summary>
        /// Parsed lazily from ProductVersion and cached until the next read clears it; for
        /// "10.50.1600.1" it gives Major 10, Minor 50, Build 1600, Revision 1, and a null
        /// ProductVersion makes the Version constructor throw.
        /// </summary>
        public Version ProductVersionNumber
        {
            get
            {
                if (currentProductVersionNumber == null)
                    currentProductVersionNumber = new Version(ProductVersion);
                return currentProductVersionNumber;
            }
        }

        #endregion

        #region Exceptions
        
        public class ServerPropertiesException : Exception
        {
            public ServerPropertiesException(string message)
                : base(message)
            {
            }

            public ServerPropertiesException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Expects an open connection; CloseConnection closes it when the reader is disposed. The
        /// events fire only after all three fields are updated, so handlers read the new values.
        /// </summary>
        public void GetServerProperties(SqlConnection connection)
        {
            using
                (
                    SqlCommand command =
                        new SqlCommand(
                            @"SELECT  SERVERPROPERTY('productversion') AS PRODUCT_VERSION, SERVERPROPERTY('productlevel') AS PRODUCT_LEVEL, SERVERPROPERTY('edition') AS EDITION",
                            connection))
            {
                // The command timeout comes from shared registry settings.
                command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                using
                    (SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection))
                {
                    if (reader.Read())
                    {
                        // A DBNull column value would make this string cast throw.
                        currentProductVersion = (string) reader["PRODUCT_VERSION"];
                        // Clearing the cache makes ProductVersionNumber parse the new version
                        // string.
                        currentProductVersionNumber = null;
                        currentEdition = BuildHash((string) reader["EDITION"]);
                        if (ProductVersionChanged != null)
                            ProductVersionChanged(this, EventArgs.Empty);
                        if (IsEdition1Changed != null)
                            IsEdition1Changed(this, EventArgs.Empty);
                        if (IsEdition2Changed != null)
                            IsEdition2Changed(this, EventArgs.Empty);
                    }
                    else
                        throw new ServerPropertiesException("Server Properties Read Error.");
                }
            }
        }

        public void GetServerProperties(string connectionString)
        {
            // Adds the timeout setting, so "Data Source=srv" with a timeout of 15 becomes "Data
            // Source=srv;Connection Timeout=15;".
            connectionString = string.Format(connectionString + ";Connection Timeout={0};",
                ProvisioningRegistrySettings.Instance.ConnectionTimeout.ToString());
            SqlConnection connection = new SqlConnection(connectionString);
            try
            {
                connection.Open();
                GetServerProperties(connection);
            }
            catch (Exception ex)
            {
                // Open failures and inner ServerPropertiesExceptions are all rewrapped here, so
                // callers get one exception type.
                throw new ServerPropertiesException("Server Properties Error.", ex);
            }
            finally
            {
                // The reader's CloseConnection has usually closed the connection already; it is
                // closed here only if still open.
                if (connection.State == ConnectionState.Open)
                    connection.Close();
            }
        }

        /// <summary>
        /// Targets the master database; a null user name or password leaves the builder's default
        /// for that key.
        /// </summary>
        public void GetServerProperties(string serverName, bool integratedSecurity, string userName, string password)
        {
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();

            csb.DataSource = serverName;
            csb.IntegratedSecurity = integratedSecurity;
            if (userName != null)
                csb.UserID = userName;
            if (password != null)
                csb.Password = password;
            csb.InitialCatalog = "master";

            GetServerProperties(csb.ConnectionString);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Compares the two decoded digests byte by byte over the length of the current one; both
        /// are 20 bytes when built by BuildHash.
        /// </summary>
        private bool CheckEdition(string edition)
        {
            byte[] hash1 = Convert.FromBase64String(currentEdition);
            byte[] hash2 = Convert.FromBase64String(edition);
            for (int i = 0; i < hash1.Length; i++)
                if (hash1[i] != hash2[i])
                    return false;
            return true;
        }

        /// <summary>
        /// Hashes the UTF-16 little-endian bytes of the text with SHA-1 and returns the 20-byte
        /// digest as a 28-character Base64 string.
        /// </summary>
        private string BuildHash(string text)
        {
            byte[] hash;
            UnicodeEncoding encoding = new UnicodeEncoding();
            byte[] message = encoding.GetBytes(text);
            SHA1Managed hashString = new SHA1Managed();
            hash = hashString.ComputeHash(message);
            return Convert.ToBase64String(hash);
        }

        #endregion
    }
}
