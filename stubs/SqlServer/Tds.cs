// Stand-in for Microsoft SQL Server (not the product): the TDS 7.4 wire format as System.Data.SqlClient speaks it:
// packets, the tokens of a server answer, and the data types of columns, parameters and bulk-load rows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStub
{
    // A column or parameter type. Kind: i int (Size 1/2/4/8), b bit, f float (Size 4/8), m decimal (Prec, Scale),
    // d datetime, s nvarchar (Size in chars, -1 = max), x varbinary (Size in bytes, -1 = max), g uniqueidentifier.
    class Col
    {
        public string Name = "";
        public char Kind = 's';
        public int Size = 4000, Prec = 28, Scale = 10;
        public int CodePage = 0;   // for varchar values the client sends
        public Col(char kind, int size = 0) { Kind = kind; Size = size; }

        public static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };  // Chinese_PRC_CI_AS

        // The column type for a declared SQL type name such as "decimal(23,10)"; null when unknown.
        public static Col FromDecl(string decl)
        {
            if (string.IsNullOrEmpty(decl)) return null;
            string d = decl.ToLowerInvariant().Replace(" ", "");
            string name = d.Split('(')[0];
            int[] nums = Array.Empty<int>();
            if (d.Contains("("))
            {
                var inner = d.Substring(d.IndexOf('(') + 1).TrimEnd(')');
                nums = Array.ConvertAll(inner.Split(','), s => int.TryParse(s, out var n) ? n : -1);
            }
            switch (name)
            {
                case "int": case "integer": return new Col('i', 4);
                case "bigint": return new Col('i', 8);
                case "smallint": return new Col('i', 2);
                case "tinyint": return new Col('i', 1);
                case "bit": return new Col('b', 1);
                case "float": return new Col('f', 8);
                case "real": return new Col('f', 4);
                // Money and smallmoney are described as decimal(19,4) and decimal(10,4) in this
                // stub, whereas SQL Server describes them with its own money types.
                case "money": return new Col('m') { Prec = 19, Scale = 4 };
                case "smallmoney": return new Col('m') { Prec = 10, Scale = 4 };
                case "decimal": case "numeric":
                    return new Col('m') { Prec = nums.Length > 0 ? nums[0] : 18, Scale = nums.Length > 1 ? nums[1] : 0 };
                // Date, smalldatetime and datetime2 all become an 8-byte datetime here, unlike SQL
                // Server, which describes each with its own type and length, so a date column
                // comes back with a midnight time part.
                case "datetime": case "smalldatetime": case "date": case "datetime2": return new Col('d', 8);
                case "uniqueidentifier": return new Col('g', 16);
                // Timestamp and rowversion become varbinary(max) in this stub, while SQL Server
                // reports them as binary(8).
                case "binary": case "varbinary": case "image": case "timestamp": case "rowversion":
                    return new Col('x', nums.Length > 0 && nums[0] > 0 && nums[0] <= 8000 ? nums[0] : -1);
                // Char and varchar share the Unicode 's' kind, so they are described and sent as
                // nvarchar, unlike SQL Server, which sends them as single-byte varchar in the
                // column's collation.
                case "char": case "varchar": case "nchar": case "nvarchar": case "sysname":
                    return new Col('s', nums.Length > 0 && nums[0] > 0 && nums[0] <= 4000 ? nums[0] : -1);
                // Text, ntext and xml are all sent as nvarchar(max) in this stub, whereas SQL
                // Server keeps each as its own type.
                case "text": case "ntext": case "xml": return new Col('s', -1);
            }
            return null;
        }
    }

    // Reads client messages (one or more packets) and writes server messages split into packets.
    class TdsStream
    {
        readonly Stream s;
        public int PacketSize = 4096;
        public TdsStream(Stream s) { this.s = s; }

        public bool Read(out byte type, out byte status, out byte[] data)
        {
            var ms = new MemoryStream();
            type = 0; status = 0; data = null;
            var h = new byte[8];
            while (true)
            {
                if (!Fill(h, 8)) return false;
                type = h[0];
                status |= h[1];
                int len = (h[2] << 8) | h[3];
                var body = new byte[len - 8];
                if (!Fill(body, body.Length)) return false;
                ms.Write(body, 0, body.Length);
                if ((h[1] & 1) != 0) break;
            }
            data = ms.ToArray();
            return true;
        }

        bool Fill(byte[] b, int n)
        {
            int got = 0;
            while (got < n)
            {
                int r = s.Read(b, got, n - got);
                if (r <= 0) return false;
                got += r;
            }
            return true;
        }

        public void Send(byte type, byte[] payload)
        {
            int max = PacketSize - 8, off = 0, id = 1;
            do
            {
                int n = Math.Min(max, payload.Length - off);
                bool last = off + n >= payload.Length;
                // Header bytes 4 and 5 and the window byte stay zero here, while SQL Server puts
                // the session's SPID in the packets it sends.
                var h = new byte[] { type, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, (byte)id++, 0 };
                s.Write(h, 0, 8);
                s.Write(payload, off, n);
                off += n;
            } while (off < payload.Length);
            s.Flush();
        }
    }

    // Builds the tokens of one server answer.
    class TdsWriter
    {
        public readonly MemoryStream Ms = new MemoryStream();
        public bool Error;
        public void U8(int v) => Ms.WriteByte((byte)v);
        public void U16(int v) { U8(v); U8(v >> 8); }
        public void U32(long v) { U16((int)(v & 0xFFFF)); U16((int)(v >> 16)); }
        public void U64(long v) { U32(v & 0xFFFFFFFF); U32(v >> 32); }
        public void Bytes(byte[] b) => Ms.Write(b, 0, b.Length);
        public void BVar(string t) { U8(t.Length); Bytes(Encoding.Unicode.GetBytes(t)); }
        public void UsVar(string t) { U16(t.Length); Bytes(Encoding.Unicode.GetBytes(t)); }

        // Writes a token whose 2-byte length precedes the body the action writes.
        public void Sized(int token, Action body)
        {
            U8(token);
            long at = Ms.Position;
            U16(0);
            body();
            long end = Ms.Position;
            Ms.Position = at;
            U16((int)(end - at - 2));
            Ms.Position = end;
        }

        public void EnvChange(int type, string nv, string ov) => Sized(0xE3, () => { U8(type); BVar(nv); BVar(ov); });
        public void EnvBytes(int type, byte[] nv, byte[] ov) =>
            Sized(0xE3, () => { U8(type); U8(nv.Length); Bytes(nv); U8(ov.Length); Bytes(ov); });

        public void Done(int token, int status, int curCmd, long rows) { U8(token); U16(status); U16(curCmd); U64(rows); }

        public void ErrorToken(int number, string msg, int cls = 16)
        {
            Error = true;
            if (Environment.GetEnvironmentVariable("SQLSERVER_STUB_TRACE") == "1") Console.Error.WriteLine("-> error " + number + ": " + msg);
            if (msg.Length > 4000) msg = msg.Substring(0, 4000);
            // State, line number and procedure name are fixed here at 1, 1 and empty, and the
            // server name is a constant, whereas SQL Server reports the real values for the
            // failing statement.
            Sized(0xAA, () => { U32(number); U8(1); U8(cls); UsVar(msg); BVar("SqlServerStub"); BVar(""); U32(1); });
        }

        public void TypeInfo(Col c)
        {
            switch (c.Kind)
            {
                case 'i': U8(0x26); U8(c.Size); break;
                case 'b': U8(0x68); U8(1); break;
                case 'f': U8(0x6D); U8(c.Size == 4 ? 4 : 8); break;
                // Every decimal is declared with length 17 whatever its precision, unlike SQL
                // Server, which uses 5, 9, 13 or 17 bytes depending on precision.
                case 'm': U8(0x6A); U8(17); U8(c.Prec); U8(c.Scale); break;
                case 'd': U8(0x6F); U8(8); break;
                case 'g': U8(0x24); U8(16); break;
                // Any sized varbinary is declared as 8000 bytes rather than its declared length,
                // which SQL Server would report.
                case 'x': U8(0xA5); U16(c.Size < 0 ? 0xFFFF : 8000); break;
                default: U8(0xE7); U16(c.Size < 0 ? 0xFFFF : c.Size * 2); Bytes(Col.Collation); break;
            }
        }

        public void ColMetadata(List<Col> cols)
        {
            U8(0x81);
            U16(cols.Count);
            // User type 0 and the fixed flags mark every column nullable, unlike SQL Server, which
            // reports each column's real nullability and updatability.
            foreach (var c in cols) { U32(0); U16(0x0009); TypeInfo(c); BVar(c.Name); }
        }

        public void Row(List<Col> cols, object[] vals)
        {
            U8(0xD1);
            for (int i = 0; i < cols.Count; i++) Value(cols[i], vals[i]);
        }

        public void Value(Col c, object v)
        {
            if (v is DBNull) v = null;
            switch (c.Kind)
            {
                case 'i':
                    if (v == null) { U8(0); break; }
                    long l = Conv.ToLong(v);
                    U8(c.Size);
                    for (int i = 0; i < c.Size; i++) U8((int)(l >> (8 * i)));
                    break;
                case 'b': if (v == null) U8(0); else { U8(1); U8(Conv.ToLong(v) != 0 ? 1 : 0); } break;
                case 'f':
                    if (v == null) { U8(0); break; }
                    if (c.Size == 4) { U8(4); Bytes(BitConverter.GetBytes((float)Conv.ToDouble(v))); }
                    else { U8(8); Bytes(BitConverter.GetBytes(Conv.ToDouble(v))); }
                    break;
                case 'm':
                    if (v == null) { U8(0); break; }
                    decimal d = Math.Round(Conv.ToDecimal(v), Math.Min(c.Scale, 28));
                    var big = BigInteger.Parse(Math.Abs(d).ToString("F" + c.Scale, CultureInfo.InvariantCulture).Replace(".", ""));
                    int n = 16;   // System.Data.SqlClient writes 16 bytes whatever the precision
                    U8(n + 1);
                    U8(d < 0 ? 0 : 1);
                    var bb = big.ToByteArray();
                    for (int i = 0; i < n; i++) U8(i < bb.Length ? bb[i] : 0);
                    break;
                case 'd':
                    if (v == null) { U8(0); break; }
                    var dt = Conv.ToDate(v);
                    U8(8);
                    U32((dt.Date - new DateTime(1900, 1, 1)).Days);
                    U32((long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond));
                    break;
                case 'g':
                    if (v == null) { U8(0); break; }
                    U8(16); Bytes((v is byte[] gb && gb.Length == 16 ? new Guid(gb) : Guid.Parse(Convert.ToString(v, CultureInfo.InvariantCulture))).ToByteArray());
                    break;
                default:
                    byte[] data = v == null ? null : c.Kind == 'x' ? (v as byte[] ?? Encoding.UTF8.GetBytes(Conv.ToStr(v)))
                        : Encoding.Unicode.GetBytes(Conv.ToStr(v));
                    if (c.Size >= 0) { if (data == null) U16(0xFFFF); else { U16(data.Length); Bytes(data); } break; }
                    if (data == null) { U64(-1); break; }
                    U64(data.Length);
                    if (data.Length > 0) { U32(data.Length); Bytes(data); }
                    U32(0);
                    break;
            }
        }
    }

    // Reads what the client sends: LOGIN7 fields, RPC parameters, bulk-load metadata and rows.
    class TdsReader
    {
        readonly byte[] b;
        public int Pos;
        public bool Rpc;   // RPC parameters: text/ntext/image values come without text pointer and timestamp
        public TdsReader(byte[] b, int pos = 0) { this.b = b; Pos = pos; }
        public bool More => Pos < b.Length;
        public int U8() => b[Pos++];
        public int U16() { int v = b[Pos] | (b[Pos + 1] << 8); Pos += 2; return v; }
        public long U32() { long v = (uint)BitConverter.ToInt32(b, Pos); Pos += 4; return v; }
        public long I64() { long v = BitConverter.ToInt64(b, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n) { var r = new byte[n]; Array.Copy(b, Pos, r, 0, n); Pos += n; return r; }
        public string Ucs(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
        public string BVar() => Ucs(U8());
        public void SkipAllHeaders() { if (b.Length - Pos >= 4) Pos += (int)BitConverter.ToUInt32(b, Pos); }

        public Col TypeInfo()
        {
            int t = U8();
            Col c;
            switch (t)
            {
                case 0x30: return new Col('i', 1) { Prec = -1 };
                case 0x34: return new Col('i', 2) { Prec = -1 };
                case 0x38: return new Col('i', 4) { Prec = -1 };
                case 0x7F: return new Col('i', 8) { Prec = -1 };
                case 0x32: return new Col('b', 1) { Prec = -1 };
                case 0x3B: return new Col('f', 4) { Prec = -1 };
                case 0x3E: return new Col('f', 8) { Prec = -1 };
                case 0x3D: return new Col('d', 8) { Prec = -1 };
                case 0x26: return new Col('i', U8());
                case 0x68: U8(); return new Col('b', 1);
                case 0x6D: return new Col('f', U8());
                case 0x6E: return new Col('m', U8()) { Prec = 19, Scale = 4, CodePage = -1 };      // money
                case 0x6F: return new Col('d', U8());
                case 0x24: U8(); return new Col('g', 16);
                case 0x6A: case 0x6C: U8(); c = new Col('m') { Prec = U8() }; c.Scale = U8(); return c;
                case 0x28: return new Col('d', 3) { CodePage = 0x28 };
                case 0x29: case 0x2A: case 0x2B: c = new Col('d', 0) { CodePage = t }; c.Scale = U8(); return c;
                case 0xA5: case 0xAD: { int m = U16(); return new Col('x', m == 0xFFFF ? -1 : m); }
                case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                    {
                        int m = U16();
                        var coll = Bytes(5);
                        c = new Col('s', m == 0xFFFF ? -1 : (t >= 0xE7 ? m / 2 : m));
                        if (t < 0xE7) c.CodePage = CodePage(coll);
                        return c;
                    }
                case 0x23: case 0x63: case 0x22:
                    {
                        U32();
                        int cp = 0;
                        if (t != 0x22) { var coll = Bytes(5); if (t == 0x23) cp = CodePage(coll); }
                        c = new Col(t == 0x22 ? 'x' : 's', -2) { CodePage = cp };
                        return c;
                    }
            }
            throw new NotSupportedException("TDS data type 0x" + t.ToString("X2") + " is not supported by the stand-in");
        }

        static int CodePage(byte[] coll)
        {
            int lcid = coll[0] | (coll[1] << 8) | ((coll[2] & 0x0F) << 16);
            try { return lcid == 0 ? 1252 : CultureInfo.GetCultureInfo(lcid).TextInfo.ANSICodePage; } catch { return 936; }
        }

        // A value of the given type, as a .NET value (long, double, decimal, bool, DateTime, string, byte[], Guid) or null.
        public object Value(Col c)
        {
            if (c.Prec == -1)   // fixed-length types have no length byte
            {
                switch (c.Kind)
                {
                    case 'i': { long v = c.Size == 1 ? U8() : c.Size == 2 ? (short)U16() : c.Size == 4 ? (int)U32() : I64(); return v; }
                    case 'b': return U8() != 0;
                    case 'f': return c.Size == 4 ? (double)BitConverter.ToSingle(Bytes(4), 0) : BitConverter.ToDouble(Bytes(8), 0);
                    case 'd': return Date((int)U32(), U32());
                }
            }
            if (c.Kind == 's' || c.Kind == 'x')
            {
                byte[] data;
                if (c.Size == -2)
                {
                    if (Rpc) { long n = U32(); if (n == 0xFFFFFFFF) return null; data = Bytes((int)n); }
                    else
                    {
                        int tp = U8();
                        if (tp == 0) return null;
                        Pos += tp + 8;
                        data = Bytes((int)U32());
                    }
                }
                else if (c.Size < 0) data = Plp();
                else { int n = U16(); if (n == 0xFFFF) return null; data = Bytes(n); }
                if (data == null) return null;
                if (c.Kind == 'x') return data;
                if (c.CodePage > 0) return Encoding.GetEncoding(c.CodePage).GetString(data);
                return Encoding.Unicode.GetString(data);
            }
            int len = U8();
            if (len == 0) return null;
            switch (c.Kind)
            {
                case 'i': { var bs = Bytes(len); long v = len == 1 ? bs[0] : len == 2 ? BitConverter.ToInt16(bs, 0) : len == 4 ? BitConverter.ToInt32(bs, 0) : BitConverter.ToInt64(bs, 0); return v; }
                case 'b': return U8() != 0;
                case 'f': return len == 4 ? (double)BitConverter.ToSingle(Bytes(4), 0) : BitConverter.ToDouble(Bytes(8), 0);
                case 'g': return new Guid(Bytes(16));
                case 'm':
                    if (c.CodePage == -1)   // money: 8 bytes (high 4 first) or 4 bytes, in units of 1/10000
                    {
                        long m = len == 4 ? (int)U32() : ((long)(int)U32() << 32) | U32();
                        return m / 10000m;
                    }
                    int sign = U8();
                    var mag = new BigInteger(Bytes(len - 1), isUnsigned: true);
                    decimal dv = (decimal)mag / (decimal)BigInteger.Pow(10, c.Scale);
                    return sign == 0 ? -dv : dv;
                case 'd':
                    if (c.CodePage == 0)
                        return len == 4 ? new DateTime(1900, 1, 1).AddDays(U16()).AddMinutes(U16()) : Date((int)U32(), U32());
                    {
                        var bs = Bytes(len);
                        int dateAt = c.CodePage == 0x28 ? 0 : (c.CodePage == 0x29 ? len : len - 3 - (c.CodePage == 0x2B ? 2 : 0));
                        var t = new DateTime(1, 1, 1);
                        if (c.CodePage != 0x29) t = t.AddDays(bs[dateAt] | (bs[dateAt + 1] << 8) | (bs[dateAt + 2] << 16));
                        if (c.CodePage != 0x28)
                        {
                            long ticks = 0;
                            int tl = c.CodePage == 0x29 ? len : dateAt;
                            for (int i = tl - 1; i >= 0; i--) ticks = (ticks << 8) | bs[i];
                            t = t.AddTicks(ticks * (long)Math.Pow(10, 7 - c.Scale));
                        }
                        return t;
                    }
            }
            Pos += len;
            return null;
        }

        static DateTime Date(int days, long ticks300) =>
            new DateTime(1900, 1, 1).AddDays(days).AddTicks((long)Math.Round(ticks300 * (double)TimeSpan.TicksPerSecond / 300));

        byte[] Plp()
        {
            long total = I64();
            if (total == -1) return null;
            var ms = new MemoryStream();
            while (true)
            {
                int n = (int)U32();
                if (n == 0) break;
                ms.Write(Bytes(n), 0, n);
            }
            return ms.ToArray();
        }
    }
}
