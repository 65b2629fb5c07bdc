// Stands in for Microsoft SQL Server: catalog views and built-in functions, computed from the server's real state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SQLitePCL;

namespace SqlServerStandIn
{
    public sealed partial class Session
    {
        private sealed class Catalog { public string Columns; public Func<Session, string, IEnumerable<object[]>> Rows; }

        private static readonly Dictionary<string, Catalog> Catalogs = new Dictionary<string, Catalog>(StringComparer.OrdinalIgnoreCase)
        {
            ["sys.databases"] = new Catalog
            {
                Columns = "name nvarchar(128), database_id int, source_database_id int, owner_sid varbinary(85), create_date datetime, compatibility_level tinyint, collation_name nvarchar(128), user_access tinyint, user_access_desc nvarchar(60), is_read_only bit, state tinyint, state_desc nvarchar(60), recovery_model tinyint, recovery_model_desc nvarchar(60)",
                Rows = (s, db) => s.srv.DatabaseRows().Select(r => new object[] { r[0], r[1], null, null, r[3], r[2], "SQL_Latin1_General_CP1_CI_AS", 0L, "MULTI_USER", 0L, 0L, "ONLINE", 1L, "FULL" })
            },
            ["sys.sysdatabases"] = new Catalog
            {
                Columns = "name nvarchar(128), dbid smallint, sid varbinary(85), mode smallint, status int, status2 int, crdate datetime, reserved datetime, category int, cmptlevel tinyint, filename nvarchar(260), version smallint",
                Rows = (s, db) => s.srv.DatabaseRows().Select(r => new object[] { r[0], r[1], null, 0L, 65536L, 0L, r[3], null, 0L, r[2], s.srv.DbPath((string)r[0]), 852L })
            },
            ["sys.master_files"] = new Catalog
            {
                Columns = "database_id int, file_id int, type tinyint, type_desc nvarchar(60), name nvarchar(128), physical_name nvarchar(260), state_desc nvarchar(60), size int",
                Rows = (s, db) => s.srv.DatabaseRows().Select(r => new object[] { r[1], 1L, 0L, "ROWS", r[0], s.srv.DbPath((string)r[0]), "ONLINE", new FileInfo(s.srv.DbPath((string)r[0])).Length / 8192 })
            },
            ["sys.syslogins"] = new Catalog
            {
                Columns = "sid varbinary(85), status smallint, createdate datetime, updatedate datetime, accdate datetime, totcpu int, totio int, spacelimit int, timelimit int, resultlimit int, name nvarchar(128), dbname nvarchar(128), password nvarchar(128), language nvarchar(128), denylogin int, hasaccess int, isntname int, isntgroup int, isntuser int, sysadmin int, securityadmin int, serveradmin int, setupadmin int, processadmin int, diskadmin int, dbcreator int, bulkadmin int, loginname nvarchar(128)",
                Rows = (s, db) => s.srv.Logins().Select(l => new object[] { System.Text.Encoding.Unicode.GetBytes(l.Name), 9L, l.Created, l.Created, l.Created, 0L, 0L, 0L, 0L, 0L, l.Name, l.DefaultDb ?? "master", null, "us_english", 0L, 1L, l.IsWindows ? 1L : 0L, 0L, l.IsWindows ? 1L : 0L, l.Sysadmin ? 1L : 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, l.Name })
            },
            ["sys.server_principals"] = new Catalog
            {
                Columns = "name nvarchar(128), principal_id int, sid varbinary(85), type char(1), type_desc nvarchar(60), is_disabled bit, create_date datetime, modify_date datetime, default_database_name nvarchar(128), default_language_name nvarchar(128)",
                Rows = (s, db) => s.srv.Logins().Select((l, k) => new object[] { l.Name, (long)(k + 1), System.Text.Encoding.Unicode.GetBytes(l.Name), l.IsWindows ? "U" : "S", l.IsWindows ? "WINDOWS_LOGIN" : "SQL_LOGIN", 0L, l.Created, l.Created, l.DefaultDb ?? "master", "us_english" })
            },
            ["sys.sql_logins"] = new Catalog
            {
                Columns = "name nvarchar(128), principal_id int, sid varbinary(85), type char(1), type_desc nvarchar(60), is_disabled bit, create_date datetime, default_database_name nvarchar(128), is_policy_checked bit, is_expiration_checked bit",
                Rows = (s, db) => s.srv.Logins().Where(l => !l.IsWindows).Select((l, k) => new object[] { l.Name, (long)(k + 1), System.Text.Encoding.Unicode.GetBytes(l.Name), "S", "SQL_LOGIN", 0L, l.Created, l.DefaultDb ?? "master", 0L, 0L })
            },
            ["sys.dm_server_services"] = new Catalog
            {
                Columns = "servicename nvarchar(256), startup_type int, startup_type_desc nvarchar(256), status int, status_desc nvarchar(256), process_id int, last_startup_time datetime, service_account nvarchar(256), filename nvarchar(256), is_clustered nvarchar(1)",
                Rows = (s, db) => new[]
                {
                    new object[] { "SQL Server (MSSQLSERVER)", 2L, "Automatic", 4L, "Running", (long)Environment.ProcessId, StartTime, Environment.UserName, Environment.ProcessPath, "N" },
                    new object[] { "SQL Server Agent (MSSQLSERVER)", 2L, "Automatic", 4L, "Running", (long)Environment.ProcessId, StartTime, Environment.UserName, Environment.ProcessPath, "N" },
                }
            },
            ["sys.tables"] = ObjectCatalog("U"),
            ["sys.views"] = ObjectCatalog("V"),
            ["sys.procedures"] = ObjectCatalog("P"),
            ["sys.objects"] = ObjectCatalog(null),
            ["sys.all_objects"] = ObjectCatalog(null),
            ["sys.sysobjects"] = new Catalog
            {
                Columns = "name nvarchar(128), id int, xtype char(2), uid smallint, info smallint, status int, parent_obj int, crdate datetime, type char(2), userstat smallint, sysstat smallint, category int",
                Rows = (s, db) => s.Objects(db).Select(o => new object[] { o.Name, o.Id, o.Type, 1L, 0L, 0L, 0L, o.Created, o.Type, 0L, 0L, 0L })
            },
            ["sys.columns"] = new Catalog
            {
                Columns = "object_id int, name nvarchar(128), column_id int, system_type_id tinyint, user_type_id int, max_length smallint, precision tinyint, scale tinyint, is_nullable bit, is_identity bit, is_computed bit, default_object_id int",
                Rows = (s, db) => s.Columns(db).Select(c => new object[] { c.ObjectId, c.Name, c.Ordinal, 0L, 0L, c.MaxLength, (long)c.Type.Precision, (long)c.Type.Scale, c.Nullable ? 1L : 0L, c.Identity ? 1L : 0L, 0L, 0L })
            },
            ["sys.syscolumns"] = new Catalog
            {
                Columns = "name nvarchar(128), id int, xtype tinyint, typestat tinyint, xusertype smallint, length smallint, colid smallint, isnullable int, prec smallint, scale int",
                Rows = (s, db) => s.Columns(db).Select(c => new object[] { c.Name, c.ObjectId, 0L, 0L, 0L, c.MaxLength, c.Ordinal, c.Nullable ? 1L : 0L, (long)c.Type.Precision, (long)c.Type.Scale })
            },
            ["sys.schemas"] = new Catalog
            {
                Columns = "name nvarchar(128), schema_id int, principal_id int",
                Rows = (s, db) => new[] { new object[] { "dbo", 1L, 1L }, new object[] { "guest", 2L, 2L }, new object[] { "INFORMATION_SCHEMA", 3L, 3L }, new object[] { "sys", 4L, 4L } }
            },
            ["sys.types"] = new Catalog
            {
                Columns = "name nvarchar(128), system_type_id tinyint, user_type_id int, schema_id int, max_length smallint, precision tinyint, scale tinyint, is_nullable bit, is_user_defined bit",
                Rows = (s, db) => s.OnDb(db, "SELECT name, base, nullable FROM __tsql_types").Select(r => new object[] { r[0], 0L, (long)ObjectId((string)r[0]), 1L, 0L, 0L, 0L, r[2] == null ? 1L : r[2], 1L })
            },
            ["sys.systypes"] = new Catalog
            {
                Columns = "name nvarchar(128), xtype tinyint, xusertype smallint, uid smallint, length smallint, allownulls bit",
                Rows = (s, db) => s.OnDb(db, "SELECT name, base, nullable FROM __tsql_types").Select(r => new object[] { r[0], 0L, 257L, 1L, 0L, r[2] == null ? 1L : r[2] })
            },
            ["sys.database_principals"] = new Catalog
            {
                Columns = "name nvarchar(128), principal_id int, type char(1), type_desc nvarchar(60), default_schema_name nvarchar(128), create_date datetime, sid varbinary(85)",
                Rows = (s, db) => s.Users(db).Select((u, k) => new object[] { u.Item1, (long)(k + 1), u.Item2 != null && u.Item2.Contains("\\") ? "U" : "S", u.Item2 != null && u.Item2.Contains("\\") ? "WINDOWS_USER" : "SQL_USER", "dbo", u.Item3, u.Item2 == null ? null : System.Text.Encoding.Unicode.GetBytes(u.Item2) })
            },
            ["sys.sysusers"] = new Catalog
            {
                Columns = "uid smallint, status smallint, name nvarchar(128), sid varbinary(85), createdate datetime, islogin int, isntname int, issqluser int",
                Rows = (s, db) => s.Users(db).Select((u, k) => new object[] { (long)(k + 1), 2L, u.Item1, u.Item2 == null ? null : System.Text.Encoding.Unicode.GetBytes(u.Item2), u.Item3, 1L, u.Item2 != null && u.Item2.Contains("\\") ? 1L : 0L, u.Item2 != null && !u.Item2.Contains("\\") ? 1L : 0L })
            },
            ["information_schema.tables"] = new Catalog
            {
                Columns = "TABLE_CATALOG nvarchar(128), TABLE_SCHEMA nvarchar(128), TABLE_NAME nvarchar(128), TABLE_TYPE varchar(10)",
                Rows = (s, db) => s.Objects(db).Where(o => o.Type == "U" || o.Type == "V").Select(o => new object[] { db, "dbo", o.Name, o.Type == "U" ? "BASE TABLE" : "VIEW" })
            },
            ["information_schema.views"] = new Catalog
            {
                Columns = "TABLE_CATALOG nvarchar(128), TABLE_SCHEMA nvarchar(128), TABLE_NAME nvarchar(128), VIEW_DEFINITION nvarchar(4000)",
                Rows = (s, db) => s.Objects(db).Where(o => o.Type == "V").Select(o => new object[] { db, "dbo", o.Name, o.Sql })
            },
            ["information_schema.routines"] = new Catalog
            {
                Columns = "ROUTINE_CATALOG nvarchar(128), ROUTINE_SCHEMA nvarchar(128), ROUTINE_NAME nvarchar(128), ROUTINE_TYPE nvarchar(20), ROUTINE_DEFINITION nvarchar(4000)",
                Rows = (s, db) => s.Objects(db).Where(o => o.Type == "P").Select(o => new object[] { db, "dbo", o.Name, "PROCEDURE", o.Sql })
            },
            ["information_schema.columns"] = new Catalog
            {
                Columns = "TABLE_CATALOG nvarchar(128), TABLE_SCHEMA nvarchar(128), TABLE_NAME nvarchar(128), COLUMN_NAME nvarchar(128), ORDINAL_POSITION int, COLUMN_DEFAULT nvarchar(4000), IS_NULLABLE varchar(3), DATA_TYPE nvarchar(128), CHARACTER_MAXIMUM_LENGTH int, NUMERIC_PRECISION tinyint, NUMERIC_SCALE int",
                Rows = (s, db) => s.Columns(db).Select(c => new object[] { db, "dbo", c.Table, c.Name, c.Ordinal, c.Default, c.Nullable ? "YES" : "NO", c.Type.Name, c.Type.IsText || c.Type.IsBinary ? (object)(c.Type.IsMax ? -1L : (long)c.Type.Length) : null, c.Type.Name == "decimal" ? (object)(long)c.Type.Precision : c.Type.Name == "int" ? 10L : null, c.Type.Name == "decimal" ? (object)(long)c.Type.Scale : c.Type.Name == "int" ? 0L : null })
            },
        };

