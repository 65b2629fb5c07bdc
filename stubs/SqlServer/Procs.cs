// Stands in for Microsoft SQL Server: EXEC and RPC of stored procedures (the database's own and the system ones), sp_executesql, bulk load.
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
        private sealed class Arg { public string Name; public object Value; public bool Output; public string VarName; public SqlType Type; public bool Default; }

        /// <summary>
        /// Only the procedures named here count as system procedures. Any other name, such as
        /// sp_help or sp_who, is looked up among the current database's own procedures and
        /// otherwise fails with error 2812, while SQL Server provides many more system procedures.
        /// </summary>
        private static readonly Dictionary<string, string[]> SystemParams = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            ["sp_addlogin"] = new[] { "loginame", "passwd", "defdb", "deflanguage", "sid", "encryptopt" },
            ["sp_grantlogin"] = new[] { "loginame" },
            ["sp_droplogin"] = new[] { "loginame" },
            ["sp_revokelogin"] = new[] { "loginame" },
            ["sp_password"] = new[] { "old", "new", "loginame" },
            ["sp_defaultdb"] = new[] { "loginame", "defdb" },
            ["sp_adduser"] = new[] { "loginame", "name_in_db", "grpname" },
            ["sp_grantdbaccess"] = new[] { "loginame", "name_in_db" },
            ["sp_dropuser"] = new[] { "name_in_db" },
            ["sp_revokedbaccess"] = new[] { "name_in_db" },
            ["sp_addrolemember"] = new[] { "rolename", "membername" },
            ["sp_droprolemember"] = new[] { "rolename", "membername" },
            ["sp_addsrvrolemember"] = new[] { "loginame", "rolename" },
            ["sp_dropsrvrolemember"] = new[] { "loginame", "rolename" },
            ["sp_addtype"] = new[] { "typename", "phystype", "nulltype", "owner" },
            ["sp_droptype"] = new[] { "typename" },
            ["sp_bindefault"] = new[] { "defname", "objname", "futureonly" },
            ["sp_unbindefault"] = new[] { "objname", "futureonly" },
            ["sp_dbcmptlevel"] = new[] { "dbname", "new_cmptlevel" },
            ["sp_tables"] = new[] { "table_name", "table_owner", "table_qualifier", "table_type", "fUsePattern" },
            ["sp_tablecollations_100"] = new[] { "object" },
            ["sp_tablecollations_90"] = new[] { "object" },
            ["sp_tablecollations"] = new[] { "object" },
            ["sp_executesql"] = new[] { "stmt", "params" },
            ["sp_rename"] = new[] { "objname", "newname", "objtype" },
            ["sp_configure"] = new[] { "configname", "configvalue" },
            ["sp_add_job"] = new[] { "job_name", "enabled", "description", "start_step_id", "category_name", "category_id", "owner_login_name", "notify_level_eventlog", "notify_level_email", "notify_level_netsend", "notify_level_page", "notify_email_operator_name", "notify_netsend_operator_name", "notify_page_operator_name", "delete_level", "job_id", "originating_server" },
            ["sp_add_jobstep"] = new[] { "job_id", "job_name", "step_id", "step_name", "subsystem", "command", "additional_parameters", "cmdexec_success_code", "on_success_action", "on_success_step_id", "on_fail_action", "on_fail_step_id", "server", "database_name", "database_user_name", "retry_attempts", "retry_interval", "os_run_priority", "output_file_name", "flags", "proxy_id", "proxy_name", "step_uid" },
            ["sp_add_schedule"] = new[] { "schedule_name", "enabled", "freq_type", "freq_interval", "freq_subday_type", "freq_subday_interval", "freq_relative_interval", "freq_recurrence_factor", "active_start_date", "active_end_date", "active_start_time", "active_end_time", "owner_login_name", "schedule_uid", "schedule_id", "originating_server" },
            ["sp_attach_schedule"] = new[] { "job_id", "job_name", "schedule_id", "schedule_name", "automatic_post" },
            ["sp_add_jobschedule"] = new[] { "job_id", "job_name", "name", "enabled", "freq_type", "freq_interval", "freq_subday_type", "freq_subday_interval", "freq_relative_interval", "freq_recurrence_factor", "active_start_date", "active_end_date", "active_start_time", "active_end_time", "schedule_id", "automatic_post", "schedule_uid" },
            ["sp_add_jobserver"] = new[] { "job_id", "job_name", "server_name" },
            ["sp_delete_job"] = new[] { "job_id", "job_name", "originating_server", "delete_history", "delete_unused_schedule" },
            ["sp_update_job"] = new[] { "job_id", "job_name", "new_name", "enabled", "description", "start_step_id" },
            ["sp_start_job"] = new[] { "job_name", "job_id", "error_flag", "server_name", "step_name", "output_flag" },
            ["sp_help_job"] = new[] { "job_id", "job_name" },
            ["xp_servicecontrol"] = new[] { "action", "service" },
            ["xp_instance_regread"] = new[] { "rootkey", "key", "value_name", "value" },
            ["xp_regread"] = new[] { "rootkey", "key", "value_name", "value" },
            ["xp_fileexist"] = new[] { "path", "result" },
            ["xp_create_subdir"] = new[] { "path" },
            ["xp_delete_file"] = new[] { "type", "folder", "extension", "date", "subfolder" },
        };

        // ------------------------------------------------------------ EXEC in T-SQL

        private void ExecExec(List<Tok> t)
        {
            int i = 1;
            string rcVar = null;
            if (t[i].Kind == TK.Var && t[i + 1].IsOp("=")) { rcVar = t[i].Text; i += 2; }
            if (t[i].IsOp("("))
            {
                object sql = Eval(t, (i, TokUtil.Match(t, i) + 1));
                ExecuteBatch(Values.ToText(sql), new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase));
                return;
            }
            var parts = new List<string>();
            if (t[i].Kind == TK.Var) { parts.Add(Values.ToText(Bind(t[i].Text))); i++; }
            else
            {
                parts.Add(t[i].IsOp(".") ? "" : t[i].Text);
                if (t[i].IsOp(".")) i--;
                while (i + 1 < t.Count && t[i + 1].IsOp("."))
                {
                    if (i + 2 < t.Count && t[i + 2].IsName) { parts.Add(t[i + 2].Text); i += 2; }
                    else { parts.Add(""); i++; }
                }
                i++;
            }
            string proc = parts[parts.Count - 1];
            // Any schema part of the name is dropped and the procedure is found by its name alone,
            // while SQL Server looks it up within the named schema.
            string db = parts.Count >= 3 ? parts[parts.Count - 3] : null;
            var args = new List<Arg>();
            foreach (var (a, b) in TokUtil.SplitCommas(t, i, t.Count))
            {
                var arg = new Arg();
                int s = a, e = b;
                if (t[s].Kind == TK.Var && s + 1 < e && t[s + 1].IsOp("=")) { arg.Name = t[s].Text.TrimStart('@'); s += 2; }
                if (e - 1 > s && (t[e - 1].Is("OUTPUT") || t[e - 1].Is("OUT"))) { arg.Output = true; e--; }
                if (e - s == 1 && t[s].Kind == TK.Var) { arg.VarName = t[s].Text; arg.Value = Bind(t[s].Text); if (Vars.TryGetValue(t[s].Text, out Var v)) arg.Type = v.Type; }
                else if (e - s == 1 && t[s].Is("DEFAULT")) arg.Default = true;
                else if (e - s == 1 && t[s].Kind == TK.Word && !t[s].Is("NULL")) arg.Value = t[s].Text;
                else if (e - s == 1 && t[s].Kind == TK.QName) arg.Value = t[s].Text;
                else arg.Value = Eval(t, (s, e));
                args.Add(arg);
            }
            object rc = CallProc(db, proc, args);
            if (rcVar != null) Vars[rcVar].Value = Values.Coerce(rc, SqlType.Int, DateFormat);
            foreach (var a in args)
                if (a.Output && a.VarName != null && Vars.TryGetValue(a.VarName, out Var v)) v.Value = Values.Coerce(a.Value, v.Type, DateFormat);
        }

        // ------------------------------------------------------------ RPC

        private readonly Dictionary<int, (string, string)> prepared = new Dictionary<int, (string, string)>();

        private void ExecuteRpc(string proc, List<RpcParam> ps)
        {
            string lower = proc.ToLowerInvariant();
            var outputs = new List<(int, RpcParam, object)>();
            object rc = 0L;
            if (lower == "sp_executesql" || lower == "sp_prepexec" || lower == "sp_execute" || lower == "sp_prepare" || lower == "sp_unprepare")
            {
                string stmt; int first;
                if (lower == "sp_executesql") { stmt = Values.ToText(ps[0].Value); first = ps.Count > 1 ? 2 : 1; }
                else if (lower == "sp_prepexec" || lower == "sp_prepare")
                {
                    stmt = Values.ToText(ps[2].Value);
                    int handle = prepared.Count + 1;
                    prepared[handle] = (stmt, Values.ToText(ps[1].Value));
                    outputs.Add((0, ps[0], (long)handle));
                    first = 3;
                    if (lower == "sp_prepare") { stmt = null; }
                }
                else if (lower == "sp_execute") { stmt = prepared[(int)Values.ToLong(ps[0].Value)].Item1; first = 1; }
                else { prepared.Remove((int)Values.ToLong(ps[0].Value)); stmt = null; first = 1; }
                var vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
                for (int k = first; k < ps.Count; k++)
                {
                    var st = ps[k].Wire.ToSqlType();
                    vars[ps[k].Name.StartsWith("@") ? ps[k].Name : "@" + ps[k].Name] = new Var(st, Values.Coerce(ps[k].Value, st, DateFormat));
                }
                if (stmt != null) ExecuteBatch(stmt, vars);
                for (int k = first; k < ps.Count; k++)
                    if (ps[k].Output) outputs.Add((k, ps[k], vars[ps[k].Name.StartsWith("@") ? ps[k].Name : "@" + ps[k].Name].Value));
            }
            else if (lower == "sp_reset_connection") { ResetConnection(false); }
            else
            {
                var parts = proc.Split('.').Select(p => p.Trim('[', ']')).ToList();
                string name = parts[parts.Count - 1];
                string db = parts.Count >= 3 ? parts[parts.Count - 3] : null;
                var args = ps.Select(p => new Arg
                {
                    Name = string.IsNullOrEmpty(p.Name) ? null : p.Name.TrimStart('@'),
                    Value = Values.Coerce(p.Value, p.Wire.ToSqlType(), DateFormat),
                    Output = p.Output,
                    Type = p.Wire.ToSqlType()
                }).ToList();
                rc = CallProc(db, name, args);
                for (int k = 0; k < ps.Count; k++) if (ps[k].Output) outputs.Add((k, ps[k], args[k].Value));
            }
            Out.Byte(0x79); Out.Int32((int)Values.ToLong(rc ?? 0L));
            foreach (var (ord, p, val) in outputs)
            {
                var st = p.Wire.ToSqlType();
                if (st.Name == "nvarchar" && !st.IsMax && st.Length == 0) st = new SqlType("nvarchar", 4000);
                Out.Byte(0xAC);
                Out.UInt16(ord);
                Out.BVarChar(p.Name);
                Out.Byte(1);
                Out.Int32(0); Out.UInt16(1);
                Out.TypeInfo(st);
                Out.Value(st, ConvertOut(val, st));
            }
            Out.Done(0xFE, 0, 0, 0);
        }

        // ------------------------------------------------------------ procedures

        private static Arg GetArg(List<Arg> args, string[] names, string name)
        {
            var byName = args.FirstOrDefault(a => a.Name != null && a.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (byName != null) return byName;
            int pos = Array.FindIndex(names, n => n.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (pos >= 0 && pos < args.Count && args[pos].Name == null) return args[pos];
            return null;
        }

        private object CallProc(string db, string name, List<Arg> args)
        {
            if (SystemParams.TryGetValue(name, out string[] names))
            {
                Func<string, object> A = n => { var a = GetArg(args, names, n); return a == null || a.Default ? null : a.Value; };
                Action<string, object> SetOut = (n, v) => { var a = GetArg(args, names, n); if (a != null) a.Value = v; };
                return SystemProc(name.ToLowerInvariant(), A, SetOut, args);
            }
            // the database's own procedures
            string target = db == null ? Db : srv.FindDatabase(db) ?? throw new SqlError(911, "Database '" + db + "' does not exist.");
            string oldDb = null;
            // The session itself moves into the target database, and it stays there if a
            // transaction is open when the call ends. In SQL Server, calling a procedure in
            // another database never changes the caller's current database.
            if (!target.Equals(Db, StringComparison.OrdinalIgnoreCase)) { oldDb = Db; OpenDatabase(target); }
            try
            {
                var rs = Conn.Query("SELECT params, body, name FROM __tsql_procs WHERE name = @n", p => name);
                if (rs.Rows.Count == 0) throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
                string pars = (string)rs.Rows[0][0], body = (string)rs.Rows[0][1];
                var vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
                var decl = Lexer.Tokenize(pars, QuotedIdentifier);
                int s0 = 0, e0 = decl.Count;
                if (e0 > 0 && decl[0].IsOp("(") && TokUtil.Match(decl, 0) == e0 - 1) { s0 = 1; e0--; }
                var declared = TokUtil.SplitCommas(decl, s0, e0);
                var outMap = new List<(Arg, string)>();
                int pos = 0;
                foreach (var (a, b) in declared)
                {
                    string pname = decl[a].Text;
                    int eq = -1; bool isOut = false; int te = b;
                    for (int k = a + 1; k < b; k++)
                    {
                        if (decl[k].IsOp("=") && eq < 0) eq = k;
                        if (decl[k].Is("OUTPUT") || decl[k].Is("OUT")) { isOut = true; if (te == b) te = k; }
                        if (decl[k].Is("READONLY") && te == b) te = k;
                    }
                    int typeEnd = eq >= 0 ? eq : te;
                    int ts = a + 1; if (ts < typeEnd && decl[ts].Is("AS")) ts++;
                    var type = SqlType.Parse(BaseTypeText(decl, ts, typeEnd));
                    var arg = args.FirstOrDefault(x => x.Name != null && ("@" + x.Name).Equals(pname, StringComparison.OrdinalIgnoreCase))
                              ?? (pos < args.Count && args[pos].Name == null ? args[pos] : null);
                    pos++;
                    object val;
                    if (arg != null && !arg.Default) val = arg.Value;
                    else if (eq >= 0) val = Scalar("SELECT " + Tr(decl, eq + 1, te));
                    else throw new SqlError(201, "Procedure or function '" + name + "' expects parameter '" + pname + "', which was not supplied.");
                    vars[pname] = new Var(type, Values.Coerce(val, type, DateFormat));
                    // An argument marked OUTPUT for a parameter that is not declared OUTPUT is
                    // simply not written back here, while SQL Server rejects such a call with
                    // error 8162.
                    if (isOut && arg != null) outMap.Add((arg, pname));
                }
                if (args.Count > declared.Count && args.Any(a => a.Name == null && args.IndexOf(a) >= declared.Count))
                    throw new SqlError(8144, "Procedure or function " + name + " has too many arguments specified.");
                foreach (var a in args.Where(a => a.Name != null))
                    if (!vars.ContainsKey("@" + a.Name)) throw new SqlError(8145, "@" + a.Name + " is not a parameter for procedure " + name + ".");
                string savedProc = CurrentProc; bool savedIn = InProc;
                CurrentProc = name; InProc = true; returnValue = null;
                try { ExecuteBatch(body, vars); }
                finally { CurrentProc = savedProc; InProc = savedIn; }
                foreach (var (arg, pname) in outMap) arg.Value = vars[pname].Value;
                object ret = returnValue ?? 0L; returnValue = null;
                return ret;
            }
            finally { if (oldDb != null && TranCount == 0) OpenDatabase(oldDb); }
        }

        private void RequireSysadmin()
        {
            // The login procedures that call this need sysadmin here, whereas SQL Server also lets
            // holders of the ALTER ANY LOGIN permission, such as securityadmin members, add and
            // drop logins.
            if (!IsSysadmin) throw new SqlError(15247, "User does not have permission to perform this action.", 16);
        }

        private object SystemProc(string name, Func<string, object> A, Action<string, object> SetOut, List<Arg> args)
        {
            string S(string n) => Values.ToText(A(n));
            switch (name)
            {
                case "sp_addlogin":
                    {
                        RequireSysadmin();
                        string login = S("loginame");
                        srv.AddLogin(login, S("passwd"), login.Contains("\\"), S("defdb"));
                        return 0L;
                    }
                case "sp_grantlogin": RequireSysadmin(); srv.AddLogin(S("loginame"), null, true, "master"); return 0L;
                case "sp_droplogin": case "sp_revokelogin": RequireSysadmin(); srv.DropLogin(S("loginame")); return 0L;
                case "sp_password":
                    {
                        string login = S("loginame") ?? LoginName;
                        var l = srv.FindLogin(login) ?? throw new SqlError(15151, "Cannot alter the login '" + login + "', because it does not exist or you do not have permission.");
                        if (!IsSysadmin && l.Password != S("old")) throw new SqlError(15151, "Cannot alter the login '" + login + "', because it does not exist or you do not have permission.");
                        srv.UpdateLogin(login, "password", S("new"));
                        return 0L;
                    }
                case "sp_defaultdb": srv.UpdateLogin(S("loginame"), "default_db", S("defdb")); return 0L;
                case "sp_adduser": case "sp_grantdbaccess":
                    {
                        string login = S("loginame");
                        if (srv.FindLogin(login) == null && !login.Contains("\\")) throw new SqlError(15007, "'" + login + "' is not a valid login or you do not have permission.");
                        AddUser(S("name_in_db") ?? login, login);
                        if (name == "sp_adduser" && S("grpname") != null) AddRoleMember(S("grpname"), S("name_in_db") ?? login);
                        return 0L;
                    }
                case "sp_dropuser": case "sp_revokedbaccess":
                    EnsureTx();
                    if (Conn.Exec("DELETE FROM __tsql_users WHERE name = @n", p => S("name_in_db")) == 0) throw new SqlError(15008, "User '" + S("name_in_db") + "' does not exist in the current database.");
                    return 0L;
                case "sp_addrolemember": AddRoleMember(S("rolename"), S("membername")); return 0L;
                case "sp_droprolemember": EnsureTx(); Conn.Exec("DELETE FROM __tsql_rolemembers WHERE role = @r AND member = @m", p => p == "@r" ? S("rolename") : S("membername")); return 0L;
                case "sp_addsrvrolemember": case "sp_dropsrvrolemember":
                    {
                        RequireSysadmin();
                        string login = S("loginame");
                        if (srv.FindLogin(login) == null) srv.AddLogin(login, null, true, "master");
                        // Only the sysadmin role has any effect. Adding or dropping members of
                        // other fixed server roles succeeds without changing anything, unlike SQL
                        // Server.
                        if (string.Equals(S("rolename"), "sysadmin", StringComparison.OrdinalIgnoreCase))
                            srv.UpdateLogin(login, "sysadmin", name == "sp_addsrvrolemember" ? 1L : 0L);
                        return 0L;
                    }
                case "sp_addtype":
                    {
                        string nt = S("nulltype");
                        AddType(S("typename"), S("phystype"), nt == null ? (bool?)null : !nt.Trim().ToUpperInvariant().StartsWith("NOT"));
                        return 0L;
                    }
                case "sp_droptype": EnsureTx(); Conn.Exec("DELETE FROM __tsql_types WHERE name = @n", p => S("typename")); return 0L;
                case "sp_bindefault":
                    {
                        string def = Unbracket(S("defname")), obj = S("objname").Replace("[", "").Replace("]", "");
                        if (obj.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase)) obj = obj.Substring(4);
                        if (Conn.Query("SELECT 1 FROM __tsql_defaults WHERE name = @n", p => def).Rows.Count == 0)
                            throw new SqlError(15016, "The default '" + def + "' does not exist.");
                        EnsureTx();
                        Conn.Exec("INSERT OR REPLACE INTO __tsql_bindings (target, default_name) VALUES (@t, @d)", p => p == "@t" ? obj : def);
                        Out.Message(false, 15503, 1, 0, "Default bound to " + (obj.Contains(".") ? "column." : "data type."), "STANDIN", name, 1);
                        return 0L;
                    }
                case "sp_unbindefault":
                    {
                        string obj = S("objname").Replace("[", "").Replace("]", "");
                        EnsureTx(); Conn.Exec("DELETE FROM __tsql_bindings WHERE target = @t", p => obj);
                        return 0L;
                    }
                case "sp_dbcmptlevel":
                    {
                        string db = srv.FindDatabase(S("dbname")) ?? throw new SqlError(15010, "The database '" + S("dbname") + "' does not exist. Supply a valid database name.");
                        object lvl = A("new_cmptlevel");
                        if (lvl == null)
                        {
                            var row = srv.DatabaseRows().First(r => ((string)r[0]).Equals(db, StringComparison.OrdinalIgnoreCase));
                            Out.Message(false, 15054, 1, 0, "The current compatibility level is " + row[2] + ".", "STANDIN", name, 1);
                            return 0L;
                        }
                        long l = Values.ToLong(lvl);
                        if (!new long[] { 90, 100, 110, 120, 130 }.Contains(l)) throw new SqlError(15048, "Valid values of the database compatibility level are 100, 110, 120, or 130.");
                        srv.SetCompatibility(db, l);
                        return 0L;
                    }
                case "sp_tables": return SpTables(S("table_name"), S("table_owner"), S("table_qualifier"), S("table_type"));
                case "sp_tablecollations_100": case "sp_tablecollations_90": case "sp_tablecollations":
                    {
                        string table = Unbracket(S("object"));
                        var rs = new ResultSet();
                        rs.Cols.Add(new Col { Name = "colid", Type = SqlType.Int });
                        rs.Cols.Add(new Col { Name = "name", Type = SqlType.NVarChar(128) });
                        rs.Cols.Add(new Col { Name = "tds_collation", Type = new SqlType("binary", 5) });
                        rs.Cols.Add(new Col { Name = "collation", Type = SqlType.NVarChar(128) });
                        string sch = table.StartsWith("#") ? "temp" : "main";
                        foreach (var r in Conn.Query("SELECT cid, name, type FROM pragma_table_info(@t, @s)", p => p == "@t" ? table : sch).Rows)
                        {
                            var st = SqlType.Parse((string)r[2]);
                            bool text = st != null && st.IsText;
                            // Every text column reports SQL_Latin1_General_CP1_CI_AS, while SQL
                            // Server reports the collation each column actually has.
                            rs.Rows.Add(new object[] { (long)r[0] + 1, r[1], text ? TdsWriter.Collation : null, text ? "SQL_Latin1_General_CP1_CI_AS" : null });
                        }
                        WriteResult(rs); DoneCount(0xC1, rs.Rows.Count);
                        return 0L;
                    }
                case "sp_executesql":
                    {
                        var vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
                        // The @params definition is neither parsed nor checked, and OUTPUT values
                        // are not copied back to the caller's arguments. SQL Server's
                        // sp_executesql validates the arguments against the definition and returns
                        // OUTPUT parameters.
                        foreach (var a in args.Skip(2)) vars["@" + a.Name] = new Var(a.Type, a.Value);
                        ExecuteBatch(S("stmt"), vars);
                        return 0L;
                    }
                case "sp_rename":
                    {
                        string obj = S("objname").Replace("[", "").Replace("]", ""), nn = S("newname");
                        EnsureTx();
                        // Only COLUMN is told apart, so any other object type, INDEX included, is
                        // renamed as a table. SQL Server also sends a caution about breaking
                        // scripts, and no such message is sent here.
                        if (string.Equals(S("objtype"), "COLUMN", StringComparison.OrdinalIgnoreCase))
                        {
                            var p = obj.Split('.');
                            Conn.Exec("ALTER TABLE " + TokUtil.QId(p[p.Length - 2]) + " RENAME COLUMN " + TokUtil.QId(p[p.Length - 1]) + " TO " + TokUtil.QId(nn));
                        }
                        else Conn.Exec("ALTER TABLE " + TokUtil.QId(obj.Split('.').Last()) + " RENAME TO " + TokUtil.QId(nn));
                        return 0L;
                    }
                // Nothing is listed or changed, unlike SQL Server, which lists the configuration
                // options or sets one.
                case "sp_configure": return 0L;
                case "xp_servicecontrol":
                    {
                        string action = (S("action") ?? "").ToUpperInvariant();
                        if (action != "QUERYSTATE" && action != "START" && action != "STOP") throw new SqlError(22003, "Invalid action for xp_servicecontrol.");
                        var rs = new ResultSet();
                        rs.Cols.Add(new Col { Name = "Current Service State", Type = SqlType.NVarChar(100) });
                        // The state is always Running, and START or STOP controls no service,
                        // while SQL Server's xp_servicecontrol acts on the real service and
                        // reports its real state.
                        rs.Rows.Add(new object[] { "Running." });
                        WriteResult(rs); DoneCount(0xC1, 1);
                        return 0L;
                    }
                case "xp_instance_regread": case "xp_regread":
                    {
                        string vn = S("value_name") ?? "";
                        // Only a few value names give a value, taken from the server's folders,
                        // while SQL Server reads the actual registry value.
                        string val = vn.Equals("BackupDirectory", StringComparison.OrdinalIgnoreCase) ? srv.BackupFolder
                                   : vn.Equals("DefaultData", StringComparison.OrdinalIgnoreCase) || vn.Equals("DefaultLog", StringComparison.OrdinalIgnoreCase) || vn.Equals("SQLDataRoot", StringComparison.OrdinalIgnoreCase) ? srv.DataFolder : null;
                        if (GetArg(args, SystemParams[name], "value") is Arg outArg && outArg.Output) { outArg.Value = val; return 0L; }
                        var rs = new ResultSet();
                        rs.Cols.Add(new Col { Name = "Value", Type = SqlType.NVarChar(128) });
                        rs.Cols.Add(new Col { Name = "Data", Type = SqlType.NVarChar(4000) });
                        if (val != null) rs.Rows.Add(new object[] { vn, val });
                        WriteResult(rs); DoneCount(0xC1, rs.Rows.Count);
                        return 0L;
                    }
                case "xp_fileexist":
                    {
                        string p = srv.MapPath(S("path"));
                        bool f = File.Exists(p), d = Directory.Exists(p), parent = Directory.Exists(Path.GetDirectoryName(p) ?? "/");
                        if (GetArg(args, SystemParams[name], "result") is Arg outArg && outArg.Output) { outArg.Value = f ? 1L : 0L; return 0L; }
                        var rs = new ResultSet();
                        rs.Cols.Add(new Col { Name = "File Exists", Type = SqlType.Int });
                        rs.Cols.Add(new Col { Name = "File is a Directory", Type = SqlType.Int });
                        rs.Cols.Add(new Col { Name = "Parent Directory Exists", Type = SqlType.Int });
                        rs.Rows.Add(new object[] { f ? 1L : 0L, d ? 1L : 0L, parent ? 1L : 0L });
                        WriteResult(rs); DoneCount(0xC1, 1);
                        return 0L;
                    }
                case "xp_create_subdir": Directory.CreateDirectory(srv.MapPath(S("path"))); return 0L;
                case "xp_delete_file":
                    {
                        // The type argument is ignored and every file with the extension is
                        // deleted, while SQL Server deletes only files it recognizes as backups or
                        // maintenance reports.
                        string folder = srv.MapPath(S("folder"));
                        string ext = (S("extension") ?? "bak").TrimStart('.');
                        DateTime before = A("date") == null ? DateTime.MaxValue : Values.ToDateTime(A("date"), DateFormat);
                        bool sub = A("subfolder") != null && Values.ToLong(A("subfolder")) != 0;
                        if (File.Exists(folder)) { File.Delete(folder); return 0L; }
                        if (Directory.Exists(folder))
                            foreach (string f in Directory.GetFiles(folder, "*." + ext, sub ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                                if (File.GetLastWriteTime(f) < before) File.Delete(f);
                        return 0L;
                    }
            }
            if (name.StartsWith("sp_") && (name.Contains("job") || name.Contains("schedule"))) return AgentProc(name, A, SetOut);
            throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
        }

        private object SpTables(string tableName, string owner, string qualifier, string types)
        {
            // Any existing database is accepted as the qualifier, while SQL Server's sp_tables
            // requires it to be the current database.
            string db = qualifier != null ? (srv.FindDatabase(qualifier) ?? throw new SqlError(15250, "The database name component of the object qualifier must be the name of the current database.")) : Db;
            var wanted = (types ?? "'TABLE','VIEW','SYSTEM TABLE'").Split(',').Select(x => x.Trim().Trim('\'', '"').ToUpperInvariant()).ToList();
            // fUsePattern is ignored, so % and _ always act as wildcards and brackets match
            // literally, unlike SQL Server's LIKE-based matching.
            string pattern = tableName == null ? null : "^" + System.Text.RegularExpressions.Regex.Escape(tableName).Replace("%", ".*").Replace("_", ".") + "$";
            var rs = new ResultSet();
            rs.Cols.Add(new Col { Name = "TABLE_QUALIFIER", Type = SqlType.NVarChar(128) });
            rs.Cols.Add(new Col { Name = "TABLE_OWNER", Type = SqlType.NVarChar(128) });
            rs.Cols.Add(new Col { Name = "TABLE_NAME", Type = SqlType.NVarChar(128) });
            rs.Cols.Add(new Col { Name = "TABLE_TYPE", Type = new SqlType("varchar", 32) });
            rs.Cols.Add(new Col { Name = "REMARKS", Type = new SqlType("varchar", 254) });
            // Only tables and views under the owner dbo are listed. SYSTEM TABLE rows never
            // appear, unlike SQL Server.
            if (owner == null || owner == "%" || owner.Equals("dbo", StringComparison.OrdinalIgnoreCase))
                foreach (var o in Objects(db).Where(o => o.Type == "U" || o.Type == "V").OrderBy(o => o.Type).ThenBy(o => o.Name, StringComparer.OrdinalIgnoreCase))
                {
                    string type = o.Type == "U" ? "TABLE" : "VIEW";
                    if (!wanted.Contains(type)) continue;
                    if (pattern != null && !System.Text.RegularExpressions.Regex.IsMatch(o.Name, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase)) continue;
                    rs.Rows.Add(new object[] { db, "dbo", o.Name, type, null });
                }
            WriteResult(rs); DoneCount(0xC1, rs.Rows.Count);
            return 0L;
        }

        // ------------------------------------------------------------ SQL Server Agent (msdb)

        private object Msdb(string sql, Func<string, object> bind)
        {
            string sch = Attach("msdb");
            string q = sch == "main" ? sql : sql.Replace("msdb.", TokUtil.QId(sch) + ".");
            if (sch == "main") q = sql.Replace("msdb.", "");
            EnsureTx();
            var rs = Conn.Query(q, bind);
            return rs != null && rs.Rows.Count > 0 ? rs.Rows[0][0] : (object)(long)Conn.Exec("SELECT 1");
        }

        private string JobId(Func<string, object> A)
        {
            if (A("job_id") != null) return Values.ToGuid(A("job_id")).ToString("D").ToUpperInvariant();
            string jn = Values.ToText(A("job_name"));
            object id = jn == null ? null : Msdb("SELECT job_id FROM msdb.sysjobs WHERE name = @n", p => jn);
            if (!(id is string s)) throw new SqlError(14262, "The specified @job_name ('" + jn + "') does not exist.");
            return s;
        }

        private static int Today => int.Parse(DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture));

        private object AgentProc(string name, Func<string, object> A, Action<string, object> SetOut)
        {
            object O(string n, object dflt) => A(n) ?? dflt;
            switch (name)
            {
                case "sp_add_job":
                    {
                        string jn = Values.ToText(A("job_name"));
                        if (Msdb("SELECT COUNT(*) FROM msdb.sysjobs WHERE name = @n", p => jn) is long c && c > 0)
                            throw new SqlError(14261, "The specified @job_name ('" + jn + "') already exists.");
                        string id = Guid.NewGuid().ToString("D").ToUpperInvariant();
                        Msdb("INSERT INTO msdb.sysjobs (job_id, originating_server_id, name, enabled, description, start_step_id, category_id, owner_sid, notify_level_eventlog, notify_level_email, notify_level_netsend, notify_level_page, delete_level, date_created, date_modified, version_number) VALUES (@id, 0, @n, @e, @d, @s, 0, @o, @ne, 0, 0, 0, @dl, @now, @now, 1)",
                            p => p == "@id" ? id : p == "@n" ? jn : p == "@e" ? O("enabled", 1L) : p == "@d" ? O("description", "No description available.") : p == "@s" ? O("start_step_id", 1L) : p == "@o" ? Encoding.Unicode.GetBytes(Values.ToText(A("owner_login_name")) ?? LoginName) : p == "@ne" ? O("notify_level_eventlog", 2L) : p == "@dl" ? O("delete_level", 0L) : (object)DateTime.Now);
                        SetOut("job_id", Guid.Parse(id));
                        return 0L;
                    }
                case "sp_add_jobstep":
                    {
                        string id = JobId(A);
                        object step = A("step_id") ?? Msdb("SELECT IFNULL(MAX(step_id), 0) + 1 FROM msdb.sysjobsteps WHERE job_id = @j", p => id);
                        Msdb("INSERT INTO msdb.sysjobsteps (job_id, step_id, step_name, subsystem, command, flags, database_name, on_success_action, on_success_step_id, on_fail_action, on_fail_step_id, retry_attempts, retry_interval, output_file_name, last_run_outcome, last_run_date, last_run_time) VALUES (@j, @s, @n, @sub, @c, @f, @db, @osa, @oss, @ofa, @ofs, @ra, @ri, @out, 0, 0, 0)",
                            p => p == "@j" ? id : p == "@s" ? step : p == "@n" ? A("step_name") : p == "@sub" ? O("subsystem", "TSQL") : p == "@c" ? A("command") : p == "@f" ? O("flags", 0L) : p == "@db" ? O("database_name", "master") : p == "@osa" ? O("on_success_action", 1L) : p == "@oss" ? O("on_success_step_id", 0L) : p == "@ofa" ? O("on_fail_action", 2L) : p == "@ofs" ? O("on_fail_step_id", 0L) : p == "@ra" ? O("retry_attempts", 0L) : p == "@ri" ? O("retry_interval", 0L) : A("output_file_name"));
                        return 0L;
                    }
                case "sp_add_schedule": case "sp_add_jobschedule":
                    {
                        string sname = Values.ToText(A(name == "sp_add_schedule" ? "schedule_name" : "name"));
                        string uid = Guid.NewGuid().ToString("D").ToUpperInvariant();
                        Msdb("INSERT INTO msdb.sysschedules (schedule_uid, originating_server_id, name, owner_sid, enabled, freq_type, freq_interval, freq_subday_type, freq_subday_interval, freq_relative_interval, freq_recurrence_factor, active_start_date, active_end_date, active_start_time, active_end_time, date_created, date_modified, version_number) VALUES (@u, 0, @n, @o, @e, @ft, @fi, @fst, @fsi, @fri, @frf, @asd, @aed, @ast, @aet, @now, @now, 1)",
                            p => p == "@u" ? uid : p == "@n" ? sname : p == "@o" ? Encoding.Unicode.GetBytes(LoginName) : p == "@e" ? O("enabled", 1L) : p == "@ft" ? O("freq_type", 0L) : p == "@fi" ? O("freq_interval", 0L) : p == "@fst" ? O("freq_subday_type", 0L) : p == "@fsi" ? O("freq_subday_interval", 0L) : p == "@fri" ? O("freq_relative_interval", 0L) : p == "@frf" ? O("freq_recurrence_factor", 0L) : p == "@asd" ? O("active_start_date", (long)Today) : p == "@aed" ? O("active_end_date", 99991231L) : p == "@ast" ? O("active_start_time", 0L) : p == "@aet" ? O("active_end_time", 235959L) : (object)DateTime.Now);
                        object sid = Msdb("SELECT last_insert_rowid()", null);
                        SetOut("schedule_id", sid);
                        SetOut("schedule_uid", Guid.Parse(uid));
                        if (name == "sp_add_jobschedule")
                        {
                            string id = JobId(A);
                            Msdb("INSERT INTO msdb.sysjobschedules (schedule_id, job_id, next_run_date, next_run_time) VALUES (@s, @j, 0, 0)", p => p == "@s" ? sid : id);
                        }
                        return 0L;
                    }
                case "sp_attach_schedule":
                    {
                        string id = JobId(A);
                        object sid = A("schedule_id") ?? Msdb("SELECT schedule_id FROM msdb.sysschedules WHERE name = @n", p => A("schedule_name"));
                        if (sid == null || sid is long l && l == 1 && A("schedule_id") == null && A("schedule_name") == null) throw new SqlError(14262, "The specified @schedule_name ('" + A("schedule_name") + "') does not exist.");
                        Msdb("INSERT INTO msdb.sysjobschedules (schedule_id, job_id, next_run_date, next_run_time) VALUES (@s, @j, 0, 0)", p => p == "@s" ? sid : id);
                        return 0L;
                    }
                case "sp_add_jobserver":
                    {
                        string id = JobId(A);
                        Msdb("INSERT INTO msdb.sysjobservers (job_id, server_id, last_run_outcome, last_outcome_message, last_run_date, last_run_time, last_run_duration) VALUES (@j, 0, 5, NULL, 0, 0, 0)", p => id);
                        return 0L;
                    }
                case "sp_update_job":
                    {
                        string id = JobId(A);
                        if (A("new_name") != null) Msdb("UPDATE msdb.sysjobs SET name = @v, date_modified = @now WHERE job_id = @j", p => p == "@v" ? A("new_name") : p == "@j" ? id : (object)DateTime.Now);
                        if (A("enabled") != null) Msdb("UPDATE msdb.sysjobs SET enabled = @v WHERE job_id = @j", p => p == "@v" ? A("enabled") : id);
                        if (A("description") != null) Msdb("UPDATE msdb.sysjobs SET description = @v WHERE job_id = @j", p => p == "@v" ? A("description") : id);
                        return 0L;
                    }
                case "sp_delete_job":
                    {
                        string id = JobId(A);
                        Msdb("DELETE FROM msdb.sysjobsteps WHERE job_id = @j", p => id);
                        Msdb("DELETE FROM msdb.sysjobservers WHERE job_id = @j", p => id);
                        Msdb("DELETE FROM msdb.sysjobhistory WHERE job_id = @j", p => id);
                        if (A("delete_unused_schedule") == null || Values.ToLong(A("delete_unused_schedule")) != 0)
                            Msdb("DELETE FROM msdb.sysschedules WHERE schedule_id IN (SELECT schedule_id FROM msdb.sysjobschedules WHERE job_id = @j) AND schedule_id NOT IN (SELECT schedule_id FROM msdb.sysjobschedules WHERE job_id <> @j)", p => id);
                        Msdb("DELETE FROM msdb.sysjobschedules WHERE job_id = @j", p => id);
                        Msdb("DELETE FROM msdb.sysjobs WHERE job_id = @j", p => id);
                        return 0L;
                    }
                case "sp_start_job":
                    {
                        string id = JobId(A);
                        // The job runs to the end inside this call. In SQL Server, sp_start_job
                        // only asks SQL Server Agent to start the job and returns at once.
                        RunJob(id);
                        Out.Message(false, 0, 1, 0, "Job '" + Msdb("SELECT name FROM msdb.sysjobs WHERE job_id = @j", p => id) + "' started successfully.", "STANDIN", name, 1);
                        return 0L;
                    }
                case "sp_help_job":
                    {
                        neededCatalogs.Clear();
                        string sch = Attach("msdb");
                        string pre = sch == "main" ? "" : TokUtil.QId(sch) + ".";
                        string where = A("job_id") != null || A("job_name") != null ? " WHERE job_id = @j" : "";
                        string id = where.Length > 0 ? JobId(A) : null;
                        // Only the job's own row is returned, without the further result sets for
                        // steps, schedules and target servers that SQL Server returns when one job
                        // is named.
                        var rs = Conn.Query("SELECT job_id, originating_server_id AS originating_server, name, enabled, description, start_step_id, date_created, date_modified FROM " + pre + "sysjobs" + where, p => id);
                        foreach (var c in rs.Cols) c.Type = SqlType.Parse(c.Decl) ?? SqlType.Int;
                        WriteResult(rs); DoneCount(0xC1, rs.Rows.Count);
                        return 0L;
                    }
            }
            throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
        }

        /// <summary>Runs a job's T-SQL steps now, each in a session of its own on its database, and records the outcome (sp_start_job).</summary>
        private void RunJob(string jobId)
        {
            string sch = Attach("msdb");
            string pre = sch == "main" ? "" : TokUtil.QId(sch) + ".";
            var steps = Conn.Query("SELECT step_id, step_name, subsystem, command, database_name FROM " + pre + "sysjobsteps WHERE job_id = @j ORDER BY step_id", p => jobId).Rows;
            // Steps run in step_id order and the first failure ends the run, ignoring
            // on_success_action and on_fail_action, which SQL Server Agent follows. Steps of any
            // subsystem other than TSQL are recorded as failed instead of run.
            foreach (var s in steps)
            {
                int status = 1; string msg = "The step succeeded.";
                if (!string.Equals((string)s[2], "TSQL", StringComparison.OrdinalIgnoreCase)) { status = 0; msg = "Only T-SQL job steps run on this server."; }
                else
                {
                    try
                    {
                        using (var agent = new Session(srv, "NT SERVICE\\SQLSERVERAGENT", srv.FindDatabase((string)s[4] ?? "master") ?? "master"))
                            agent.ExecuteBatch((string)s[3], new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase));
                    }
                    catch (Exception ex) { status = 0; msg = ex.Message; }
                }
                int date = Today, time = int.Parse(DateTime.Now.ToString("HHmmss", CultureInfo.InvariantCulture));
                EnsureTx();
                Conn.Exec("UPDATE " + pre + "sysjobsteps SET last_run_outcome = @o, last_run_date = @d, last_run_time = @t WHERE job_id = @j AND step_id = @s", p => p == "@o" ? (long)status : p == "@d" ? (long)date : p == "@t" ? (long)time : p == "@j" ? jobId : s[0]);
                Conn.Exec("INSERT INTO " + pre + "sysjobhistory (job_id, step_id, step_name, message, run_status, run_date, run_time) VALUES (@j, @s, @n, @m, @o, @d, @t)", p => p == "@j" ? jobId : p == "@s" ? s[0] : p == "@n" ? s[1] : p == "@m" ? msg : p == "@o" ? (long)status : p == "@d" ? (long)date : (object)(long)time);
                Conn.Exec("UPDATE " + pre + "sysjobservers SET last_run_outcome = @o, last_outcome_message = @m, last_run_date = @d, last_run_time = @t WHERE job_id = @j", p => p == "@o" ? (long)status : p == "@m" ? msg : p == "@d" ? (long)date : p == "@t" ? (long)time : jobId);
                if (status == 0) throw new SqlError(50000, "Job step '" + s[1] + "' failed: " + msg);
            }
        }

        // ------------------------------------------------------------ bulk load

        private string bulkTable;

        private bool IsInsertBulk(string sql)
        {
            var t = Lexer.Tokenize(sql);
            if (t.Count < 3 || !t[0].Is("insert") || !t[1].Is("bulk")) return false;
            bulkTable = LastName(t, 2, out _);
            return true;
        }

        private void BulkLoadMessage(byte[] p)
        {
            try
            {
                if (bulkTable == null) throw new SqlError(4804, "While reading current row from host, a premature end-of-message was encountered.");
                if (Environment.GetEnvironmentVariable("SQLSTANDIN_HEX") == "1") Console.WriteLine("[" + Spid + "] BULKIN " + BitConverter.ToString(p));
                var r = new TdsReader(p);
                if (r.Byte() != 0x81) throw new SqlError(4804, "Bulk load data does not start with column metadata.");
                int n = r.UInt16();
                var types = new List<WireType>(); var names = new List<string>();
                for (int k = 0; k < n; k++)
                {
                    r.Int32(); r.UInt16();
                    var w = r.TypeInfo();
                    if (w.Long) { int parts = r.Byte(); for (int q = 0; q < parts; q++) r.UsVarChar(); }
                    types.Add(w); names.Add(r.BVarChar());
                }
                var rows = new List<object[]>();
                var decl = Conn.Query("SELECT name, type FROM pragma_table_info(@t, @s)", q => q == "@t" ? bulkTable : (object)(bulkTable.StartsWith("#") ? "temp" : "main")).Rows
                    .ToDictionary(x => (string)x[0], x => SqlType.Parse((string)x[1]), StringComparer.OrdinalIgnoreCase);
                while (!r.Eof)
                {
                    int tok = r.Byte();
                    if (tok == 0xD1)
                    {
                        var row = new object[n];
                        for (int k = 0; k < n; k++)
                        {
                            object v = r.Value(types[k], true);
                            decl.TryGetValue(names[k], out SqlType st);
                            row[k] = Values.Coerce(v, st ?? types[k].ToSqlType(), DateFormat);
                        }
                        rows.Add(row);
                    }
                    else break; // DONE
                }
                string table = bulkTable.StartsWith("#") ? "temp." + TokUtil.QId(bulkTable) : TokUtil.QId(bulkTable);
                bulkTable = null;
                InsertRows(table, names, rows);
                if (Program.Verbose) Console.WriteLine("[" + Spid + "] BULK " + table + " rows=" + rows.Count);
                Out.Done(0xFD, 0x10, 0xC3, rows.Count);
            }
            catch (Exception ex)
            {
                bulkTable = null;
                WriteError(ex);
                Out.Done(0xFD, 0x02, 0, 0);
            }
            Flush();
        }
    }
}
