// Stands in for Microsoft SQL Server: thin access to the SQLite files that hold each database.
using System;
using System.Collections.Generic;
using SQLitePCL;

namespace SqlServerStandIn
{
    public sealed class Col
    {
        public string Name; public SqlType Type; public string Decl; public string BaseTable; public string BaseColumn;
        public bool Nullable = true; public bool Key; public bool Identity; public bool Updatable;
    }

    public sealed class ResultSet
    {
        public List<Col> Cols = new List<Col>();
        public List<object[]> Rows = new List<object[]>();
    }

    public sealed class Db : IDisposable
    {
        public sqlite3 H;
        public string Path;

        public Db(string path)
        {
            Path = path;
            int rc = raw.sqlite3_open_v2(path, out H, raw.SQLITE_OPEN_READWRITE | raw.SQLITE_OPEN_CREATE | raw.SQLITE_OPEN_FULLMUTEX, null);
            if (rc != 0) throw new SqlError(5120, "Unable to open the physical file \"" + path + "\".");
            raw.sqlite3_busy_timeout(H, 30000);
            Exec("PRAGMA journal_mode=WAL");
        }

        public void Dispose() { if (H != null) { raw.sqlite3_close_v2(H); H = null; } }

        public static SqlError Error(sqlite3 h, int rc)
        {
            string msg = raw.sqlite3_errmsg(h).utf8_to_string();
            return Translate(msg);
        }

        public static SqlError Translate(string msg)
        {
            if (msg.StartsWith("no such table: ")) return new SqlError(208, "Invalid object name '" + Strip(msg.Substring(15)) + "'.");
            if (msg.StartsWith("no such column: ")) return new SqlError(207, "Invalid column name '" + Strip(msg.Substring(16)) + "'.");
            // Every SQLite UNIQUE failure becomes error 2627, worded as a PRIMARY KEY violation
            // and quoting SQLite's column list. SQL Server words unique constraints as UNIQUE KEY
            // violations, raises 2601 for unique indexes, and names the constraint and object.
            if (msg.StartsWith("UNIQUE constraint failed: ")) return new SqlError(2627, "Violation of PRIMARY KEY constraint. Cannot insert duplicate key (" + msg.Substring(26) + ").", 14);
            // The message always ends with 'INSERT fails.', while SQL Server writes 'UPDATE
            // fails.' when the NULL comes from an UPDATE.
            if (msg.StartsWith("NOT NULL constraint failed: ")) { string c = msg.Substring(28); int d = c.IndexOf('.'); return new SqlError(515, "Cannot insert the value NULL into column '" + c.Substring(d + 1) + "', table '" + c.Substring(0, Math.Max(0, d)) + "'; column does not allow nulls. INSERT fails."); }
            if (msg.StartsWith("table ") && msg.EndsWith(" already exists")) return new SqlError(2714, "There is already an object named '" + Strip(msg.Substring(6, msg.Length - 21)) + "' in the database.");
            if (msg.StartsWith("view ") && msg.EndsWith(" already exists")) return new SqlError(2714, "There is already an object named '" + Strip(msg.Substring(5, msg.Length - 20)) + "' in the database.");
            if (msg.StartsWith("index ") && msg.EndsWith(" already exists")) return new SqlError(1913, "The operation failed because an index or statistics with name '" + Strip(msg.Substring(6, msg.Length - 21)) + "' already exists.");
            if (msg.StartsWith("duplicate column name: ")) return new SqlError(2705, "Column names in each table must be unique. Column name '" + msg.Substring(23) + "' is specified more than once.");
            if (msg.Contains("syntax error")) return new SqlError(102, "Incorrect syntax: " + msg + ".", 15);
            if (msg.StartsWith("database is locked") || msg.StartsWith("database table is locked")) return new SqlError(1222, "Lock request time out period exceeded.");
            // A SQLite message not matched above comes back as error 50000 carrying SQLite's own
            // text, not as a SQL Server error number.
            return new SqlError(50000, msg);
        }

        private static string Strip(string s) { int d = s.LastIndexOf('.'); return (d >= 0 ? s.Substring(d + 1) : s).Trim('"'); }

        public int Exec(string sql, Func<string, object> bind = null)
        {
            int changes = 0;
            foreach (var rs in Run(sql, bind, false, out changes)) { }
            return changes;
        }

        public ResultSet Query(string sql, Func<string, object> bind = null)
        {
            ResultSet last = null;
            foreach (var rs in Run(sql, bind, true, out int c)) last = rs;
            return last;
        }

        public List<ResultSet> Run(string sql, Func<string, object> bind, bool wantRows, out int changes)
        {
            var results = new List<ResultSet>();
            changes = 0;
            string rest = sql;
            while (!string.IsNullOrWhiteSpace(rest))
            {
                int rc = raw.sqlite3_prepare_v2(H, rest, out sqlite3_stmt st, out string tail);
                if (rc != 0) throw Error(H, rc);
                rest = tail;
                if (st == null || st.IsInvalid) continue;
                using (st)
                {
                    Bind(st, bind);
                    int n = raw.sqlite3_column_count(st);
                    ResultSet rs = null;
                    if (n > 0)
                    {
                        rs = Describe(st);
                        results.Add(rs);
                    }
                    while (true)
                    {
                        rc = raw.sqlite3_step(st);
                        if (rc == raw.SQLITE_DONE) break;
                        if (rc != raw.SQLITE_ROW) throw Error(H, rc);
                        if (rs != null) rs.Rows.Add(ReadRow(st, n));
                    }
                    if (n == 0) changes = raw.sqlite3_changes(H);
                }
            }
            return results;
        }