        public static readonly DateTime StartTime = DateTime.Now;

        private static Catalog ObjectCatalog(string type) => new Catalog
        {
            Columns = "name nvarchar(128), object_id int, principal_id int, schema_id int, parent_object_id int, type char(2), type_desc nvarchar(60), create_date datetime, modify_date datetime, is_ms_shipped bit",
            Rows = (s, db) => s.Objects(db).Where(o => type == null || o.Type == type).Select(o => new object[] { o.Name, o.Id, null, 1L, 0L, o.Type, TypeDesc(o.Type), o.Created, o.Created, 0L })
        };

        private static string TypeDesc(string t) => t == "U" ? "USER_TABLE" : t == "V" ? "VIEW" : t == "P" ? "SQL_STORED_PROCEDURE" : t == "D" ? "DEFAULT_CONSTRAINT" : t == "TR" ? "SQL_TRIGGER" : "OTHER";

        /// <summary>
        /// Object ids are a hash of the lower-cased name, so the same name gets the same id in
        /// every database and on every run. SQL Server instead assigns object_id when the object is
        /// created.
        /// </summary>
        public static long ObjectId(string name)
        {
            uint h = 2166136261;
            foreach (char c in name.ToLowerInvariant()) { h ^= c; h *= 16777619; }
            return (long)(h & 0x3FFFFFFF) + 1000;
        }

