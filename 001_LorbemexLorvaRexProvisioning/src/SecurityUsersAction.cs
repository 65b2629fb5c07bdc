/*
 * Creates a user through a sysadmin connection. It switches the session to DatabaseName, calls the
 * create_user stored procedure, then runs an embedded SQL script in a transaction. The script gets
 * the user's XOR-transformed password, trust flag, domain and a default JPEG picture. Callers fill
 * SysAdminConnectionStringBuilder, which must target master, and set the user properties before
 * Execute. Failures after the master check become an ErrorState in LastExecutionState. The master
 * check itself throws. With MustExecute false, no database work is done.
 */
using System;
using System.Linq;
using Lorbemex.Provisioning;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class SecurityUsersAction : ProvisioningAction
    {
        private const int ExecutingActionEventId = 11001;
        private const int ExecutingActionFailedEventId = 11002;

        private string domainName;
        private string userName;
        private string password;
        private string databaseName;
        /// <summary>
        /// The builder is created in each constructor and exposed read-only, so callers fill in
        /// server and credentials but cannot swap the instance.
        /// </summary>
        private SqlConnectionStringBuilder sysAdminConnectionStringBuilder;

        public SecurityUsersAction()
            : base()
        {
            sysAdminConnectionStringBuilder = new SqlConnectionStringBuilder();
            // As in RegistryAction, nothing runs against the server until MustExecute is set to
            // true.
            this.MustExecute = false;
        }

        public SecurityUsersAction(int position)
            : base(position, "SecurityUsersAction")
        {
            sysAdminConnectionStringBuilder = new SqlConnectionStringBuilder();
            this.MustExecute = false;
        }

        [XmlIgnore]
        public override bool IsExternalDataRequired
        {
            // Unlike RegistryAction, having no state yet counts as not requiring data. Only a
            // recorded state other than SecurityUserCreatedState, such as ErrorState, returns
            // true.
            get { return LastExecutionState == null || LastExecutionState is SecurityUserCreatedState ? false : true; }
        }

        [XmlIgnore]
        public string DomainName
        {
            get { return domainName; }
            set { domainName = value; }
        }

        [XmlIgnore]
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        [XmlIgnore]
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        [XmlIgnore]
        public string DatabaseName
        {
            get { return databaseName; }
            set { databaseName = value; }
        }

        [XmlIgnore]
        public SqlConnectionStringBuilder SysAdminConnectionStringBuilder
        {
            get { return sysAdminConnectionStringBuilder; }
        }


        #region IAction Membri di

        public override State Execute(bool force)
        {
            if (!this.MustExecute)
            {
                // force only decides whether a fresh SecurityUserCreatedState replaces the stored
                // one. No connection is opened.
                if (!force && LastExecutionState is SecurityUserCreatedState)
                    return LastExecutionState;
                else
                {
                    LastExecutionState = new SecurityUserCreatedState();
                    return LastExecutionState;
                }
            }

            // string.Compare is case-sensitive here, so "Master" also fails. This check throws
            // instead of returning an ErrorState, because it runs before any try block.
            if (string.Compare(SysAdminConnectionStringBuilder.InitialCatalog, "master") != 0)
                throw new InitialCatalogMasterException();

            // This overwrites ConnectTimeout on the caller's builder with the registry setting on
            // every run.
            SysAdminConnectionStringBuilder.ConnectTimeout = Lorbemex.Provisioning.ProvisioningRegistrySettings.Instance.ConnectionTimeout;

            using (SqlConnection connection = new SqlConnection(SysAdminConnectionStringBuilder.ConnectionString))
            {
                try
                {
                    connection.Open();

                    ProvisioningManager.TraceSource.TraceEvent(TraceEventType.Information, ExecutingActionEventId, "Action, {0}, Execute", this.Name);

                    using (SqlCommand command = new SqlCommand())
                    {
                        command.CommandTimeout = Lorbemex.Provisioning.ProvisioningRegistrySettings.Instance.CommandTimeout;
                        command.Connection = connection;
                        command.CommandType = CommandType.Text;
                        // Closing brackets are doubled so the name stays one bracketed identifier.
                        // For example, a]b becomes [a]]b]. A null DatabaseName becomes an empty
                        // name. USE keeps its effect on the session, so the calls that follow run
                        // in that database.
                        command.CommandText = string.Format("USE [{0}];", (DatabaseName ?? string.Empty).Replace("]", "]]"));
                        command.ExecuteNonQuery();
                    }
                    // create_user runs before the transaction starts, so a later failure in the
                    // script does not undo it.
                    this.CreateUserForServer(connection);
                    // The transaction covers only the embedded script, and success is recorded
                    // only after Commit.
                    SqlTransaction transaction = connection.BeginTransaction();
                    try
                    {
                        this.CreateUserForLorbemex(connection, transaction);

                        transaction.Commit();
                        LastExecutionState = new SecurityUserCreatedState();
                    }
                    catch (Exception ex)
                    {
                        // If Rollback itself throws, the outer catch records the error in its
                        // place.
                        transaction.Rollback();
                        LastExecutionState = new ErrorState(ex, "Creazione utente");
                    }
                    
                }
                catch (Exception ex)
                {
                    // Failures in Open, USE, create_user or Rollback are traced with event id
                    // 11002. Script failures that roll back cleanly are not traced.
                    ProvisioningManager.TraceSource.TraceEvent(TraceEventType.Information, ExecutingActionFailedEventId, "Action, {0}, Execute", this.Name);
                    LastExecutionState = new ErrorState(ex, "Creazione utente");
                }
                finally
                {
                    if( connection.State == ConnectionState.Open )
                        connection.Close();
                }
            }
            return LastExecutionState;
        }
        #endregion

        /// <summary>
        /// Runs the create_user procedure with the login name and plain password. A null Password
        /// is sent as DBNull.
        /// </summary>
        private void CreateUserForServer(SqlConnection connection)
        {
            SqlParameter userNameParameter = new SqlParameter("@username", SqlDbType.NVarChar);
            userNameParameter.Direction = ParameterDirection.Input;

            if (SysAdminConnectionStringBuilder.IntegratedSecurity)
            {
                userNameParameter.Value = string.Format(@"{0}\{1}", DomainName, UserName);
            }
            else
            {
                userNameParameter.Value = UserName;
            }

            SqlParameter passwordParameter = new SqlParameter("@password", SqlDbType.NVarChar);
            passwordParameter.Direction = ParameterDirection.Input;
            if( Password != null )
            {
                passwordParameter.Value = Password;
            }
            else
            {
                passwordParameter.Value = System.DBNull.Value;
            }

            using (SqlCommand command = new SqlCommand())
            {
                command.CommandTimeout = Lorbemex.Provisioning.ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.Connection = connection;
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(userNameParameter);
                command.Parameters.Add(passwordParameter);
                command.CommandText = "create_user";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Binds five named parameters for the embedded CreateUser script and runs it on the
        /// caller's transaction. Null Password and DomainName are sent as DBNull.
        /// </summary>
        private void CreateUserForLorbemex(SqlConnection connection, SqlTransaction transaction)
        {
            SqlParameter userNameParameter = new SqlParameter("@username", SqlDbType.NVarChar);
            SqlParameter passwordParameter = new SqlParameter("@password", SqlDbType.NVarChar);
            SqlParameter trusteConnectionParameter = new SqlParameter("@istrusted", SqlDbType.Bit);
            SqlParameter domainParameter = new SqlParameter("@domain", SqlDbType.NVarChar);
            SqlParameter pictureParameter = new SqlParameter("@picture", SqlDbType.Image);

            userNameParameter.Direction = ParameterDirection.Input;
            passwordParameter.Direction = ParameterDirection.Input;
            trusteConnectionParameter.Direction = ParameterDirection.Input;
            domainParameter.Direction = ParameterDirection.Input;
            pictureParameter.Direction = ParameterDirection.Input;

            userNameParameter.Value = UserName;

            if (Password != null)
            {
                // Unlike create_user, which gets the plain password, the script gets it after
                // CryptString.
                passwordParameter.Value = CryptString(Password);
            }
            else
            {
                passwordParameter.Value = System.DBNull.Value;
            }

            // @istrusted mirrors the sysadmin builder's setting, not a property of the new user.
            trusteConnectionParameter.Value = SysAdminConnectionStringBuilder.IntegratedSecurity;

            if (DomainName != null)
            {
                domainParameter.Value = DomainName;
            }
            else
            {
                domainParameter.Value = System.DBNull.Value;
            }

            // The generic_person resource image is encoded as JPEG on every call, and its bytes go
            // in as @picture.
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            Lorbemex.LorvaRex.Provisioning.Properties.Resources.generic_person.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
            pictureParameter.Value = stream.ToArray();

            using (SqlCommand command = new SqlCommand())
            {
                command.CommandTimeout = Lorbemex.Provisioning.ProvisioningRegistrySettings.Instance.CommandTimeout;
                command.Transaction = transaction;
                command.Connection = connection;
                command.CommandType = CommandType.Text;

                command.Parameters.Add(userNameParameter);
                command.Parameters.Add(passwordParameter);
                command.Parameters.Add(trusteConnectionParameter);
                command.Parameters.Add(domainParameter);
                command.Parameters.Add(pictureParameter);

                // The SQL text is loaded by resource name through DbAreaUtility.GetScript and uses
                // the parameter names bound above.
                command.CommandText = DbAreaUtility.GetScript("Lorbemex.LorvaRex.Provisioning.SecurityUsersArea.CreateUser.sql");
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// XORs each character with 150, the same transform as RegistryAction.XOrConverter. For
        /// example, "ab" gives characters 0xF7 and 0xF4. An empty input returns null, not an empty
        /// string, because strOutput starts as null.
        /// </summary>
        private string CryptString(string strInput)
        {
            string strOutput = null;
            for (int i = 0; i < strInput.Length; i++)
                strOutput += Convert.ToChar(Convert.ToInt32(strInput.Substring(i, 1).ToCharArray(0, 1)[0]) ^ 150);
            return strOutput;
        }
    }
}
