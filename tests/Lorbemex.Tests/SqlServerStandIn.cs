using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using Xunit;

namespace Lorbemex.Tests
{
    /// <summary>
    /// Starts a stand-in from stubs/name/bin when none listens on its port (the test command starts
    /// them), and stops it at the end.
    /// </summary>
    public abstract class StandIn : IDisposable
    {
        private readonly List<Process> started = new List<Process>();

        /// <summary>Starts the stand-in with the port and args, unless one listens there; true when started.</summary>
        protected bool Start(string name, int port, string args)
        {
            if (Listening(port))
                return false;
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Lorbemex.slnx")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            string dll = Path.Combine(root, "stubs", name, "bin", "Debug", "net10.0", name + ".dll");
            started.Add(Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" {port} {args}") { UseShellExecute = false }));
            for (int i = 0; i < 100 && !Listening(port); i++)
                System.Threading.Thread.Sleep(200);
            return true;
        }

        private static bool Listening(int port)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect("127.0.0.1", port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public virtual void Dispose()
        {
            foreach (Process p in started)
            {
                p.Kill();
                p.WaitForExit();
            }
        }
    }

    /// <summary>
    /// The SQL Server stand-in on 127.0.0.1:1433 (sa password "Sa-Passw0rd"); one started here keeps
    /// its databases in a temporary folder.
    /// </summary>
    public class SqlServerStandIn : StandIn
    {
        public const string Server = "127.0.0.1,1433";
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), "sqldata-" + Guid.NewGuid().ToString("N"));

        public SqlServerStandIn()
        {
            Start("SqlServer", 1433, $"\"{dataDir}\" Sa-Passw0rd");
        }

        /// <summary>An sa connection to database (master for the sysadmin actions).</summary>
        public static SqlConnectionStringBuilder Builder(string database)
        {
            return new SqlConnectionStringBuilder { DataSource = Server, InitialCatalog = database, UserID = "sa", Password = "Sa-Passw0rd" };
        }

        /// <summary>A database name of its own for each test, so runs against a long-lived stand-in stay apart.</summary>
        public static string NewName(string prefix)
        {
            return prefix + "_" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>The first value sql gives as sa on database.</summary>
        public static object Scalar(string database, string sql)
        {
            using (var connection = new SqlConnection(Builder(database).ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            if (Directory.Exists(dataDir))
                Directory.Delete(dataDir, true);
        }
    }

    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlServerStandIn>
    {
    }
}
