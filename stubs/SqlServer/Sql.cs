// Stands in for Microsoft SQL Server: T-SQL tokenizer and statement splitter of the stand-in server.
using System;
using System.Collections.Generic;
using System.Text;

namespace SqlServerStandIn
{
    public enum TK { Word, QName, Str, Num, Var, SysVar, Op, Blob }

    public sealed class Tok
    {
        public TK Kind; public string Text; public int Start; public int End; public bool Unicode;
        public bool Is(string word) => Kind == TK.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
        public bool IsOp(string op) => Kind == TK.Op && Text == op;
        public bool IsName => Kind == TK.Word || Kind == TK.QName;
        public override string ToString() => Text;
    }

    public static class Lexer
    {
        public static List<Tok> Tokenize(string s, bool quotedIdentifier = true)
        {
            var list = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*')
                {
                    int depth = 1; i += 2;
                    while (i < n && depth > 0)
                    {
                        if (s[i] == '/' && i + 1 < n && s[i + 1] == '*') { depth++; i += 2; }
                        else if (s[i] == '*' && i + 1 < n && s[i + 1] == '/') { depth--; i += 2; }
                        else i++;
                    }
                    continue;
                }
                int st = i;
                if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'')
                {
                    i++; string str = ReadQuoted(s, ref i, '\'');
                    list.Add(new Tok { Kind = TK.Str, Text = str, Start = st, End = i, Unicode = true });
                    continue;
                }
                if (c == '\'')
                {
                    string str = ReadQuoted(s, ref i, '\'');
                    list.Add(new Tok { Kind = TK.Str, Text = str, Start = st, End = i });
                    continue;
                }
                if (c == '"')
                {
                    string str = ReadQuoted(s, ref i, '"');
                    list.Add(new Tok { Kind = quotedIdentifier ? TK.QName : TK.Str, Text = str, Start = st, End = i });
                    continue;
                }
                if (c == '[')
                {
                    var sb = new StringBuilder(); i++;
                    // A bracketed name with no closing ] runs to the end of the input and is kept
                    // as a name in this stub, whereas SQL Server reports an error for it.
                    while (i < n)
                    {
                        if (s[i] == ']') { if (i + 1 < n && s[i + 1] == ']') { sb.Append(']'); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    list.Add(new Tok { Kind = TK.QName, Text = sb.ToString(), Start = st, End = i });
                    continue;
                }
                if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
                {
                    i += 2; while (i < n && Uri.IsHexDigit(s[i])) i++;
                    list.Add(new Tok { Kind = TK.Blob, Text = s.Substring(st + 2, i - st - 2), Start = st, End = i });
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || ((s[i + 1] == '-' || s[i + 1] == '+') && i + 2 < n && char.IsDigit(s[i + 2]))))
                    {
                        i += 2; while (i < n && char.IsDigit(s[i])) i++;
                    }
                    list.Add(new Tok { Kind = TK.Num, Text = s.Substring(st, i - st), Start = st, End = i });
                    continue;
                }
                if (c == '@')
                {
                    bool sys = i + 1 < n && s[i + 1] == '@';
                    i += sys ? 2 : 1;
                    while (i < n && IsIdentChar(s[i])) i++;
                    list.Add(new Tok { Kind = sys ? TK.SysVar : TK.Var, Text = s.Substring(st, i - st), Start = st, End = i });
                    continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    while (i < n && IsIdentChar(s[i])) i++;
                    list.Add(new Tok { Kind = TK.Word, Text = s.Substring(st, i - st), Start = st, End = i });
                    continue;
                }
                string op = c.ToString();
                if (i + 1 < n)
                {
                    string two = s.Substring(i, 2);
                    // Only four compound assignments are recognised here. T-SQL also has %=, &=,
                    // |= and ^=, which this stub splits into two separate operator tokens.
                    if (two == "<>" || two == "<=" || two == ">=" || two == "!=" || two == "!<" || two == "!>" || two == "+=" || two == "-=" || two == "*=" || two == "/=" || two == "::") op = two;
                }
                i += op.Length;
                list.Add(new Tok { Kind = TK.Op, Text = op, Start = st, End = i });
            }
            return list;
        }

        private static bool IsIdentChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$' || c == '@';

