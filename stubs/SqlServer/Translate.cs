// Stands in for Microsoft SQL Server: rewrites the T-SQL forms the project uses into SQLite SQL.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    public sealed partial class Session
    {
        /// <summary>
        /// Rewrites a T-SQL token list into SQLite SQL text in one left-to-right pass. Tr copies
        /// operators and literals and maps known T-SQL functions to SQLite or tsql_ names. It turns
        /// TOP into a LIMIT placed before the closing parenthesis at the same depth, or at the end
        /// for depth 0. Dotted names go through ResolveName, which attaches other databases and
        /// redirects catalog views to temp tables listed in neededCatalogs.
        /// </summary>
        private static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT","FROM","WHERE","AND","OR","NOT","IN","IS","NULL","LIKE","BETWEEN","EXISTS","AS","ON","JOIN","INNER","LEFT","RIGHT",
            "OUTER","FULL","CROSS","GROUP","BY","ORDER","HAVING","ASC","DESC","DISTINCT","ALL","UNION","EXCEPT","INTERSECT","CASE","WHEN",
            "THEN","ELSE","END","INSERT","INTO","VALUES","UPDATE","SET","DELETE","DEFAULT","CREATE","TABLE","VIEW","INDEX","UNIQUE","PRIMARY",
            "KEY","FOREIGN","REFERENCES","CONSTRAINT","CHECK","ALTER","ADD","DROP","COLUMN","IF","ESCAPE","LIMIT","OFFSET","ROWID","TEMP",
            "RENAME","TO","ANY","SOME","NOCASE","USING","NATURAL","COLLATE","CAST","EXCLUSIVE","TRANSACTION","BEGIN","COMMIT","ROLLBACK"
        };

        private static readonly HashSet<string> LegacyCatalog = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "sysobjects","syscolumns","sysdatabases","syslogins","sysusers","systypes","sysindexes","sysprocesses"
        };

        /// <summary>Catalog tables (name, database) the statement being translated needs.</summary>
        private readonly List<(string, string)> neededCatalogs = new List<(string, string)>();
        public Dictionary<string, Var> Vars;

        public string Tr(List<Tok> t) => Tr(t, 0, t.Count);

        public string Tr(List<Tok> t, int a, int b)
        {
            var sb = new StringBuilder();
            var limits = new Dictionary<int, string>();
            int depth = 0;
            for (int i = a; i < b; i++)
            {
                Tok k = t[i];
                switch (k.Kind)
                {
                    case TK.Op:
                        if (k.Text == "(") { depth++; sb.Append('('); }
                        else if (k.Text == ")")
                        {
                            if (limits.TryGetValue(depth, out string lim)) { sb.Append(" LIMIT ").Append(lim); limits.Remove(depth); }
                            depth--; sb.Append(')');
                        }
                        else if (k.Text == "+" && IsConcat(t, i, a, b)) sb.Append(" || ");
                        else if (k.Text == "!<") sb.Append(">=");
                        else if (k.Text == "!>") sb.Append("<=");
                        else sb.Append(' ').Append(k.Text).Append(' ');
                        continue;
                    case TK.Str: sb.Append(' ').Append(TokUtil.Quote(k.Text)).Append(' '); continue;
                    case TK.Num: sb.Append(' ').Append(k.Text).Append(' '); continue;
                    case TK.Blob: sb.Append(" X'").Append(k.Text.Length % 2 == 1 ? "0" + k.Text : k.Text).Append("' "); continue;
                    case TK.Var: sb.Append(' ').Append(k.Text).Append(' '); continue;
                    case TK.SysVar: sb.Append(' ').Append(SysVar(k.Text)).Append(' '); continue;
                }
                // words and quoted names
                if (k.Kind == TK.Word)
                {
                    string w = k.Text.ToUpperInvariant();
                    bool call = i + 1 < b && t[i + 1].IsOp("(");
                    switch (w)
                    {
                        case "TOP":
                            {
                                int j = i + 1; string n;
                                if (t[j].IsOp("(")) { int m = TokUtil.Match(t, j); n = Tr(t, j + 1, m); j = m + 1; }
                                else { n = t[j].Text; if (t[j].Kind == TK.Var) n = t[j].Text; j++; }
                                // With PERCENT no limit is recorded, so TOP n PERCENT returns
                                // every row here, whereas SQL Server returns only that percentage
                                // of the rows.
                                if (j < b && t[j].Is("PERCENT")) j++;
                                else limits[depth] = n;
                                i = j - 1;
                                continue;
                            }
                        case "ISNULL": if (call) { sb.Append(" IFNULL"); continue; } break;
                        case "LEN": if (call) { sb.Append(" tsql_len"); continue; } break;
                        case "SUBSTRING": if (call) { sb.Append(" substr"); continue; } break;
                        case "GETDATE": case "SYSDATETIME": case "CURRENT_TIMESTAMP": case "GETUTCDATE": case "SYSUTCDATETIME":
                            {
                                bool utc = w.Contains("UTC");
                                sb.Append(utc ? " strftime('%Y-%m-%d %H:%M:%f','now')" : " strftime('%Y-%m-%d %H:%M:%f','now','localtime')");
                                if (call) i = TokUtil.Match(t, i + 1);
                                continue;
                            }
                        case "NEWID": if (call) { sb.Append(" tsql_newid"); continue; } break;
                        case "SCOPE_IDENTITY": if (call) { sb.Append(" last_insert_rowid"); continue; } break;
                        case "SYSTEM_USER": case "SESSION_USER": case "CURRENT_USER":
                            if (!call) { sb.Append(" suser_sname()"); continue; }
                            break;
                        case "CAST":
                            if (call)
                            {
                                int close = TokUtil.Match(t, i + 1);
                                int asAt = TokUtil.Find(t, i + 2, close, "AS");
                                string type = BaseTypeText(t, asAt + 1, close);
                                sb.Append(" tsql_convert(").Append(TokUtil.Quote(type)).Append(", ").Append(Tr(t, i + 2, asAt)).Append(')');
                                i = close; continue;
                            }
                            break;
                        case "CONVERT": case "TRY_CONVERT":
                            if (call)
                            {
                                int close = TokUtil.Match(t, i + 1);
                                var args = TokUtil.SplitCommas(t, i + 2, close);
                                string type = BaseTypeText(t, args[0].Item1, args[0].Item2);
                                sb.Append(" tsql_convert(").Append(TokUtil.Quote(type)).Append(", ").Append(Tr(t, args[1].Item1, args[1].Item2));
                                if (args.Count > 2) sb.Append(", ").Append(Tr(t, args[2].Item1, args[2].Item2));
                                sb.Append(')');
                                i = close; continue;
                            }
                            break;
                        case "DATEADD": case "DATEDIFF": case "DATEPART": case "DATENAME":
                            if (call && i + 2 < b && t[i + 2].IsName)
                            {
                                sb.Append(" tsql_").Append(w.ToLowerInvariant()).Append("(").Append(TokUtil.Quote(t[i + 2].Text.ToLowerInvariant()));
                                i += 2; continue;
                            }
                            break;
                        // COLLATE and the collation name after it are skipped, so comparisons
                        // ignore the named collation, unlike SQL Server.
                        case "COLLATE":
                            i++; continue;
                        case "WITH":
                            // WITH (hint) is dropped whole, so locking and index hints have no
                            // effect here, while SQL Server applies them.
                            if (i + 2 < b && t[i + 1].IsOp("(") && IsHint(t[i + 2])) { i = TokUtil.Match(t, i + 1); continue; }
                            break;
                        case "NOLOCK": case "ROWLOCK": case "UPDLOCK": case "HOLDLOCK": case "READPAST": case "TABLOCK": case "TABLOCKX": case "XLOCK": case "PAGLOCK": case "NOWAIT": case "READUNCOMMITTED": case "SERIALIZABLE":
                            if (sb.Length > 0 && sb[sb.Length - 1] == '(' ) { /* (NOLOCK) */ }
                            continue;
                    }
                    bool tableName = i > a && (t[i - 1].Is("INTO") || t[i - 1].Is("TABLE") || t[i - 1].Is("UPDATE") || t[i - 1].Is("JOIN") || t[i - 1].Is("FROM"));
                    if (call && !tableName && !(i + 1 < b && t[i + 1].IsOp(".")))
                    {
                        // function call: keep the name (custom functions carry T-SQL names)
                        sb.Append(' ').Append(k.Text);
                        continue;
                    }
                    // a bare "(NOLOCK)" after a table: drop the parentheses
                    if (Keywords.Contains(k.Text) && !(i + 1 < b && t[i + 1].IsOp(".")) && !(i > a && t[i - 1].IsOp(".")))
                    {
                        sb.Append(' ').Append(k.Text).Append(' ');
                        continue;
                    }
                }
                // name chain
                var parts = new List<string> { k.Text };
                int e = i;
                while (e + 1 < b && t[e + 1].IsOp("."))
                {
                    if (e + 2 < b && t[e + 2].IsName) { parts.Add(t[e + 2].Text); e += 2; }
                    else if (e + 2 < b && t[e + 2].IsOp(".")) { parts.Add(""); e += 1; }
                    else if (e + 2 < b && t[e + 2].IsOp("*")) { parts.Add("*"); e += 2; break; }
                    else break;
                }
                bool isCall = e + 1 < b && t[e + 1].IsOp("(");
                sb.Append(' ').Append(ResolveName(parts, isCall));
                i = e;
            }
            if (limits.TryGetValue(0, out string l0)) sb.Append(" LIMIT ").Append(l0);
            return sb.ToString();
        }

        private static bool IsHint(Tok k) =>
            k.Kind == TK.Word && new[] { "NOLOCK", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "READPAST", "TABLOCK", "TABLOCKX", "XLOCK", "PAGLOCK", "NOWAIT", "INDEX", "READUNCOMMITTED", "READCOMMITTED", "SERIALIZABLE", "REPEATABLEREAD", "FORCESEEK" }.Any(h => k.Is(h));

        /// <summary>T-SQL type text from tokens, e.g. nvarchar(50), decimal(18,2), varchar(max).</summary>
        public string TypeText(List<Tok> t, int a, int b)
        {
            var sb = new StringBuilder();
            for (int i = a; i < b; i++)
            {
                Tok k = t[i];
                if (k.IsOp(".")) { sb.Clear(); continue; }
                if (k.IsName && k.Text.Equals("dbo", StringComparison.OrdinalIgnoreCase) && i + 1 < b && t[i + 1].IsOp(".")) continue;
                sb.Append(k.IsName ? k.Text.ToLowerInvariant() : k.Text);
                if (k.IsName && i + 1 < b && t[i + 1].IsName) sb.Append(' ');
            }
            return sb.ToString();
        }

        /// <summary>Type text with user-defined (alias) types replaced by their base type.</summary>
        public string BaseTypeText(List<Tok> t, int a, int b)
        {
            string s = TypeText(t, a, b);
            var alias = AliasType(s);
            return alias != null ? alias.Item1 : s;
        }

        private bool IsConcat(List<Tok> t, int i, int a, int b)
        {
            Tok prev = i > a ? t[i - 1] : null, next = i + 1 < b ? t[i + 1] : null;
            if (prev == null) return false;
            if (prev.Kind == TK.Num || (next != null && next.Kind == TK.Num)) return false;
            if (prev.Kind == TK.Str || (next != null && next.Kind == TK.Str)) return true;
            if (IsTextOperand(prev) || (next != null && IsTextOperand(next))) return true;
            return false;
        }

        private bool IsTextOperand(Tok k)
        {
            if (k.Kind == TK.Var) return Vars != null && Vars.TryGetValue(k.Text, out Var v) && v.Type != null && v.Type.IsText;
            if (!k.IsName || Keywords.Contains(k.Text)) return false;
            var map = TextColumns();
            return map.TryGetValue(k.Text, out bool text) && text;
        }

        private Dictionary<string, bool> textColumns;
        private long textColumnsVersion = -1;

        private Dictionary<string, bool> TextColumns()
        {
            long ver = (long)Conn.Query("PRAGMA schema_version").Rows[0][0];
            if (textColumns != null && ver == textColumnsVersion) return textColumns;
            var map = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            foreach (var r in Conn.Query("SELECT p.name, p.type FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table'").Rows)
            {
                var st = SqlType.Parse((string)r[1]);
                bool text = st != null && st.IsText;
                string n = (string)r[0];
                map[n] = map.TryGetValue(n, out bool old) ? old && text : text;
            }
            textColumns = map; textColumnsVersion = ver;
            return map;
        }

        private string SysVar(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "@@IDENTITY": return "last_insert_rowid()";
                case "@@ROWCOUNT": return RowCount.ToString(CultureInfo.InvariantCulture);
                case "@@TRANCOUNT": return TranCount.ToString(CultureInfo.InvariantCulture);
                case "@@ERROR": return LastError.ToString(CultureInfo.InvariantCulture);
                case "@@SPID": return Spid.ToString(CultureInfo.InvariantCulture);
                case "@@VERSION": return TokUtil.Quote(Server.VersionText);
                case "@@SERVERNAME": return TokUtil.Quote(Environment.MachineName);
                case "@@SERVICENAME": return "'MSSQLSERVER'";
                case "@@LANGUAGE": return "'us_english'";
                // Always -1 here; SQL Server gives 0 after a successful FETCH.
                case "@@FETCH_STATUS": return "-1";
                // Only 0 or 1 here, while SQL Server counts each nested procedure level.
                case "@@NESTLEVEL": return InProc ? "1" : "0";
                // Fixed at 7 here, while SQL Server follows SET DATEFIRST and the session
                // language.
                case "@@DATEFIRST": return "7";
                case "@@MAX_CONNECTIONS": return "32767";
                case "@@OPTIONS": return "5496";
            }
            throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".", 15);
        }

        /// <summary>Resolves a (multi-part) name: dbo prefixes, three-part names, #temp tables and catalog views.</summary>
        private string ResolveName(List<string> parts, bool isCall)
        {
            if (parts.Count == 1)
            {
                string p = parts[0];
                if (!isCall && LegacyCatalog.Contains(p)) return CatalogRef("sys." + p.ToLowerInvariant(), null);
                return TokUtil.QId(p);
            }
            if (isCall) return parts[parts.Count - 1];
            if (parts[parts.Count - 1] == "*")
            {
                var q = parts.Take(parts.Count - 1).ToList();
                return ResolveName(q, false) + ".*";
            }
            // drop a server part
            if (parts.Count == 4) parts = parts.Skip(1).ToList();
            string db = null, schema, obj;
            if (parts.Count == 3)
            {
                if (parts[0].Equals("dbo", StringComparison.OrdinalIgnoreCase))
                    return TokUtil.QId(parts[1]) + "." + TokUtil.QId(parts[2]);
                db = parts[0]; schema = parts[1]; obj = parts[2];
            }
            else { schema = parts[0]; obj = parts[1]; }

            if (schema.Equals("sys", StringComparison.OrdinalIgnoreCase) || schema.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase))
                return CatalogRef(schema.ToLowerInvariant() + "." + obj.ToLowerInvariant(), db);
            if ((schema == "" || schema.Equals("dbo", StringComparison.OrdinalIgnoreCase)) && LegacyCatalog.Contains(obj))
                return CatalogRef("sys." + obj.ToLowerInvariant(), db);
            if (schema == "" || schema.Equals("dbo", StringComparison.OrdinalIgnoreCase) || db != null)
            {
                if (obj.StartsWith("#")) return TokUtil.QId(obj);
                if (db == null || db.Equals(Db, StringComparison.OrdinalIgnoreCase)) return TokUtil.QId(obj);
                return TokUtil.QId(Attach(db)) + "." + TokUtil.QId(obj);
            }
            // alias.column or table.column
            return TokUtil.QId(schema) + "." + TokUtil.QId(obj);
        }

        private readonly HashSet<string> attached = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public string Attach(string db)
        {
            string found = srv.FindDatabase(db);
            if (found == null) throw new SqlError(911, "Database '" + db + "' does not exist. Make sure that the name is entered correctly.");
            if (found.Equals(Db, StringComparison.OrdinalIgnoreCase)) return "main";
            if (!attached.Contains(found))
            {
                // SQL Server allows a first cross-database access inside an open transaction, but
                // here it fails unless that database is already attached.
                if (SqliteTx) throw new SqlError(50000, "Cross-database access to '" + found + "' must start outside a transaction in this server.");
                Conn.Exec("ATTACH DATABASE " + TokUtil.Quote(srv.DbPath(found)) + " AS " + TokUtil.QId(found));
                attached.Add(found);
            }
            return found;
        }

        private string CatalogRef(string name, string db)
        {
            if (!Catalogs.ContainsKey(name)) throw new SqlError(208, "Invalid object name '" + name + "'.");
            string d = db == null ? Db : (srv.FindDatabase(db) ?? throw new SqlError(911, "Database '" + db + "' does not exist."));
            neededCatalogs.Add((name, d));
            return "temp." + TokUtil.QId(CatalogTable(name, d));
        }

        private static string CatalogTable(string name, string db) => "cat$" + name + "$" + db.ToLowerInvariant();
    }
}
