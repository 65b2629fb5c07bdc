// Stands in for Microsoft SQL Server: runs T-SQL batches statement by statement on SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    public sealed partial class Session
    {
        public bool IsSysadmin;
        public bool InProc;
        public string CurrentProc;
        public int Isolation = 2;
        public bool QuotedIdentifier = true;
        public string DateFormat = "mdy";
        public bool NoCount, FmtOnly, NoBrowseTable;
        public long RowCount, LastError;
        public string LastErrorMessage;
        private object returnValue;

        private enum Flow { Next, Return, Break, Continue }

        public void ResetOptions()
        {
            QuotedIdentifier = true; DateFormat = "mdy"; NoCount = false; FmtOnly = false; NoBrowseTable = false; Isolation = 2;
        }

        public void OpenDatabase(string name)
        {
            if (SqliteTx) { Conn.Exec("COMMIT"); SqliteTx = false; }
            // #temp tables belong to the connection, not to the database: carry them over
            var temps = new List<(string, ResultSet, List<string>)>();
            if (Conn != null)
                foreach (var r in Conn.Query("SELECT name, sql FROM temp.sqlite_master WHERE type = 'table' AND name LIKE '#%'").Rows)
                {
                    var data = Conn.Query("SELECT * FROM temp." + TokUtil.QId((string)r[0]));
                    var idx = Conn.Query("SELECT sql FROM temp.sqlite_master WHERE type = 'index' AND tbl_name = @t AND sql IS NOT NULL", p => r[0]).Rows.Select(x => (string)x[0]).ToList();
                    idx.Insert(0, (string)r[1]);
                    temps.Add(((string)r[0], data, idx));
                }
            Conn?.Dispose();
            attached.Clear();
            textColumns = null;
            Conn = new Db(srv.DbPath(name));
            Db = name;
            RegisterFunctions();
            EnsureSideTables();
            // msdb is attached up front so that job procedures also work inside a transaction
            if (!name.Equals("msdb", StringComparison.OrdinalIgnoreCase)) Attach("msdb");
            foreach (var (tname, data, ddl) in temps)
            {
                foreach (string d in ddl)
                    Conn.Exec(d.StartsWith("CREATE TABLE", StringComparison.OrdinalIgnoreCase) ? "CREATE TEMP TABLE" + d.Substring(12)
                        : System.Text.RegularExpressions.Regex.Replace(d, @"^CREATE (UNIQUE )?INDEX ", m => m.Value + "temp.", System.Text.RegularExpressions.RegexOptions.IgnoreCase));
                InsertRows("temp." + TokUtil.QId(tname), data.Cols.Select(c => c.Name).ToList(), data.Rows);
            }
        }

        private void EnsureSideTables()
        {
            if (Conn.Query("SELECT 1 FROM sqlite_master WHERE name = '__tsql_procs'").Rows.Count > 0) return;
            Conn.Exec(@"CREATE TABLE IF NOT EXISTS __tsql_procs (name TEXT PRIMARY KEY COLLATE NOCASE, params TEXT, body TEXT, created TEXT);
CREATE TABLE IF NOT EXISTS __tsql_types (name TEXT PRIMARY KEY COLLATE NOCASE, base TEXT, nullable INTEGER, default_name TEXT);
CREATE TABLE IF NOT EXISTS __tsql_defaults (name TEXT PRIMARY KEY COLLATE NOCASE, expr TEXT);
CREATE TABLE IF NOT EXISTS __tsql_bindings (target TEXT PRIMARY KEY COLLATE NOCASE, default_name TEXT);
CREATE TABLE IF NOT EXISTS __tsql_users (name TEXT PRIMARY KEY COLLATE NOCASE, login TEXT COLLATE NOCASE, created TEXT);
CREATE TABLE IF NOT EXISTS __tsql_rolemembers (role TEXT COLLATE NOCASE, member TEXT COLLATE NOCASE, PRIMARY KEY (role, member));");
        }

        public void DropTempTables()
        {
            foreach (var r in Conn.Query("SELECT name FROM temp.sqlite_master WHERE type = 'table'").Rows)
                Conn.Exec("DROP TABLE IF EXISTS temp." + TokUtil.QId((string)r[0]));
        }

        public bool HasDbAccess(string db)
        {
            if (IsSysadmin) return true;
            if (db.Equals("master", StringComparison.OrdinalIgnoreCase) || db.Equals("tempdb", StringComparison.OrdinalIgnoreCase) || db.Equals("msdb", StringComparison.OrdinalIgnoreCase)) return true;
            using (var d = new Db(srv.DbPath(db)))
            {
                if (d.Query("SELECT 1 FROM sqlite_master WHERE name = '__tsql_users'").Rows.Count == 0) return false;
                return d.Query("SELECT 1 FROM __tsql_users WHERE login = @l OR name = 'guest'", p => LoginName).Rows.Count > 0;
            }
        }

        // ------------------------------------------------------------ batches

        public void ExecuteBatch(string sql, Dictionary<string, Var> vars)
        {
            var parser = new Parser(sql, QuotedIdentifier);
            var stmts = parser.ParseBatch();
            var saved = Vars;
            Vars = vars;
            try
            {
                foreach (var s in stmts)
                    if (Exec(s) == Flow.Return) break;
            }
            finally { Vars = saved; }
        }

        private Flow Exec(Stmt s)
        {
            switch (s)
            {
                case BlockStmt b:
                    foreach (var x in b.Body) { var f = Exec(x); if (f != Flow.Next) return f; }
                    return Flow.Next;
                case IfStmt i:
                    if (Condition(i.Cond)) return Exec(i.Then);
                    return i.Else != null ? Exec(i.Else) : Flow.Next;
                case WhileStmt w:
                    for (int guard = 0; Condition(w.Cond); guard++)
                    {
                        var f = Exec(w.Body);
                        if (f == Flow.Break) break;
                        if (f == Flow.Return) return f;
                        // SQL Server puts no cap on WHILE iterations. This stub raises error 50000
                        // after about ten million passes of the loop body.
                        if (guard > 10000000) throw new SqlError(50000, "WHILE loop limit reached.");
                    }
                    return Flow.Next;
                case TryStmt tr:
                    try { return Exec(tr.Try); }
                    catch (SqlError e)
                    {
                        LastError = e.Number; LastErrorMessage = e.Message;
                        return Exec(tr.Catch);
                    }
                case RestStmt r:
                    ExecRest(r);
                    return Flow.Next;
                case SimpleStmt ss:
                    return ExecSimple(ss.T);
            }
            return Flow.Next;
        }

        private bool Condition(List<Tok> cond)
        {
            object v = Scalar("SELECT CASE WHEN " + TrWithCatalogs(cond, 0, cond.Count) + " THEN 1 ELSE 0 END");
            return v is long l && l != 0;
        }

        /// <summary>Translates and fills the catalog tables the expression reads.</summary>
        private string TrWithCatalogs(List<Tok> t, int a, int b)
        {
            neededCatalogs.Clear();
            string sql = Tr(t, a, b);
            MaterializeCatalogs();
            return sql;
        }

        public object Scalar(string sql)
        {
            EnsureTx();
            var rs = Conn.Query(sql, Bind);
            return rs != null && rs.Rows.Count > 0 ? rs.Rows[0][0] : null;
        }

        public object Bind(string name)
        {
            if (Vars != null && Vars.TryGetValue(name, out Var v)) return v.Value;
            throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".", 15);
        }

        private int DoneToken => InProc ? 0xFF : 0xFD;

        private void DoneCount(int curCmd, long count)
        {
            RowCount = count;
            if (NoCount) Out.Done(DoneToken, 0x01, curCmd, 0);
            else Out.Done(DoneToken, 0x01 | 0x10, curCmd, count);
        }

        private Flow ExecSimple(List<Tok> t)
        {
            if (t.Count == 0) return Flow.Next;
            string w = t[0].Kind == TK.Word ? t[0].Text.ToUpperInvariant() : "";
            string w2 = t.Count > 1 && t[1].Kind == TK.Word ? t[1].Text.ToUpperInvariant() : "";
            if (Program.Verbose) Console.WriteLine("[" + Spid + "]   stmt: " + Shorten(string.Join(" ", t.Select(x => x.Text))));
            LastError = 0;
            if (FmtOnly && (w == "INSERT" || w == "UPDATE" || w == "DELETE" || w == "TRUNCATE")) { Out.Done(DoneToken, 0x01, 0, 0); return Flow.Next; }
            switch (w)
            {
                case "SELECT": case "WITH": ExecSelect(t); return Flow.Next;
                case "INSERT": ExecInsert(t); return Flow.Next;
                case "UPDATE": ExecUpdate(t); return Flow.Next;
                case "DELETE": ExecDelete(t); return Flow.Next;
                case "TRUNCATE":
                    {
                        var nt = new List<Tok> { new Tok { Kind = TK.Word, Text = "DELETE" }, new Tok { Kind = TK.Word, Text = "FROM" } };
                        nt.AddRange(t.Skip(2));
                        ExecDml(nt, 0xC4);
                        return Flow.Next;
                    }
                case "SET": ExecSet(t); return Flow.Next;
                case "DECLARE": ExecDeclare(t); return Flow.Next;
                case "USE":
                    {
                        string db = t[1].Text;
                        UseDatabase(db);
                        return Flow.Next;
                    }
                case "CREATE": ExecCreate(t); return Flow.Next;
                case "ALTER": ExecAlter(t); return Flow.Next;
                case "DROP": ExecDrop(t); return Flow.Next;
                case "EXEC": case "EXECUTE": ExecExec(t); return Flow.Next;
                case "BACKUP": ExecBackup(t); return Flow.Next;
                case "BEGIN":
                    if (w2 == "TRAN" || w2 == "TRANSACTION" || w2 == "DISTRIBUTED") { BeginTran(); Out.Done(DoneToken, 0x01, 0xD4, 0); }
                    return Flow.Next;
                // SQL Server raises error 3902 for a bare COMMIT when no transaction is open. This
                // stub skips CommitTran in that case and still sends the DONE token, so the client
                // sees success.
                case "COMMIT": if (TranCount > 0 || w2 != "") { CommitTran(); } Out.Done(DoneToken, 0x01, 0xD5, 0); return Flow.Next;
                case "ROLLBACK":
                    {
                        int nameAt = (w2 == "TRAN" || w2 == "TRANSACTION") ? 2 : 1;
                        if (t.Count > nameAt && SqliteTx && SavepointExists(t[nameAt].Text)) Conn.Exec("ROLLBACK TO " + TokUtil.QId(t[nameAt].Text));
                        else RollbackTran();
                        Out.Done(DoneToken, 0x01, 0xD5, 0);
                        return Flow.Next;
                    }
                case "SAVE":
                    {
                        EnsureTx(); string n = t[t.Count - 1].Text; savepoints.Add(n);
                        Conn.Exec("SAVEPOINT " + TokUtil.QId(n));
                        return Flow.Next;
                    }
                case "PRINT":
                    {
                        object v = Scalar("SELECT " + TrWithCatalogs(t, 1, t.Count));
                        Out.Message(false, 0, 1, 0, Values.ToText(v) ?? "", "STANDIN", CurrentProc ?? "", 1);
                        return Flow.Next;
                    }
                case "RAISERROR": ExecRaiserror(t); return Flow.Next;
                case "THROW":
                    {
                        // SQL Server accepts THROW without arguments only inside a CATCH block.
                        // This stub accepts it anywhere and rethrows whatever LastError and
                        // LastErrorMessage hold.
                        if (t.Count == 1) throw new SqlError((int)LastError, LastErrorMessage ?? "");
                        var args = TokUtil.SplitCommas(t, 1, t.Count);
                        throw new SqlError((int)Values.ToLong(Eval(t, args[0])), Values.ToText(Eval(t, args[1])));
                    }
                case "RETURN":
                    if (t.Count > 1) returnValue = Eval(t, (1, t.Count));
                    return Flow.Return;
                case "BREAK": return Flow.Break;
                case "CONTINUE": return Flow.Continue;
                // These statements do nothing in this stub. SQL Server applies GRANT, DENY and
                // REVOKE to permissions and runs the DBCC command or checkpoint.
                case "GO": case "GRANT": case "DENY": case "REVOKE": case "DBCC": case "CHECKPOINT":
                    return Flow.Next;
            }
            throw new SqlError(102, "Incorrect syntax near '" + t[0].Text + "'.", 15);
        }

        private readonly HashSet<string> savepoints = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private bool SavepointExists(string n) => savepoints.Contains(n);

        public object Eval(List<Tok> t, (int, int) range)
        {
            return Scalar("SELECT " + TrWithCatalogs(t, range.Item1, range.Item2));
        }

        private void UseDatabase(string db)
        {
            string found = srv.FindDatabase(db);
            if (found == null) throw new SqlError(911, "Database '" + db + "' does not exist. Make sure that the name is entered correctly.");
            if (!HasDbAccess(found)) throw new SqlError(916, "The server principal \"" + LoginName + "\" is not able to access the database \"" + found + "\" under the current security context.", 14);
            string old = Db;
            OpenDatabase(found);
            if (TranCount > 0) EnsureTx();
            Out.EnvChange(1, found, old);
            Out.Message(false, 5701, 2, 0, "Changed database context to '" + found + "'.", "STANDIN", CurrentProc ?? "", 1);
        }

        private void ExecRaiserror(List<Tok> t)
        {
            int close = t[1].IsOp("(") ? TokUtil.Match(t, 1) : t.Count;
            var args = TokUtil.SplitCommas(t, 2, close);
            string msg = Values.ToText(Eval(t, args[0]));
            // SQL Server requires both severity and state after the RAISERROR message. This stub
            // defaults a missing severity to 16 and treats the first argument as message text,
            // never as a message id.
            int sev = args.Count > 1 ? (int)Values.ToLong(Eval(t, args[1])) : 16;
            var fmtArgs = new List<object>();
            // Format arguments start at index 3, so the state argument at index 2 is never
            // evaluated and is not reported with the error, unlike SQL Server.
            for (int k = 3; k < args.Count; k++) fmtArgs.Add(Eval(t, args[k]));
            int ai = 0;
            // Each printf-style specifier is replaced by the plain text of its argument. Width,
            // precision and flags are dropped, whereas SQL Server applies them.
            msg = System.Text.RegularExpressions.Regex.Replace(msg, "%[-+ 0#]*[0-9]*[dsiuxX]", m => ai < fmtArgs.Count ? Values.ToText(fmtArgs[ai++]) : m.Value);
            // In SQL Server, severities 19 and above need WITH LOG and 20 and above end the
            // connection. This stub caps the severity at 18 and leaves the session open.
            if (sev <= 10) Out.Message(false, 50000, 1, (byte)sev, msg, "STANDIN", CurrentProc ?? "", 1);
            else throw new SqlError(50000, msg, (byte)Math.Min(sev, 18));
        }

        // ------------------------------------------------------------ SET / DECLARE

        private void ExecSet(List<Tok> t)
        {
            if (t[1].Kind == TK.Var)
            {
                string name = t[1].Text;
                if (Vars == null || !Vars.TryGetValue(name, out Var v)) throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".", 15);
                string op = t[2].Text;
                object val = Eval(t, (3, t.Count));
                if (op != "=")
                {
                    object cur = v.Value;
                    switch (op)
                    {
                        case "+=": val = cur is string || val is string ? (object)(Values.ToText(cur) + Values.ToText(val)) : Values.ToDouble(cur) + Values.ToDouble(val); break;
                        case "-=": val = Values.ToDouble(cur) - Values.ToDouble(val); break;
                        case "*=": val = Values.ToDouble(cur) * Values.ToDouble(val); break;
                        case "/=": val = Values.ToDouble(cur) / Values.ToDouble(val); break;
                    }
                }
                v.Value = Values.Coerce(val, v.Type, DateFormat);
                return;
            }
            string opt = t[1].Text.ToUpperInvariant();
            string on = t.Count > 2 ? t[t.Count - 1].Text.ToUpperInvariant() : "";
            switch (opt)
            {
                case "QUOTED_IDENTIFIER": QuotedIdentifier = on == "ON"; break;
                case "NOCOUNT": NoCount = on == "ON"; break;
                case "FMTONLY": FmtOnly = on == "ON"; break;
                case "NO_BROWSETABLE": NoBrowseTable = on == "ON"; break;
                case "DATEFORMAT": DateFormat = t[2].Text.ToLowerInvariant(); break;
                case "TRANSACTION":
                    {
                        string lvl = string.Join(" ", t.Skip(4).Select(x => x.Text.ToUpperInvariant()));
                        Isolation = lvl.StartsWith("READ UNCOMMITTED") ? 1 : lvl.StartsWith("READ COMMITTED") ? 2 : lvl.StartsWith("REPEATABLE") ? 3 : lvl.StartsWith("SERIALIZABLE") ? 4 : lvl.StartsWith("SNAPSHOT") ? 5 : 2;
                        break;
                    }
                // SET ROWCOUNT and SET XACT_ABORT change nothing here. In SQL Server, ROWCOUNT
                // limits the rows a statement processes, and XACT_ABORT ON rolls back the whole
                // transaction on a run-time error.
                default:
                    // ANSI_NULLS, ANSI_WARNINGS, ARITHABORT, LANGUAGE, XACT_ABORT, IDENTITY_INSERT, ROWCOUNT, ...: accepted
                    break;
            }
        }

        private void ExecDeclare(List<Tok> t)
        {
            foreach (var (a, b) in TokUtil.SplitCommas(t, 1, t.Count))
            {
                string name = t[a].Text;
                int eq = -1;
                for (int k = a + 1; k < b; k++) if (t[k].IsOp("=")) { eq = k; break; }
                int typeEnd = eq >= 0 ? eq : b;
                int typeStart = a + 1;
                if (typeStart < typeEnd && t[typeStart].Is("AS")) typeStart++;
                // SQL Server supports DECLARE @name TABLE. This stub rejects it with error 50000.
                if (typeStart < typeEnd && t[typeStart].Is("TABLE")) throw new SqlError(50000, "Table variables are not supported by this server.");
                var type = SqlType.Parse(BaseTypeText(t, typeStart, typeEnd));
                object val = eq >= 0 ? Values.Coerce(Eval(t, (eq + 1, b)), type, DateFormat) : null;
                Vars[name] = new Var(type, val);
            }
        }

        // ------------------------------------------------------------ SELECT

        private sealed class Item { public int A, B; public string Alias; public int ExprA, ExprB; public string AssignVar; }

        /// <summary>Splits the select list of the SELECT at index sel (depth 0) into items.</summary>
        private List<Item> SelectItems(List<Tok> t, int sel, int end, out int listStart, out int listEnd)
        {
            int i = sel + 1;
            if (i < end && (t[i].Is("DISTINCT") || t[i].Is("ALL"))) i++;
            if (i < end && t[i].Is("TOP"))
            {
                i++;
                if (t[i].IsOp("(")) i = TokUtil.Match(t, i) + 1; else i++;
                if (i < end && t[i].Is("PERCENT")) i++;
                if (i < end && t[i].Is("WITH") && i + 1 < end && t[i + 1].Is("TIES")) i += 2;
            }
            listStart = i;
            int stop = TokUtil.Find(t, i, end, "FROM", "INTO", "WHERE", "GROUP", "ORDER", "UNION", "EXCEPT", "INTERSECT", "HAVING", "OPTION", "FOR");
            listEnd = stop < 0 ? end : stop;
            var items = new List<Item>();
            foreach (var (a, b) in TokUtil.SplitCommas(t, listStart, listEnd))
            {
                var it = new Item { A = a, B = b, ExprA = a, ExprB = b };
                if (b - a >= 3 && t[a].Kind == TK.Var && t[a + 1].IsOp("=")) { it.AssignVar = t[a].Text; it.ExprA = a + 2; }
                else if (b - a >= 3 && (t[a].IsName || t[a].Kind == TK.Str) && t[a + 1].IsOp("=")) { it.Alias = t[a].Text; it.ExprA = a + 2; }
                else if (b - a >= 3 && t[b - 2].Is("AS")) { it.Alias = t[b - 1].Text; it.ExprB = b - 2; }
                else if (b - a >= 2 && (t[b - 1].IsName || t[b - 1].Kind == TK.Str) && !Keywords.Contains(t[b - 1].Text)
                         && !t[b - 2].IsOp(".") && (t[b - 2].IsName || t[b - 2].IsOp(")") || t[b - 2].Kind == TK.Str || t[b - 2].Kind == TK.Num || t[b - 2].Kind == TK.Var)
                         && !(t[b - 2].Is("CASE")))
                { it.Alias = t[b - 1].Text; it.ExprB = b - 1; }
                items.Add(it);
            }
            return items;
        }

        /// <summary>Rewrites the select list as "expr AS alias" and returns translated SQL and item info.</summary>
        private string BuildSelect(List<Tok> t, int a, int b, out List<Item> items, out int fromAt)
        {
            items = SelectItems(t, a, b, out int ls, out int le);
            fromAt = le;
            var sb = new StringBuilder();
            sb.Append(Tr(t, a, ls));
            for (int k = 0; k < items.Count; k++)
            {
                if (k > 0) sb.Append(',');
                var it = items[k];
                sb.Append(Tr(t, it.ExprA, it.ExprB));
                if (it.Alias != null) sb.Append(" AS ").Append(TokUtil.QId(it.Alias));
            }
            // translate the rest keeping TOP's LIMIT: re-translate the whole statement tail with the head's TOP
            string tail = Tr(t, le, b);
            string head = sb.ToString();
            // TOP handled in Tr(a, ls): its LIMIT was appended to the head; move it to the end
            int lim = head.IndexOf(" LIMIT ", StringComparison.Ordinal);
            if (lim >= 0 && Tr(t, a, ls).Contains(" LIMIT "))
            {
                string h = Tr(t, a, ls);
                int li = h.IndexOf(" LIMIT ", StringComparison.Ordinal);
                string limit = h.Substring(li);
                head = h.Substring(0, li) + head.Substring(h.Length);
                return head + " " + tail + limit;
            }
            return head + " " + tail;
        }

        private SqlType ForcedType(List<Tok> t, Item it, string fromSql)
        {
            int a = it.ExprA, b = it.ExprB;
            if (b - a == 1 && t[a].Kind == TK.Var && Vars != null && Vars.TryGetValue(t[a].Text, out Var v)) return v.Type;
            if (b - a == 1 && t[a].Kind == TK.SysVar)
            {
                string n = t[a].Text.ToUpperInvariant();
                if (n == "@@VERSION" || n == "@@SERVERNAME" || n == "@@SERVICENAME" || n == "@@LANGUAGE") return new SqlType("nvarchar", 128 * (n == "@@VERSION" ? 2 : 1));
                if (n == "@@IDENTITY") return new SqlType("decimal", 0, 38, 0);
                return SqlType.Int;
            }
            if (b - a >= 3 && t[a].Kind == TK.Word && t[a + 1].IsOp("(") && TokUtil.Match(t, a + 1) == b - 1)
            {
                string f = t[a].Text.ToUpperInvariant();
                switch (f)
                {
                    case "COUNT": return SqlType.Int;
                    case "COUNT_BIG": return new SqlType("bigint");
                    case "SERVERPROPERTY": case "DATABASEPROPERTYEX": return new SqlType("sql_variant");
                    case "IS_SRVROLEMEMBER": case "IS_MEMBER": case "OBJECT_ID": case "DB_ID": case "LEN": case "CHARINDEX": case "DATEDIFF": case "DATEPART": case "YEAR": case "MONTH": case "DAY": case "OBJECTPROPERTY": case "HAS_DBACCESS": case "DATALENGTH": case "ISNUMERIC": case "ISDATE": case "COL_LENGTH":
                        return f == "COL_LENGTH" ? new SqlType("smallint") : SqlType.Int;
                    case "SCOPE_IDENTITY": case "IDENT_CURRENT": return new SqlType("decimal", 0, 38, 0);
                    case "GETDATE": case "DATEADD": case "GETUTCDATE": case "SYSDATETIME": return new SqlType("datetime");
                    case "DB_NAME": case "SUSER_SNAME": case "SUSER_NAME": case "USER_NAME": case "OBJECT_NAME": case "HOST_NAME": case "APP_NAME": return new SqlType("nvarchar", 128);
                    case "NEWID": return new SqlType("uniqueidentifier");
                    case "CAST":
                        {
                            int asAt = TokUtil.Find(t, a + 2, b - 1, "AS");
                            return SqlType.Parse(BaseTypeText(t, asAt + 1, b - 1));
                        }
                    case "CONVERT":
                        {
                            var args = TokUtil.SplitCommas(t, a + 2, b - 1);
                            return SqlType.Parse(BaseTypeText(t, args[0].Item1, args[0].Item2));
                        }
                    case "MAX": case "MIN": case "ISNULL": case "COALESCE": case "SUM": case "AVG":
                        {
                            var args = TokUtil.SplitCommas(t, a + 2, b - 1);
                            var inner = new Item { ExprA = args[0].Item1, ExprB = args[0].Item2 };
                            var st = ForcedType(t, inner, fromSql);
                            if (st != null) return st;
                            if (fromSql != null && IsNameChain(t, inner.ExprA, inner.ExprB))
                            {
                                try
                                {
                                    using (var stmt = Prepare("SELECT " + Tr(t, inner.ExprA, inner.ExprB) + " " + fromSql))
                                    {
                                        string decl = SQLitePCL.raw.sqlite3_column_decltype(stmt, 0).utf8_to_string();
                                        if (decl != null) return SqlType.Parse(decl);
                                    }
                                }
                                catch (SqlError) { }
                            }
                            if (f == "ISNULL" && args.Count > 1) return ForcedType(t, new Item { ExprA = args[1].Item1, ExprB = args[1].Item2 }, fromSql);
                            return null;
                        }
                }
            }
            if (b - a >= 2 && t[a].IsOp("(") && TokUtil.Match(t, a) == b - 1) return ForcedType(t, new Item { ExprA = a + 1, ExprB = b - 1 }, fromSql);
            return null;
        }

        private static bool IsNameChain(List<Tok> t, int a, int b)
        {
            for (int k = a; k < b; k++)
                if (!(((k - a) % 2 == 0) ? t[k].IsName : t[k].IsOp("."))) return false;
            return b > a;
        }

        private SQLitePCL.sqlite3_stmt Prepare(string sql)
        {
            int rc = SQLitePCL.raw.sqlite3_prepare_v2(Conn.H, sql, out SQLitePCL.sqlite3_stmt st);
            if (rc != 0) throw global::SqlServerStandIn.Db.Error(Conn.H, rc);
            return st;
        }

        private void ExecSelect(List<Tok> t)
        {
            int selAt = 0;
            string prefix = "";
            if (t[0].Is("WITH"))
            {
                selAt = TokUtil.Find(t, 1, t.Count, "SELECT");
                neededCatalogs.Clear();
                prefix = Tr(t, 0, selAt) + " ";
            }
            else neededCatalogs.Clear();
            var items = SelectItems(t, selAt, t.Count, out int ls, out int le);
            int intoAt = le < t.Count && t[le].Is("INTO") ? le : -1;

            // SELECT ... INTO target FROM ...
            if (intoAt >= 0)
            {
                var nt = new List<Tok>(t);
                int nameEnd = intoAt + 2;
                while (nameEnd < nt.Count && nt[nameEnd].IsOp(".")) nameEnd += 2;
                string target = nt[nameEnd - 1].Text;
                nt.RemoveRange(intoAt, nameEnd - intoAt);
                string sel = prefix + BuildSelect(nt, selAt, nt.Count, out var its, out int fa);
                MaterializeCatalogs();
                EnsureTx();
                var rs = RunQuery(sel, its, nt, fa);
                var cols = rs.Cols.Select(c => TokUtil.QId(c.Name) + " " + c.Type + (c.Type.IsText ? " COLLATE NOCASE" : "")).ToList();
                string tname = target.StartsWith("#") ? "temp." + TokUtil.QId(target) : TokUtil.QId(target);
                Conn.Exec("CREATE TABLE " + tname + " (" + string.Join(", ", cols) + ")");
                InsertRows(tname, rs.Cols.Select(c => c.Name).ToList(), rs.Rows);
                DoneCount(0xC1, rs.Rows.Count);
                return;
            }

            string sql = prefix + BuildSelect(t, selAt, t.Count, out var list, out int fromAt);
            MaterializeCatalogs();
            EnsureTx();
            if (items.Count > 0 && items[0].AssignVar != null)
            {
                var rs = RunQuery(sql, list, t, fromAt);
                if (rs.Rows.Count > 0)
                {
                    var row = rs.Rows[rs.Rows.Count - 1];
                    for (int k = 0; k < items.Count; k++)
                    {
                        var v = Vars[items[k].AssignVar];
                        v.Value = Values.Coerce(row[k], v.Type, DateFormat);
                    }
                }
                RowCount = rs.Rows.Count;
                return;
            }
            var result = RunQuery(sql, list, t, fromAt);
            if (FmtOnly) result.Rows.Clear();
            WriteResult(result);
            DoneCount(0xC1, result.Rows.Count);
        }

        /// <summary>Runs a query and types its columns as SQL Server would.</summary>
        private ResultSet RunQuery(string sql, List<Item> items, List<Tok> t, int fromAt)
        {
            var rs = Conn.Query(sql, Bind) ?? new ResultSet();
            bool star = items.Any(it => it.ExprB - it.ExprA >= 1 && t[it.ExprB - 1].IsOp("*"));
            string fromSql = null;
            for (int c = 0; c < rs.Cols.Count; c++)
            {
                var col = rs.Cols[c];
                SqlType type = SqlType.Parse(col.Decl);
                if (!star && c < items.Count)
                {
                    var it = items[c];
                    if (it.Alias == null && !IsNameChain(t, it.ExprA, it.ExprB)) col.Name = "";
                    if (it.Alias != null) col.Name = it.Alias;
                    if (type == null || col.BaseTable == null)
                    {
                        if (fromSql == null && fromAt < t.Count) { try { fromSql = Tr(t, fromAt, t.Count); } catch { fromSql = ""; } }
                        var forced = ForcedType(t, it, fromSql);
                        if (forced != null) type = forced;
                    }
                }
                col.Type = type ?? InferType(rs.Rows, c);
            }
            return rs;
        }

        private static SqlType InferType(List<object[]> rows, int c)
        {
            bool anyLong = false, anyDouble = false, anyText = false, anyBlob = false, big = false; int maxLen = 0;
            foreach (var r in rows)
            {
                switch (r[c])
                {
                    case long l: anyLong = true; if (l > int.MaxValue || l < int.MinValue) big = true; break;
                    case double _: anyDouble = true; break;
                    case string s: anyText = true; maxLen = Math.Max(maxLen, s.Length); break;
                    case byte[] b: anyBlob = true; maxLen = Math.Max(maxLen, b.Length); break;
                }
            }
            if (anyText)
            {
                bool allDates = rows.All(r => r[c] == null || (r[c] is string s && System.Text.RegularExpressions.Regex.IsMatch(s, @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}$")));
                if (allDates) return new SqlType("datetime");
                return new SqlType("nvarchar", maxLen > 4000 ? -1 : 4000);
            }
            if (anyBlob) return new SqlType("varbinary", maxLen > 8000 ? -1 : 8000);
            if (anyDouble) return new SqlType("float");
            if (big) return new SqlType("bigint");
            return SqlType.Int;
        }

        public void WriteResult(ResultSet rs)
        {
            var cols = rs.Cols;
            // a NOT NULL column read through an outer join can still carry NULLs
            for (int k = 0; k < cols.Count; k++)
                if (!cols[k].Nullable && rs.Rows.Any(r => r[k] == null)) cols[k].Nullable = true;
            Out.Byte(0x81);
            Out.UInt16(cols.Count);
            foreach (var c in cols)
            {
                Out.Int32(0);
                int flags = (c.Nullable ? 1 : 0) | (c.Updatable ? 0x08 : 0) | (c.Identity ? 0x10 : 0);
                Out.UInt16(flags);
                Out.TypeInfo(c.Type, !c.Nullable);
                Out.BVarChar(c.Name ?? "");
            }
            if (NoBrowseTable)
            {
                var tables = cols.Where(c => c.BaseTable != null).Select(c => c.BaseTable).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                Out.Token(0xA4, w => { foreach (var tn in tables) { w.Byte(1); w.UsVarChar(tn); } });
                Out.Token(0xA5, w =>
                {
                    for (int k = 0; k < cols.Count; k++)
                    {
                        var c = cols[k];
                        int tnum = c.BaseTable == null ? 0 : tables.FindIndex(x => string.Equals(x, c.BaseTable, StringComparison.OrdinalIgnoreCase)) + 1;
                        int st = (c.BaseTable == null ? 0x04 : 0) | (c.Key ? 0x08 : 0);
                        bool diff = c.BaseColumn != null && c.BaseColumn != c.Name;
                        if (diff) st |= 0x20;
                        w.Byte(k + 1); w.Byte(tnum); w.Byte(st);
                        if (diff) w.BVarChar(c.BaseColumn);
                    }
                });
            }
            foreach (var r in rs.Rows)
            {
                Out.Byte(0xD1);
                for (int k = 0; k < cols.Count; k++) Out.Value(cols[k].Type, ConvertOut(r[k], cols[k].Type), !cols[k].Nullable);
            }
        }

        private object ConvertOut(object v, SqlType t)
        {
            if (v == null) return null;
            if (t.Name == "datetime" && v is string s) return Values.ToDateTime(s, DateFormat);
            if (t.Name == "uniqueidentifier" && v is string g) return Guid.Parse(g);
            return v;
        }

        // ------------------------------------------------------------ DML

        private void ExecDml(List<Tok> t, int curCmd)
        {
            neededCatalogs.Clear();
            string sql = Tr(t);
            MaterializeCatalogs();
            EnsureTx();
            int n = Conn.Exec(sql, Bind);
            DoneCount(curCmd, n);
        }

        private void ExecInsert(List<Tok> t)
        {
            var nt = new List<Tok>(t);
            if (!nt[1].Is("INTO")) nt.Insert(1, new Tok { Kind = TK.Word, Text = "INTO" });
            int execAt = TokUtil.Find(nt, 2, nt.Count, "EXEC", "EXECUTE");
            if (execAt >= 0)
            {
                // INSERT INTO t (cols) EXEC proc ...: capture the procedure's result
                var saved = Out; Out = new TdsWriter();
                var capture = new List<ResultSet>();
                captureResults = capture;
                try { ExecExec(nt.GetRange(execAt, nt.Count - execAt)); }
                finally { Out = saved; captureResults = null; }
                string target = Tr(nt, 2, 3);
                List<string> colNames = null;
                if (nt[3].IsOp("(")) colNames = TokUtil.SplitCommas(nt, 4, TokUtil.Match(nt, 3)).Select(r => nt[r.Item1].Text).ToList();
                long total = 0;
                foreach (var rs in capture)
                {
                    InsertRows(target, colNames ?? rs.Cols.Select(c => c.Name).ToList(), rs.Rows);
                    total += rs.Rows.Count;
                }
                DoneCount(0xC3, total);
                return;
            }
            ExecDml(nt, 0xC3);
        }

        private List<ResultSet> captureResults;

        private void InsertRows(string table, List<string> cols, List<object[]> rows)
        {
            EnsureTx();
            string sql = "INSERT INTO " + table + " (" + string.Join(", ", cols.Select(TokUtil.QId)) + ") VALUES (" + string.Join(", ", cols.Select((c, k) => "?" + (k + 1))) + ")";
            int rc = SQLitePCL.raw.sqlite3_prepare_v2(Conn.H, sql, out SQLitePCL.sqlite3_stmt st);
            if (rc != 0) throw global::SqlServerStandIn.Db.Error(Conn.H, rc);
            using (st)
                foreach (var r in rows)
                {
                    SQLitePCL.raw.sqlite3_reset(st);
                    for (int k = 0; k < cols.Count; k++) global::SqlServerStandIn.Db.BindValue(st, k + 1, r[k]);
                    rc = SQLitePCL.raw.sqlite3_step(st);
                    if (rc != SQLitePCL.raw.SQLITE_DONE) throw global::SqlServerStandIn.Db.Error(Conn.H, rc);
                }
        }

        /// <summary>UPDATE t SET ... [FROM t JOIN x ON ...] [WHERE ...] into SQLite's UPDATE ... FROM.</summary>
        private void ExecUpdate(List<Tok> t)
        {
            int setAt = TokUtil.Find(t, 1, t.Count, "SET");
            int fromAt = TokUtil.Find(t, setAt, t.Count, "FROM");
            int whereAt = TokUtil.Find(t, setAt, t.Count, "WHERE");
            neededCatalogs.Clear();
            string targetRef = t[setAt - 1].Text;
            string target = Tr(t, 1, setAt);
            var sets = TokUtil.SplitCommas(t, setAt + 1, fromAt >= 0 ? fromAt : whereAt >= 0 ? whereAt : t.Count);
            var setSql = new List<string>();
            foreach (var (a, b) in sets)
            {
                int eq = a; while (!t[eq].IsOp("=")) eq++;
                string col = t[eq - 1].Text;
                setSql.Add(TokUtil.QId(col) + " = " + Tr(t, eq + 1, b));
            }
            string whereSql = whereAt >= 0 ? Tr(t, whereAt + 1, t.Count) : null;
            string sql;
            if (fromAt < 0)
            {
                sql = "UPDATE " + target + " SET " + string.Join(", ", setSql) + (whereSql != null ? " WHERE " + whereSql : "");
            }
            else
            {
                var from = ParseFrom(t, fromAt + 1, whereAt >= 0 ? whereAt : t.Count);
                // find the target among the FROM items (by alias or table name)
                int ti = from.FindIndex(f => string.Equals(f.Alias, targetRef, StringComparison.OrdinalIgnoreCase) || string.Equals(f.TableName, targetRef, StringComparison.OrdinalIgnoreCase));
                string head;
                var conds = new List<string>();
                var rest = new StringBuilder();
                if (ti >= 0)
                {
                    var tf = from[ti];
                    head = tf.TableSql + (tf.Alias != null ? " AS " + TokUtil.QId(tf.Alias) : "");
                    if (tf.On != null) conds.Add("(" + tf.On + ")");
                    bool firstOut = true;
                    for (int k = 0; k < from.Count; k++)
                    {
                        if (k == ti) continue;
                        var f = from[k];
                        bool inner = f.JoinType == null || f.JoinType == "INNER" || k == ti + 1 || firstOut;
                        if (firstOut) { rest.Append(f.TableSql + (f.Alias != null ? " AS " + TokUtil.QId(f.Alias) : "")); if (f.On != null) conds.Add("(" + f.On + ")"); firstOut = false; }
                        else if (f.JoinType == null || f.JoinType == "INNER") { rest.Append(", " + f.TableSql + (f.Alias != null ? " AS " + TokUtil.QId(f.Alias) : "")); if (f.On != null) conds.Add("(" + f.On + ")"); }
                        else rest.Append(" " + f.JoinType + " JOIN " + f.TableSql + (f.Alias != null ? " AS " + TokUtil.QId(f.Alias) : "") + (f.On != null ? " ON " + f.On : ""));
                    }
                }
                else
                {
                    head = target;
                    rest.Append(Tr(t, fromAt + 1, whereAt >= 0 ? whereAt : t.Count));
                }
                if (whereSql != null) conds.Add("(" + whereSql + ")");
                sql = "UPDATE " + head + " SET " + string.Join(", ", setSql) + (rest.Length > 0 ? " FROM " + rest : "") + (conds.Count > 0 ? " WHERE " + string.Join(" AND ", conds) : "");
            }
            MaterializeCatalogs();
            EnsureTx();
            int n = Conn.Exec(sql, Bind);
            DoneCount(0xC5, n);
        }

        private sealed class FromItem { public string TableSql, TableName, Alias, JoinType, On; }

        private List<FromItem> ParseFrom(List<Tok> t, int a, int b)
        {
            var res = new List<FromItem>();
            int i = a;
            string join = null;
            while (i < b)
            {
                if (t[i].IsOp(",")) { join = "INNER"; i++; continue; }
                if (t[i].Is("INNER") || t[i].Is("LEFT") || t[i].Is("RIGHT") || t[i].Is("FULL") || t[i].Is("CROSS"))
                {
                    join = t[i].Text.ToUpperInvariant(); i++;
                    if (t[i].Is("OUTER")) i++;
                    continue;
                }
                if (t[i].Is("JOIN")) { join = join ?? "INNER"; i++; continue; }
                // table reference
                int s = i;
                if (t[i].IsOp("(")) i = TokUtil.Match(t, i) + 1;
                else { i++; while (i < b && t[i].IsOp(".")) i += t[i + 1].IsOp(".") ? 1 : 2; }
                var f = new FromItem { TableSql = Tr(t, s, i), TableName = t[i - 1].Text, JoinType = res.Count == 0 ? null : join };
                if (i < b && t[i].Is("AS")) i++;
                if (i < b && t[i].IsName && !t[i].Is("ON") && !t[i].Is("INNER") && !t[i].Is("LEFT") && !t[i].Is("RIGHT") && !t[i].Is("JOIN") && !t[i].Is("FULL") && !t[i].Is("CROSS") && !t[i].Is("WITH"))
                { f.Alias = t[i].Text; i++; }
                if (i < b && t[i].Is("WITH") && i + 1 < b && t[i + 1].IsOp("(")) i = TokUtil.Match(t, i + 1) + 1;
                if (i < b && t[i].Is("ON"))
                {
                    int e = i + 1;
                    int d = 0;
                    while (e < b)
                    {
                        if (t[e].IsOp("(")) d++; else if (t[e].IsOp(")")) d--;
                        if (d == 0 && (t[e].Is("INNER") || t[e].Is("LEFT") || t[e].Is("RIGHT") || t[e].Is("JOIN") || t[e].Is("FULL") || t[e].Is("CROSS") || t[e].IsOp(","))) break;
                        e++;
                    }
                    f.On = Tr(t, i + 1, e);
                    i = e;
                }
                res.Add(f);
                join = null;
            }
            return res;
        }

        private void ExecDelete(List<Tok> t)
        {
            int i = 1;
            // SQL Server accepts DELETE TOP (n). This stub rejects it with error 50000.
            if (t[i].Is("TOP")) throw new SqlError(50000, "DELETE TOP is not supported by this server.");
            bool hasFrom = t[i].Is("FROM");
            if (hasFrom) i++;
            int nameEnd = i + 1;
            while (nameEnd < t.Count && t[nameEnd].IsOp(".")) nameEnd += t[nameEnd + 1].IsOp(".") ? 1 : 2;
            string targetRef = t[nameEnd - 1].Text;
            int fromAt = TokUtil.Find(t, nameEnd, t.Count, "FROM");
            neededCatalogs.Clear();
            string sql;
            if (fromAt < 0)
            {
                // DELETE [FROM] t [alias] [WHERE ...]
                int whereAt = TokUtil.Find(t, nameEnd, t.Count, "WHERE");
                sql = "DELETE FROM " + Tr(t, i, nameEnd) + (whereAt >= 0 ? " WHERE " + Tr(t, whereAt + 1, t.Count) : "");
                if (whereAt > nameEnd)
                {
                    // alias used: DELETE FROM t a WHERE a.x = ... -> subquery on rowid
                    string alias = t[whereAt - 1].Text;
                    sql = "DELETE FROM " + Tr(t, i, nameEnd) + " WHERE rowid IN (SELECT " + TokUtil.QId(alias) + ".rowid FROM " + Tr(t, i, whereAt) + " WHERE " + Tr(t, whereAt + 1, t.Count) + ")";
                }
            }
            else
            {
                // DELETE [FROM] a FROM t a JOIN ... WHERE ...
                var from = ParseFrom(t, fromAt + 1, TokUtil.Find(t, fromAt, t.Count, "WHERE") is int w && w >= 0 ? w : t.Count);
                var tf = from.FirstOrDefault(f => string.Equals(f.Alias, targetRef, StringComparison.OrdinalIgnoreCase) || string.Equals(f.TableName, targetRef, StringComparison.OrdinalIgnoreCase));
                string table = tf != null ? tf.TableSql : Tr(t, i, nameEnd);
                sql = "DELETE FROM " + table + " WHERE rowid IN (SELECT " + TokUtil.QId(targetRef) + ".rowid " + Tr(t, fromAt, t.Count) + ")";
            }
            MaterializeCatalogs();
            EnsureTx();
            int n = Conn.Exec(sql, Bind);
            DoneCount(0xC4, n);
        }

        // ------------------------------------------------------------ BACKUP

        private void ExecBackup(List<Tok> t)
        {
            if (!t[1].Is("DATABASE") && !t[1].Is("LOG")) throw new SqlError(102, "Incorrect syntax near 'BACKUP'.", 15);
            string db = t[2].Kind == TK.Var ? Values.ToText(Bind(t[2].Text)) : t[2].Text;
            string found = srv.FindDatabase(db) ?? throw new SqlError(911, "Database '" + db + "' does not exist. Make sure that the name is entered correctly.");
            int toAt = TokUtil.Find(t, 3, t.Count, "TO");
            int eq = toAt + 2;
            string path = t[eq + 1].Kind == TK.Var ? Values.ToText(Bind(t[eq + 1].Text)) : t[eq + 1].Text;
            string file = srv.MapPath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            global::SqlServerStandIn.Db.Backup(srv.DbPath(found), file);
            // The page count is estimated from the size of the copied file: length divided by
            // 8192, plus one. SQL Server reports the pages it actually backed up.
            long pages = new FileInfo(file).Length / 8192 + 1;
            Out.Message(false, 4035, 1, 0, "Processed " + pages + " pages for database '" + found + "', file '" + found + "' on file 1.", "STANDIN", CurrentProc ?? "", 1);
            // BACKUP LOG takes the same path as BACKUP DATABASE and also reports "BACKUP
            // DATABASE". SQL Server names BACKUP LOG in this message.
            Out.Message(false, 3014, 1, 0, "BACKUP DATABASE successfully processed " + pages + " pages.", "STANDIN", CurrentProc ?? "", 1);
            Out.Done(DoneToken, 0x01, 0, 0);
        }
    }
}
