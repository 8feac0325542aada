// Stand-in for Microsoft SQL Server (not the product): one SQLite database file per database name; runs one translated
// statement at a time through the SQLite C API, so that result columns keep their declared types.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStub
{
    class Db : IDisposable
    {
        public static string Dir = ".";
        public readonly string Name;
        public readonly SqliteConnection Conn;
        public int Changes;
        sqlite3 H => Conn.Handle;

        public static string PathOf(string name) => Path.Combine(Dir, name.ToLowerInvariant() + ".db");

        public Db(string name)
        {
            Name = name;
            Conn = new SqliteConnection("Data Source=" + PathOf(name) + ";Pooling=False");
            Conn.Open();
            Conv.Register(Conn);
            raw.sqlite3_busy_timeout(H, 30000);
            Exec("PRAGMA journal_mode=WAL");
            Exec("CREATE TABLE IF NOT EXISTS __proc (name TEXT PRIMARY KEY COLLATE NOCASE, kind TEXT, params TEXT, body TEXT)");
        }

        public void Dispose() => Conn.Dispose();

        public void AddFunction(string name, Engine e) => Conn.CreateFunction(name, (object[] a) => e.CallFunction(name, a));

        public void LoadFunctions(Engine e)
        {
            foreach (var r in Run("SELECT name FROM __proc WHERE kind LIKE 'F%'", null, out _)) AddFunction((string)r[0], e);
        }

        public void Exec(string sql) => Run(sql, null, out _);

        sqlite3_stmt Prepare(string sql, Dictionary<string, object> vars)
        {
            if (raw.sqlite3_prepare_v2(H, sql, out var st) != raw.SQLITE_OK) throw Error(sql);
            int n = raw.sqlite3_bind_parameter_count(st);
            for (int i = 1; i <= n; i++)
            {
                string p = raw.sqlite3_bind_parameter_name(st, i).utf8_to_string();
                object v = null;
                if (p == null || vars == null || !vars.TryGetValue(p.ToLowerInvariant(), out v))
                {
                    st.Dispose();
                    throw new SqlError("Must declare the scalar variable \"" + p + "\".", 137);
                }
                switch (Conv.ToDb(v))
                {
                    case DBNull _: raw.sqlite3_bind_null(st, i); break;
                    case long l: raw.sqlite3_bind_int64(st, i, l); break;
                    case double d: raw.sqlite3_bind_double(st, i, d); break;
                    case byte[] b: raw.sqlite3_bind_blob(st, i, b); break;
                    case object o: raw.sqlite3_bind_text(st, i, Conv.ToStr(o)); break;
                }
            }
            return st;
        }

        SqlError Error(string sql)
        {
            string m = raw.sqlite3_errmsg(H).utf8_to_string();
            // SQLite messages are matched by their wording to the nearest SQL Server error number;
            // any other message gets 50000, the number SQL Server gives to RAISERROR with a
            // message text.
            int num = m.Contains("no such table") ? 208 : m.Contains("no such column") ? 207 : m.Contains("syntax error") ? 102
                : m.Contains("UNIQUE constraint") ? 2627 : m.Contains("already exists") ? 2714 : m.Contains("no such function") ? 195 : 50000;
            // The message text is SQLite's, not SQL Server's, with the statement appended and cut
            // to 300 characters.
            return new SqlError(m + " (SQLite: " + (sql.Length > 300 ? sql.Substring(0, 300) + " …" : sql) + ")", num);
        }

        public List<(string Name, string Decl)> Columns(string sql, Dictionary<string, object> vars)
        {
            using var st = Prepare(sql, vars);
            return Cols(st);
        }

        static List<(string, string)> Cols(sqlite3_stmt st)
        {
            var cols = new List<(string, string)>();
            int n = raw.sqlite3_column_count(st);
            for (int i = 0; i < n; i++)
                cols.Add((raw.sqlite3_column_name(st, i).utf8_to_string() ?? "", raw.sqlite3_column_decltype(st, i).utf8_to_string()));
            return cols;
        }

        public List<object[]> Run(string sql, Dictionary<string, object> vars, out List<(string Name, string Decl)> cols, Engine e = null, bool noRows = false)
        {
            if (e != null) vars["@__trancount"] = (long)e.TranCount;
            if (vars != null && !vars.ContainsKey("@__rowcount")) vars["@__rowcount"] = 0L;
            var rows = new List<object[]>();
            using var st = Prepare(sql, vars);
            cols = Cols(st);
            if (noRows && cols.Count > 0) return rows;
            int rc;
            while ((rc = raw.sqlite3_step(st)) == raw.SQLITE_ROW)
            {
                var r = new object[cols.Count];
                for (int i = 0; i < r.Length; i++)
                {
                    switch (raw.sqlite3_column_type(st, i))
                    {
                        case raw.SQLITE_INTEGER: r[i] = raw.sqlite3_column_int64(st, i); break;
                        case raw.SQLITE_FLOAT: r[i] = raw.sqlite3_column_double(st, i); break;
                        case raw.SQLITE_TEXT: r[i] = raw.sqlite3_column_text(st, i).utf8_to_string(); break;
                        case raw.SQLITE_BLOB: r[i] = raw.sqlite3_column_blob(st, i).ToArray(); break;
                    }
                }
                rows.Add(r);
            }
            if (rc != raw.SQLITE_DONE) throw Error(sql);
            Changes = raw.sqlite3_stmt_readonly(st) != 0 ? 0 : raw.sqlite3_changes(H);
            return rows;
        }
    }
}
