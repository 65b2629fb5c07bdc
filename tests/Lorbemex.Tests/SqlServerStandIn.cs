using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using Xunit;

namespace Lorbemex.Tests
{
    /// <summary>
    /// Connects to the SQL Server stand-in (127.0.0.1:1433, sa password "Sa-Passw0rd") that the test
    /// command starts; if none is listening it is started here from stubs/SqlServer/bin with a temporary
    /// data folder and stopped at the end.
    /// </summary>
    public class SqlServerStandIn : IDisposable
    {
        public const string Server = "127.0.0.1,1433";
        private Process started;
        private string dataDir;

        public SqlServerStandIn()
        {
            if (Listening())
                return;
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Lorbemex.slnx")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            string dll = Path.Combine(root, "stubs", "SqlServer", "bin", "Debug", "net10.0", "SqlServer.dll");
            dataDir = Path.Combine(Path.GetTempPath(), "sqldata-" + Guid.NewGuid().ToString("N"));
            started = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" 1433 \"{dataDir}\" Sa-Passw0rd") { UseShellExecute = false });
            for (int i = 0; i < 100 && !Listening(); i++)
                System.Threading.Thread.Sleep(200);
        }

        private static bool Listening()
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect("127.0.0.1", 1433);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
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

        public void Dispose()
        {
            if (started == null)
                return;
            started.Kill();
            started.WaitForExit();
            Directory.Delete(dataDir, true);
        }
    }

    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlServerStandIn>
    {
    }
}
