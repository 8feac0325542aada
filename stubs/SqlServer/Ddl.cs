// Stand-in for Microsoft SQL Server (not the product): CREATE/ALTER/DROP of tables, indexes, views and procedures,
// and EXEC of stored procedures (kept as body text in __proc) and of sp_executesql.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SqlServerStub
{
    /// <summary>
    /// Translates T-SQL CREATE, ALTER and DROP of tables, indexes, views, procedures and functions
    /// into SQLite statements, and runs EXEC calls. Create stores procedure and function text in
    /// the __proc table. CallProc and CallFunction read it back, parse the parameter list, bind the
    /// arguments into a fresh Ctx and run the body through Batch. Arg carries one call argument,
    /// first as tokens and then as its evaluated value. Tables also get SQLite triggers that format
    /// date columns and number identity columns that are not integers.
    /// </summary>
    class Arg
    {
        public string Name;      // "@p" or null for a positional argument
        public object Value;
        public bool Out;
        public string CallerVar; // for EXEC … @x OUTPUT in T-SQL
        public Col Type;         // for RPC output parameters
    }

    partial class Engine
    {
        static bool IsName(Tok x) => x.K == 'W' || x.K == 'Q';
        // an integer IDENTITY becomes SQLite's rowid; one of another type (decimal(18,0)) keeps its type and is numbered by a trigger
        // when a row comes without a number (NULL, or the 0 that the trade save's positional row leaves in IC_Web2ERPOrders.FUniqueCode)
        static bool RowId(List<Tok> d) => d.Any(x => x.Is("IDENTITY")) && d.Count > 1 && d[1].IsAny("int", "integer", "bigint", "smallint", "tinyint");

        void Create(List<Tok> t, Ctx c)
        {
            t = Sql.Clean(t);
            int i = 1;
            bool unique = false;
            for (; i < t.Count && t[i].IsAny("UNIQUE", "CLUSTERED", "NONCLUSTERED", "OR", "ALTER"); i++) if (t[i].Is("UNIQUE")) unique = true;
            string what = t[i].T.ToUpperInvariant();
            switch (what)
            {
                case "TABLE":
                    {
                        var name = t[i + 1];
                        int open = i + 2;
                        if (!t[open].Is("(")) throw new SqlError("Incorrect syntax near '" + name.T + "'.", 102);
                        var defs = Sql.SplitTop(t.GetRange(open + 1, Sql.Close(t, open) - open - 1));
                        string identity = defs.Where(RowId).Select(d => d[0].T).FirstOrDefault();
                        var outDefs = new List<string>();
                        foreach (var d0 in defs)
                        {
                            var d = d0[0].Is("CONSTRAINT") ? d0.Skip(2).ToList() : d0;
                            // Foreign keys, CHECK constraints and inline INDEX clauses are dropped
                            // here, so SQLite never enforces them on these tables, unlike SQL
                            // Server.
                            if (d[0].IsAny("FOREIGN", "CHECK", "INDEX")) continue;
                            if (d[0].IsAny("PRIMARY", "UNIQUE"))
                            {
                                int o = d.FindIndex(x => x.Is("("));
                                var keyCols = d.GetRange(o, Sql.Close(d, o) - o + 1).Where(x => !x.IsAny("ASC", "DESC"));
                                if (identity != null && d[0].Is("PRIMARY") && keyCols.Count(IsName) == 1 && keyCols.First(IsName).T.Equals(identity, StringComparison.OrdinalIgnoreCase)) continue;
                                outDefs.Add((d[0].Is("PRIMARY") && identity == null ? "PRIMARY KEY " : "UNIQUE ") + Sql.Text(keyCols));
                                continue;
                            }
                            outDefs.Add(ColumnDef(d, false));
                        }
                        Db.Exec("CREATE " + (name.T.StartsWith("#") ? "TEMP " : "") + "TABLE " + name + " (" + string.Join(", ", outDefs) + ")");
                        DateTriggers(name);
                        foreach (var d in defs.Where(d => d.Any(x => x.Is("IDENTITY")) && !RowId(d)))
                            Db.Exec("CREATE " + (name.T.StartsWith("#") ? "TEMP " : "") + "TRIGGER " + new Tok('Q', name.T + "__identity") + " AFTER INSERT ON " + name
                                + " WHEN IFNULL(NEW." + d[0] + ", 0) = 0 BEGIN UPDATE " + name + " SET " + d[0] + " = (SELECT IFNULL(MAX(" + d[0] + "), 0) + 1 FROM " + name + ") WHERE rowid = NEW.rowid; END");
                        break;
                    }
                case "INDEX":
                    {
                        var ix = t[i + 1];
                        int on = Find(t, "ON", i);
                        var table = t[on + 1];
                        int open = on + 2, close = Sql.Close(t, open);
                        Db.Exec("CREATE " + (unique ? "UNIQUE " : "") + "INDEX " + (table.T.StartsWith("#") ? "temp." : "")
                            + new Tok('Q', table.T + "__" + ix.T) + " ON " + table + Sql.Text(t.GetRange(open, close - open + 1)));
                        break;
                    }
                case "VIEW":
                    {
                        int a = Find(t, "AS", i);
                        // An existing view of the same name is replaced without error, whereas SQL
                        // Server's CREATE VIEW fails when the view already exists.
                        Db.Exec("DROP VIEW IF EXISTS " + t[i + 1]);
                        Db.Exec("CREATE VIEW " + t[i + 1] + " AS " + Tr(t.Skip(a + 1).ToList()));
                        break;
                    }
                case "PROC": case "PROCEDURE": case "FUNCTION":
                    {
                        var name = t[i + 1];
                        int a = Find(t, "AS", i + 2);
                        if (a < 0) throw new SqlError("Incorrect syntax: CREATE " + what + " without AS.", 102);
                        var pars = Range(t, i + 2, a);
                        string returns = "";
                        int r = Find(pars, "RETURNS");
                        if (r >= 0) { returns = Sql.Text(pars.Skip(r + 1)); pars = pars.Take(r).ToList(); }
                        int w = Find(pars, "WITH");
                        if (w >= 0) pars = pars.Take(w).ToList();
                        if (pars.Count > 0 && pars[0].Is("(") && Sql.Close(pars, 0) == pars.Count - 1) pars = pars.GetRange(1, pars.Count - 2);
                        var v = new Dictionary<string, object> { ["@n"] = name.T, ["@k"] = what == "FUNCTION" ? "F " + returns : "P", ["@p"] = Sql.Text(pars), ["@b"] = Sql.Text(t.Skip(a + 1)) };
                        // INSERT OR REPLACE lets a plain CREATE PROCEDURE overwrite an existing
                        // procedure of the same name, where SQL Server raises error 2714.
                        Db.Run("INSERT OR REPLACE INTO __proc (name, kind, params, body) VALUES (@n, @k, @p, @b)", v, out _);
                        if (what == "FUNCTION") Db.AddFunction(name.T, this);
                        break;
                    }
                case "DATABASE": case "SCHEMA": break;
                default: throw new SqlError("CREATE " + what + " is not supported by the stand-in");
            }
            Done(0, 0, false);
        }

        // Triggers that write datetime values in one form (yyyy-MM-dd HH:mm:ss.fff), so that they compare as text.
        public void DateTriggers(Tok table)
        {
            bool temp = table.T.StartsWith("#");
            var cols = Db.Run("SELECT name, type FROM pragma_table_info(@t, " + (temp ? "'temp'" : "'main'") + ") WHERE lower(type) LIKE '%date%'",
                new Dictionary<string, object> { ["@t"] = table.T }, out _);
            foreach (var k in new[] { "i", "u" })
            {
                var trig = new Tok('Q', table.T + "__dates_" + k);
                Db.Exec("DROP TRIGGER IF EXISTS " + (temp ? "temp." : "") + trig);
                if (cols.Count == 0) continue;
                var names = cols.Select(r => new Tok('Q', (string)r[0]).ToString()).ToList();
                string sets = string.Join(", ", cols.Select((r, i) => names[i] + " = tsql_convert('" + r[1] + "', " + names[i] + ", -1)"));
                Db.Exec("CREATE " + (temp ? "TEMP " : "") + "TRIGGER " + trig + " AFTER " + (k == "i" ? "INSERT" : "UPDATE OF " + string.Join(", ", names))
                    + " ON " + table + " BEGIN UPDATE " + table + " SET " + sets + " WHERE rowid = NEW.rowid; END");
            }
        }

        // One column definition of CREATE TABLE / ALTER TABLE ADD, for SQLite.
        string ColumnDef(List<Tok> d, bool adding)
        {
            var r = new List<string> { d[0].ToString() };
            int i = 1;
            string type = d.Count > 1 ? d[1].T : "";
            if (d.Count > 1 && d[1].Is("AS")) throw new SqlError("computed columns are not supported by the stand-in");
            i = 2;
            if (i < d.Count && d[i].Is("("))
            {
                int e = Sql.Close(d, i);
                type += "(" + string.Join(",", d.GetRange(i + 1, e - i - 1).Where(x => !x.Is(",")).Select(x => x.Is("MAX") ? "1073741823" : x.T)) + ")";
                i = e + 1;
            }
            bool identity = RowId(d), numbered = !identity && d.Any(x => x.Is("IDENTITY")), hasDefault = d.Any(x => x.Is("DEFAULT"));
            r.Add(identity ? "INTEGER PRIMARY KEY AUTOINCREMENT" : type);
            if (!identity && IsText(type)) r.Add("COLLATE NOCASE");
            for (; i < d.Count; i++)
            {
                var x = d[i];
                if (x.IsAny("IDENTITY", "CHECK") && i + 1 < d.Count && d[i + 1].Is("(")) { i = Sql.Close(d, i + 1); continue; }
                if (x.IsAny("CONSTRAINT", "COLLATE")) { i++; continue; }
                if (x.IsAny("CLUSTERED", "NONCLUSTERED", "ROWGUIDCOL", "SPARSE", "IDENTITY")) continue;
                if (x.Is("PRIMARY") && identity) { i++; continue; }
                if (x.Is("REFERENCES"))
                {
                    i++;
                    if (i + 1 < d.Count && d[i + 1].Is("(")) i = Sql.Close(d, i + 1);
                    while (i + 2 < d.Count && d[i + 1].Is("ON")) i += d[i + 3].IsAny("NO", "SET") ? 4 : 3;
                    continue;
                }
                // For ALTER TABLE ADD without a DEFAULT, NOT NULL is left out and the column is
                // added nullable. SQL Server keeps NOT NULL, and on a table that has rows it
                // refuses the ADD.
                if (x.Is("NOT") && (adding && !hasDefault || numbered)) { i++; continue; }
                if (x.Is("DEFAULT"))
                {
                    int e = i + 1;
                    if (d[e].Is("(")) e = Sql.Close(d, e); else if (d[e].Is("-")) e++;
                    string expr = Tr(d.GetRange(i + 1, e - i)).Replace("tsql_now()", "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))")
                        .Replace("tsql_newid()", "(upper(hex(randomblob(16))))");
                    r.Add("DEFAULT " + (expr.StartsWith("(") ? expr : "(" + expr + ")"));
                    i = e;
                    continue;
                }
                r.Add(x.ToString());
            }
            return string.Join(" ", r);
        }

        void Alter(List<Tok> t, Ctx c)
        {
            t = Sql.Clean(t);
            if (t[1].IsAny("PROC", "PROCEDURE", "FUNCTION", "VIEW")) { Create(t, c); return; }
            // ALTER of anything other than a table, procedure, function or view, such as ALTER
            // DATABASE or ALTER TRIGGER, only sends a DONE token and changes nothing.
            if (!t[1].Is("TABLE")) { Done(0, 0, false); return; }
            var table = t[2];
            if (t.Count > 4 && t[3].Is("ADD") && !t[4].IsAny("CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK", "DEFAULT"))
                foreach (var d in Sql.SplitTop(t.Skip(4).ToList()))
                    Db.Exec("ALTER TABLE " + table + " ADD COLUMN " + ColumnDef(d[0].Is("COLUMN") ? d.Skip(1).ToList() : d, true));
            if (t.Count > 4 && t[3].Is("ADD")) DateTriggers(table);
            else if (t.Count > 4 && t[3].Is("DROP") && t[4].Is("COLUMN"))
                foreach (var d in Sql.SplitTop(t.Skip(5).ToList()))
                    Db.Exec("ALTER TABLE " + table + " DROP COLUMN " + d[0]);
            Done(0, 0, false);   // ALTER COLUMN, constraints, triggers: nothing to do in SQLite
        }

        void Drop(List<Tok> t, Ctx c)
        {
            t = Sql.Clean(t);
            string what = t[1].T.ToUpperInvariant();
            int i = 2;
            bool ifExists = t.Count > 3 && t[2].Is("IF") && t[3].Is("EXISTS");
            if (ifExists) i = 4;
            var names = Sql.SplitTop(t.Skip(i).ToList());
            foreach (var n in names)
            {
                switch (what)
                {
                    case "TABLE": case "VIEW":
                        Db.Exec("DROP " + what + (ifExists ? " IF EXISTS " : " ") + n.Last());
                        break;
                    case "PROC": case "PROCEDURE": case "FUNCTION":
                        // Deleting a procedure that is not in __proc raises no error, even without
                        // IF EXISTS, unlike SQL Server, which fails with error 3701.
                        Db.Run("DELETE FROM __proc WHERE name = @n", new Dictionary<string, object> { ["@n"] = n.Last().T }, out _);
                        break;
                    case "INDEX":
                        {
                            int on = Find(n, "ON");
                            string ix = on > 0 ? n[0].T : n.Last().T, table = on > 0 ? n[on + 1].T : n[0].T;
                            Db.Exec("DROP INDEX" + (ifExists ? " IF EXISTS " : " ") + new Tok('Q', table + "__" + ix));
                            break;
                        }
                }
            }
            Done(0, 0, false);
        }

        static Arg ParseArg(List<Tok> a)
        {
            var r = new Arg();
            if (a.Count > 2 && a[0].K == 'V' && a[1].Is("=")) { r.Name = a[0].ToString(); a = a.Skip(2).ToList(); }
            if (a.Count > 1 && a[^1].IsAny("OUTPUT", "OUT")) { r.Out = true; a = a.Take(a.Count - 1).ToList(); }
            if (r.Out && a.Count == 1 && a[0].K == 'V') r.CallerVar = a[0].ToString();
            r.Type = null;
            r.Value = a;   // tokens; evaluated by the caller
            return r;
        }

        void ExecProc(List<Tok> t, Ctx c)
        {
            t = Sql.Clean(t);
            int i = 1;
            string retVar = null;
            if (t.Count > 3 && t[1].K == 'V' && t[2].Is("=")) { retVar = t[1].ToString(); i = 3; }
            if (t[i].Is("("))
            {
                Batch(Conv.ToStr(Eval(t.GetRange(i + 1, Sql.Close(t, i) - i - 1), c)), new Ctx());
                return;
            }
            string name = t[i].T;
            while (i + 1 < t.Count && (t[i + 1].Is(".") || (IsName(t[i + 1]) && t[i].Is(".")))) { i++; if (IsName(t[i])) name = t[i].T; }
            var args = t.Count > i + 1 ? Sql.SplitTop(t.Skip(i + 1).ToList()).Select(ParseArg).ToList() : new List<Arg>();
            foreach (var a in args) a.Value = Eval((List<Tok>)a.Value, c);
            var ret = CallProc(name, args);
            foreach (var a in args) if (a.CallerVar != null) Assign(c, a.CallerVar, a.Value);
            if (retVar != null) Assign(c, retVar, ret);
        }

        // Runs sp_executesql, the bulk-copy catalog query, or a stored procedure from __proc. Output arguments get their values.
        public object CallProc(string name, List<Arg> args)
        {
            var c = new Ctx();
            if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                string sql = Conv.ToStr(args.Count > 0 ? args[0].Value : null) ?? "";
                var declared = new List<string>();
                if (args.Count > 1 && args[1].Value != null)
                    foreach (var p in Sql.SplitTop(Sql.Tokenize(Conv.ToStr(args[1].Value))))
                        if (p.Count > 1) { c.Types[p[0].ToString()] = Sql.Text(p.Skip(1).Where(x => !x.IsAny("OUTPUT", "OUT"))); declared.Add(p[0].ToString()); }
                // values given by position (exec sp_executesql N'…', N'@P1 int,…', 5, 0, …) take the declared names in order
                for (int k = 2; k < args.Count && k - 2 < declared.Count; k++) if (args[k].Name == null) args[k].Name = declared[k - 2];
                foreach (var a in args.Skip(2)) { c.Vars[a.Name.ToLowerInvariant()] = Conv.ToDb(a.Value) is DBNull ? null : Conv.ToDb(a.Value); }
                Batch(sql, c);
                foreach (var a in args.Skip(2)) if (a.Out) a.Value = c.Vars[a.Name.ToLowerInvariant()];
                return 0L;
            }
            if (name.StartsWith("sp_tablecollations", StringComparison.OrdinalIgnoreCase))
            {
                string table = Conv.ToStr(args[0].Value);
                table = table.Substring(table.LastIndexOf('.') + 1).Trim('[', ']').Replace("'", "''");
                c.Vars["@coll"] = Col.Collation;
                Result("SELECT cid + 1 AS colid, name, CASE WHEN type LIKE '%char%' OR type LIKE '%text%' THEN @coll END AS tds_collation_28, "
                    + "CASE WHEN type LIKE '%char%' OR type LIKE '%text%' THEN 'Chinese_PRC_CI_AS' END AS collation_name FROM pragma_table_info('" + table + "')", c);
                return 0L;
            }
            var rows = Db.Run("SELECT params, body, kind FROM __proc WHERE name = @n", new Dictionary<string, object> { ["@n"] = name }, out _);
            if (rows.Count == 0 || !Conv.ToStr(rows[0][2]).StartsWith("P")) throw new SqlError("Could not find stored procedure '" + name + "'.", 2812);
            var proc = ParseParams(Conv.ToStr(rows[0][0]));
            int pos = 0;
            foreach (var p in proc)
            {
                c.Types[p.Name] = p.Type;
                // Arguments whose name matches no parameter, and positional arguments beyond the
                // parameter list, are ignored here, where SQL Server rejects the call with errors
                // 8145 and 8144.
                var a = args.FirstOrDefault(x => x.Name != null && x.Name.Equals(p.Name, StringComparison.OrdinalIgnoreCase))
                    ?? (pos < args.Count && args[pos].Name == null ? args[pos++] : null);
                if (a == null && p.Default == null) throw new SqlError("Procedure or function '" + name + "' expects parameter '" + p.Name + "', which was not supplied.", 201);
                c.Vars[p.Name] = null;
                Assign(c, p.Name, a != null ? (Conv.ToDb(a.Value) is DBNull ? null : Conv.ToDb(a.Value)) : Eval(p.Default, c));
            }
            int saved = DoneToken;
            bool noCount = NoCount;
            DoneToken = 0xFF;
            try { Batch(Conv.ToStr(rows[0][1]), c); }
            finally { DoneToken = saved; NoCount = noCount; }   // SET NOCOUNT in a procedure ends with it
            foreach (var a in args.Where(x => x.Out))
            {
                var p = a.Name != null ? proc.FirstOrDefault(x => x.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase)) : proc[args.IndexOf(a)];
                if (p.Name != null) a.Value = c.Vars[p.Name];
            }
            return c.Return ?? 0L;
        }

        static List<(string Name, string Type, List<Tok> Default)> ParseParams(string text)
        {
            var r = new List<(string, string, List<Tok>)>();
            foreach (var p in Sql.SplitTop(Sql.Tokenize(text)))
            {
                if (p.Count == 0) continue;
                int eq = p.FindIndex(x => x.Is("="));
                var typeToks = Range(p, p[1].Is("AS") ? 2 : 1, eq).Where(x => !x.IsAny("OUTPUT", "OUT", "READONLY")).ToList();
                var def = eq > 0 ? p.Skip(eq + 1).Where(x => !x.IsAny("OUTPUT", "OUT", "READONLY")).ToList() : null;
                r.Add((p[0].ToString(), Sql.Text(typeToks), def));
            }
            return r;
        }

        // A scalar function from CREATE FUNCTION: its body runs with the arguments bound; RETURN gives the value.
        public object CallFunction(string name, object[] args)
        {
            var rows = Db.Run("SELECT params, body, kind FROM __proc WHERE name = @n", new Dictionary<string, object> { ["@n"] = name }, out _);
            var c = new Ctx();
            var ps = ParseParams(Conv.ToStr(rows[0][0]));
            for (int i = 0; i < ps.Count; i++) { c.Types[ps[i].Name] = ps[i].Type; c.Vars[ps[i].Name] = null; Assign(c, ps[i].Name, i < args.Length ? args[i] : null); }
            var w = W;
            W = new TdsWriter();
            try { Batch(Conv.ToStr(rows[0][1]), c); }
            finally { W = w; }
            string type = Conv.ToStr(rows[0][2]).Substring(1).Trim();
            return c.Return == null || type == "" ? c.Return : Conv.Convert2(type, c.Return, -1);
        }
    }
}