        private sealed class Obj { public string Name; public long Id; public string Type; public object Created; public string Sql; }

        private string SchemaOf(string db) => db.Equals(Db, StringComparison.OrdinalIgnoreCase) ? "main" : Attach(db);

        private List<object[]> OnDb(string db, string sql)
        {
            string sch = SchemaOf(db);
            return Conn.Query(sql.Replace("FROM __tsql", "FROM " + TokUtil.QId(sch) + ".__tsql").Replace("FROM sqlite_master", "FROM " + TokUtil.QId(sch) + ".sqlite_master")).Rows;
        }

        private List<Obj> Objects(string db)
        {
            var list = new List<Obj>();
            foreach (var r in OnDb(db, "SELECT type, name, sql FROM sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite%' AND name NOT LIKE '\\_\\_tsql%' ESCAPE '\\' AND name NOT LIKE 'cat$%'"))
                list.Add(new Obj { Name = (string)r[1], Id = ObjectId((string)r[1]), Type = (string)r[0] == "table" ? "U" : "V", Created = StartTime, Sql = (string)r[2] });
            foreach (var r in OnDb(db, "SELECT name, created, body FROM __tsql_procs"))
                list.Add(new Obj { Name = (string)r[0], Id = ObjectId((string)r[0]), Type = "P", Created = r[1], Sql = (string)r[2] });
            foreach (var r in OnDb(db, "SELECT name FROM __tsql_defaults"))
                list.Add(new Obj { Name = (string)r[0], Id = ObjectId((string)r[0]), Type = "D", Created = StartTime });
            return list;
        }

