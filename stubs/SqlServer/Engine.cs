// Stand-in for Microsoft SQL Server (not the product): runs T-SQL batches on SQLite. Splits a batch into statements
// (IF/ELSE, BEGIN…END, WHILE), keeps DECLARE/SET variables, runs stored procedures that schema scripts created
// (their body text is kept in the table __proc), and translates each statement for SQLite.
using System;
using System.Collections.Generic;
using System.Linq;
using SQLitePCL;

namespace SqlServerStub
{
    /// <summary>
    /// Runs T-SQL batches against SQLite. Parser splits the tokens into Node trees of statements,
    /// IF/WHILE and BEGIN…END blocks. Engine.Exec walks those trees and sends plain statements
    /// through Simple, which translates each kind and writes results and DONE tokens to the
    /// TdsWriter W. Variables and their declared types live in a Ctx shared by one batch or
    /// procedure call, and Assign converts a value to the variable's declared type. Multi-table
    /// UPDATE and DELETE are rewritten as rowid subqueries, and TranCount nests transactions so
    /// that only the outermost BEGIN and COMMIT reach SQLite.
    /// </summary>
    class Node
    {
        public string Kind;              // S statement, IF, WHILE, BLOCK
        public List<Tok> T, Cond;
        public Node A, B;
        public List<Node> Body;
    }

    class Ctx
    {
        public Dictionary<string, object> Vars = new Dictionary<string, object>();
        public Dictionary<string, string> Types = new Dictionary<string, string>();
        public object Return;
        public bool Returned;
    }

    class Parser
    {
        static readonly HashSet<string> Starts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "DROP", "ALTER", "TRUNCATE", "IF", "ELSE", "BEGIN", "END", "DECLARE", "SET",
            "EXEC", "EXECUTE", "PRINT", "RETURN", "WHILE", "USE", "GRANT", "COMMIT", "ROLLBACK", "BREAK", "CONTINUE"
        };
        readonly List<Tok> t;
        int p;
        public Parser(List<Tok> t) { this.t = t; }

        public List<Node> All()
        {
            var r = new List<Node>();
            while (p < t.Count) { if (t[p].Is(";")) { p++; continue; } r.Add(Stmt()); }
            return r;
        }

        bool At(string w) => p < t.Count && t[p].Is(w);

        Node Stmt()
        {
            if (p >= t.Count) throw new SqlError("Incorrect syntax near the end of the batch: a statement is missing.", 102);
            if (At("IF") || At("WHILE"))
            {
                var n = new Node { Kind = t[p].T.ToUpperInvariant() };
                p++;
                n.Cond = Until(true);
                while (At(";")) p++;
                n.A = Stmt();
                while (At(";")) p++;
                if (n.Kind == "IF" && At("ELSE")) { p++; n.B = Stmt(); }
                return n;
            }
            if (At("BEGIN") && !(p + 1 < t.Count && t[p + 1].IsAny("TRAN", "TRANSACTION", "DISTRIBUTED")))
            {
                p++;
                var n = new Node { Kind = "BLOCK", Body = new List<Node>() };
                while (p < t.Count && !At("END")) { if (At(";")) { p++; continue; } n.Body.Add(Stmt()); }
                if (p >= t.Count) throw new SqlError("Incorrect syntax: BEGIN without END.", 102);
                p++;
                return n;
            }
            if (p + 1 < t.Count && t[p].IsAny("CREATE", "ALTER") && t[p + 1].IsAny("PROC", "PROCEDURE", "FUNCTION", "TRIGGER", "VIEW"))
            {
                var all = t.GetRange(p, t.Count - p);
                p = t.Count;
                return new Node { Kind = "S", T = all };
            }
            return new Node { Kind = "S", T = Until(false) };
        }

