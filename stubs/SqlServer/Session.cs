// Stand-in for Microsoft SQL Server (not the product): one client connection: the TDS requests in turn
// (PRELOGIN, LOGIN7, SQL batch, RPC, transaction manager, bulk load, attention) and their answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStub
{
    class Session
    {
        readonly TcpClient client;
        readonly TdsStream io;
        readonly Engine e = new Engine();
        string dbName;
        static readonly bool Trace = Environment.GetEnvironmentVariable("SQLSERVER_STUB_TRACE") == "1";

        public Session(TcpClient client, string db)
        {
            this.client = client;
            io = new TdsStream(client.GetStream());
            dbName = db;
            e.Use = name => { e.Db?.Dispose(); e.Db = new Db(name); e.Db.LoadFunctions(e); dbName = name; };
        }

        public void Run()
        {
            try
            {
                while (io.Read(out byte type, out byte status, out byte[] data))
                {
                    if ((status & 0x18) != 0 && e.Db != null) Reset();
                    if (Trace) Console.Error.WriteLine("<- type " + type + " " + (type == 1 ? Encoding.Unicode.GetString(data, 22, data.Length - 22) : data.Length + " bytes"));
                    e.W = new TdsWriter();
                    e.DoneToken = 0xFD;
                    switch (type)
                    {
                        case 0x12: io.Send(0x04, PreLogin()); continue;
                        case 0x10: Login(data); break;
                        case 0x01: Guard(() => { var r = new TdsReader(data); r.SkipAllHeaders(); e.Batch(Encoding.Unicode.GetString(data, r.Pos, data.Length - r.Pos), new Ctx()); }); break;
                        case 0x03: Guard(() => Rpc(data)); break;
                        case 0x0E: Guard(() => Transaction(data)); break;
                        case 0x07: Guard(() => Bulk(data)); break;
                        case 0x06: e.W.Done(0xFD, 0x0020, 0, 0); io.Send(0x04, e.W.Ms.ToArray()); continue;
                        default: e.W.ErrorToken(50000, "TDS message type " + type + " is not supported by the stand-in"); break;
                    }
                    if (type != 0x03) e.W.Done(0xFD, e.W.Error ? 0x0002 : 0, 0, 0);
                    io.Send(0x04, e.W.Ms.ToArray());
                }
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is SocketException || ex is ObjectDisposedException) { }
            catch (Exception ex) { Console.Error.WriteLine("session: " + ex); }
            finally { e.Db?.Dispose(); client.Close(); }
        }

        void Guard(Action a)
        {
            try { a(); }
            catch (SqlError ex) { e.W.ErrorToken(ex.Number, ex.Message); }
            catch (Exception ex) when (!(ex is System.IO.IOException)) { Console.Error.WriteLine(ex); e.W.ErrorToken(50000, ex.GetBaseException().Message); }
        }

        // sp_reset_connection: a pooled connection is used again.
        void Reset()
        {
            // Reset undoes only the open transaction, the temporary tables, NOCOUNT and FMTONLY,
            // whereas SQL Server's sp_reset_connection also restores the session's other SET
            // options.
            if (e.TranCount > 0) { e.TranCount = 0; e.Db.Exec("ROLLBACK"); }
            // not SQLite's own sqlite_sequence, which a temporary table with an IDENTITY column leaves
            foreach (var r in e.Db.Run("SELECT name FROM sqlite_temp_master WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!'", null, out _))
                e.Db.Exec("DROP TABLE temp." + new Tok('Q', (string)r[0]));
            e.NoCount = false;
            e.FmtOnly = false;
        }

        static byte[] PreLogin()
        {
            var w = new TdsWriter();
            // options: VERSION (6 bytes), ENCRYPTION (1: not supported), INSTOPT (1), THREADID (4), MARS (1), terminator
            int[] lens = { 6, 1, 1, 4, 1 };
            int off = 5 * 5 + 1;
            for (int i = 0; i < 5; i++) { w.U8(i); w.U8(off >> 8); w.U8(off); w.U8(0); w.U8(lens[i]); off += lens[i]; }
            w.U8(0xFF);
            w.Bytes(new byte[] { 12, 0, 0x07, 0xD0, 0, 0 });   // 12.0.2000
            // ENCRYPTION is answered with 2 (not supported), so the client never starts TLS,
            // whereas SQL Server can offer or require an encrypted channel.
            w.U8(2);
            w.U8(0);
            w.U32(0);
            w.U8(0);
            return w.Ms.ToArray();
        }

        void Login(byte[] d)
        {
            // Login never reads the user name or password from LOGIN7, so any credentials are
            // accepted; SQL Server checks them and fails the login with error 18456.
            var r = new TdsReader(d);
            int packet = BitConverter.ToInt32(d, 8);
            int dbOff = BitConverter.ToUInt16(d, 68), dbLen = BitConverter.ToUInt16(d, 70);
            string db = dbLen > 0 ? Encoding.Unicode.GetString(d, dbOff, dbLen * 2) : dbName;
            var w = e.W;
            try { e.Use(db); }
            catch (Exception ex) { w.ErrorToken(4060, "Cannot open database \"" + db + "\" requested by the login. " + ex.Message, 11); return; }
            w.EnvChange(1, db, "master");
            w.EnvBytes(7, Col.Collation, Array.Empty<byte>());
            w.Sized(0xAD, () => { w.U8(1); w.Bytes(new byte[] { 0x74, 0, 0, 4 }); w.BVar("Microsoft SQL Server"); w.Bytes(new byte[] { 12, 0, 0x07, 0xD0 }); });
            if (packet < 512 || packet > 32767) packet = 4096;
            w.EnvChange(4, packet.ToString(), "4096");
            io.PacketSize = packet;
        }

        void Rpc(byte[] data)
        {
            var r = new TdsReader(data) { Rpc = true };
            r.SkipAllHeaders();
            while (r.More)
            {
                int nameLen = r.U16();
                string proc = nameLen == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "sp_procid") : r.Ucs(nameLen);
                r.U16();
                var args = new List<Arg>();
                while (r.More && r.U8() is int peek && !(peek == 0x80 || peek == 0xFF || peek == 0xFE))
                {
                    r.Pos--;
                    string name = r.BVar();
                    int status = r.U8();
                    var col = r.TypeInfo();
                    args.Add(new Arg { Name = name == "" ? null : (name.StartsWith("@") ? name : "@" + name), Out = (status & 1) != 0, Type = col, Value = r.Value(col) });
                }
                e.DoneToken = 0xFF;
                object ret = 0L;
                try
                {
                    // Any procedure sent by number other than 10 (sp_executesql), such as
                    // sp_prepare or sp_execute, ends in an error here, while SQL Server runs them.
                    if (proc == "sp_procid") throw new SqlError("Prepared statements (sp_prepare/sp_execute) are not supported by the stand-in");
                    ret = e.CallProc(proc, args);
                }
                catch (SqlError ex) { e.W.ErrorToken(ex.Number, ex.Message); }
                catch (Exception ex) when (!(ex is System.IO.IOException)) { e.W.ErrorToken(50000, ex.GetBaseException().Message); }
                e.W.U8(0x79);
                e.W.U32(e.W.Error ? 0 : Conv.ToLong(ret ?? 0L));
                if (!e.W.Error)
                    for (int i = 0; i < args.Count; i++)
                    {
                        if (!args[i].Out) continue;
                        var t = args[i].Type;
                        var col = new Col(t.Kind, t.Kind == 's' || t.Kind == 'x' ? -1 : t.Kind == 'd' ? 8 : t.Size) { Prec = t.Prec < 0 ? 28 : t.Prec, Scale = t.Scale };
                        var w = e.W;
                        w.U8(0xAC); w.U16(i); w.BVar(args[i].Name ?? ""); w.U8(1); w.U32(0); w.U16(0x0009); w.TypeInfo(col);
                        w.Value(col, args[i].Value is string s && col.Kind != 's' ? Conv.Convert2(Kind(col), s, -1) : args[i].Value);
                    }
                e.W.Done(0xFE, (e.W.Error ? 0x0002 : 0) | (r.More ? 1 : 0), 0, 0);
                e.W.Error = false;
            }
        }

        static string Kind(Col c) => c.Kind switch { 'i' => "bigint", 'b' => "bit", 'f' => "float", 'm' => "float", 'd' => "datetime", _ => "nvarchar" };

        void Transaction(byte[] data)
        {
            var r = new TdsReader(data);
            r.SkipAllHeaders();
            switch (r.U16())
            {
                case 5: e.Begin(); break;
                case 7: e.Commit(); break;
                case 8: e.Rollback(); break;
                // A save point request is accepted and does nothing, so a later rollback cannot
                // return to it as it would in SQL Server.
                case 9: break;   // save point
                default: throw new SqlError("This transaction request is not supported by the stand-in");
            }
        }

        // The rows SqlBulkCopy sends after "insert bulk <table> (…)".
        void Bulk(byte[] data)
        {
            var r = new TdsReader(data);
            if (r.U8() != 0x81 || e.BulkTable == null) throw new SqlError("bulk load without insert bulk");
            int n = r.U16();
            var cols = new List<Col>();
            for (int i = 0; i < n; i++)
            {
                r.U32(); r.U16();
                var c = r.TypeInfo();
                if (c.Size == -2) { int parts = r.U8(); for (int k = 0; k < parts; k++) r.Ucs(r.U16()); }
                c.Name = r.BVar();
                cols.Add(c);
            }
            var names = string.Join(", ", cols.Select(c => new Tok('Q', c.Name).ToString()));
            var sql = "INSERT INTO " + e.BulkTable + " (" + names + ") VALUES (" + string.Join(", ", cols.Select((c, i) => "@p" + i)) + ")";
            bool own = e.TranCount == 0;
            if (own) e.Db.Exec("BEGIN IMMEDIATE");
            long count = 0;
            try
            {
                var vars = new Dictionary<string, object>();
                while (r.More && r.U8() == 0xD1)
                {
                    for (int i = 0; i < cols.Count; i++) vars["@p" + i] = r.Value(cols[i]);
                    e.Db.Run(sql, vars, out _);
                    count++;
                }
                if (own) e.Db.Exec("COMMIT");
            }
            catch { if (own) e.Db.Exec("ROLLBACK"); throw; }
            e.BulkTable = null;
            e.W.Done(0xFD, 0x0011, 0, count);
        }
    }
}