        private sealed class ColInfo { public string Table, Name, Default; public long ObjectId, Ordinal, MaxLength; public SqlType Type; public bool Nullable, Identity; }

        private List<ColInfo> Columns(string db)
        {
            var list = new List<ColInfo>();
            string sch = SchemaOf(db);
            foreach (var o in Objects(db).Where(o => o.Type == "U" || o.Type == "V"))
                foreach (var r in Conn.Query("SELECT cid, name, type, \"notnull\", dflt_value, pk FROM pragma_table_info(@t, @s)", p => p == "@t" ? o.Name : sch).Rows)
                {
                    var st = SqlType.Parse((string)r[2]) ?? new SqlType("int");
                    bool ai = o.Type == "U" && (long)r[5] != 0 && ((string)r[2]).Equals("INTEGER", StringComparison.OrdinalIgnoreCase) && (o.Sql ?? "").Contains("AUTOINCREMENT");
                    long maxLen = st.IsMax ? -1 : st.IsUnicodeText ? st.Length * 2 : st.IsText || st.IsBinary ? st.Length : st.Name == "int" ? 4 : st.Name == "bit" ? 1 : st.Name == "datetime" || st.Name == "bigint" || st.Name == "float" ? 8 : st.Name == "smallint" ? 2 : st.Name == "tinyint" ? 1 : 16;
                    list.Add(new ColInfo { Table = o.Name, ObjectId = o.Id, Name = (string)r[1], Ordinal = (long)r[0] + 1, Type = st, Nullable = (long)r[3] == 0 && (long)r[5] == 0, Default = (string)r[4], Identity = ai, MaxLength = maxLen });
                }
            return list;
        }

        private IEnumerable<Tuple<string, string, object>> Users(string db)
        {
            var list = new List<Tuple<string, string, object>> { Tuple.Create("dbo", (string)null, (object)StartTime), Tuple.Create("guest", (string)null, (object)StartTime), Tuple.Create("public", (string)null, (object)StartTime) };
            foreach (var r in OnDb(db, "SELECT name, login, created FROM __tsql_users")) list.Add(Tuple.Create((string)r[0], (string)r[1], r[2]));
            return list;
        }

        private void MaterializeCatalogs()
        {
            foreach (var (name, db) in neededCatalogs.Distinct().ToList())
            {
                var cat = Catalogs[name];
                string tn = "temp." + TokUtil.QId(CatalogTable(name, db));
                var rows = cat.Rows(this, db).ToList();
                Conn.Exec("DROP TABLE IF EXISTS " + tn);
                var colDefs = cat.Columns.Split(',').Select(c => c.Trim()).Select(c => { int sp = c.IndexOf(' '); var st = SqlType.Parse(c.Substring(sp + 1)); return TokUtil.QId(c.Substring(0, sp)) + " " + c.Substring(sp + 1) + (st != null && st.IsText ? " COLLATE NOCASE" : ""); });
                Conn.Exec("CREATE TABLE " + tn + " (" + string.Join(", ", colDefs) + ")");
                int n = cat.Columns.Split(',').Length;
                if (rows.Count > 0)
                    InsertRows(tn, cat.Columns.Split(',').Select(c => c.Trim().Split(' ')[0]).ToList(), rows);
            }
            neededCatalogs.Clear();
        }

