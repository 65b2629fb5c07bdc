// Stands in for Microsoft SQL Server: CREATE/ALTER/DROP of tables, views, procedures, types, defaults, databases, logins and users.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    public sealed partial class Session
    {
        private static readonly string[] ColumnConstraintWords = { "NULL", "NOT", "IDENTITY", "DEFAULT", "CONSTRAINT", "PRIMARY", "UNIQUE", "REFERENCES", "CHECK", "COLLATE", "ROWGUIDCOL", "FOREIGN", "SPARSE", "FILESTREAM", "WITH", "ON" };

        /// <summary>(base type text, nullable (null = unspecified), default expression) of a user-defined type.</summary>
        public Tuple<string, bool?, string> AliasType(string name)
        {
            if (Conn == null || SqlType.Parse(name) != null) return null;
            var rs = Conn.Query("SELECT t.base, t.nullable, d.expr FROM __tsql_types t LEFT JOIN __tsql_bindings b ON b.target = t.name LEFT JOIN __tsql_defaults d ON d.name = b.default_name WHERE t.name = @n", p => name.Trim('[', ']'));
            if (rs == null || rs.Rows.Count == 0) return null;
            var r = rs.Rows[0];
            return Tuple.Create((string)r[0], r[1] == null ? (bool?)null : (long)r[1] != 0, (string)r[2]);
        }

        private static string StorageDecl(SqlType st, string fallback)
        {
            if (st == null) return fallback;
            if (st.IsMax) return st.Name + "(" + (st.IsUnicodeText ? "1073741823" : "2147483647") + ")";
            return st.ToString();
        }

        private sealed class ColDef { public string Name, Sql; public bool Identity, Pk; public List<string> TablePk; public string TableUnique; }

        private ColDef ColumnDef(List<Tok> t, int a, int b, string table, bool forAlter)
        {
            var cd = new ColDef { Name = t[a].Text };
            int i = a + 1;
            if (i < b && t[i].Is("AS"))
            {
                cd.Sql = TokUtil.QId(cd.Name) + " GENERATED ALWAYS AS (" + Tr(t, i + 1, b) + ") VIRTUAL";
                return cd;
            }
            int typeEnd = i;
            int d = 0;
            while (typeEnd < b)
            {
                if (t[typeEnd].IsOp("(")) d++; else if (t[typeEnd].IsOp(")")) d--;
                else if (d == 0 && t[typeEnd].Kind == TK.Word && ColumnConstraintWords.Any(w => t[typeEnd].Is(w))) break;
                typeEnd++;
            }
            string typeText = TypeText(t, i, typeEnd);
            var alias = AliasType(typeText.Trim());
            string aliasDefault = null; bool? nullable = null;
            if (alias != null) { typeText = alias.Item1; nullable = alias.Item2; aliasDefault = alias.Item3; }
            var bound = Conn.Query("SELECT d.expr FROM __tsql_bindings b JOIN __tsql_defaults d ON d.name = b.default_name WHERE b.target = @t", p => table + "." + cd.Name);
            if (bound != null && bound.Rows.Count > 0) aliasDefault = (string)bound.Rows[0][0];
            var st = SqlType.Parse(typeText);
            string decl = StorageDecl(st, typeText);
            string dflt = null; bool unique = false;
            i = typeEnd;
            // Several clauses are stepped over and never take effect here: the seed and increment
            // of IDENTITY(...), the collation name after COLLATE, and the REFERENCES, CHECK and
            // FOREIGN clauses. SQL Server applies the declared collation, honours seed and
            // increment, and enforces foreign keys and checks.
            while (i < b)
            {
                Tok k = t[i];
                if (k.Is("NULL")) { nullable = true; i++; }
                else if (k.Is("NOT") && i + 1 < b && t[i + 1].Is("NULL")) { nullable = false; i += 2; }
                else if (k.Is("NOT")) { i += 3; } // NOT FOR REPLICATION
                else if (k.Is("IDENTITY")) { cd.Identity = true; i++; if (i < b && t[i].IsOp("(")) i = TokUtil.Match(t, i) + 1; }
                else if (k.Is("CONSTRAINT")) i += 2;
                else if (k.Is("DEFAULT"))
                {
                    int e = i + 1; int dd = 0;
                    while (e < b)
                    {
                        if (t[e].IsOp("(")) dd++; else if (t[e].IsOp(")")) dd--;
                        else if (dd == 0 && t[e].Kind == TK.Word && ColumnConstraintWords.Any(w => t[e].Is(w)) && !t[e].Is("NULL")) break;
                        e++;
                    }
                    dflt = Tr(t, i + 1, e);
                    i = e;
                }
                else if (k.Is("PRIMARY") || k.Is("UNIQUE"))
                {
                    bool isPk = k.Is("PRIMARY");
                    i += isPk ? 2 : 1;
                    while (i < b && (t[i].Is("CLUSTERED") || t[i].Is("NONCLUSTERED") || t[i].Is("ASC") || t[i].Is("DESC"))) i++;
                    if (i < b && t[i].IsOp("("))
                    {
                        // a table constraint written after the column without a comma
                        int close = TokUtil.Match(t, i);
                        var keyCols = TokUtil.SplitCommas(t, i + 1, close).Select(r => t[r.Item1].Text).ToList();
                        if (isPk) cd.TablePk = keyCols; else cd.TableUnique = "UNIQUE (" + string.Join(", ", keyCols.Select(TokUtil.QId)) + ")";
                        i = close + 1;
                    }
                    else if (isPk) cd.Pk = true; else unique = true;
                }
                else if (k.Is("REFERENCES"))
                {
                    i += 2; while (i < b && t[i].IsOp(".")) i += 2;
                    if (i < b && t[i].IsOp("(")) i = TokUtil.Match(t, i) + 1;
                    while (i < b && t[i].Is("ON")) { i += 2; if (i < b && (t[i].Is("NO") || t[i].Is("SET"))) i++; i++; }
                }
                else if (k.Is("CHECK") || k.Is("WITH")) { i++; if (i < b && t[i].IsOp("(")) i = TokUtil.Match(t, i) + 1; }
                else if (k.Is("ON")) i += 2;
                else i++;
            }
            var sb = new StringBuilder(TokUtil.QId(cd.Name)).Append(' ');
            if (cd.Identity && cd.Pk) { sb.Append("INTEGER PRIMARY KEY AUTOINCREMENT"); cd.Sql = sb.ToString(); return cd; }
            sb.Append(decl);
            // Every text column gets SQLite's NOCASE collation, which folds only ASCII letters,
            // whatever collation the statement names.
            if (st != null && st.IsText) sb.Append(" COLLATE NOCASE");
            if (dflt == null && aliasDefault != null) dflt = aliasDefault;
            // For ALTER TABLE ADD, a NOT NULL column without a default is created nullable here.
            // SQL Server keeps it NOT NULL and rejects the statement when the table already has
            // rows.
            if (nullable == false && !(forAlter && dflt == null)) sb.Append(" NOT NULL");
            if (dflt != null) sb.Append(" DEFAULT (").Append(dflt).Append(')');
            // A PRIMARY KEY or UNIQUE written on a column added by ALTER TABLE ADD is dropped
            // here, while SQL Server creates the constraint.
            if (!forAlter && cd.Pk) sb.Append(" PRIMARY KEY");
            if (!forAlter && unique) sb.Append(" UNIQUE");
            cd.Sql = sb.ToString();
            return cd;
        }

        private static string LastName(List<Tok> t, int a, out int end)
        {
            int i = a; string name = t[i].Text;
            while (i + 1 < t.Count && t[i + 1].IsOp("."))
            {
                if (t[i + 2].IsOp(".")) { i += 1; continue; }
                i += 2; name = t[i].Text;
            }
            end = i + 1;
            return name;
        }

        private void ExecCreate(List<Tok> t)
        {
            int i = 1;
            bool unique = false;
            while (t[i].Is("UNIQUE") || t[i].Is("CLUSTERED") || t[i].Is("NONCLUSTERED")) { if (t[i].Is("UNIQUE")) unique = true; i++; }
            string what = t[i].Text.ToUpperInvariant();
            switch (what)
            {
                case "TABLE": CreateTable(t, i + 1); return;
                case "INDEX":
                    {
                        string ix = t[i + 1].Text;
                        int onAt = TokUtil.Find(t, i + 2, t.Count, "ON");
                        string table = LastName(t, onAt + 1, out int e);
                        int close = TokUtil.Match(t, e);
                        // Only the parenthesised key list is read. INCLUDE, a WHERE filter or WITH
                        // options after it are ignored, so a filtered unique index covers every
                        // row of the table here.
                        var cols = TokUtil.SplitCommas(t, e + 1, close).Select(r => TokUtil.QId(t[r.Item1].Text) + (r.Item2 - r.Item1 > 1 && t[r.Item2 - 1].Is("DESC") ? " DESC" : ""));
                        string tbl = table.StartsWith("#") ? "temp." + TokUtil.QId(table) : TokUtil.QId(table);
                        EnsureTx();
                        Conn.Exec("CREATE " + (unique ? "UNIQUE " : "") + "INDEX " + (table.StartsWith("#") ? "temp." : "") + TokUtil.QId(table + "$" + ix) + " ON " + TokUtil.QId(table) + " (" + string.Join(", ", cols) + ")");
                        Out.Done(DoneToken, 0x01, 0, 0);
                        return;
                    }
                case "DEFAULT":
                    {
                        string name = LastName(t, i + 1, out int e);
                        if (Conn.Query("SELECT 1 FROM __tsql_defaults WHERE name = @n", p => name).Rows.Count > 0)
                            throw new SqlError(2714, "There is already an object named '" + name + "' in the database.");
                        string expr = Tr(t, e + 1, t.Count);
                        EnsureTx();
                        Conn.Exec("INSERT INTO __tsql_defaults (name, expr) VALUES (@n, @e)", p => p == "@n" ? name : expr);
                        Out.Done(DoneToken, 0x01, 0, 0);
                        return;
                    }
                case "TYPE":
                    {
                        string name = LastName(t, i + 1, out int e);
                        if (!t[e].Is("FROM")) throw new SqlError(50000, "Only alias types (CREATE TYPE ... FROM) are supported by this server.");
                        int end = t.Count; bool? nullable = null;
                        if (t[end - 1].Is("NULL")) { nullable = !(end >= 2 && t[end - 2].Is("NOT")); end -= nullable == false ? 2 : 1; }
                        AddType(name, TypeText(t, e + 1, end), nullable);
                        Out.Done(DoneToken, 0x01, 0, 0);
                        return;
                    }
                case "DATABASE":
                    {
                        string name = t[i + 1].Text;
                        if (srv.FindDatabase(name) != null) throw new SqlError(1801, "Database '" + name + "' already exists. Choose a different database name.");
                        if (!IsSysadmin) throw new SqlError(262, "CREATE DATABASE permission denied in database 'master'.", 14);
                        srv.RegisterDatabase(name);
                        using (var d = new Db(srv.DbPath(name))) { }
                        Out.Done(DoneToken, 0x01, 0, 0);
                        return;
                    }
                case "LOGIN":
                    {
                        string name = t[i + 1].Text;
                        int j = i + 2;
                        if (t[j].Is("FROM") && t[j + 1].Is("WINDOWS")) { srv.AddLogin(name, null, true, OptionValue(t, "DEFAULT_DATABASE")); }
                        else
                        {
                            int pw = TokUtil.Find(t, j, t.Count, "PASSWORD");
                            object v = t[pw + 2].Kind == TK.Var ? Bind(t[pw + 2].Text) : t[pw + 2].Text;
                            srv.AddLogin(name, Values.ToText(v), false, OptionValue(t, "DEFAULT_DATABASE"));
                        }
                        Out.Done(DoneToken, 0x01, 0, 0);
                        return;
                    }
                case "USER":
                    {
                        string name = t[i + 1].Text;
                        string login = name;
                        int la = TokUtil.Find(t, i + 2, t.Count, "LOGIN");
                        if (la >= 0) login = t[la + 1].Text;
                        if (TokUtil.Find(t, i + 2, t.Count, "WITHOUT") >= 0) login = null;
                        AddUser(name, login);
                        Out.Done(DoneToken, 0x01, 0, 0);
                        return;
                    }
                // These report success without storing anything, whereas SQL Server creates the
                // schema, role or statistics, and a later lookup finds it.
                case "SCHEMA": case "ROLE": case "STATISTICS":
                    Out.Done(DoneToken, 0x01, 0, 0);
                    return;
            }
            throw new SqlError(50000, "CREATE " + what + " is not supported by this server.");
        }

        private static string OptionValue(List<Tok> t, string opt)
        {
            for (int k = 0; k + 2 < t.Count; k++)
                if (t[k].Is(opt) && t[k + 1].IsOp("=")) return t[k + 2].Text;
            return null;
        }

        public void AddType(string name, string baseType, bool? nullable)
        {
            if (Conn.Query("SELECT 1 FROM __tsql_types WHERE name = @n", p => name).Rows.Count > 0)
                throw new SqlError(219, "The type '" + name + "' already exists, or you do not have permission to create it.");
            EnsureTx();
            Conn.Exec("INSERT INTO __tsql_types (name, base, nullable) VALUES (@n, @b, @u)", p => p == "@n" ? name : p == "@b" ? baseType : (object)(nullable == null ? null : (object)(nullable.Value ? 1L : 0L)));
        }

        public void AddUser(string name, string login)
        {
            if (login != null && srv.FindLogin(login) == null && !login.Contains("\\"))
                throw new SqlError(15007, "'" + login + "' is not a valid login or you do not have permission.");
            if (Conn.Query("SELECT 1 FROM __tsql_users WHERE name = @n", p => name).Rows.Count > 0)
                throw new SqlError(15023, "User, group, or role '" + name + "' already exists in the current database.");
            EnsureTx();
            Conn.Exec("INSERT INTO __tsql_users (name, login, created) VALUES (@n, @l, @c)", p => p == "@n" ? name : p == "@l" ? login : (object)DateTime.Now);
        }

        private void CreateTable(List<Tok> t, int at)
        {
            string name = LastName(t, at, out int open);
            if (!t[open].IsOp("(")) throw new SqlError(102, "Incorrect syntax near '" + name + "'.", 15);
            int close = TokUtil.Match(t, open);
            var defs = new List<string>();
            var cols = new List<ColDef>();
            List<string> pk = null;
            var extra = new List<string>();
            foreach (var (a, b) in TokUtil.SplitCommas(t, open + 1, close))
            {
                int s = a;
                if (t[s].Is("CONSTRAINT")) s += 2;
                if (t[s].Is("PRIMARY") || t[s].Is("UNIQUE"))
                {
                    bool isPk = t[s].Is("PRIMARY");
                    int p = s; while (!t[p].IsOp("(")) p++;
                    var keyCols = TokUtil.SplitCommas(t, p + 1, TokUtil.Match(t, p)).Select(r => t[r.Item1].Text).ToList();
                    if (isPk) pk = keyCols; else extra.Add("UNIQUE (" + string.Join(", ", keyCols.Select(TokUtil.QId)) + ")");
                    continue;
                }
                if (t[s].Is("FOREIGN") || t[s].Is("CHECK") || t[s].Is("INDEX")) continue;
                var cdef = ColumnDef(t, a, b, name, false);
                if (cdef.TablePk != null) pk = cdef.TablePk;
                if (cdef.TableUnique != null) extra.Add(cdef.TableUnique);
                cols.Add(cdef);
            }
            var ident = cols.FirstOrDefault(c => c.Identity);
            if (ident != null && !ident.Pk && (pk == null || (pk.Count == 1 && string.Equals(pk[0], ident.Name, StringComparison.OrdinalIgnoreCase))))
            {
                ident.Sql = TokUtil.QId(ident.Name) + " INTEGER PRIMARY KEY AUTOINCREMENT";
                pk = null;
            }
            defs.AddRange(cols.Select(c => c.Sql));
            if (pk != null) defs.Add("PRIMARY KEY (" + string.Join(", ", pk.Select(TokUtil.QId)) + ")");
            defs.AddRange(extra);
            bool temp = name.StartsWith("#");
            string sql = "CREATE " + (temp ? "TEMP " : "") + "TABLE " + TokUtil.QId(name) + " (" + string.Join(", ", defs) + ")";
            EnsureTx();
            if (!temp && Conn.Query("SELECT 1 FROM sqlite_master WHERE name = @n", p => name).Rows.Count > 0)
                throw new SqlError(2714, "There is already an object named '" + name + "' in the database.");
            Conn.Exec(sql);
            // The trigger numbers rows as MAX+1 of the column with a step of 1. Deleting the
            // highest row therefore lets its value be handed out again, which a SQL Server
            // identity column does not do.
            if (ident != null && !sql.Contains("AUTOINCREMENT"))
            {
                // IDENTITY column that is not the key: number it on insert
                Conn.Exec("CREATE TRIGGER " + TokUtil.QId(name + "$identity") + " AFTER INSERT ON " + TokUtil.QId(name) + " WHEN NEW." + TokUtil.QId(ident.Name) + " IS NULL BEGIN UPDATE " + TokUtil.QId(name) + " SET " + TokUtil.QId(ident.Name) + " = (SELECT IFNULL(MAX(" + TokUtil.QId(ident.Name) + "), 0) + 1 FROM " + TokUtil.QId(name) + ") WHERE rowid = NEW.rowid; END");
            }
            Out.Done(DoneToken, 0x01, 0, 0);
        }

        private void ExecAlter(List<Tok> t)
        {
            string what = t[1].Text.ToUpperInvariant();
            if (what == "DATABASE")
            {
                string db = t[2].Text;
                int lvl = TokUtil.Find(t, 3, t.Count, "COMPATIBILITY_LEVEL");
                // Only COMPATIBILITY_LEVEL is acted on. Any other ALTER DATABASE option is
                // reported done without effect, unlike SQL Server.
                if (lvl >= 0) srv.SetCompatibility(srv.FindDatabase(db) ?? throw new SqlError(911, "Database '" + db + "' does not exist."), Values.ToLong(t[lvl + 2].Text));
                Out.Done(DoneToken, 0x01, 0, 0);
                return;
            }
            if (what == "LOGIN")
            {
                string name = t[2].Text;
                int pw = TokUtil.Find(t, 3, t.Count, "PASSWORD");
                if (pw >= 0) srv.UpdateLogin(name, "password", Values.ToText(t[pw + 2].Kind == TK.Var ? Bind(t[pw + 2].Text) : t[pw + 2].Text));
                int dd = TokUtil.Find(t, 3, t.Count, "DEFAULT_DATABASE");
                if (dd >= 0) srv.UpdateLogin(name, "default_db", t[dd + 2].Text);
                Out.Done(DoneToken, 0x01, 0, 0);
                return;
            }
            if (what == "ROLE")
            {
                int add = TokUtil.Find(t, 3, t.Count, "ADD");
                // Only ADD MEMBER changes anything. ALTER ROLE ... DROP MEMBER is reported done,
                // while SQL Server removes the member.
                if (add >= 0 && t[add + 1].Is("MEMBER")) AddRoleMember(t[2].Text, t[add + 2].Text);
                Out.Done(DoneToken, 0x01, 0, 0);
                return;
            }
            // ALTER of anything other than DATABASE, LOGIN, ROLE or TABLE, such as USER or SCHEMA,
            // is reported done with no effect here.
            if (what != "TABLE") { Out.Done(DoneToken, 0x01, 0, 0); return; }
            string table = LastName(t, 2, out int i);
            string tq = table.StartsWith("#") ? "temp." + TokUtil.QId(table) : TokUtil.QId(table);
            EnsureTx();
            if (t[i].Is("WITH")) i += 2;
            if (t[i].Is("ADD"))
            {
                foreach (var (a, b) in TokUtil.SplitCommas(t, i + 1, t.Count))
                {
                    int s = a;
                    if (t[s].Is("CONSTRAINT") || t[s].Is("PRIMARY") || t[s].Is("FOREIGN") || t[s].Is("CHECK") || t[s].Is("UNIQUE") || t[s].Is("DEFAULT"))
                    {
                        AlterConstraint(table, t, a, b);
                        continue;
                    }
                    if (t[s].Is("COLUMN")) s++;
                    var cd = ColumnDef(t, s, b, table, true);
                    Conn.Exec("ALTER TABLE " + tq + " ADD COLUMN " + cd.Sql);
                }
            }
            else if (t[i].Is("DROP"))
            {
                int j = i + 1;
                if (t[j].Is("COLUMN"))
                    foreach (var (a, b) in TokUtil.SplitCommas(t, j + 1, t.Count)) Conn.Exec("ALTER TABLE " + tq + " DROP COLUMN " + TokUtil.QId(t[a].Text));
                // DROP CONSTRAINT: constraints other than keys are not kept
            }
            else if (t[i].Is("ALTER") && t[i + 1].Is("COLUMN"))
            {
                var cd = ColumnDef(t, i + 2, t.Count, table, false);
                RewriteColumn(table, cd.Name, cd.Sql);
            }
            // CHECK/NOCHECK CONSTRAINT, ENABLE/DISABLE TRIGGER: accepted
            textColumns = null;
            Out.Done(DoneToken, 0x01, 0, 0);
        }

        /// <summary>ALTER TABLE ... ADD CONSTRAINT: DEFAULT ... FOR col and PRIMARY KEY are written into the table definition.</summary>
        private void AlterConstraint(string table, List<Tok> t, int a, int b)
        {
            int s = a;
            if (t[s].Is("CONSTRAINT")) s += 2;
            if (t[s].Is("DEFAULT"))
            {
                int forAt = TokUtil.Find(t, s + 1, b, "FOR");
                string col = t[forAt + 1].Text;
                string expr = Tr(t, s + 1, forAt);
                var info = Conn.Query("SELECT type, \"notnull\" FROM pragma_table_info(@t) WHERE name = @c", p => p == "@t" ? table : (object)col);
                if (info.Rows.Count == 0) throw new SqlError(207, "Invalid column name '" + col + "'.");
                var st = SqlType.Parse((string)info.Rows[0][0]);
                string def = TokUtil.QId(col) + " " + info.Rows[0][0] + (st != null && st.IsText ? " COLLATE NOCASE" : "") + ((long)info.Rows[0][1] != 0 ? " NOT NULL" : "") + " DEFAULT (" + expr + ")";
                RewriteColumn(table, col, def);
            }
            else if (t[s].Is("PRIMARY"))
            {
                int p = s; while (!t[p].IsOp("(")) p++;
                var keyCols = TokUtil.SplitCommas(t, p + 1, TokUtil.Match(t, p)).Select(r => TokUtil.QId(t[r.Item1].Text));
                RewriteTable(table, sql => sql.Substring(0, sql.LastIndexOf(')')) + ", PRIMARY KEY (" + string.Join(", ", keyCols) + "))");
            }
        }

        private void RewriteColumn(string table, string col, string newDef)
        {
            RewriteTable(table, sql =>
            {
                int open = sql.IndexOf('(');
                var toks = Lexer.Tokenize(sql);
                int o = toks.FindIndex(x => x.IsOp("("));
                int c = TokUtil.Match(toks, o);
                var parts = TokUtil.SplitCommas(toks, o + 1, c);
                var sb = new StringBuilder(sql.Substring(0, toks[o].End));
                bool first = true;
                foreach (var (a, b) in parts)
                {
                    if (!first) sb.Append(", ");
                    first = false;
                    string piece = sql.Substring(toks[a].Start, toks[b - 1].End - toks[a].Start);
                    sb.Append(toks[a].IsName && string.Equals(toks[a].Text, col, StringComparison.OrdinalIgnoreCase) ? newDef : piece);
                }
                sb.Append(sql.Substring(toks[c].Start));
                return sb.ToString();
            });
        }

        /// <summary>Rebuilds a table with a changed definition, keeping its rows.</summary>
        private void RewriteTable(string table, Func<string, string> change)
        {
            var rs = Conn.Query("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @n", p => table);
            if (rs.Rows.Count == 0) throw new SqlError(4902, "Cannot find the object \"" + table + "\" because it does not exist or you do not have permissions.");
            string sql = (string)rs.Rows[0][0];
            string newSql = change(sql);
            string tmp = table + "$old";
            var cols = Conn.Query("SELECT name FROM pragma_table_info(@t)", p => table).Rows.Select(r => TokUtil.QId((string)r[0])).ToList();
            var indexes = Conn.Query("SELECT sql FROM sqlite_master WHERE type IN ('index','trigger') AND tbl_name = @n AND sql IS NOT NULL", p => table).Rows.Select(r => (string)r[0]).ToList();
            Conn.Exec("ALTER TABLE " + TokUtil.QId(table) + " RENAME TO " + TokUtil.QId(tmp));
            Conn.Exec(newSql);
            Conn.Exec("INSERT INTO " + TokUtil.QId(table) + " (" + string.Join(", ", cols) + ") SELECT " + string.Join(", ", cols) + " FROM " + TokUtil.QId(tmp));
            Conn.Exec("DROP TABLE " + TokUtil.QId(tmp));
            foreach (string ix in indexes) Conn.Exec(ix);
        }

        private void ExecDrop(List<Tok> t)
        {
            string what = t[1].Text.ToUpperInvariant();
            int i = 2;
            bool ifExists = false;
            if (t[i].Is("IF") && t[i + 1].Is("EXISTS")) { ifExists = true; i += 2; }
            EnsureTxUnlessDatabase(what);
            foreach (var (a, b) in TokUtil.SplitCommas(t, i, t.Count))
            {
                string name = LastName(t, a, out int e);
                switch (what)
                {
                    case "TABLE": case "VIEW":
                        {
                            bool temp = name.StartsWith("#");
                            string sch = temp ? "temp." : "";
                            bool exists = Conn.Query("SELECT 1 FROM " + (temp ? "temp." : "") + "sqlite_master WHERE type = @t AND name = @n", p => p == "@t" ? what.ToLowerInvariant() : name).Rows.Count > 0;
                            if (!exists) { if (ifExists) continue; throw new SqlError(3701, "Cannot drop the " + what.ToLowerInvariant() + " '" + name + "', because it does not exist or you do not have permission."); }
                            Conn.Exec("DROP " + what + " " + sch + TokUtil.QId(name));
                            break;
                        }
                    case "PROCEDURE": case "PROC":
                        if (Conn.Exec("DELETE FROM __tsql_procs WHERE name = @n", p => name) == 0 && !ifExists)
                            throw new SqlError(3701, "Cannot drop the procedure '" + name + "', because it does not exist or you do not have permission.");
                        break;
                    case "INDEX":
                        {
                            string table, ix;
                            int onAt = TokUtil.Find(t, a, b, "ON");
                            if (onAt >= 0) { ix = t[a].Text; table = LastName(t, onAt + 1, out _); }
                            else { ix = name; table = t[e - 3].Text; }
                            Conn.Exec("DROP INDEX " + (ifExists ? "IF EXISTS " : "") + TokUtil.QId(table + "$" + ix));
                            break;
                        }
                    // DROP DEFAULT, TYPE and USER delete silently even when no row matches, and IF
                    // EXISTS makes no difference. SQL Server raises an error for a missing object
                    // unless IF EXISTS is given.
                    case "DEFAULT": Conn.Exec("DELETE FROM __tsql_defaults WHERE name = @n", p => name); break;
                    case "TYPE": Conn.Exec("DELETE FROM __tsql_types WHERE name = @n", p => name); break;
                    case "USER": Conn.Exec("DELETE FROM __tsql_users WHERE name = @n", p => name); break;
                    case "LOGIN": srv.DropLogin(name); break;
                    case "DATABASE":
                        {
                            string found = srv.FindDatabase(name);
                            if (found == null) { if (ifExists) continue; throw new SqlError(3701, "Cannot drop the database '" + name + "', because it does not exist or you do not have permission."); }
                            if (found.Equals(Db, StringComparison.OrdinalIgnoreCase)) throw new SqlError(3702, "Cannot drop database \"" + found + "\" because it is currently in use.");
                            if (attached.Contains(found)) { Conn.Exec("DETACH DATABASE " + TokUtil.QId(found)); attached.Remove(found); }
                            foreach (string f in new[] { "", "-wal", "-shm" }) if (File.Exists(srv.DbPath(found) + f)) File.Delete(srv.DbPath(found) + f);
                            break;
                        }
                    default: break; // SCHEMA, ROLE, STATISTICS, TRIGGER, FUNCTION: nothing kept
                }
            }
            textColumns = null;
            Out.Done(DoneToken, 0x01, 0, 0);
        }

        private void EnsureTxUnlessDatabase(string what) { if (what != "DATABASE") EnsureTx(); }

        /// <summary>CREATE/ALTER PROCEDURE and VIEW (the rest of the batch).</summary>
        private void ExecRest(RestStmt r)
        {
            var t = r.T;
            bool alter = t[0].Is("ALTER");
            string what = t[1].Text.ToUpperInvariant();
            string name = LastName(t, 2, out int e);
            EnsureTx();
            if (what == "PROC" || what == "PROCEDURE")
            {
                if (e < t.Count && t[e].IsOp(";")) e += 2; // numbered procedures
                int asAt = TokUtil.Find(t, e, t.Count, "AS");
                if (asAt < 0) throw new SqlError(102, "Incorrect syntax near '" + name + "'.", 15);
                string pars = asAt > e ? r.Source.Substring(t[e].Start - t[0].Start, t[asAt].Start - t[e].Start) : "";
                string body = asAt + 1 < t.Count ? r.Source.Substring(t[asAt + 1].Start - t[0].Start) : "";
                bool exists = Conn.Query("SELECT 1 FROM __tsql_procs WHERE name = @n", p => name).Rows.Count > 0;
                if (exists && !alter) throw new SqlError(2714, "There is already an object named '" + name + "' in the database.");
                if (!exists && alter) throw new SqlError(208, "Invalid object name '" + name + "'.");
                Conn.Exec("INSERT OR REPLACE INTO __tsql_procs (name, params, body, created) VALUES (@n, @p, @b, @c)", p =>
                    p == "@n" ? name : p == "@p" ? pars : p == "@b" ? body : (object)DateTime.Now);
                Out.Done(DoneToken, 0x01, 0, 0);
                return;
            }
            if (what == "VIEW")
            {
                int asAt = TokUtil.Find(t, e, t.Count, "AS");
                string cols = t[e].IsOp("(") ? " " + Tr(t, e, TokUtil.Match(t, e) + 1) : "";
                int sel = asAt + 1;
                neededCatalogs.Clear();
                string select = BuildSelect(t, sel, t.Count, out _, out _);
                // ALTER VIEW on a view that does not exist creates it here, whereas SQL Server
                // raises error 208.
                if (alter) Conn.Exec("DROP VIEW IF EXISTS " + TokUtil.QId(name));
                else if (Conn.Query("SELECT 1 FROM sqlite_master WHERE name = @n", p => name).Rows.Count > 0)
                    throw new SqlError(2714, "There is already an object named '" + name + "' in the database.");
                Conn.Exec("CREATE VIEW " + TokUtil.QId(name) + cols + " AS " + select);
                textColumns = null;
                Out.Done(DoneToken, 0x01, 0, 0);
                return;
            }
            throw new SqlError(50000, "CREATE " + what + " is not supported by this server.");
        }
    }
}