        public ResultSet Describe(sqlite3_stmt st)
        {
            var rs = new ResultSet();
            int n = raw.sqlite3_column_count(st);
            for (int c = 0; c < n; c++)
            {
                var col = new Col
                {
                    Name = raw.sqlite3_column_name(st, c).utf8_to_string(),
                    Decl = raw.sqlite3_column_decltype(st, c).utf8_to_string(),
                    BaseTable = raw.sqlite3_column_table_name(st, c).utf8_to_string(),
                    BaseColumn = raw.sqlite3_column_origin_name(st, c).utf8_to_string(),
                };
                if (col.BaseTable != null)
                {
                    string dbn = raw.sqlite3_column_database_name(st, c).utf8_to_string();
                    if (raw.sqlite3_table_column_metadata(H, dbn, col.BaseTable, col.BaseColumn, out string dt, out string cs, out int nn, out int pk, out int ai) == 0)
                    {
                        col.Nullable = nn == 0 && pk == 0; col.Key = pk != 0; col.Identity = ai != 0; col.Updatable = true;
                    }
                }
                rs.Cols.Add(col);
            }
            return rs;
        }

        public static object[] ReadRow(sqlite3_stmt st, int n)
        {
            var row = new object[n];
            for (int c = 0; c < n; c++)
            {
                switch (raw.sqlite3_column_type(st, c))
                {
                    case raw.SQLITE_INTEGER: row[c] = raw.sqlite3_column_int64(st, c); break;
                    case raw.SQLITE_FLOAT: row[c] = raw.sqlite3_column_double(st, c); break;
                    case raw.SQLITE_TEXT: row[c] = raw.sqlite3_column_text(st, c).utf8_to_string(); break;
                    case raw.SQLITE_BLOB: row[c] = raw.sqlite3_column_blob(st, c).ToArray(); break;
                    default: row[c] = null; break;
                }
            }
            return row;
        }

        public static void Bind(sqlite3_stmt st, Func<string, object> bind)
        {
            int pc = raw.sqlite3_bind_parameter_count(st);
            for (int p = 1; p <= pc; p++)
            {
                string name = raw.sqlite3_bind_parameter_name(st, p).utf8_to_string();
                if (bind == null) throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".", 15);
                object v = bind(name);
                BindValue(st, p, v);
            }
        }

        public static void BindValue(sqlite3_stmt st, int p, object v)
        {
            v = Values.ToStorage(v);
            switch (v)
            {
                case null: raw.sqlite3_bind_null(st, p); break;
                case long l: raw.sqlite3_bind_int64(st, p, l); break;
                case double d: raw.sqlite3_bind_double(st, p, d); break;
                case string s: raw.sqlite3_bind_text(st, p, s); break;
                case byte[] b: raw.sqlite3_bind_blob(st, p, b); break;
                default: raw.sqlite3_bind_text(st, p, Values.ToText(v)); break;
            }
        }

        public static void Result(sqlite3_context ctx, object v)
        {
            v = Values.ToStorage(v);
            switch (v)
            {
                case null: raw.sqlite3_result_null(ctx); break;
                case long l: raw.sqlite3_result_int64(ctx, l); break;
                case double d: raw.sqlite3_result_double(ctx, d); break;
                case string s: raw.sqlite3_result_text(ctx, s); break;
                case byte[] b: raw.sqlite3_result_blob(ctx, b); break;
                default: raw.sqlite3_result_text(ctx, Values.ToText(v)); break;
            }
        }

        public static object Arg(sqlite3_value v)
        {
            switch (raw.sqlite3_value_type(v))
            {
                case raw.SQLITE_INTEGER: return raw.sqlite3_value_int64(v);
                case raw.SQLITE_FLOAT: return raw.sqlite3_value_double(v);
                case raw.SQLITE_TEXT: return raw.sqlite3_value_text(v).utf8_to_string();
                case raw.SQLITE_BLOB: return raw.sqlite3_value_blob(v).ToArray();
            }
            return null;
        }

        /// <summary>Copies the whole database file consistently (SQLite backup API).</summary>
        public static void Backup(string source, string target)
        {
            using (var src = new Db(source))
            {
                if (System.IO.File.Exists(target)) System.IO.File.Delete(target);
                raw.sqlite3_open(target, out sqlite3 dst);
                try
                {
                    var b = raw.sqlite3_backup_init(dst, "main", src.H, "main");
                    raw.sqlite3_backup_step(b, -1);
                    raw.sqlite3_backup_finish(b);
                }
                finally { raw.sqlite3_close_v2(dst); }
            }
        }
    }
}