        // ------------------------------------------------------------ functions

        private void Fn(string name, int args, Func<object[], object> f)
        {
            raw.sqlite3_create_function(Conn.H, name, args, null, (ctx, ud, a) =>
            {
                try { global::SqlServerStandIn.Db.Result(ctx, f(a.Select(global::SqlServerStandIn.Db.Arg).ToArray())); }
                catch (Exception ex) { raw.sqlite3_result_error(ctx, ex.Message); }
            });
        }

        private object ServerProperty(string p)
        {
            switch ((p ?? "").ToLowerInvariant())
            {
                case "productversion": return Server.Version;
                case "productmajorversion": return "13";
                case "productminorversion": return "0";
                case "productbuild": return "5026";
                case "productlevel": return "SP2";
                case "productupdatelevel": return null;
                case "edition": return "Developer Edition (64-bit)";
                case "editionid": return 2176971986L;
                case "engineedition": return 3L;
                case "machinename": return Environment.MachineName;
                case "servername": return Environment.MachineName;
                case "instancename": return null;
                case "isintegratedsecurityonly": return 0L;
                case "isclustered": return 0L;
                case "isfulltextinstalled": return 0L;
                case "ishadrenabled": return 0L;
                case "collation": return "SQL_Latin1_General_CP1_CI_AS";
                case "lcid": return 1033L;
                case "processid": return (long)Environment.ProcessId;
                case "instancedefaultdatapath": return srv.DataFolder + "/";
                case "instancedefaultlogpath": return srv.DataFolder + "/";
                case "instancedefaultbackuppath": return srv.BackupFolder + "/";
            }
            return null;
        }

