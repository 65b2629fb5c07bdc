// Stands in for Microsoft SQL Server: the server's state (databases as SQLite files, logins) and its TCP listener.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    public sealed class Login
    {
        public string Name; public string Password; public bool IsWindows; public bool Sysadmin; public string DefaultDb; public DateTime Created;
    }

    public sealed class Server
    {
        public readonly string DataFolder;
        public readonly string BackupFolder;
        public readonly string SaPassword;
        public readonly object Lock = new object();
        public const string Version = "13.0.5026.0";
        public const string VersionText = "Microsoft SQL Server 2016 (SP2) (KB4052908) - 13.0.5026.0 (X64) \n\tStand-in on SQLite\n\tDeveloper Edition (64-bit)";
        private int spid = 50;

        public Server(string dataFolder, string saPassword)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            BackupFolder = Path.Combine(DataFolder, "backup");
            SaPassword = saPassword;
            Directory.CreateDirectory(DataFolder);
            Directory.CreateDirectory(BackupFolder);
            using (var m = new Db(DbPath("master")))
            {
                m.Exec("CREATE TABLE IF NOT EXISTS __logins (name TEXT PRIMARY KEY COLLATE NOCASE, password TEXT, is_windows INTEGER, sysadmin INTEGER, default_db TEXT, created TEXT)");
                m.Exec("CREATE TABLE IF NOT EXISTS __databases (name TEXT PRIMARY KEY COLLATE NOCASE, database_id INTEGER, compatibility_level INTEGER, created TEXT)");
            }
            foreach (string sys in new[] { "master", "tempdb", "model", "msdb" }) RegisterDatabase(sys);
            using (var msdb = new Db(DbPath("msdb")))
            {
                msdb.Exec(@"CREATE TABLE IF NOT EXISTS sysjobs (job_id uniqueidentifier PRIMARY KEY, originating_server_id int, name nvarchar(128) COLLATE NOCASE NOT NULL, enabled tinyint, description nvarchar(512), start_step_id int, category_id int, owner_sid varbinary(85), notify_level_eventlog int, notify_level_email int, notify_level_netsend int, notify_level_page int, delete_level int, date_created datetime, date_modified datetime, version_number int);
CREATE TABLE IF NOT EXISTS sysjobsteps (job_id uniqueidentifier, step_id int, step_name nvarchar(128) COLLATE NOCASE, subsystem nvarchar(40), command nvarchar(2147483647), flags int, database_name nvarchar(128), on_success_action tinyint, on_success_step_id int, on_fail_action tinyint, on_fail_step_id int, retry_attempts int, retry_interval int, output_file_name nvarchar(200), last_run_outcome int, last_run_date int, last_run_time int, PRIMARY KEY (job_id, step_id));
CREATE TABLE IF NOT EXISTS sysschedules (schedule_id INTEGER PRIMARY KEY AUTOINCREMENT, schedule_uid uniqueidentifier, originating_server_id int, name nvarchar(128) COLLATE NOCASE, owner_sid varbinary(85), enabled int, freq_type int, freq_interval int, freq_subday_type int, freq_subday_interval int, freq_relative_interval int, freq_recurrence_factor int, active_start_date int, active_end_date int, active_start_time int, active_end_time int, date_created datetime, date_modified datetime, version_number int);
CREATE TABLE IF NOT EXISTS sysjobschedules (schedule_id int, job_id uniqueidentifier, next_run_date int, next_run_time int);
CREATE TABLE IF NOT EXISTS sysjobservers (job_id uniqueidentifier, server_id int, last_run_outcome tinyint, last_outcome_message nvarchar(4000), last_run_date int, last_run_time int, last_run_duration int);
CREATE TABLE IF NOT EXISTS sysjobhistory (instance_id INTEGER PRIMARY KEY AUTOINCREMENT, job_id uniqueidentifier, step_id int, step_name nvarchar(128), message nvarchar(4000), run_status int, run_date int, run_time int);");
            }
        }

        public int NextSpid() => Interlocked.Increment(ref spid);

        public string DbPath(string name) => Path.Combine(DataFolder, name + ".sqlite");

        /// <summary>Databases are the *.sqlite files of the data folder.</summary>
        public List<string> DatabaseNames()
        {
            return Directory.GetFiles(DataFolder, "*.sqlite").Select(f => Path.GetFileNameWithoutExtension(f)).ToList();
        }

        public string FindDatabase(string name)
        {
            if (name == null) return null;
            return DatabaseNames().FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
        }

        public void RegisterDatabase(string name)
        {
            lock (Lock)
                using (var m = new Db(DbPath("master")))
                {
                    if (m.Query("SELECT 1 FROM __databases WHERE name = @n", p => name).Rows.Count > 0) return;
                    m.Exec("INSERT INTO __databases (name, database_id, compatibility_level, created) VALUES (@n, (SELECT IFNULL(MAX(database_id), 0) + 1 FROM __databases), 130, @c)",
                        p => p == "@n" ? (object)name : DateTime.Now);
                    if (!File.Exists(DbPath(name))) using (new Db(DbPath(name))) { }
                }
        }

        /// <summary>Rows of (name, database_id, compatibility_level, created) for every database file present.</summary>
        public List<object[]> DatabaseRows()
        {
            var names = DatabaseNames();
            foreach (string n in names) RegisterDatabase(n);
            using (var m = new Db(DbPath("master")))
            {
                var rs = m.Query("SELECT name, database_id, compatibility_level, created FROM __databases ORDER BY database_id");
                return rs.Rows.Where(r => names.Any(n => string.Equals(n, (string)r[0], StringComparison.OrdinalIgnoreCase))).ToList();
            }
        }

        public void SetCompatibility(string db, long level)
        {
            using (var m = new Db(DbPath("master")))
                m.Exec("UPDATE __databases SET compatibility_level = @l WHERE name = @n", p => p == "@l" ? (object)level : db);
        }

        public List<Login> Logins()
        {
            // The sa login is built from the password given at startup and any sa row in __logins
            // is skipped, so UpdateLogin on sa finds the login but changes no row and sa keeps its
            // startup password, whereas in SQL Server ALTER LOGIN sa changes the stored password.
            var list = new List<Login> { new Login { Name = "sa", Password = SaPassword, Sysadmin = true, DefaultDb = "master", Created = new DateTime(2016, 1, 1) } };
            using (var m = new Db(DbPath("master")))
                foreach (var r in m.Query("SELECT name, password, is_windows, sysadmin, default_db, created FROM __logins ORDER BY created").Rows)
                {
                    if (string.Equals((string)r[0], "sa", StringComparison.OrdinalIgnoreCase)) continue;
                    list.Add(new Login { Name = (string)r[0], Password = (string)r[1], IsWindows = (long)r[2] != 0, Sysadmin = (long)r[3] != 0, DefaultDb = (string)r[4], Created = Values.ToDateTime(r[5], null) });
                }
            return list;
        }

        public Login FindLogin(string name) => Logins().FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));

        public void AddLogin(string name, string password, bool windows, string defaultDb)
        {
            lock (Lock)
            {
                if (FindLogin(name) != null) throw new SqlError(15025, "The server principal '" + name + "' already exists.");
                using (var m = new Db(DbPath("master")))
                    m.Exec("INSERT INTO __logins (name, password, is_windows, sysadmin, default_db, created) VALUES (@n, @p, @w, 0, @d, @c)", p =>
                        p == "@n" ? name : p == "@p" ? password : p == "@w" ? (object)(windows ? 1L : 0L) : p == "@d" ? (object)(defaultDb ?? "master") : DateTime.Now);
            }
        }

        public void UpdateLogin(string name, string column, object value)
        {
            if (FindLogin(name) == null) throw new SqlError(15151, "Cannot alter the login '" + name + "', because it does not exist or you do not have permission.");
            using (var m = new Db(DbPath("master")))
                m.Exec("UPDATE __logins SET " + column + " = @v WHERE name = @n", p => p == "@v" ? value : name);
        }

        public void DropLogin(string name)
        {
            if (FindLogin(name) == null) throw new SqlError(15151, "Cannot drop the login '" + name + "', because it does not exist or you do not have permission.");
            using (var m = new Db(DbPath("master")))
                m.Exec("DELETE FROM __logins WHERE name = @n", p => name);
        }

        /// <summary>
        /// A backup path is placed under the backup folder instead of being used as given, as SQL
        /// Server would: "C:\bak\x.bak" becomes "C:/bak/x.bak", then "C/bak/x.bak", then
        /// BackupFolder/C/bak/x.bak, with the drive letter kept as a folder, and only a path that
        /// starts with a slash after the conversion is kept unchanged.
        /// </summary>
        public string MapPath(string path)
        {
            string p = path.Replace('\\', '/');
            if (p.StartsWith("/")) return p;
            if (p.Length >= 2 && p[1] == ':') p = p.Substring(0, 1) + p.Substring(2);
            return Path.Combine(BackupFolder, p.TrimStart('/'));
        }

        public void Listen(int port)
        {
            // It binds only to the loopback address, so only clients on this machine can connect,
            // while SQL Server can listen on every address of the machine.
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port + ", data in " + DataFolder);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                client.NoDelay = true;
                var t = new Thread(() =>
                {
                    using (var s = new Session(this, client)) s.Run();
                }) { IsBackground = true };
                t.Start();
            }
        }
    }

    public static class Program
    {
        public static bool Verbose = Environment.GetEnvironmentVariable("SQLSTANDIN_TRACE") == "1";

        public static int Main(string[] args)
        {
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            TdsWriter.Ansi = System.Text.Encoding.GetEncoding(1252);
            SQLitePCL.Batteries_V2.Init();
            int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
            string folder = args.Length > 1 ? args[1] : "./sqldata";
            string pwd = args.Length > 2 ? args[2] : "Sa-Passw0rd";
            new Server(folder, pwd).Listen(port);
            return 0;
        }
    }
}
