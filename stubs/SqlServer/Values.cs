// Stands in for Microsoft SQL Server: value conversions between the wire, T-SQL and the SQLite storage.
using System;
using System.Globalization;
using System.Text;

namespace SqlServerStandIn
{
    public static class Values
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static long ToLong(object v)
        {
            switch (v)
            {
                case long l: return l;
                case int i: return i;
                case bool b: return b ? 1 : 0;
                case double d: return (long)d;
                case decimal m: return (long)m;
                case string s:
                    s = s.Trim();
                    if (long.TryParse(s, NumberStyles.Integer, Inv, out long r)) return r;
                    // A string with a fraction, such as ' 1.5 ', is read as a double and truncated
                    // to 1 here, whereas SQL Server fails with error 245 when converting such a
                    // varchar to int.
                    if (double.TryParse(s, NumberStyles.Float, Inv, out double dd)) return (long)dd;
                    throw new SqlError(245, "Conversion failed when converting the varchar value '" + s + "' to data type int.");
                case DateTime dt: return (long)(dt - new DateTime(1900, 1, 1)).TotalDays;
            }
            return Convert.ToInt64(v, Inv);
        }

        public static double ToDouble(object v)
        {
            switch (v)
            {
                case double d: return d;
                case long l: return l;
                case decimal m: return (double)m;
                case string s: return double.Parse(s.Trim(), NumberStyles.Float, Inv);
            }
            return Convert.ToDouble(v, Inv);
        }

        public static decimal ToDecimal(object v)
        {
            switch (v)
            {
                case decimal m: return m;
                case long l: return l;
                case double d: return (decimal)d;
                case string s: return decimal.Parse(s.Trim(), NumberStyles.Float, Inv);
            }
            return Convert.ToDecimal(v, Inv);
        }

        public static Guid ToGuid(object v)
        {
            if (v is Guid g) return g;
            if (v is byte[] b && b.Length == 16) return new Guid(b);
            return Guid.Parse(ToText(v).Trim());
        }

        public static byte[] ToBytes(object v)
        {
            if (v is byte[] b) return b;
            if (v is Guid g) return g.ToByteArray();
            if (v is string s) return Encoding.UTF8.GetBytes(s);
            if (v is long l) return BitConverter.GetBytes(l);
            return Encoding.UTF8.GetBytes(ToText(v));
        }

        public static string ToText(object v)
        {
            switch (v)
            {
                case null: return null;
                case string s: return s;
                case double d: return d.ToString("R", Inv);
                case decimal m: return m.ToString(Inv);
                case DateTime dt: return dt.ToString(DateFormat, Inv);
                case Guid g: return g.ToString("D").ToUpperInvariant();
                case byte[] b: return Encoding.UTF8.GetString(b);
            }
            return Convert.ToString(v, Inv);
        }

        /// <summary>Parses a date the way SQL Server does for the given DATEFORMAT (mdy default).</summary>
        public static DateTime ToDateTime(object v, string dateFormat)
        {
            switch (v)
            {
                case DateTime d: return d;
                case long l: return new DateTime(1900, 1, 1).AddDays(l);
                case double dd: return new DateTime(1900, 1, 1).AddDays(dd);
            }
            string s = ToText(v).Trim();
            // The fixed formats are tried before the DATEFORMAT argument is read, so '2024-05-06'
            // is always 6 May here; SQL Server, under DATEFORMAT dmy, reads that string as a
            // datetime with day and month swapped.
            if (DateTime.TryParseExact(s, new[] { "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.fff", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd HH:mm:ss.FFFFFFF" }, Inv, DateTimeStyles.None, out DateTime r))
                return r;
            string fmt = (dateFormat ?? "mdy").ToLowerInvariant();
            string[] datePart = s.Split(' ', 'T');
            string[] p = datePart[0].Split('/', '-', '.');
            if (p.Length == 3 && int.TryParse(p[0], out int a) && int.TryParse(p[1], out int b) && int.TryParse(p[2], out int c))
            {
                int y, m, d;
                if (p[0].Length == 4) { y = a; m = b; d = c; }
                else if (fmt == "dmy") { d = a; m = b; y = c; }
                else if (fmt == "ymd") { y = a; m = b; d = c; }
                else if (fmt == "ydm") { y = a; d = b; m = c; }
                else if (fmt == "myd") { m = a; y = b; d = c; }
                else if (fmt == "dym") { d = a; y = b; m = c; }
                else { m = a; d = b; y = c; }
                if (y < 100) y += y < 50 ? 2000 : 1900;
                DateTime res = new DateTime(y, m, d);
                if (datePart.Length > 1 && TimeSpan.TryParse(datePart[1], Inv, out TimeSpan ts)) res = res.Add(ts);
                return res;
            }
            if (DateTime.TryParse(s, Inv, DateTimeStyles.None, out r)) return r;
            throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
        }

        /// <summary>Converts a value to the form stored in SQLite.</summary>
        public static object ToStorage(object v)
        {
            switch (v)
            {
                case null: return null;
                case DBNull _: return null;
                case bool b: return b ? 1L : 0L;
                case int i: return (long)i;
                case short sh: return (long)sh;
                case byte by: return (long)by;
                case decimal m: return (double)m;
                case float f: return (double)f;
                case DateTime dt: return dt.ToString(DateFormat, Inv);
                case Guid g: return g.ToString("D").ToUpperInvariant();
            }
            return v;
        }

        /// <summary>Coerces a value to a declared type for storage (DECLARE'd variables, typed parameters).</summary>
        public static object Coerce(object v, SqlType t, string dateFormat)
        {
            if (v == null || t == null) return ToStorage(v);
            switch (t.Name)
            {
                case "tinyint": case "smallint": case "int": case "bigint": case "bit":
                    { long l = ToLong(v); return t.Name == "bit" ? (l != 0 ? 1L : 0L) : l; }
                case "float": case "real": return ToDouble(v);
                case "decimal": case "money": case "smallmoney": return (double)ToDecimal(v);
                case "datetime": return ToDateTime(v, dateFormat).ToString(DateFormat, Inv);
                case "uniqueidentifier": return ToGuid(v).ToString("D").ToUpperInvariant();
                case "varbinary": case "binary": return v is string ? v : ToBytes(v);
                default: return ToText(v);
            }
        }
    }

    /// <summary>An error reported to the client as a TDS ERROR token.</summary>
    public sealed class SqlError : Exception
    {
        public int Number; public byte Class;
        public SqlError(int number, string message, byte cls = 16) : base(message) { Number = number; Class = cls; }
    }
}