        private void RegisterFunctions()
        {
            Fn("tsql_len", 1, a => a[0] == null ? null : (object)(long)Values.ToText(a[0]).TrimEnd(' ').Length);
            // Every string counts two bytes per character and every other non-binary value counts
            // eight bytes. SQL Server's DATALENGTH gives one byte per varchar character and four
            // for an int.
            Fn("datalength", 1, a => a[0] == null ? null : (object)(long)(a[0] is byte[] b ? b.Length : a[0] is string s ? s.Length * 2 : 8));
            Fn("tsql_newid", 0, a => Guid.NewGuid());
            Fn("serverproperty", 1, a => ServerProperty(Values.ToText(a[0])));
            Fn("is_srvrolemember", 1, a => SrvRoleMember(Values.ToText(a[0]), LoginName));
            Fn("is_srvrolemember", 2, a => SrvRoleMember(Values.ToText(a[0]), Values.ToText(a[1])));
            Fn("is_member", 1, a => IsSysadmin || Values.ToText(a[0]).Equals("public", StringComparison.OrdinalIgnoreCase) ? 1L : RoleMember(Values.ToText(a[0]), UserName()) ? 1L : 0L);
            Fn("db_name", 0, a => Db);
            Fn("db_name", 1, a => srv.DatabaseRows().Where(r => (long)r[1] == Values.ToLong(a[0])).Select(r => r[0]).FirstOrDefault());
            Fn("db_id", 0, a => srv.DatabaseRows().Where(r => ((string)r[0]).Equals(Db, StringComparison.OrdinalIgnoreCase)).Select(r => r[1]).FirstOrDefault());
            Fn("db_id", 1, a => srv.DatabaseRows().Where(r => ((string)r[0]).Equals(Values.ToText(a[0]), StringComparison.OrdinalIgnoreCase)).Select(r => r[1]).FirstOrDefault());
            Fn("suser_sname", 0, a => LoginName);
            Fn("suser_name", 0, a => LoginName);
            Fn("user_name", 0, a => UserName());
            Fn("host_name", 0, a => Environment.MachineName);
            // An empty application name is returned whatever the client sent, unlike SQL Server's
            // APP_NAME.
            Fn("app_name", 0, a => "");
            Fn("has_dbaccess", 1, a => srv.FindDatabase(Values.ToText(a[0])) is string d ? (HasDbAccess(d) ? 1L : 0L) : null);
            Fn("databasepropertyex", 2, a => DatabaseProperty(Values.ToText(a[0]), Values.ToText(a[1])));
            Fn("object_id", 1, a => ObjectIdOf(Values.ToText(a[0]), null));
            Fn("object_id", 2, a => ObjectIdOf(Values.ToText(a[0]), Values.ToText(a[1])));
            Fn("object_name", 1, a => Objects(Db).Where(o => o.Id == Values.ToLong(a[0])).Select(o => o.Name).FirstOrDefault());
            Fn("objectproperty", 2, a => ObjectProperty(Values.ToLong(a[0]), Values.ToText(a[1])));
            Fn("col_length", 2, a => ColLength(Values.ToText(a[0]), Values.ToText(a[1])));
            Fn("ident_current", 1, a => Conn.Query("SELECT seq FROM sqlite_sequence WHERE name = @n", p => Unbracket(Values.ToText(a[0]))).Rows.Select(r => r[0]).FirstOrDefault());
            Fn("charindex", 2, a => a[0] == null || a[1] == null ? null : (object)(long)(Values.ToText(a[1]).IndexOf(Values.ToText(a[0]), StringComparison.OrdinalIgnoreCase) + 1));
            Fn("charindex", 3, a => a[0] == null || a[1] == null ? null : (object)(long)(Values.ToText(a[1]).IndexOf(Values.ToText(a[0]), Math.Max(0, (int)Values.ToLong(a[2]) - 1), StringComparison.OrdinalIgnoreCase) + 1));
            Fn("left", 2, a => a[0] == null ? null : Values.ToText(a[0]).Substring(0, Math.Min(Values.ToText(a[0]).Length, (int)Values.ToLong(a[1]))));
            Fn("right", 2, a => { if (a[0] == null) return null; string s = Values.ToText(a[0]); int n = Math.Min(s.Length, (int)Values.ToLong(a[1])); return s.Substring(s.Length - n); });
            Fn("space", 1, a => new string(' ', (int)Values.ToLong(a[0])));
            Fn("replicate", 2, a => a[0] == null ? null : string.Concat(Enumerable.Repeat(Values.ToText(a[0]), (int)Values.ToLong(a[1]))));
            Fn("str", 1, a => a[0] == null ? null : Math.Round(Values.ToDouble(a[0])).ToString(CultureInfo.InvariantCulture).PadLeft(10));
            Fn("floor", 1, a => a[0] == null ? null : (object)Math.Floor(Values.ToDouble(a[0])));
            Fn("ceiling", 1, a => a[0] == null ? null : (object)Math.Ceiling(Values.ToDouble(a[0])));
            Fn("power", 2, a => a[0] == null ? null : (object)Math.Pow(Values.ToDouble(a[0]), Values.ToDouble(a[1])));
            Fn("isnumeric", 1, a => a[0] is long || a[0] is double || (a[0] is string s && double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out _)) ? 1L : 0L);
            Fn("isdate", 1, a => { try { Values.ToDateTime(a[0], DateFormat); return 1L; } catch { return 0L; } });
            Fn("year", 1, a => a[0] == null ? null : (object)(long)Values.ToDateTime(a[0], DateFormat).Year);
            Fn("month", 1, a => a[0] == null ? null : (object)(long)Values.ToDateTime(a[0], DateFormat).Month);
            Fn("day", 1, a => a[0] == null ? null : (object)(long)Values.ToDateTime(a[0], DateFormat).Day);
            Fn("tsql_dateadd", 3, a => a[2] == null ? null : (object)DateAdd(Values.ToText(a[0]), Values.ToLong(a[1]), Values.ToDateTime(a[2], DateFormat)));
            Fn("tsql_datediff", 3, a => a[1] == null || a[2] == null ? null : (object)DateDiff(Values.ToText(a[0]), Values.ToDateTime(a[1], DateFormat), Values.ToDateTime(a[2], DateFormat)));
            Fn("tsql_datepart", 2, a => a[1] == null ? null : (object)DatePart(Values.ToText(a[0]), Values.ToDateTime(a[1], DateFormat)));
            // Only month parts give a name here, and weekday comes back as its number, while SQL
            // Server's DATENAME gives the day name.
            Fn("tsql_datename", 2, a => a[1] == null ? null : Values.ToText(a[0]).StartsWith("m") && Values.ToText(a[0]) != "minute" && Values.ToText(a[0]) != "mi" ? CultureInfo.GetCultureInfo("en-US").DateTimeFormat.GetMonthName(Values.ToDateTime(a[1], DateFormat).Month) : DatePart(Values.ToText(a[0]), Values.ToDateTime(a[1], DateFormat)).ToString(CultureInfo.InvariantCulture));
            Fn("tsql_convert", 2, a => ConvertTo(Values.ToText(a[0]), a[1], null));
            Fn("tsql_convert", 3, a => ConvertTo(Values.ToText(a[0]), a[1], a[2]));
            Fn("quotename", 1, a => a[0] == null ? null : "[" + Values.ToText(a[0]).Replace("]", "]]") + "]");
            Fn("error_message", 0, a => LastErrorMessage);
            Fn("error_number", 0, a => LastError);
            // Severity and state are fixed at 16 and 1, unlike SQL Server, which reports those of
            // the caught error.
            Fn("error_severity", 0, a => 16L);
            Fn("error_state", 0, a => 1L);
            Fn("square", 1, a => a[0] == null ? null : (object)(Values.ToDouble(a[0]) * Values.ToDouble(a[0])));
        }

