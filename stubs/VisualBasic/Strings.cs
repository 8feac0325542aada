// Stand-in for Microsoft.VisualBasic.Strings, Conversion, DateAndTime, VBMath, Versioned and Information: the members the
// converted VB code calls, with VB's rules (1-based bounds, Nothing as empty string, Val reading the leading number).
using System;
using System.Globalization;

namespace Microsoft.VisualBasic
{
    public enum CompareMethod { Binary = 0, Text = 1 }

    public sealed class Strings
    {
        public static string UCase(string Value) { return Value == null ? "" : Value.ToUpper(); }
        public static string Trim(string str) { return str == null ? "" : str.Trim(' '); }
        public static int Len(string Expression) { return Expression == null ? 0 : Expression.Length; }

        public static string[] Split(string Expression, string Delimiter = " ", int Limit = -1, CompareMethod Compare = CompareMethod.Binary)
        {
            if (string.IsNullOrEmpty(Expression)) return new[] { "" };
            if (string.IsNullOrEmpty(Delimiter)) return new[] { Expression };
            var cmp = Compare == CompareMethod.Text ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            var parts = new System.Collections.Generic.List<string>();
            int start = 0, pos;
            while ((Limit < 0 || parts.Count < Limit - 1) && (pos = Expression.IndexOf(Delimiter, start, cmp)) >= 0)
            {
                parts.Add(Expression.Substring(start, pos - start));
                start = pos + Delimiter.Length;
            }
            parts.Add(Expression.Substring(start));
            return parts.ToArray();
        }

        public static string Replace(string Expression, string Find, string Replacement, int Start = 1, int Count = -1, CompareMethod Compare = CompareMethod.Binary)
        {
            if (string.IsNullOrEmpty(Expression)) return null;
            if (string.IsNullOrEmpty(Find) || Count == 0) return Expression.Substring(Start - 1);
            var cmp = Compare == CompareMethod.Text ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            var sb = new System.Text.StringBuilder();
            int at = Start - 1, pos, done = 0;
            while ((Count < 0 || done < Count) && (pos = Expression.IndexOf(Find, at, cmp)) >= 0)
            {
                sb.Append(Expression, at, pos - at).Append(Replacement);
                at = pos + Find.Length;
                done++;
            }
            return sb.Append(Expression.Substring(at)).ToString();
        }

        public static string Format(object Expression, string Style = "")
        {
            var f = Expression as IFormattable;
            // Style is passed to .NET formatting as it stands, so VB's named formats such as
            // "Currency" or "Percent", which the library's Format understands, are not handled
            // here.
            return f != null && !string.IsNullOrEmpty(Style) ? f.ToString(Style, CultureInfo.CurrentCulture) : Convert.ToString(Expression);
        }
    }

    public sealed class Conversion
    {
        /// <summary>
        /// Unlike the library's Val, this one stops at an exponent or an &amp;H/&amp;O prefix and
        /// removes only spaces and tabs, so Val("1E3") gives 1 here and 1000 in VB.
        /// </summary>
        public static double Val(object Expression)
        {
            string s = Convert.ToString(Expression, CultureInfo.InvariantCulture) ?? "";
            s = s.Replace(" ", "").Replace("\t", "");
            int i = 0;
            if (i < s.Length && (s[i] == '+' || s[i] == '-')) i++;
            while (i < s.Length && char.IsDigit(s[i])) i++;
            if (i < s.Length && s[i] == '.') { i++; while (i < s.Length && char.IsDigit(s[i])) i++; }
            double d;
            return double.TryParse(s.Substring(0, i), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        public static float Int(float Number) { return (float)Math.Floor(Number); }
        public static double Int(double Number) { return Math.Floor(Number); }
    }

    public sealed class DateAndTime
    {
        public static DateTime Now { get { return DateTime.Now; } }
        public static int Hour(DateTime TimeValue) { return TimeValue.Hour; }
        public static int Minute(DateTime TimeValue) { return TimeValue.Minute; }
        public static int Second(DateTime TimeValue) { return TimeValue.Second; }
    }

    public sealed class VBMath
    {
        static Random random = new Random();
        public static void Randomize() { random = new Random(unchecked((int)DateTime.Now.Ticks)); }
        /// <summary>
        /// Numbers come from System.Random, not from VB's own generator, so the sequence differs
        /// from the library's Rnd.
        /// </summary>
        public static float Rnd() { return (float)random.NextDouble(); }
    }

    public sealed class Versioned
    {
        public static bool IsNumeric(object Expression) { return Information.IsNumeric(Expression); }
    }

    public sealed class Information
    {
        static readonly ErrObject err = new ErrObject();

        public static ErrObject Err() { return err; }
        public static bool IsNothing(object Expression) { return Expression == null; }
        public static bool IsDBNull(object Expression) { return Expression is DBNull; }
        public static int LBound(Array Array, int Rank = 1) { return Array.GetLowerBound(Rank - 1); }
        public static int UBound(Array Array, int Rank = 1) { return Array.GetUpperBound(Rank - 1); }

        public static bool IsNumeric(object Expression)
        {
            if (Expression == null || Expression is DBNull || Expression is DateTime || Expression is char) return false;
            if (Expression is IConvertible && !(Expression is string)) return true;
            double d;
            string s = Expression.ToString().Trim();
            if (s.StartsWith("&H", StringComparison.OrdinalIgnoreCase))
                return long.TryParse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long h);
            return double.TryParse(s, NumberStyles.Any, CultureInfo.CurrentCulture, out d);
        }

        public static string TypeName(object VarName)
        {
            if (VarName == null) return "Nothing";
            if (VarName is DBNull) return "DBNull";
            var t = VarName.GetType();
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Int16: return "Short";
                case TypeCode.Int32: return "Integer";
                case TypeCode.Int64: return "Long";
                case TypeCode.Boolean: return "Boolean";
                case TypeCode.DateTime: return "Date";
                // Other types give their .NET name, so unsigned integers and arrays read "UInt16"
                // or "Int32[]" where the library's TypeName gives "UShort" or "Integer()".
                default: return t.Name;
            }
        }
    }

    /// <summary>VB's Err object: Raise throws the error as VB does.</summary>
    public sealed class ErrObject
    {
        public void Raise(int Number, object Source = null, object Description = null, object HelpFile = null, object HelpContext = null)
        {
            var ex = new System.Runtime.InteropServices.COMException(Description == null ? "应用程序定义的错误或对象定义的错误。(" + Number + ")"
                : Description.ToString(), unchecked((int)0x800A0000) | (Number & 0xFFFF));
            ex.Source = Source == null ? "" : Source.ToString();
            throw ex;
        }
    }
}
