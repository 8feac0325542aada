// Stand-in for Microsoft SQL Server (not the product): value conversions (CONVERT/CAST styles, dates) and the
// T-SQL functions that SQLite lacks, registered on every SQLite connection as tsql_* functions.
using System;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace SqlServerStub
{
    static class Conv
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        static readonly string[] DateFormats = { DateFormat, "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyy-M-d H:m:s", "yyyy-M-d",
            "yyyy/M/d H:m:s", "yyyy/M/d", "yyyyMMdd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.fff", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss.fffffff" };

        public static long ToLong(object v)
        {
            switch (v)
            {
                case long l: return l;
                case double d: return (long)Math.Truncate(d);
                case decimal m: return (long)Math.Truncate(m);
                case bool b: return b ? 1 : 0;
                case string s:
                    s = s.Trim();
                    if (long.TryParse(s, NumberStyles.Integer, Inv, out var r)) return r;
                    if (bool.TryParse(s, out var tf)) return tf ? 1 : 0;
                    // A string such as '12.5' is truncated to 12 and 'true' gives 1, whereas SQL
                    // Server rejects both when converting to int.
                    if (decimal.TryParse(s, NumberStyles.Float, Inv, out var dm)) return (long)Math.Truncate(dm);
                    throw new FormatException("Conversion failed when converting the varchar value '" + s + "' to data type int.");
            }
            return Convert.ToInt64(v, Inv);
        }

        public static double ToDouble(object v) =>
            v is string s ? double.Parse(s.Trim(), NumberStyles.Float, Inv) : v is bool b ? (b ? 1 : 0) : Convert.ToDouble(v, Inv);

        public static decimal ToDecimal(object v)
        {
            if (v is string s) return decimal.Parse(s.Trim(), NumberStyles.Float, Inv);
            if (v is double d) return (decimal)d;
            return v is bool b ? (b ? 1 : 0) : Convert.ToDecimal(v, Inv);
        }

        public static bool TryDate(object v, out DateTime dt)
        {
            dt = default;
            if (v is DateTime d) { dt = d; return true; }
            if (v is long || v is double) { dt = new DateTime(1900, 1, 1).AddDays(Convert.ToDouble(v, Inv)); return true; }
            if (!(v is string s)) return false;
            s = s.Trim();
            return DateTime.TryParseExact(s, DateFormats, Inv, DateTimeStyles.AllowWhiteSpaces, out dt)
                || DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces, out dt);
        }

        public static DateTime ToDate(object v)
        {
            if (TryDate(v, out var dt)) return dt;
            if (v is string e && e.Trim() == "") return new DateTime(1900, 1, 1);   // as SQL Server converts an empty string
            throw new FormatException("Conversion failed when converting date and/or time from character string '" + v + "'.");
        }

        public static string ToStr(object v)
        {
            switch (v)
            {
                case null: return null;
                case string s: return s;
                case double d: return d.ToString("0.##########", Inv);
                case decimal m: return m.ToString(Inv);
                case bool b: return b ? "1" : "0";
                case DateTime t: return t.ToString(DateFormat, Inv);
                case byte[] bs: return "0x" + Convert.ToHexString(bs);
            }
            return Convert.ToString(v, Inv);
        }

        // A .NET value (from a parameter or a bulk row) as SQLite stores it.
        public static object ToDb(object v)
        {
            switch (v)
            {
                case null: return DBNull.Value;
                case DBNull _: return v;
                case bool b: return b ? 1L : 0L;
                case decimal m: return (double)m;
                case DateTime t: return t.ToString(DateFormat, Inv);
                case Guid g: return g.ToString().ToUpperInvariant();
                case int i: return (long)i;
            }
            return v;
        }

        // CONVERT(type, v, style) and CAST(v AS type).
        public static object Convert2(string type, object v, long style)
        {
            if (v == null || v is DBNull) return null;
            var c = Col.FromDecl(type) ?? new Col('s', -1);
            string t = type.ToLowerInvariant();
            switch (c.Kind)
            {
                case 'i': return ToLong(v);
                case 'b': return ToLong(v) != 0 ? 1L : 0L;
                case 'f': return ToDouble(v);
                case 'm': return (double)Math.Round(ToDecimal(v), c.Scale);
                case 'd':
                    var d = ToDate(v);
                    return t.StartsWith("date") && !t.StartsWith("datetime") ? d.Date.ToString(DateFormat, Inv) : d.ToString(DateFormat, Inv);
                case 'x': return v is byte[] ? v : System.Text.Encoding.Unicode.GetBytes(ToStr(v));
            }
            string s;
            if (style >= 0 && v is string && TryDate(v, out var dt) && ((string)v).Length >= 8) s = DateStyle(dt, style);
            else s = ToStr(v);
            if (c.Kind == 's' && c.Size > 0 && s.Length > c.Size) s = s.Substring(0, c.Size);
            else if (c.Kind == 's' && c.Size < 0 && !t.Contains("(") && s.Length > 30) s = s.Substring(0, 30);   // varchar without length
            return s;
        }

        static string DateStyle(DateTime d, long style)
        {
            switch (style % 100)
            {
                case 20: return d.ToString(style == 120 || style == 20 ? "yyyy-MM-dd HH:mm:ss" : DateFormat, Inv);
                case 21: return d.ToString(DateFormat, Inv);
                case 23: return d.ToString("yyyy-MM-dd", Inv);
                case 24: case 8: return d.ToString("HH:mm:ss", Inv);
                case 12: return d.ToString(style > 100 ? "yyyyMMdd" : "yyMMdd", Inv);
                case 11: return d.ToString(style > 100 ? "yyyy/MM/dd" : "yy/MM/dd", Inv);
                case 2: return d.ToString(style > 100 ? "yyyy.MM.dd" : "yy.MM.dd", Inv);
                case 1: return d.ToString(style > 100 ? "MM/dd/yyyy" : "MM/dd/yy", Inv);
                case 14: return d.ToString("HH:mm:ss:fff", Inv);
                case 26: return d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);
                default: return d.ToString("MMM dd yyyy h:mmtt", Inv);
            }
        }

        static DateTime Add(string part, double n, DateTime d)
        {
            switch (Part(part))
            {
                case "year": return d.AddYears((int)n);
                case "quarter": return d.AddMonths(3 * (int)n);
                case "month": return d.AddMonths((int)n);
                case "week": return d.AddDays(7 * n);
                case "hour": return d.AddHours(n);
                case "minute": return d.AddMinutes(n);
                case "second": return d.AddSeconds(n);
                case "millisecond": return d.AddMilliseconds(n);
                default: return d.AddDays(n);
            }
        }

        static string Part(string p)
        {
            switch (p.ToLowerInvariant())
            {
                case "yy": case "yyyy": case "year": return "year";
                case "qq": case "q": case "quarter": return "quarter";
                case "mm": case "m": case "month": return "month";
                case "wk": case "ww": case "week": return "week";
                case "dw": case "weekday": return "weekday";
                case "dy": case "y": case "dayofyear": return "dayofyear";
                case "hh": case "hour": return "hour";
                case "mi": case "n": case "minute": return "minute";
                case "ss": case "s": case "second": return "second";
                case "ms": case "millisecond": return "millisecond";
                default: return "day";
            }
        }

        static long Diff(string part, DateTime a, DateTime b)
        {
            switch (Part(part))
            {
                case "year": return b.Year - a.Year;
                case "quarter": return (b.Year - a.Year) * 4 + (b.Month - 1) / 3 - (a.Month - 1) / 3;
                case "month": return (b.Year - a.Year) * 12 + b.Month - a.Month;
                case "week": return (long)((b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).TotalDays / 7);
                case "hour": return (long)(Trunc(b, TimeSpan.TicksPerHour) - Trunc(a, TimeSpan.TicksPerHour)) / TimeSpan.TicksPerHour;
                case "minute": return (Trunc(b, TimeSpan.TicksPerMinute) - Trunc(a, TimeSpan.TicksPerMinute)) / TimeSpan.TicksPerMinute;
                case "second": return (Trunc(b, TimeSpan.TicksPerSecond) - Trunc(a, TimeSpan.TicksPerSecond)) / TimeSpan.TicksPerSecond;
                case "millisecond": return (long)(b - a).TotalMilliseconds;
                default: return (long)(b.Date - a.Date).TotalDays;
            }
        }

        static long Trunc(DateTime d, long unit) => d.Ticks - d.Ticks % unit;

        static long DatePart(string part, DateTime d)
        {
            switch (Part(part))
            {
                case "year": return d.Year;
                case "quarter": return (d.Month - 1) / 3 + 1;
                case "month": return d.Month;
                case "week": return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
                // Sunday always gives 1 and no setting is consulted, which matches SQL Server only
                // while SET DATEFIRST is 7.
                case "weekday": return (int)d.DayOfWeek + 1;
                case "dayofyear": return d.DayOfYear;
                case "hour": return d.Hour;
                case "minute": return d.Minute;
                case "second": return d.Second;
                case "millisecond": return d.Millisecond;
                default: return d.Day;
            }
        }

        static bool IsNum(object v) => v is long || v is double;

        // T-SQL "+": adds numbers, joins strings, adds days to a date.
        static object Add(object a, object b)
        {
            if (a == null || b == null) return null;
            if (IsNum(a) && IsNum(b)) return a is long x && b is long y ? (object)(x + y) : ToDouble(a) + ToDouble(b);
            if (a is string && b is string) return (string)a + (string)b;
            // When one side is a string and the other a number, SQL Server converts the string to
            // the number's type and fails if it cannot; here a date string gains days instead, and
            // any other string is joined as text.
            object s = a is string ? a : b, n = a is string ? b : a;
            if (double.TryParse((string)s, NumberStyles.Float, Inv, out var sd))
                return n is long nl && long.TryParse((string)s, out var sl) ? (object)(nl + sl) : sd + ToDouble(n);
            if (IsNum(n) && TryDate(s, out var dt)) return dt.AddDays(ToDouble(n)).ToString(DateFormat, Inv);
            return ToStr(a) + ToStr(b);
        }

        static object Now() => DateTime.Now.ToString(DateFormat, Inv);

        public static void Register(SqliteConnection c)
        {
            c.CreateFunction("tsql_add", (object a, object b) => Add(a, b));
            c.CreateFunction("tsql_now", () => Now());
            c.CreateFunction("tsql_len", (string s) => s == null ? (long?)null : s.TrimEnd(' ').Length);
            // Every string counts two bytes per character, as nvarchar does in SQL Server, where
            // varchar counts one; any other non-binary value counts 8, where SQL Server counts 4
            // for an int.
            c.CreateFunction("tsql_datalength", (object s) => s == null ? (long?)null : s is byte[] bs ? bs.Length : s is string t ? t.Length * 2 : 8);
            c.CreateFunction("tsql_charindex", (string f, string s, long start) =>
                f == null || s == null ? (long?)null : start > s.Length ? 0 : s.IndexOf(f, (int)Math.Max(start - 1, 0), StringComparison.OrdinalIgnoreCase) + 1);
            c.CreateFunction("tsql_right", (string s, long n) => s == null ? null : n >= s.Length ? s : s.Substring(s.Length - (int)Math.Max(n, 0)));
            // Any quote string is accepted, with anything but [ ( < closed by itself, while SQL
            // Server's QUOTENAME returns NULL for an unsupported quote character and for input
            // longer than 128 characters.
            c.CreateFunction("tsql_quotename", (string s, string q) =>
            {
                if (s == null) return null;
                string close = q == "[" ? "]" : q == "(" ? ")" : q == "<" ? ">" : q;
                return q + s.Replace(close, close + close) + close;
            });
            c.CreateFunction("tsql_replicate", (string s, long n) => s == null ? null : string.Concat(System.Linq.Enumerable.Repeat(s, (int)Math.Max(n, 0))));
            c.CreateFunction("tsql_convert", (string t, object v, long style) => Convert2(t, v, style));
            c.CreateFunction("tsql_dateadd", (string p, double n, object d) => d == null ? null : Add(p, n, ToDate(d)).ToString(DateFormat, Inv));
            c.CreateFunction("tsql_datediff", (string p, object a, object b) => a == null || b == null ? (long?)null : Diff(p, ToDate(a), ToDate(b)));
            c.CreateFunction("tsql_datepart", (string p, object d) => d == null ? (long?)null : DatePart(p, ToDate(d)));
            c.CreateFunction("tsql_newid", () => Guid.NewGuid().ToString().ToUpperInvariant());
            // Only what double.TryParse accepts counts as numeric, so a string such as '$' gives 0
            // here but 1 from SQL Server's ISNUMERIC.
            c.CreateFunction("tsql_isnumeric", (object v) => v == null ? 0L : IsNum(v) || double.TryParse(ToStr(v), NumberStyles.Float, Inv, out _) ? 1L : 0L);
            c.CreateFunction("tsql_ceiling", (double? v) => v == null ? (double?)null : Math.Ceiling(v.Value));
            c.CreateFunction("tsql_floor", (double? v) => v == null ? (double?)null : Math.Floor(v.Value));
            c.CreateFunction("tsql_power", (double x, double y) => Math.Pow(x, y));
            // A negative length is raised to 0, so 1234.5 with -2 gives 1235 here instead of SQL
            // Server's 1200.
            c.CreateFunction("tsql_round", (double? v, long n) => v == null ? (double?)null : (double)Math.Round((decimal)v.Value, (int)Math.Max(0, n), MidpointRounding.AwayFromZero));
        }
    }
}