        private static string Unbracket(string n)
        {
            var parts = n.Split('.');
            return parts[parts.Length - 1].Trim('[', ']', '"');
        }

        private object SrvRoleMember(string role, string login)
        {
            var l = srv.FindLogin(login);
            bool windowsSelf = IsWindows && string.Equals(login, LoginName, StringComparison.OrdinalIgnoreCase);
            if (l == null && !windowsSelf) return null;
            string r = (role ?? "").ToLowerInvariant();
            bool sysadmin = windowsSelf || l.Sysadmin;
            if (r == "public") return 1L;
            if (new[] { "sysadmin", "securityadmin", "serveradmin", "setupadmin", "processadmin", "diskadmin", "dbcreator", "bulkadmin" }.Contains(r)) return sysadmin ? 1L : 0L;
            return null;
        }

        private string UserName()
        {
            if (IsSysadmin) return "dbo";
            var rs = Conn.Query("SELECT name FROM __tsql_users WHERE login = @l", p => LoginName);
            return rs.Rows.Count > 0 ? (string)rs.Rows[0][0] : "guest";
        }

        private bool RoleMember(string role, string member) =>
            Conn.Query("SELECT 1 FROM __tsql_rolemembers WHERE role = @r AND member = @m", p => p == "@r" ? role : member).Rows.Count > 0;

        public void AddRoleMember(string role, string member)
        {
            EnsureTx();
            Conn.Exec("INSERT OR IGNORE INTO __tsql_rolemembers (role, member) VALUES (@r, @m)", p => p == "@r" ? role : member);
        }

        private object DatabaseProperty(string db, string prop)
        {
            string found = srv.FindDatabase(db);
            if (found == null) return null;
            // Each existing database gets the same fixed property values, unlike SQL Server, which
            // reports that database's own settings.
            switch (prop.ToLowerInvariant())
            {
                case "status": return "ONLINE";
                case "updateability": return "READ_WRITE";
                case "useraccess": return "MULTI_USER";
                case "recovery": return "FULL";
                case "collation": return "SQL_Latin1_General_CP1_CI_AS";
                case "version": return 852L;
            }
            return null;
        }

        private object ObjectIdOf(string name, string type)
        {
            var parts = name.Split('.').Select(p => p.Trim().Trim('[', ']', '"')).ToList();
            string obj = parts[parts.Count - 1];
            string db = parts.Count >= 3 ? parts[0] : null;
            if (obj.StartsWith("#"))
                return Conn.Query("SELECT 1 FROM temp.sqlite_master WHERE name = @n", p => obj).Rows.Count > 0 ? (object)(-ObjectId(obj)) : null;
            string d = db == null ? Db : srv.FindDatabase(db);
            if (d == null) return null;
            var o = Objects(d).FirstOrDefault(x => string.Equals(x.Name, obj, StringComparison.OrdinalIgnoreCase) && (type == null || string.Equals(x.Type, type.Trim(), StringComparison.OrdinalIgnoreCase)));
            return o?.Id;
        }

        private object ObjectProperty(long id, string prop)
        {
            var o = Objects(Db).FirstOrDefault(x => x.Id == id);
            if (o == null) return null;
            switch (prop.ToLowerInvariant())
            {
                case "isusertable": case "istable": return o.Type == "U" ? 1L : 0L;
                case "isview": return o.Type == "V" ? 1L : 0L;
                case "isprocedure": return o.Type == "P" ? 1L : 0L;
                case "isdefault": return o.Type == "D" ? 1L : 0L;
                case "ismsshipped": return 0L;
            }
            return null;
        }

        private object ColLength(string table, string col)
        {
            string t = Unbracket(table);
            var c = Columns(Db).FirstOrDefault(x => string.Equals(x.Table, t, StringComparison.OrdinalIgnoreCase) && string.Equals(x.Name, col, StringComparison.OrdinalIgnoreCase));
            return c?.MaxLength;
        }