        private static string ReadQuoted(string s, ref int i, char q)
        {
            var sb = new StringBuilder(); i++;
            while (i < s.Length)
            {
                if (s[i] == q) { if (i + 1 < s.Length && s[i + 1] == q) { sb.Append(q); i += 2; continue; } i++; return sb.ToString(); }
                sb.Append(s[i++]);
            }
            throw new SqlError(105, "Unclosed quotation mark after the character string '" + sb + "'.", 15);
        }
    }

    // ---------------------------------------------------------------- statements

    public abstract class Stmt { }
    public sealed class SimpleStmt : Stmt { public List<Tok> T; public string Source; }
    public sealed class BlockStmt : Stmt { public List<Stmt> Body = new List<Stmt>(); }
    public sealed class IfStmt : Stmt { public List<Tok> Cond; public Stmt Then; public Stmt Else; }
    public sealed class WhileStmt : Stmt { public List<Tok> Cond; public Stmt Body; }
    public sealed class TryStmt : Stmt { public BlockStmt Try; public BlockStmt Catch; }
    /// <summary>CREATE/ALTER PROCEDURE|VIEW|TRIGGER|FUNCTION: the rest of the batch.</summary>
    public sealed class RestStmt : Stmt { public List<Tok> T; public string Source; }

    public sealed class Parser
    {
        private readonly List<Tok> t;
        private readonly string src;
        private int i;

        private static readonly HashSet<string> Starts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT","INSERT","UPDATE","DELETE","CREATE","ALTER","DROP","SET","DECLARE","IF","ELSE","BEGIN","END","WHILE",
            "EXEC","EXECUTE","USE","PRINT","RETURN","BACKUP","RESTORE","GRANT","DENY","REVOKE","TRUNCATE","COMMIT","ROLLBACK",
            "SAVE","RAISERROR","DBCC","CHECKPOINT","GO","WITH","BREAK","CONTINUE","MERGE","THROW"
        };

        public Parser(string source, bool quotedIdentifier)
        {
            src = source; t = Lexer.Tokenize(source, quotedIdentifier);
        }

        public List<Tok> Tokens => t;

        public List<Stmt> ParseBatch()
        {
            var list = new List<Stmt>();
            while (true)
            {
                while (i < t.Count && t[i].IsOp(";")) i++;
                if (i >= t.Count) break;
                list.Add(ParseStatement());
            }
            return list;
        }

        private Stmt ParseStatement()
        {
            while (i < t.Count && t[i].IsOp(";")) i++;
            if (i >= t.Count) return new BlockStmt();
            Tok k = t[i];
            if (k.Is("IF"))
            {
                i++;
                var cond = Until(stopAtStatement: true);
                var s = new IfStmt { Cond = cond, Then = ParseStatement() };
                int save = i;
                while (i < t.Count && t[i].IsOp(";")) i++;
                if (i < t.Count && t[i].Is("ELSE")) { i++; s.Else = ParseStatement(); } else i = save;
                return s;
            }
            if (k.Is("WHILE"))
            {
                i++;
                var cond = Until(stopAtStatement: true);
                return new WhileStmt { Cond = cond, Body = ParseStatement() };
            }
            if (k.Is("BEGIN") && i + 1 < t.Count && (t[i + 1].Is("TRY")))
            {
                i += 2;
                var tr = new TryStmt { Try = Block("TRY") };
                while (i < t.Count && t[i].IsOp(";")) i++;
                // A TRY block with no CATCH block after it gets an empty CATCH block here, whereas
                // SQL Server rejects that as a syntax error.
                if (i + 1 < t.Count && t[i].Is("BEGIN") && t[i + 1].Is("CATCH")) { i += 2; tr.Catch = Block("CATCH"); }
                else tr.Catch = new BlockStmt();
                return tr;
            }
            if (k.Is("BEGIN") && !(i + 1 < t.Count && (t[i + 1].Is("TRAN") || t[i + 1].Is("TRANSACTION") || t[i + 1].Is("DISTRIBUTED"))))
            {
                i++;
                return Block(null);
            }
            // SQL Server requires CREATE or ALTER of a procedure, view, trigger or function to be
            // the first statement in its batch. This stub accepts it at any point and takes every
            // remaining token of the batch as its body.
            if ((k.Is("CREATE") || k.Is("ALTER")) && i + 1 < t.Count &&
                (t[i + 1].Is("PROCEDURE") || t[i + 1].Is("PROC") || t[i + 1].Is("VIEW") || t[i + 1].Is("TRIGGER") || t[i + 1].Is("FUNCTION")))
            {
                var rest = t.GetRange(i, t.Count - i);
                string source = src.Substring(t[i].Start);
                i = t.Count;
                return new RestStmt { T = rest, Source = source };
            }
            int start = i;
            var toks = Until(stopAtStatement: false);
            return new SimpleStmt { T = toks, Source = toks.Count > 0 ? src.Substring(toks[0].Start, toks[toks.Count - 1].End - toks[0].Start) : "" };
        }

        private BlockStmt Block(string endWord)
        {
            var b = new BlockStmt();
            while (true)
            {
                while (i < t.Count && t[i].IsOp(";")) i++;
                // Input that ends before the matching END closes the block without complaint here,
                // whereas SQL Server reports a syntax error.
                if (i >= t.Count) break;
                if (t[i].Is("END"))
                {
                    i++;
                    if (endWord != null && i < t.Count && t[i].Is(endWord)) i++;
                    break;
                }
                b.Body.Add(ParseStatement());
            }
            return b;
        }

        /// <summary>Collects the tokens of one simple statement (or an IF/WHILE condition).</summary>
        private List<Tok> Until(bool stopAtStatement)
        {
            var res = new List<Tok>();
            int depth = 0, caseDepth = 0;
            string first = null;
            bool seenSet = false, seenBody = false;
            while (i < t.Count)
            {
                Tok k = t[i];
                if (depth == 0 && k.IsOp(";")) { if (!stopAtStatement) i++; break; }
                if (k.IsOp("(")) depth++;
                else if (k.IsOp(")")) depth--;
                else if (k.Kind == TK.Word && k.Is("CASE")) caseDepth++;
                else if (k.Kind == TK.Word && k.Is("END") && caseDepth > 0) { caseDepth--; res.Add(k); i++; continue; }
                if (depth == 0 && caseDepth == 0 && k.Kind == TK.Word && Starts.Contains(k.Text) && res.Count > 0)
                {
                    bool boundary = true;
                    string w = k.Text.ToUpperInvariant();
                    Tok prev = res[res.Count - 1];
                    if (stopAtStatement)
                    {
                        // conditions: EXISTS(...) etc. are inside parentheses; a bare keyword starts the body
                        if (w == "SELECT" && (prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT"))) boundary = false;
                    }
                    else
                    {
                        switch (w)
                        {
                            case "SELECT":
                                if (prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT")) boundary = false;
                                else if ((first == "INSERT" || first == "WITH") && !seenBody) { boundary = false; seenBody = true; }
                                else if (first == "GRANT" || first == "DENY" || first == "REVOKE") boundary = false;
                                break;
                            case "EXEC": case "EXECUTE":
                                if (first == "INSERT" && !seenBody) { boundary = false; seenBody = true; }
                                else if (first == "GRANT" || first == "DENY" || first == "REVOKE") boundary = false;
                                break;
                            case "SET":
                                if (first == "UPDATE" && !seenSet) { boundary = false; seenSet = true; }
                                else if (first == "ALTER") boundary = false;
                                break;
                            case "INSERT": case "UPDATE": case "DELETE": case "CREATE": case "ALTER": case "DROP":
                                if (first == "ALTER" && (w == "ALTER" || w == "DROP") && i + 1 < t.Count && (t[i + 1].Is("COLUMN") || t[i + 1].Is("CONSTRAINT") || t[i + 1].Kind == TK.QName || (w == "DROP" && t[i + 1].Kind == TK.Word && !Starts.Contains(t[i + 1].Text) && !t[i + 1].Is("TABLE") && !t[i + 1].Is("INDEX") && !t[i + 1].Is("VIEW") && !t[i + 1].Is("PROCEDURE") && !t[i + 1].Is("PROC"))))
                                { boundary = false; break; }
                                if (first == "GRANT" || first == "DENY" || first == "REVOKE") boundary = false;
                                if (w == "DELETE" && first == "ALTER") boundary = false;
                                if (first == "BACKUP" || first == "RESTORE") boundary = false;
                                break;
                            case "WITH":
                                boundary = false; break;
                            case "BEGIN":
                                break;
                            case "END": case "ELSE":
                                break;
                            case "SAVE": case "COMMIT": case "ROLLBACK":
                                break;
                            case "USE":
                                break;
                        }
                        if (prev.Is("BEGIN") || prev.Is("COMMIT") || prev.Is("ROLLBACK")) { /* BEGIN TRAN etc handled by word TRAN */ }
                    }
                    if (boundary) break;
                }
                if (res.Count == 0 && k.Kind == TK.Word) first = k.Text.ToUpperInvariant();
                if (first == "VALUES" || (k.Is("VALUES") && first == "INSERT")) seenBody = true;
                res.Add(k);
                i++;
            }
            return res;
        }
    }

    public static class TokUtil
    {
        /// <summary>Index of the matching close parenthesis for the '(' at index open.</summary>
        public static int Match(List<Tok> t, int open)
        {
            int d = 0;
            for (int j = open; j < t.Count; j++)
            {
                if (t[j].IsOp("(")) d++;
                else if (t[j].IsOp(")")) { d--; if (d == 0) return j; }
            }
            throw new SqlError(102, "Incorrect syntax near '('.", 15);
        }

        /// <summary>First index in [from,to) of a word at parenthesis depth 0.</summary>
        public static int Find(List<Tok> t, int from, int to, params string[] words)
        {
            int d = 0, cd = 0;
            for (int j = from; j < to; j++)
            {
                Tok k = t[j];
                if (k.IsOp("(")) d++;
                else if (k.IsOp(")")) d--;
                else if (k.Is("CASE")) cd++;
                else if (k.Is("END") && cd > 0) cd--;
                else if (d == 0 && cd == 0 && k.Kind == TK.Word)
                    foreach (string w in words) if (k.Is(w)) return j;
            }
            return -1;
        }

        /// <summary>Splits [from,to) at depth-0 commas.</summary>
        public static List<(int, int)> SplitCommas(List<Tok> t, int from, int to)
        {
            var res = new List<(int, int)>();
            int d = 0, st = from;
            for (int j = from; j < to; j++)
            {
                if (t[j].IsOp("(")) d++;
                else if (t[j].IsOp(")")) d--;
                else if (d == 0 && t[j].IsOp(",")) { res.Add((st, j)); st = j + 1; }
            }
            if (to > st) res.Add((st, to));
            return res;
        }

        public static string Quote(string s) => "'" + (s ?? "").Replace("'", "''") + "'";
        public static string QId(string s) => "\"" + s.Replace("\"", "\"\"") + "\"";
    }
}