        // The tokens of one statement (or of an IF/WHILE condition), up to the next statement at depth 0.
        List<Tok> Until(bool cond)
        {
            int start = p, depth = 0, cases = 0;
            string head = cond ? "" : t[p].T.ToUpperInvariant();
            bool seenSel = false, seenSet = false;
            if (!cond) p++;
            for (; p < t.Count; p++)
            {
                var x = t[p];
                if (x.Is("(")) { depth++; continue; }
                if (x.Is(")")) { depth--; continue; }
                if (depth > 0) continue;
                if (x.Is("CASE")) { cases++; continue; }
                if (x.Is("END") && cases > 0) { cases--; continue; }
                if (x.Is(";")) break;
                if (x.K != 'W' || !Starts.Contains(x.T) || cases > 0) { if (x.Is("VALUES")) seenSel = true; continue; }
                var prev = t[p - 1];
                if (x.Is("SELECT") && (prev.IsAny("UNION", "ALL", "EXCEPT", "INTERSECT") || (head == "INSERT" && !seenSel))) { seenSel = true; continue; }
                if (x.Is("SET") && head == "UPDATE" && !seenSet) { seenSet = true; continue; }
                if (head == "WITH" && !seenSel && x.IsAny("SELECT", "INSERT", "UPDATE", "DELETE")) { seenSel = true; continue; }   // a CTE's statement
                if (x.IsAny("DROP", "SET") && head == "ALTER") continue;
                if (x.IsAny("DELETE", "UPDATE") && prev.Is("ON")) continue;
                if (head == "BEGIN" || head == "COMMIT" || head == "ROLLBACK") { if (x.IsAny("TRAN", "TRANSACTION")) continue; }
                break;
            }
            if (cond && p == start) throw new SqlError("Incorrect syntax near '" + (p < t.Count ? t[p].T : "end") + "'.", 102);
            var r = t.GetRange(start, p - start);
            if (p < t.Count && t[p].Is(";")) p++;
            return r;
        }
    }

    class Proc
    {
        public List<(string Name, string Type, List<Tok> Default, bool Out)> Params = new List<(string, string, List<Tok>, bool)>();
        public List<Node> Body;
    }

    partial class Engine
    {
        public Db Db;
        public TdsWriter W;
        public bool NoCount, FmtOnly;
        public int TranCount;
        public int DoneToken = 0xFD;
        public string BulkTable;
        public Action<string> Use;

        public void Batch(string sql, Ctx c)
        {
            foreach (var n in new Parser(Sql.Tokenize(sql)).All())
            {
                Exec(n, c);
                if (c.Returned) break;
            }
        }

        void Exec(Node n, Ctx c)
        {
            switch (n.Kind)
            {
                case "IF":
                    if (Truth(n.Cond, c)) Exec(n.A, c);
                    else if (n.B != null) Exec(n.B, c);
                    break;
                case "WHILE":
                    for (int guard = 0; !c.Returned && Truth(n.Cond, c); guard++)
                    {
                        // SQL Server has no iteration limit; here a loop that runs more than a
                        // million times fails.
                        if (guard > 1000000) throw new SqlError("WHILE loop runs away (stand-in limit)");
                        Exec(n.A, c);
                    }
                    break;
                case "BLOCK":
                    foreach (var s in n.Body) { Exec(s, c); if (c.Returned) break; }
                    break;
                default:
                    try { Simple(n.T, c); }
                    catch (SqlError e) when (!e.Message.Contains(" in: ") && e.Number != 2812)
                    {
                        // The statement text, cut to 300 characters, is appended to the error
                        // message, which SQL Server's messages do not carry; error 2812 passes
                        // through unchanged.
                        throw new SqlError(e.Message + " in: " + Short(n.T), e.Number);
                    }
                    break;
            }
        }

        static string Short(List<Tok> t) { var s = Sql.Text(t); return s.Length > 300 ? s.Substring(0, 300) + " …" : s; }

        bool Truth(List<Tok> cond, Ctx c) =>
            Conv.ToLong(Scalar("SELECT CASE WHEN " + Tr(cond) + " THEN 1 ELSE 0 END", c) ?? 0L) != 0;

        public object Scalar(string sql, Ctx c)
        {
            var rows = Db.Run(sql, c.Vars, out _, this);
            return rows.Count > 0 && rows[0].Length > 0 ? rows[0][0] : null;
        }

        public object Eval(List<Tok> expr, Ctx c) => Scalar("SELECT " + Tr(expr), c);

        static string Tr(List<Tok> t) => Sql.Text(Sql.SystemTables(Sql.Expr(t)));

        void Done(int curCmd, long rows, bool count) => W.Done(DoneToken, 0x0001 | (count && !NoCount ? 0x0010 : 0), curCmd, rows);

        void Simple(List<Tok> t, Ctx c)
        {
            switch (t[0].T.ToUpperInvariant())
            {
                case "SELECT": case "WITH": Select(t, c); break;
                case "INSERT":
                    if (t.Count > 2 && t[1].Is("BULK")) { BulkTable = Sql.Text(new[] { t[2] }); Done(0, 0, false); break; }
                    if (!t[1].Is("INTO")) t.Insert(1, new Tok('W', "INTO"));
                    if (t.Skip(2).Any(x => x.IsAny("EXEC", "EXECUTE"))) throw new SqlError("INSERT … EXEC is not supported by the stand-in");
                    Dml(Tr(t), 0xC3, c);
                    break;
                case "UPDATE": if (!RunningUpdate(t, c)) Dml(Update(t), 0xC5, c); break;
                case "DELETE": Dml(Delete(t), 0xC4, c); break;
                // TRUNCATE runs as a plain DELETE. Unlike SQL Server, it reports a row count
                // unless NOCOUNT is on, and it does not reset the identity seed, since SQLite's
                // AUTOINCREMENT counter survives a DELETE.
                case "TRUNCATE": Dml("DELETE FROM " + Sql.Text(t.Skip(2)), 0, c); break;
                case "CREATE": Create(t, c); break;
                case "ALTER": Alter(t, c); break;
                case "DROP": Drop(t, c); break;
                case "DECLARE": Declare(t, c); break;
                case "SET": Set(t, c); break;
                case "EXEC": case "EXECUTE": ExecProc(t, c); break;
                case "RETURN":
                    c.Return = t.Count > 1 ? Eval(t.Skip(1).ToList(), c) : null;
                    c.Returned = true;
                    break;
                case "BEGIN": if (t.Count > 1 && t[1].IsAny("TRAN", "TRANSACTION")) Begin(); else goto default; break;
                case "COMMIT": Commit(); break;
                case "ROLLBACK": Rollback(); break;
                case "USE": Use?.Invoke(t[1].T); break;
                // PRINT sends no informational message to the client and GRANT changes no
                // permission, unlike SQL Server.
                case "PRINT": case "GRANT": break;
                default: throw new SqlError("The stand-in cannot run the statement starting with '" + t[0].T + "'", 102);
            }
        }

        void Dml(string sql, int curCmd, Ctx c)
        {
            Db.Run(sql, c.Vars, out _, this);
            c.Vars["@__rowcount"] = (long)Db.Changes;
            Done(curCmd, Db.Changes, true);
        }

        static int Find(List<Tok> t, string w, int from = 0)
        {
            int depth = 0;
            for (int i = from; i < t.Count; i++)
            {
                if (t[i].Is("(")) depth++;
                else if (t[i].Is(")")) depth--;
                else if (depth == 0 && t[i].Is(w)) return i;
            }
            return -1;
        }

        static List<Tok> Range(List<Tok> t, int a, int b) => t.GetRange(a, Math.Max(0, (b < 0 ? t.Count : b) - a));

        void Select(List<Tok> t, Ctx c)
        {
            int into = Find(t, "INTO");
            if (into > 0 && t[0].Is("SELECT"))
            {
                var name = t[into + 1];
                var sel = t.Take(into).Concat(t.Skip(into + 2)).ToList();
                SelectInto(name, Tr(sel), c);
                return;
            }
            int v = t.Count > 2 && t[1].Is("TOP") ? (t[2].Is("(") ? Sql.Close(t, 2) + 1 : 3) : 1;   // SELECT TOP n @x = …
            if (t.Count > v + 1 && t[v].K == 'V' && t[v + 1].Is("="))
            {
                int from = Find(t, "FROM");
                var items = Sql.SplitTop(Range(t, v, from));
                var names = items.Select(x => x[0].ToString()).ToList();
                var q = t.Take(v).ToList();
                for (int i = 0; i < items.Count; i++)
                {
                    if (i > 0) q.Add(new Tok('P', ","));
                    q.AddRange(items[i].Skip(2));
                }
                if (from > 0) q.AddRange(t.Skip(from));
                var rows = Db.Run(Tr(q), c.Vars, out _, this);
                if (rows.Count > 0)
                    for (int i = 0; i < names.Count; i++) Assign(c, names[i], rows[^1][i]);
                c.Vars["@__rowcount"] = (long)rows.Count;
                return;
            }
            Result(Tr(t), c);
        }

        public void Result(string sql, Ctx c)
        {
            var rows = Db.Run(sql, c.Vars, out var cols, this, FmtOnly);
            var meta = new List<Col>();
            var casts = cols.Any(x => x.Decl == null) ? CastTypes(sql) : null;
            for (int i = 0; i < cols.Count; i++)
                meta.Add(ColType(cols[i].Name, cols[i].Decl ?? (casts.TryGetValue(cols[i].Name, out var ct) ? ct : null), rows, i));
            var tw = new TdsWriter();   // a value that does not convert must not leave half a row in the answer
            tw.ColMetadata(meta);
            foreach (var r in rows) tw.Row(meta, r);
            W.Bytes(tw.Ms.ToArray());
            c.Vars["@__rowcount"] = (long)rows.Count;
            Done(0xC1, rows.Count, true);
        }

        // Types of result columns "CAST(expression AS type) [AS] name", in the statement and in the views it reads, and of ISNULL(bit column, …)
        // (SQLite gives expressions no declared type; SQL Server gives CAST(0 AS bit) the type bit, also to a result without rows).
        Dictionary<string, string> CastTypes(string sql)
        {
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var texts = new List<string> { sql };
            foreach (System.Text.RegularExpressions.Match v in System.Text.RegularExpressions.Regex.Matches(sql, @"\b(?:FROM|JOIN)\s+""?(\w+)""?", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                foreach (var r in Db.Run("SELECT sql FROM sqlite_master WHERE type='view' AND name=@n COLLATE NOCASE", new Dictionary<string, object> { ["@n"] = v.Groups[1].Value }, out _))
                    texts.Add((string)r[0]);
            // ISNULL(bit column, …) [AS] name is bit, as in SQL Server (its type is the first argument's): a column of a table read
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(sql, @"\bIFNULL\(\s*(?:""?\w+""?\.)?""?(\w+)""?\s*,[^()]*\)\s+(?:AS\s+)?""?(\w+)""?", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                foreach (System.Text.RegularExpressions.Match v in System.Text.RegularExpressions.Regex.Matches(sql, @"\b(?:FROM|JOIN)\s+""?(\w+)""?", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                    if (!map.ContainsKey(m.Groups[2].Value) && Db.Run("SELECT type FROM pragma_table_info(@t) WHERE name = @c COLLATE NOCASE", new Dictionary<string, object> { ["@t"] = v.Groups[1].Value, ["@c"] = m.Groups[1].Value }, out _).FirstOrDefault()?[0] is string d && d.Equals("bit", StringComparison.OrdinalIgnoreCase))
                        map[m.Groups[2].Value] = "bit";
            foreach (string text in texts)
                for (int at = text.IndexOf("tsql_convert('", StringComparison.Ordinal); at >= 0; at = text.IndexOf("tsql_convert('", at + 1, StringComparison.Ordinal))
                {
                    int i = at + 14, q = text.IndexOf('\'', i), depth = 0, j = at + 12;
                    for (; j >= 0 && j < text.Length; j++)
                    {
                        if (text[j] == '\'') { j = text.IndexOf('\'', j + 1); if (j < 0) break; }
                        else if (text[j] == '(') depth++;
                        else if (text[j] == ')' && --depth == 0) break;
                    }
                    if (j < 0 || j >= text.Length) continue;
                    var m = System.Text.RegularExpressions.Regex.Match(text.Substring(j + 1), @"^\s+(?:AS\s+)?""?(\w+)""?\s*(?:,|FROM\b|$)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if (m.Success && !m.Groups[1].Value.Equals("FROM", StringComparison.OrdinalIgnoreCase) && !map.ContainsKey(m.Groups[1].Value))
                    {
                        string type = text.Substring(i, q - i);   // decimals keep the scale of the values (a UNION widens it)
                        map[m.Groups[1].Value] = type.StartsWith("dec", StringComparison.OrdinalIgnoreCase) || type.StartsWith("num", StringComparison.OrdinalIgnoreCase) ? "decimal(28,10)" : type;
                    }
                }
            return map;
        }

        // The TDS type of a result column: from its declared type, else from the values it holds.
        static Col ColType(string name, string decl, List<object[]> rows, int i)
        {
            var c = Col.FromDecl(decl);
            if (c == null)
            {
                var vals = rows.Select(r => r[i]).Where(v => v != null).ToList();
                if (vals.Count == 0) c = new Col('s', 4000);
                else if (vals.All(v => v is long)) c = new Col('i', vals.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? 4 : 8);
                else if (vals.All(v => v is long || v is double)) c = new Col('m') { Prec = 28, Scale = 10 };
                else if (vals.All(v => v is string s && s.Length == 23 && s[4] == '-' && s[10] == ' ' && s[19] == '.')) c = new Col('d', 8);
                else if (vals.All(v => v is byte[])) c = new Col('x', -1);
                else c = new Col('s', 4000);
            }
            if (c.Kind == 's')
            {
                int max = rows.Select(r => r[i] == null ? 0 : Conv.ToStr(r[i]).Length).DefaultIfEmpty(0).Max();
                if (max > c.Size && c.Size > 0) c.Size = max > 4000 ? -1 : 4000;
            }
            c.Name = decl == null && name.Contains('(') ? "" : name;   // an expression without alias has no name in SQL Server
            return c;
        }

        void SelectInto(Tok name, string selectSql, Ctx c)
        {
            var cols = Db.Columns(selectSql, c.Vars);
            string table = name.ToString();
            var defs = cols.Select((x, i) => "\"" + (x.Name == "" ? "col" + i : x.Name) + "\" " + (x.Decl ?? "") + (IsText(x.Decl) ? " COLLATE NOCASE" : ""));
            Db.Run("CREATE " + (name.T.StartsWith("#") ? "TEMP " : "") + "TABLE " + table + " (" + string.Join(", ", defs) + ")", c.Vars, out _, this);
            DateTriggers(name);
            Dml("INSERT INTO " + table + " " + selectSql, 0xC3, c);
        }

        static bool IsText(string decl) => decl != null && (decl.ToLowerInvariant().Contains("char") || decl.ToLowerInvariant().Contains("text"));

        // UPDATE a SET a.x = b.y FROM t a JOIN u b ON … WHERE w → UPDATE t AS __t SET x = (SELECT b.y FROM t a JOIN u b ON … WHERE (w)
        // AND a.rowid = __t.rowid) WHERE __t.rowid IN (SELECT a.rowid FROM …): names without a table resolve in the FROM list, as in T-SQL.
        string Update(List<Tok> t)
        {
            int set = Find(t, "SET"), from = Find(t, "FROM", set), where = Find(t, "WHERE", set);
            if (set < 0) throw new SqlError("Incorrect syntax near 'UPDATE'.", 102);
            var target = Range(t, 1, set);
            var sets = Sql.SplitTop(Range(t, set + 1, from > 0 ? from : where));
            var cols = new List<Tok>();
            var exprs = new List<List<Tok>>();
            foreach (var a in sets)
            {
                int eq = a.FindIndex(x => x.Is("="));
                if (eq < 1) throw new SqlError("Incorrect syntax near 'SET'.", 102);
                if (a[0].K == 'V') throw new SqlError("UPDATE … SET @variable = … is not supported by the stand-in");
                cols.Add(a[eq - 1]);
                exprs.Add(a.Skip(eq + 1).ToList());
            }
            if (from < 0)
                return "UPDATE " + Tr(target) + " SET " + string.Join(", ", cols.Select((c, i) => c + " = " + Tr(exprs[i]))) + (where > 0 ? " " + Tr(Range(t, where, -1)) : "");
            var fromToks = Range(t, from + 1, where);
            var (table, alias) = Resolve(target, fromToks);
            string w = where > 0 ? "(" + Tr(Range(t, where + 1, -1)) + ")" : "1=1";
            string src = " FROM " + Tr(fromToks) + " WHERE " + w;
            string lhs = cols.Count == 1 ? cols[0].ToString() : "(" + string.Join(", ", cols) + ")";
            var name = target.Last(x => x.K == 'W' || x.K == 'Q');
            if (!fromToks.Any(x => (x.K == 'W' || x.K == 'Q') && string.Equals(x.T, name.T, StringComparison.OrdinalIgnoreCase)))
                // UPDATE t SET … FROM u a WHERE t.x = a.x: t (not in the FROM list) is the row being updated
                return "UPDATE " + table + " SET " + lhs + " = (SELECT " + string.Join(", ", exprs.Select(Tr)) + src + " LIMIT 1) WHERE EXISTS (SELECT 1" + src + ")";
            return "UPDATE " + table + " AS __t SET " + lhs + " = (SELECT " + string.Join(", ", exprs.Select(Tr)) + src + " AND " + alias + ".rowid = __t.rowid LIMIT 1)"
                + " WHERE __t.rowid IN (SELECT " + alias + ".rowid" + src + ")";
        }

        // UPDATE t SET @v = …, @p = col, col = @v [WHERE …] (a running value, T-SQL's "quirky update"): row by row in stored order.
        bool RunningUpdate(List<Tok> t, Ctx c)
        {
            int set = Find(t, "SET"), where = Find(t, "WHERE", set);
            if (set < 0 || Find(t, "FROM", set) > 0) return false;
            var sets = Sql.SplitTop(Range(t, set + 1, where));
            if (!sets.Any(a => a.Count > 0 && a[0].K == 'V')) return false;
            string table = Tr(Range(t, 1, set));
            // Rows are visited in rowid order, while SQL Server gives no guaranteed order for such
            // an update.
            var ids = Db.Run("SELECT rowid FROM " + table + (where > 0 ? " " + Tr(Range(t, where, -1)) : "") + " ORDER BY rowid", c.Vars, out _, this);
            foreach (var id in ids)
            {
                c.Vars["@__row"] = id[0];
                foreach (var a in sets)
                {
                    int eq = a.FindIndex(x => x.Is("="));
                    string val = Tr(a.Skip(eq + 1).ToList());
                    if (a[0].K == 'V') Assign(c, a[0].ToString(), Scalar("SELECT " + val + " FROM " + table + " WHERE rowid = @__row", c));
                    else Db.Run("UPDATE " + table + " SET " + a[eq - 1] + " = " + val + " WHERE rowid = @__row", c.Vars, out _, this);
                }
            }
            c.Vars["@__rowcount"] = (long)ids.Count;
            Done(0xC5, ids.Count, true);
            return true;
        }

        // DELETE a FROM t a JOIN … WHERE … → DELETE FROM t WHERE rowid IN (SELECT a.rowid FROM t a JOIN … WHERE …)
        string Delete(List<Tok> t)
        {
            int i = t[1].Is("FROM") ? 2 : 1;
            int from = Find(t, "FROM", i), where = Find(t, "WHERE", i);
            if (from < 0)
                return "DELETE FROM " + Tr(Range(t, i, where)) + (where > 0 ? " " + Tr(Range(t, where, -1)) : "");
            var fromToks = Range(t, from + 1, where);
            var (table, alias) = Resolve(Range(t, i, from), fromToks);
            return "DELETE FROM " + table + " WHERE rowid IN (SELECT " + alias + ".rowid FROM " + Tr(fromToks)
                + (where > 0 ? " " + Tr(Range(t, where, -1)) : "") + ")";
        }

        // The table and the alias that a target name of UPDATE/DELETE … FROM means.
        static (string, string) Resolve(List<Tok> target, List<Tok> from)
        {
            var name = target.Last(x => x.K == 'W' || x.K == 'Q');
            for (int i = 1; i < from.Count; i++)
            {
                if (!string.Equals(from[i].T, name.T, StringComparison.OrdinalIgnoreCase) || (from[i].K != 'W' && from[i].K != 'Q')) continue;
                int k = from[i - 1].Is("AS") ? i - 2 : i - 1;
                if (k >= 0 && (from[k].K == 'W' || from[k].K == 'Q') && !from[k].IsAny("JOIN", "FROM", "ON", "AND", "OR", "WHERE"))
                    return (from[k].ToString(), from[i].ToString());
            }
            for (int i = 0; i + 1 < from.Count; i++)   // UPDATE t … FROM t a JOIN …
            {
                if (!string.Equals(from[i].T, name.T, StringComparison.OrdinalIgnoreCase) || (i > 0 && from[i - 1].Is("."))) continue;
                int k = from[i + 1].Is("AS") ? i + 2 : i + 1;
                if (k < from.Count && IsName(from[k]) && !from[k].IsAny("INNER", "LEFT", "RIGHT", "JOIN", "CROSS", "FULL", "OUTER", "ON", "WHERE"))
                    return (name.ToString(), from[k].ToString());
            }
            return (name.ToString(), name.ToString());
        }

        void Declare(List<Tok> t, Ctx c)
        {
            foreach (var d in Sql.SplitTop(t.Skip(1).ToList()))
            {
                if (d.Count < 2 || d[0].K != 'V') throw new SqlError("Incorrect syntax near 'DECLARE'.", 102);
                if (d[1].IsAny("TABLE", "CURSOR")) throw new SqlError("DECLARE … " + d[1].T + " is not supported by the stand-in");
                int eq = d.FindIndex(x => x.Is("="));
                string name = d[0].ToString();
                c.Types[name] = Sql.Text(Range(d, d[1].Is("AS") ? 2 : 1, eq));
                // Declaring a name again resets it to NULL without error, where SQL Server rejects
                // a second DECLARE of the same variable in one batch with error 134.
                c.Vars[name] = null;
                if (eq > 0) Assign(c, name, Eval(d.Skip(eq + 1).ToList(), c));
            }
        }

        public void Assign(Ctx c, string name, object v)
        {
            if (v != null && c.Types.TryGetValue(name, out var type) && type != "") v = Conv.Convert2(type, v, -1);
            c.Vars[name] = v;
        }

        void Set(List<Tok> t, Ctx c)
        {
            if (t.Count > 2 && t[1].K == 'V')
            {
                int eq = t.FindIndex(x => x.Is("="));
                string name = t[1].ToString();
                var expr = t.Skip(eq + 1).ToList();
                if (eq == 3 && "+-*/".Contains(t[2].T))   // SET @x += 1
                    expr = new List<Tok> { t[1], t[2], new Tok('P', "(") }.Concat(expr).Append(new Tok('P', ")")).ToList();
                Assign(c, name, Eval(expr, c));
                return;
            }
            // Only NOCOUNT and FMTONLY are kept. Any other SET option, such as XACT_ABORT or
            // ANSI_NULLS, is accepted and has no effect.
            string opt = t.Count > 1 ? t[1].T.ToUpperInvariant() : "";
            bool on = t.Count > 2 && t[^1].Is("ON");
            if (opt == "NOCOUNT") NoCount = on;
            if (opt == "FMTONLY") FmtOnly = on;
        }

        public void Begin()
        {
            if (TranCount++ == 0) Db.Exec("BEGIN IMMEDIATE");   // one writer at a time; readers go on (WAL)
            W.EnvBytes(8, BitConverter.GetBytes((long)TranCount), Array.Empty<byte>());
        }

        public void Commit()
        {
            if (TranCount == 0) throw new SqlError("The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3902);
            if (--TranCount == 0) { Db.Exec("COMMIT"); W.EnvBytes(9, Array.Empty<byte>(), BitConverter.GetBytes(1L)); }
        }

        public void Rollback()
        {
            if (TranCount == 0) throw new SqlError("The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3903);
            TranCount = 0;
            Db.Exec("ROLLBACK");
            W.EnvBytes(10, Array.Empty<byte>(), BitConverter.GetBytes(1L));
        }
    }
}
