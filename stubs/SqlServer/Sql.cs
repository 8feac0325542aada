// Stand-in for Microsoft SQL Server (not the product): reads T-SQL text into tokens and rewrites the T-SQL forms that the
// jobs send (ISNULL, GETDATE, CONVERT/CAST, DATEADD/DATEDIFF, TOP, "+" on strings, N'…', [names], #temp, hints …)
// into SQLite SQL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStub
{
    // K: W word, Q quoted name, S string, N number, B binary literal, V @variable, P punctuation/operator.
    class Tok
    {
        public char K; public string T;
        public Tok(char k, string t) { K = k; T = t; }
        // A date written as m/d/yyyy (us_english) or yyyy/m/d, with an optional h:mm[:ss], as the stored datetime text, so that
        // it compares with datetime columns as SQL Server's conversion of the literal does.
        static string DateText(string s)
        {
            // Slashed dates are always read as month/day/year or year/month/day whatever SET
            // DATEFORMAT says, while SQL Server follows the session's date format.
            var m = System.Text.RegularExpressions.Regex.Match(s, @"^(?:(\d{1,2})/(\d{1,2})/(\d{4})|(\d{4})/(\d{1,2})/(\d{1,2}))(?: (\d{1,2}):(\d{2})(?::(\d{2}))?)?$");
            if (!m.Success) return s;
            string G(int i) => m.Groups[i].Success ? m.Groups[i].Value : "0";
            bool mdy = m.Groups[3].Success;
            return string.Format("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}.000", int.Parse(mdy ? G(3) : G(4)), int.Parse(mdy ? G(1) : G(5)),
                int.Parse(mdy ? G(2) : G(6)), int.Parse(G(7)), int.Parse(G(8)), int.Parse(G(9)));
        }

        public bool Is(string w) => (K == 'W' || K == 'P') && string.Equals(T, w, StringComparison.OrdinalIgnoreCase);
        public bool IsAny(params string[] ws) => ws.Any(Is);
        public override string ToString() => K switch
        {
            'Q' => "\"" + T.Replace("\"", "\"\"") + "\"",
            'S' => "'" + DateText(T).Replace("'", "''") + "'",
            'B' => "X'" + T + "'",
            'V' => "@" + T.TrimStart('@').ToLowerInvariant(),
            _ => T,
        };
    }

    class SqlError : Exception
    {
        public int Number;
        public SqlError(string msg, int number = 50000) : base(msg) { Number = number; }
    }

    static class Sql
    {
        public static List<Tok> Tokenize(string s)
        {
            var r = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? n : e + 2; continue; }
                if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
                {
                    if (c != '\'') i++;
                    var sb = new StringBuilder();
                    i++;
                    while (true)
                    {
                        if (i >= n) throw new SqlError("Unclosed quotation mark after the character string '" + sb + "'.", 105);
                        if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    string lit = sb.ToString();
                    // a date written with slashes (m/d/yyyy, yyyy/m/d, as .NET formats DateTime) compares as the stored text form
                    if (System.Text.RegularExpressions.Regex.IsMatch(lit, @"^(\d{1,2}/\d{1,2}/\d{4}|\d{4}/\d{1,2}/\d{1,2})( \d{1,2}:\d{2}(:\d{2})?)?$") && Conv.TryDate(lit, out var date))
                        lit = Conv.ToStr(date);
                    r.Add(new Tok('S', lit));
                    continue;
                }
                if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    int e = s.IndexOf(close, i + 1);
                    if (e < 0) throw new SqlError("Unclosed quoted name near " + s.Substring(i, Math.Min(20, n - i)), 105);
                    r.Add(new Tok('Q', s.Substring(i + 1, e - i - 1)));
                    i = e + 1;
                    continue;
                }
                if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
                {
                    int st = i += 2;
                    while (i < n && Uri.IsHexDigit(s[i])) i++;
                    string hex = s.Substring(st, i - st);
                    r.Add(new Tok('B', hex.Length % 2 == 1 ? "0" + hex : hex));
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    int st = i;
                    while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+'))
                    { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                    r.Add(new Tok('N', s.Substring(st, i - st)));
                    continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '@' || c == '#' || c > 127)
                {
                    int st = i++;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$' || s[i] > 127)) i++;
                    string w = s.Substring(st, i - st);
                    r.Add(new Tok(c == '@' ? 'V' : c == '#' ? 'Q' : 'W', w));
                    continue;
                }
                string two = i + 1 < n ? s.Substring(i, 2) : "";
                if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "!<" || two == "!>" || two == "||")
                { r.Add(new Tok('P', two == "!<" ? ">=" : two == "!>" ? "<=" : two)); i += 2; continue; }
                r.Add(new Tok('P', c.ToString()));
                i++;
            }
            return r;
        }

        public static string Text(IEnumerable<Tok> toks)
        {
            var sb = new StringBuilder();
            Tok prev = null;
            foreach (var t in toks)
            {
                if (prev != null && !(t.Is(".") || prev.Is(".") || t.Is(")") || t.Is(",") || prev.Is("(") || (t.Is("(") && prev.K == 'W'))) sb.Append(' ');
                sb.Append(t);
                prev = t;
            }
            return sb.ToString();
        }

        public static int Close(List<Tok> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].Is("(")) depth++;
                else if (t[i].Is(")") && --depth == 0) return i;
            }
            throw new SqlError("Incorrect syntax: missing ')'", 102);
        }

        public static List<List<Tok>> SplitTop(List<Tok> t, string sep = ",")
        {
            var r = new List<List<Tok>> { new List<Tok>() };
            int depth = 0;
            foreach (var x in t)
            {
                if (x.Is("(")) depth++;
                if (x.Is(")")) depth--;
                if (depth == 0 && x.Is(sep)) { r.Add(new List<Tok>()); continue; }
                r[r.Count - 1].Add(x);
            }
            return r;
        }

        static readonly HashSet<string> Hints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "NOLOCK", "READPAST", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "TABLOCK", "TABLOCKX", "PAGLOCK", "READUNCOMMITTED", "READCOMMITTED", "XLOCK", "NOWAIT", "SERIALIZABLE" };

        // The first pass: names, hints, system variables.
        public static List<Tok> Clean(List<Tok> t)
        {
            var r = new List<Tok>();
            for (int i = 0; i < t.Count; i++)
            {
                var x = t[i];
                bool hintAt(int k) => k + 2 < t.Count && t[k].Is("(") && t[k + 1].K == 'W' && Hints.Contains(t[k + 1].T);
                // Table hints are dropped with their parentheses, so the locking and isolation
                // they ask of SQL Server do not apply here.
                if (x.Is("WITH") && hintAt(i + 1)) { i = Close(t, i + 1); continue; }
                if (hintAt(i)) { i = Close(t, i); continue; }
                if ((x.K == 'W' || x.K == 'Q') && (x.T.Equals("dbo", StringComparison.OrdinalIgnoreCase)) && i + 1 < t.Count && t[i + 1].Is(".")) { i++; continue; }
                if (x.K == 'V' && x.T.StartsWith("@@"))
                {
                    switch (x.T.ToUpperInvariant())
                    {
                        // @@IDENTITY and SCOPE_IDENTITY() both become SQLite's
                        // last_insert_rowid(), so the two give the same value, unlike SQL Server,
                        // where only @@IDENTITY counts rows inserted by triggers; with no insert
                        // yet this gives 0 where SQL Server gives NULL.
                        case "@@IDENTITY": r.AddRange(Tokenize("CAST(last_insert_rowid() AS REAL)")); break;   // numeric(38,0) in SQL Server
                        case "@@ROWCOUNT": r.Add(new Tok('V', "@__rowcount")); break;
                        case "@@TRANCOUNT": r.Add(new Tok('V', "@__trancount")); break;
                        // @@DATEFIRST, @@SPID and @@VERSION are fixed values here and any other @@
                        // name gives 0, whereas SQL Server reports the session's settings and its
                        // own values.
                        case "@@DATEFIRST": r.Add(new Tok('N', "7")); break;
                        case "@@SPID": r.Add(new Tok('N', "51")); break;
                        case "@@VERSION": r.Add(new Tok('S', "Microsoft SQL Server stand-in (SQLite)")); break;
                        default: r.Add(new Tok('N', "0")); break;
                    }
                    continue;
                }
                if (x.Is("SCOPE_IDENTITY") && i + 2 < t.Count && t[i + 1].Is("(")) { r.AddRange(Tokenize("CAST(last_insert_rowid() AS REAL)")); i += 2; continue; }
                r.Add(x);
            }
            return r;
        }

        public static List<Tok> Expr(List<Tok> t) => Rewrite(Clean(t));

        // Rewrites one level (the tokens between a pair of parentheses, or a whole statement).
        static List<Tok> Rewrite(List<Tok> t)
        {
            var items = new List<List<Tok>>();   // each item: one token or a rewritten (group) / function call
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Is("("))
                {
                    int e = Close(t, i);
                    var inner = t.GetRange(i + 1, e - i - 1);
                    Tok fn = items.Count > 0 && items[^1].Count == 1 && items[^1][0].K == 'W' ? items[^1][0] : null;
                    var call = fn == null ? null : Function(fn.T.ToUpperInvariant(), inner);
                    if (call != null) items[^1] = call;
                    else
                    {
                        var g = new List<Tok> { t[i] };
                        g.AddRange(Rewrite(inner));
                        g.Add(t[e]);
                        if (fn != null && !Bounds.Contains(fn.T)) { items[^1].AddRange(g); }   // "ELSE (…)" is no call
                        else items.Add(g);
                    }
                    i = e;
                    continue;
                }
                items.Add(new List<Tok> { t[i] });
            }
            Top(items);
            Assign(items);
            return Plus(items);
        }

        // "SELECT name = expr, …" becomes "SELECT expr AS name, …".
        static void Assign(List<List<Tok>> items)
        {
            bool select = false;
            bool one(int k, params string[] words) => k >= 0 && k < items.Count && items[k].Count == 1 && items[k][0].IsAny(words);
            for (int i = 0; i < items.Count; i++)
            {
                var x = items[i];
                if (one(i, "SELECT")) { select = true; continue; }
                if (one(i, "FROM", "INTO", "WHERE", "SET", "UNION", "ORDER", "GROUP", "HAVING", "INSERT", "UPDATE", "DELETE", "IF")) { select = false; continue; }
                if (!select || x.Count != 1 || !(x[0].K == 'W' || x[0].K == 'Q') || !one(i - 1, "SELECT", "DISTINCT", ",") || !one(i + 1, "=")) continue;
                int e = i + 2;
                while (e < items.Count && !one(e, ",", "FROM", "INTO", "WHERE", "UNION", "ORDER", "GROUP", ";")) e++;
                var expr = items.GetRange(i + 2, e - i - 2);
                items.RemoveRange(i, e - i);
                items.InsertRange(i, expr);
                items.Insert(i + expr.Count, new List<Tok> { new Tok('W', "AS") });
                items.Insert(i + expr.Count + 1, x);
                i += expr.Count + 1;
            }
        }

        static void Top(List<List<Tok>> items)
        {
            for (int i = 0; i + 1 < items.Count; i++)
            {
                if (!(items[i].Count == 1 && items[i][0].Is("TOP"))) continue;
                // TOP that does not follow SELECT, DISTINCT or ALL, as in UPDATE TOP (n) or DELETE
                // TOP (n), is removed with its count, so the statement affects all matching rows,
                // not just n as in SQL Server.
                if (i == 0 || !items[i - 1][0].IsAny("SELECT", "DISTINCT", "ALL")) { items.RemoveAt(i); items.RemoveAt(i); i--; continue; }
                var n = items[i + 1];
                int drop = 2;
                // TOP n PERCENT adds no LIMIT, so every row comes back, and WITH TIES is dropped,
                // so rows tied with the last one are cut at n; SQL Server returns the given share
                // and the tied rows.
                bool percent = i + 2 < items.Count && items[i + 2][0].Is("PERCENT");
                if (percent) drop++;
                if (i + drop + 1 < items.Count && items[i + drop][0].Is("WITH") && items[i + drop + 1][0].Is("TIES")) drop += 2;
                items.RemoveRange(i, drop);
                if (!percent) { items.Add(new List<Tok> { new Tok('W', "LIMIT") }); items.Add(n); }
                return;
            }
        }

        static readonly HashSet<string> Bounds = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ",", "=", "<", ">", "<=", ">=", "<>", "!=", ";", "SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "ON", "AS", "WHEN", "THEN", "ELSE",
            "END", "CASE", "IS", "IN", "LIKE", "BETWEEN", "JOIN", "INNER", "LEFT", "RIGHT", "OUTER", "CROSS", "FULL", "GROUP", "ORDER", "BY", "HAVING", "SET",
            "VALUES", "INTO", "UNION", "ALL", "DISTINCT", "LIMIT", "ASC", "DESC", "EXISTS", "RETURN", "IF", "WHILE", "PRINT", "INSERT", "UPDATE", "DELETE", "ESCAPE", "OVER", "PARTITION"
        };

        // "a + b" becomes "(a || b)" when one side is a string literal, else tsql_add(a, b) (decided at run time).
        static List<Tok> Plus(List<List<Tok>> items)
        {
            var r = new List<Tok>();
            var seg = new List<List<Tok>>();
            void flush()
            {
                if (seg.Count > 0) r.AddRange(Additive(seg));
                seg.Clear();
            }
            bool over = false;
            for (int i = 0; i < items.Count; i++)
            {
                var it = items[i];
                // "CASE … END" is one term of a sum: "CASE … END + CONVERT(…) + N'笔'"
                if (it.Count == 1 && it[0].Is("CASE"))
                {
                    int e = i, depth = 0;
                    for (; e < items.Count; e++)
                        if (items[e].Count == 1 && items[e][0].Is("CASE")) depth++;
                        else if (items[e].Count == 1 && items[e][0].Is("END") && --depth == 0) break;
                    if (e == items.Count) throw new SqlError("Incorrect syntax: CASE without END", 102);
                    var term = new List<Tok> { it[0] };
                    term.AddRange(Plus(items.GetRange(i + 1, e - i - 1)));
                    term.Add(items[e][0]);
                    seg.Add(term);
                    i = e;
                    continue;
                }
                // "f() OVER (…)" is one term of a sum: "x + ROW_NUMBER() OVER (ORDER BY …)"
                if (over) { seg[^1] = seg[^1].Concat(it).ToList(); over = false; continue; }
                if (it.Count == 1 && it[0].Is("OVER") && seg.Count > 0) { seg[^1] = seg[^1].Concat(it).ToList(); over = true; continue; }
                if (it.Count == 1 && (it[0].K == 'W' || it[0].K == 'P') && Bounds.Contains(it[0].T)) { flush(); r.Add(it[0]); continue; }
                bool alias = it.Count == 1 && (it[0].K == 'W' || it[0].K == 'Q') && seg.Count > 0 && !seg[^1][^1].Is(".")
                    && (seg[^1].Count > 1 || "WQSNVB".Contains(seg[^1][0].K) || seg[^1][0].Is(")"));
                if (alias) { flush(); r.Add(it[0]); continue; }   // "expr alias" without AS
                seg.Add(it);
            }
            flush();
            return r;
        }

        static List<Tok> Additive(List<List<Tok>> seg)
        {
            bool isOp(List<Tok> x, string op) => x.Count == 1 && x[0].Is(op);
            if (!seg.Skip(1).Any(x => isOp(x, "+"))) return seg.SelectMany(x => x).ToList();
            List<Tok> acc = null, term = new List<Tok>();
            string op = null;
            bool accStr = false, termStr = false;
            void fold()
            {
                if (acc == null) { acc = term; accStr = termStr; }
                else if (op == "-") { acc = acc.Concat(new[] { new Tok('P', "-") }).Concat(term).ToList(); accStr = false; }
                else if (accStr || termStr)
                {
                    var n = new List<Tok> { new Tok('P', "(") };
                    n.AddRange(acc); n.Add(new Tok('P', "||")); n.AddRange(term); n.Add(new Tok('P', ")"));
                    acc = n; accStr = true;
                }
                else
                {
                    var n = new List<Tok> { new Tok('W', "tsql_add"), new Tok('P', "(") };
                    n.AddRange(acc); n.Add(new Tok('P', ",")); n.AddRange(term); n.Add(new Tok('P', ")"));
                    acc = n;
                }
                term = new List<Tok>(); termStr = false;
            }
            for (int i = 0; i < seg.Count; i++)
            {
                var x = seg[i];
                bool binary = term.Count > 0 && !(term[^1].K == 'P' && "*/%+-".Contains(term[^1].T));
                if (binary && (isOp(x, "+") || isOp(x, "-"))) { fold(); op = x[0].T; continue; }
                if (x.Count == 1 && x[0].K == 'S') termStr = true;
                term.AddRange(x);
            }
            fold();
            return acc;
        }

        static List<Tok> Call(string name, params List<Tok>[] args)
        {
            var r = new List<Tok> { new Tok('W', name), new Tok('P', "(") };
            for (int i = 0; i < args.Length; i++)
            {
                if (i > 0) r.Add(new Tok('P', ","));
                r.AddRange(args[i]);
            }
            r.Add(new Tok('P', ")"));
            return r;
        }

        static List<Tok> Str(string s) => new List<Tok> { new Tok('S', s) };
        static string Raw(List<Tok> t) => string.Concat(t.Select(x => x.K == 'W' || x.K == 'N' || x.K == 'P' ? x.T : x.T)).Trim();

        // A T-SQL function call rewritten for SQLite, or null to keep "name(args)" as it is.
        static List<Tok> Function(string name, List<Tok> inner)
        {
            var a = SplitTop(inner);
            List<Tok> A(int i) => Rewrite(a[i]);
            switch (name)
            {
                case "ISNULL": return Call("IFNULL", A(0), A(1));
                case "GETDATE": case "SYSDATETIME": case "CURRENT_TIMESTAMP": return Call("tsql_now");
                case "LEN": return Call("tsql_len", A(0));
                case "DATALENGTH": return Call("tsql_datalength", A(0));
                case "CHARINDEX": return a.Count == 2 ? Call("instr", Call("lower", A(1)), Call("lower", A(0))) : Call("tsql_charindex", A(0), A(1), A(2));
                case "SUBSTRING": return Call("substr", A(0), A(1), A(2));
                case "LEFT": return Call("substr", A(0), Tokenize("1"), A(1));
                case "RIGHT": return Call("tsql_right", A(0), A(1));
                case "QUOTENAME": return Call("tsql_quotename", A(0), a.Count > 1 ? A(1) : Tokenize("'['"));
                case "REPLICATE": return Call("tsql_replicate", A(0), A(1));
                case "SPACE": return Call("tsql_replicate", Str(" "), A(0));
                case "CEILING": return Call("tsql_ceiling", A(0));
                case "FLOOR": return Call("tsql_floor", A(0));
                case "POWER": return Call("tsql_power", A(0), A(1));
                // ROUND keeps only two arguments; a third, which in SQL Server makes it truncate
                // instead of round, is ignored.
                case "ROUND": return Call("tsql_round", A(0), A(1));
                case "NEWID": return Call("tsql_newid");
                case "ISNUMERIC": return Call("tsql_isnumeric", A(0));
                case "CONVERT": return Call("tsql_convert", Str(Raw(a[0])), A(1), a.Count > 2 ? A(2) : Tokenize("-1"));
                case "CAST":
                    {
                        int k = inner.FindLastIndex(x => x.Is("AS"));
                        if (k < 0) throw new SqlError("Incorrect syntax near 'CAST'.", 102);
                        return Call("tsql_convert", Str(Raw(inner.GetRange(k + 1, inner.Count - k - 1))), Rewrite(inner.GetRange(0, k)), Tokenize("-1"));
                    }
                case "DATEADD": return Call("tsql_dateadd", Str(Raw(a[0])), A(1), A(2));
                case "DATEDIFF": return Call("tsql_datediff", Str(Raw(a[0])), A(1), A(2));
                case "DATEPART": return Call("tsql_datepart", Str(Raw(a[0])), A(1));
                case "YEAR": case "MONTH": case "DAY": return Call("tsql_datepart", Str(name.ToLowerInvariant()), A(0));
                case "OBJECT_ID":
                    {
                        if (a[0].Count != 1 || a[0][0].K != 'S') return null;
                        string n = a[0][0].T;
                        // The schema and database parts of the name are dropped, so any prefix
                        // finds the same table, unlike SQL Server.
                        int dot = n.LastIndexOf('.');
                        if (dot >= 0) n = n.Substring(dot + 1);
                        n = n.Trim('[', ']').Replace("'", "''");
                        string q = n.StartsWith("#")
                            ? $"(SELECT -rowid FROM sqlite_temp_master WHERE type='table' AND name='{n}' COLLATE NOCASE)"
                            : $"(SELECT IFNULL((SELECT rowid FROM sqlite_master WHERE type IN ('table','view') AND name='{n}' COLLATE NOCASE), (SELECT 1000000+rowid FROM __proc WHERE name='{n}')))";
                        return Tokenize(q);
                    }
            }
            return null;
        }

        // System tables the jobs read, as SQLite queries.
        public static readonly Dictionary<string, string> SystemViews = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["syscolumns"] = "(SELECT m.rowid AS id, p.name AS name, p.cid + 1 AS colid FROM sqlite_master m, pragma_table_info(m.name) p WHERE m.type IN ('table','view'))",
            ["sysobjects"] = "(SELECT rowid AS id, name COLLATE NOCASE AS name, CASE type WHEN 'view' THEN 'V' WHEN 'index' THEN 'K' ELSE 'U' END COLLATE NOCASE AS xtype, CASE type WHEN 'view' THEN 'V' ELSE 'U' END COLLATE NOCASE AS type FROM sqlite_master UNION ALL SELECT 1000000+rowid, name, 'P', 'P' FROM __proc)",
            ["sys.objects"] = "(SELECT rowid AS object_id, name, CASE type WHEN 'view' THEN 'V' ELSE 'U' END AS type FROM sqlite_master UNION ALL SELECT 1000000+rowid, name, 'P' FROM __proc)",
            ["sysindexes"] = "(SELECT t.rowid AS id, substr(i.name, length(t.name) + 3) AS name FROM sqlite_master i JOIN sqlite_master t ON t.name = i.tbl_name AND t.type = 'table' WHERE i.type = 'index')",
            ["sys.tables"] = "(SELECT rowid AS object_id, name FROM sqlite_master WHERE type='table')",
            ["sys.columns"] = "(SELECT m.rowid AS object_id, p.name AS name, p.cid + 1 AS column_id FROM sqlite_master m, pragma_table_info(m.name) p WHERE m.type IN ('table','view'))",
            ["INFORMATION_SCHEMA.COLUMNS"] = "(SELECT m.name AS TABLE_NAME, p.name AS COLUMN_NAME, lower(p.type) AS DATA_TYPE, p.cid + 1 AS ORDINAL_POSITION FROM sqlite_master m, pragma_table_info(m.name) p WHERE m.type IN ('table','view'))",
            ["INFORMATION_SCHEMA.TABLES"] = "(SELECT name AS TABLE_NAME, CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM sqlite_master WHERE type IN ('table','view'))",
        };

        // Replaces names of system tables by their queries (after FROM/JOIN).
        public static List<Tok> SystemTables(List<Tok> t)
        {
            // Only the catalog names in SystemViews are replaced, each by a query with just the
            // columns listed there and SQLite rowids as object ids (procedures from 1000000 up);
            // other catalog columns do not exist and ids differ from SQL Server's.
            for (int i = 1; i < t.Count; i++)
            {
                if (!t[i - 1].IsAny("FROM", "JOIN") || (t[i].K != 'W' && t[i].K != 'Q')) continue;
                string n = t[i].T;
                int len = 1;
                if (i + 2 < t.Count && t[i + 1].Is(".")) { n += "." + t[i + 2].T; len = 3; }
                if (SystemViews.TryGetValue(n, out var q))
                {
                    t.RemoveRange(i, len);
                    var rep = Tokenize(q);
                    if (!(i < t.Count && (t[i].Is("AS") || (t[i].K == 'W' && !Bounds.Contains(t[i].T) && !t[i].IsAny("WITH", "INNER", "LEFT", "GROUP", "ORDER")))))
                        rep.Add(new Tok('Q', n.Contains('.') ? n.Substring(n.IndexOf('.') + 1) : n));
                    t.InsertRange(i, rep);
                }
            }
            return t;
        }
    }
}