        private static DateTime DateAdd(string part, long n, DateTime d)
        {
            switch (part)
            {
                case "year": case "yy": case "yyyy": return d.AddYears((int)n);
                case "quarter": case "qq": case "q": return d.AddMonths((int)n * 3);
                case "month": case "mm": case "m": return d.AddMonths((int)n);
                case "week": case "wk": case "ww": return d.AddDays(7 * n);
                case "hour": case "hh": return d.AddHours(n);
                case "minute": case "mi": case "n": return d.AddMinutes(n);
                case "second": case "ss": case "s": return d.AddSeconds(n);
                case "millisecond": case "ms": return d.AddMilliseconds(n);
                // Any part not listed above, including day, dd and d, adds days, whereas SQL
                // Server rejects an unknown datepart.
                default: return d.AddDays(n);
            }
        }

        private static long DateDiff(string part, DateTime a, DateTime b)
        {
            switch (part)
            {
                case "year": case "yy": case "yyyy": return b.Year - a.Year;
                case "quarter": case "qq": case "q": return (b.Year - a.Year) * 4 + (b.Month - 1) / 3 - (a.Month - 1) / 3;
                case "month": case "mm": case "m": return (b.Year - a.Year) * 12 + b.Month - a.Month;
                case "week": case "wk": case "ww": return (long)Math.Floor((b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).TotalDays / 7);
                case "hour": case "hh": return (long)Math.Floor((new DateTime(b.Year, b.Month, b.Day, b.Hour, 0, 0) - new DateTime(a.Year, a.Month, a.Day, a.Hour, 0, 0)).TotalHours);
                // Minutes and seconds count whole elapsed units, while SQL Server's DATEDIFF
                // counts boundaries crossed. From 10:00:59 to 10:01:00 this gives 0 minutes, where
                // SQL Server gives 1.
                case "minute": case "mi": case "n": return (long)Math.Floor((b - a).TotalMinutes);
                case "second": case "ss": case "s": return (long)Math.Floor((b - a).TotalSeconds);
                case "millisecond": case "ms": return (long)(b - a).TotalMilliseconds;
                default: return (long)(b.Date - a.Date).TotalDays;
            }
        }

        private static long DatePart(string part, DateTime d)
        {
            switch (part)
            {
                case "year": case "yy": case "yyyy": return d.Year;
                case "quarter": case "qq": case "q": return (d.Month - 1) / 3 + 1;
                case "month": case "mm": case "m": return d.Month;
                case "dayofyear": case "dy": case "y": return d.DayOfYear;
                case "week": case "wk": case "ww": return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
                // Sunday is always 1 here, whereas SQL Server's weekday follows SET DATEFIRST.
                case "weekday": case "dw": return (int)d.DayOfWeek + 1;
                case "hour": case "hh": return d.Hour;
                case "minute": case "mi": case "n": return d.Minute;
                case "second": case "ss": case "s": return d.Second;
                case "millisecond": case "ms": return d.Millisecond;
                default: return d.Day;
            }
        }

        private object ConvertTo(string type, object v, object style)
        {
            if (v == null) return null;
            var st = SqlType.Parse(type);
            if (st == null) return v;
            if (st.IsText)
            {
                string s;
                if (style != null && v is string ds && System.Text.RegularExpressions.Regex.IsMatch(ds, @"^\d{4}-\d\d-\d\d"))
                {
                    var d = Values.ToDateTime(ds, DateFormat);
                    switch (Values.ToLong(style))
                    {
                        case 103: s = d.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture); break;
                        case 101: s = d.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture); break;
                        case 112: s = d.ToString("yyyyMMdd", CultureInfo.InvariantCulture); break;
                        case 105: s = d.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture); break;
                        case 108: s = d.ToString("HH:mm:ss", CultureInfo.InvariantCulture); break;
                        case 120: s = d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); break;
                        case 121: s = d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture); break;
                        default: s = d.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture); break;
                    }
                }
                else if (v is byte[] b) s = st.IsUnicodeText ? System.Text.Encoding.Unicode.GetString(b) : TdsWriter.Ansi.GetString(b);
                else s = Values.ToText(v);
                // Only varchar and nvarchar are cut to their length, so char and nchar keep the
                // whole string, whereas SQL Server truncates and pads those to n as well.
                if (!st.IsMax && s.Length > st.Length && (st.Name == "varchar" || st.Name == "nvarchar")) s = s.Substring(0, st.Length);
                return s;
            }
            // The result is a double rounded away from zero to the type's scale, where SQL Server
            // returns a decimal. For decimal(5,2), 2.345 gives 2.35.
            if (st.Name == "decimal" && v != null) return (double)Math.Round(Values.ToDecimal(v), st.Scale, MidpointRounding.AwayFromZero);
            if ((st.Name == "int" || st.Name == "bigint" || st.Name == "smallint" || st.Name == "tinyint") && v is double dv) return (long)Math.Truncate(dv);
            return Values.Coerce(v, st, DateFormat);
        }
    }
}
