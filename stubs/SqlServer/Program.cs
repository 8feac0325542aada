// Stand-in for Microsoft SQL Server (not the product): listens on 127.0.0.1 and answers System.Data.SqlClient:
// PRELOGIN (no encryption), LOGIN7, SQL batches, RPC (sp_executesql, procedures by name), transaction requests and
// the bulk load of SqlBulkCopy. Runs the schema scripts it is given at start.
//   dotnet SqlServer.dll --port 14330 --data <dir> [--db <name>] [schema.sql ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStub
{
    static class Program
    {
        static int Main(string[] args)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            int port = 14330;
            string db = "master";
            var scripts = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--data") Db.Dir = args[++i];
                else if (args[i] == "--db") db = args[++i];
                else scripts.Add(args[i]);
            }
            Directory.CreateDirectory(Db.Dir);
            var existed = new HashSet<string>(Directory.GetFiles(Db.Dir, "*.db").Select(Path.GetFullPath));
            foreach (var f in scripts)
                if (!RunScript(f, db, existed)) return 1;

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            using var stop = PosixSignalRegistration.Create(PosixSignal.SIGTERM, ctx => { ctx.Cancel = true; listener.Stop(); });
            using var stopInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, ctx => { ctx.Cancel = true; listener.Stop(); });
            Console.WriteLine("SqlServer stand-in listening on 127.0.0.1:" + port + " (data in " + Path.GetFullPath(Db.Dir) + ")");
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { break; }
                new Thread(() => new Session(client, db).Run()) { IsBackground = true }.Start();
            }
            Console.WriteLine("SqlServer stand-in stopped");
            return 0;
        }

        // Runs a script split at GO lines; batches for a database whose file was there before this start are skipped.
        static bool RunScript(string file, string dbName, HashSet<string> existed)
        {
            var e = new Engine { W = new TdsWriter() };
            e.Use = n => { e.Db?.Dispose(); e.Db = new Db(n); e.Db.LoadFunctions(e); };
            e.Use(dbName);
            int n = 0;
            foreach (var batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                n++;
                if (batch.Trim() == "") continue;
                var m = Regex.Match(batch, @"^\s*USE\s+\[?(\w+)\]?", RegexOptions.IgnoreCase);
                if (m.Success) e.Use(m.Groups[1].Value);
                if (existed.Contains(Path.GetFullPath(Db.PathOf(e.Db.Name)))) continue;
                try { e.Batch(batch, new Ctx()); }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(file + ", batch " + n + ": " + ex.Message);
                    e.Db.Dispose();
                    Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
                    foreach (var f in Directory.GetFiles(Db.Dir, "*.db*"))   // a database the scripts did not finish is made again next start
                        if (!existed.Contains(Path.GetFullPath(f).Replace(".db-wal", ".db").Replace(".db-shm", ".db"))) File.Delete(f);
                    return false;
                }
            }
            e.Db.Dispose();
            return true;
        }
    }
}
