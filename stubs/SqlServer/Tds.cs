// Stands in for Microsoft SQL Server: TDS 7.x wire format (packets, tokens, data types) of the stand-in server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>A SQL Server column/parameter type as carried on the wire.</summary>
    public sealed class SqlType
    {
        public string Name;      // int, nvarchar, decimal, ...
        public int Length;       // chars for (n)char types, bytes for binary; -1 = max
        public byte Precision;
        public byte Scale;

        public SqlType(string name, int length = 0, byte precision = 0, byte scale = 0)
        {
            Name = name; Length = length; Precision = precision; Scale = scale;
        }

        public static SqlType Int => new SqlType("int");
        public static SqlType NVarChar(int n) => new SqlType("nvarchar", n);

        public bool IsMax => Length < 0;
        public bool IsUnicodeText => Name == "nvarchar" || Name == "nchar";
        public bool IsText => Name == "varchar" || Name == "char" || IsUnicodeText;
        public bool IsBinary => Name == "varbinary" || Name == "binary";
        public bool IsDate => Name == "datetime";

        public override string ToString()
        {
            if (IsText || IsBinary) return Name + "(" + (IsMax ? "max" : Length.ToString()) + ")";
            if (Name == "decimal" || Name == "numeric") return Name + "(" + Precision + "," + Scale + ")";
            return Name;
        }

        /// <summary>Parses a declared type (as stored in the SQLite schema) into a wire type.</summary>
        public static SqlType Parse(string decl)
        {
            if (string.IsNullOrWhiteSpace(decl)) return null;
            string d = decl.Trim().ToLowerInvariant();
            int collate = d.IndexOf(" collate", StringComparison.Ordinal);
            if (collate >= 0) d = d.Substring(0, collate).Trim();
            string name = d; string args = null;
            int p = d.IndexOf('(');
            if (p >= 0) { name = d.Substring(0, p).Trim(); int q = d.IndexOf(')', p); args = d.Substring(p + 1, (q > p ? q : d.Length) - p - 1); }
            name = name.Trim('[', ']', '"');
            int a0 = 0, a1 = 0; bool max = false;
            if (args != null)
            {
                string[] parts = args.Split(',');
                if (parts[0].Trim() == "max") max = true; else int.TryParse(parts[0].Trim(), out a0);
                if (parts.Length > 1) int.TryParse(parts[1].Trim(), out a1);
            }
            switch (name)
            {
                case "int": case "integer": return new SqlType("int");
                case "bigint": return new SqlType("bigint");
                case "smallint": return new SqlType("smallint");
                case "tinyint": return new SqlType("tinyint");
                case "bit": return new SqlType("bit");
                case "float": return new SqlType("float");
                case "double": case "double precision": return new SqlType("float");
                case "real": return new SqlType("real");
                case "money": return new SqlType("money");
                case "smallmoney": return new SqlType("smallmoney");
                case "decimal": case "numeric": case "dec":
                    if (args == null) { a0 = 18; a1 = 0; }
                    return new SqlType("decimal", 0, (byte)Math.Max(1, Math.Min(38, a0)), (byte)a1);
                // SQL Server sends date, time, datetime2 and datetimeoffset as their own wire
                // types with their own precision, and smalldatetime in its four-byte form. This
                // stub turns all of them into the eight-byte datetime.
                case "datetime": case "smalldatetime": case "date": case "datetime2": case "time": case "datetimeoffset":
                    return new SqlType("datetime");
                case "uniqueidentifier": return new SqlType("uniqueidentifier");
                case "sql_variant": return new SqlType("sql_variant");
                case "sysname": return new SqlType("nvarchar", 128);
                case "char": case "character": return Text("char", args == null ? 1 : a0, max);
                case "varchar": return Text("varchar", args == null ? 1 : a0, max);
                case "nchar": return Text("nchar", args == null ? 1 : a0, max);
                case "nvarchar": return Text("nvarchar", args == null ? 1 : a0, max);
                // Here text, ntext and xml, and image further down, become max-length varchar,
                // nvarchar and varbinary. SQL Server sends them as their own text, ntext, xml and
                // image wire types.
                case "text": return new SqlType("varchar", -1);
                case "ntext": case "xml": return new SqlType("nvarchar", -1);
                case "binary": return Text("binary", args == null ? 1 : a0, max);
                case "varbinary": return Text("varbinary", args == null ? 1 : a0, max);
                case "image": return new SqlType("varbinary", -1);
                case "timestamp": case "rowversion": return new SqlType("binary", 8);
                default: return null;
            }
        }

        private static SqlType Text(string name, int n, bool max)
        {
            // Some declarations become the max type here: lengths above 8000 bytes (4000 for nchar
            // and nvarchar), zero, negative or unparsable lengths, and max on char, nchar or
            // binary. SQL Server rejects such declarations instead.
            int limit = (name == "nvarchar" || name == "nchar") ? 4000 : 8000;
            if (max || n > limit || n <= 0) return new SqlType(name == "char" ? "varchar" : name == "nchar" ? "nvarchar" : name == "binary" ? "varbinary" : name, -1);
            return new SqlType(name, n);
        }
    }

    /// <summary>Writes a TDS token stream and sends it as packets.</summary>
    public sealed class TdsWriter
    {
        private readonly MemoryStream ms = new MemoryStream();
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
        public static Encoding Ansi;

        public long Position => ms.Length;
        public byte[] ToArray() => ms.ToArray();
        public void Clear() => ms.SetLength(0);

        public void Byte(int b) => ms.WriteByte((byte)b);
        public void Bytes(byte[] b) => ms.Write(b, 0, b.Length);
        public void UInt16(int v) { Byte(v & 0xFF); Byte((v >> 8) & 0xFF); }
        public void Int32(int v) { UInt16(v & 0xFFFF); UInt16((v >> 16) & 0xFFFF); }
        public void Int64(long v) { Int32((int)(v & 0xFFFFFFFF)); Int32((int)(v >> 32)); }
        public void BVarChar(string s) { s = s ?? ""; Byte(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { s = s ?? ""; UInt16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        /// <summary>Writes a token whose body length is a USHORT prefix.</summary>
        public void Token(int token, Action<TdsWriter> body)
        {
            var inner = new TdsWriter();
            body(inner);
            byte[] b = inner.ToArray();
            Byte(token); UInt16(b.Length); Bytes(b);
        }

        public void Done(int token, int status, int curCmd, long count)
        {
            Byte(token); UInt16(status); UInt16(curCmd); Int64(count);
        }

        public void Message(bool error, int number, byte state, byte cls, string text, string server, string proc, int line)
        {
            Token(error ? 0xAA : 0xAB, w =>
            {
                w.Int32(number); w.Byte(state); w.Byte(cls); w.UsVarChar(text); w.BVarChar(server); w.BVarChar(proc ?? ""); w.Int32(line);
            });
        }

        public void EnvChange(int type, string newValue, string oldValue)
        {
            Token(0xE3, w => { w.Byte(type); w.BVarChar(newValue); w.BVarChar(oldValue); });
        }

        public void EnvChangeBytes(int type, byte[] newValue, byte[] oldValue)
        {
            Token(0xE3, w =>
            {
                w.Byte(type);
                w.Byte(newValue == null ? 0 : newValue.Length); if (newValue != null) w.Bytes(newValue);
                w.Byte(oldValue == null ? 0 : oldValue.Length); if (oldValue != null) w.Bytes(oldValue);
            });
        }

        /// <summary>Types that SQL Server sends in their fixed-length form when the column is NOT NULL.</summary>
        public static int FixedTds(SqlType t)
        {
            switch (t.Name)
            {
                case "tinyint": return 0x30; case "smallint": return 0x34; case "int": return 0x38; case "bigint": return 0x7F;
                case "bit": return 0x32; case "real": return 0x3B; case "float": return 0x3E; case "money": return 0x3C;
                case "smallmoney": return 0x7A; case "datetime": return 0x3D;
            }
            return 0;
        }

        public void TypeInfo(SqlType t, bool notNull = false)
        {
            if (notNull && FixedTds(t) != 0) { Byte(FixedTds(t)); return; }
            switch (t.Name)
            {
                case "tinyint": Byte(0x26); Byte(1); break;
                case "smallint": Byte(0x26); Byte(2); break;
                case "int": Byte(0x26); Byte(4); break;
                case "bigint": Byte(0x26); Byte(8); break;
                case "bit": Byte(0x68); Byte(1); break;
                case "real": Byte(0x6D); Byte(4); break;
                case "float": Byte(0x6D); Byte(8); break;
                case "money": Byte(0x6E); Byte(8); break;
                case "smallmoney": Byte(0x6E); Byte(4); break;
                case "datetime": Byte(0x6F); Byte(8); break;
                case "uniqueidentifier": Byte(0x24); Byte(16); break;
                case "decimal": case "numeric":
                    Byte(0x6A); Byte(17); Byte(t.Precision); Byte(t.Scale); break;
                case "sql_variant": Byte(0x62); Int32(8016); break;
                case "varchar": Byte(0xA7); UInt16(t.IsMax ? 0xFFFF : t.Length); Bytes(Collation); break;
                case "char": Byte(0xAF); UInt16(t.Length); Bytes(Collation); break;
                case "nvarchar": Byte(0xE7); UInt16(t.IsMax ? 0xFFFF : t.Length * 2); Bytes(Collation); break;
                case "nchar": Byte(0xEF); UInt16(t.Length * 2); Bytes(Collation); break;
                case "varbinary": Byte(0xA5); UInt16(t.IsMax ? 0xFFFF : t.Length); break;
                case "binary": Byte(0xAD); UInt16(t.Length); break;
                default: throw new InvalidOperationException("type " + t.Name);
            }
        }

        public static int DecimalLength(int precision) => precision <= 9 ? 5 : precision <= 19 ? 9 : precision <= 28 ? 13 : 17;

        /// <summary>Writes one value in the format of the given type (as in a ROW token).</summary>
        public void Value(SqlType t, object v, bool notNull = false)
        {
            bool isNull = v == null || v is DBNull;
            if (notNull && !isNull && FixedTds(t) != 0)
            {
                // fixed-length form: the value without its length byte
                var tmp = new TdsWriter();
                tmp.Value(t, v);
                byte[] b = tmp.ToArray();
                ms.Write(b, 1, b.Length - 1);
                return;
            }
            switch (t.Name)
            {
                case "tinyint": case "smallint": case "int": case "bigint":
                    {
                        int len = t.Name == "tinyint" ? 1 : t.Name == "smallint" ? 2 : t.Name == "int" ? 4 : 8;
                        if (isNull) { Byte(0); break; }
                        long l = Values.ToLong(v);
                        Byte(len);
                        for (int i = 0; i < len; i++) Byte((int)((l >> (8 * i)) & 0xFF));
                        break;
                    }
                case "bit":
                    if (isNull) Byte(0); else { Byte(1); Byte(Values.ToLong(v) != 0 ? 1 : 0); }
                    break;
                case "real":
                    if (isNull) Byte(0); else { Byte(4); Bytes(BitConverter.GetBytes((float)Values.ToDouble(v))); }
                    break;
                case "float":
                    if (isNull) Byte(0); else { Byte(8); Bytes(BitConverter.GetBytes(Values.ToDouble(v))); }
                    break;
                case "money": case "smallmoney":
                    {
                        if (isNull) { Byte(0); break; }
                        long m = (long)Math.Round(Values.ToDecimal(v) * 10000m);
                        if (t.Name == "smallmoney") { Byte(4); Int32((int)m); }
                        else { Byte(8); Int32((int)(m >> 32)); Int32((int)(m & 0xFFFFFFFF)); }
                        break;
                    }
                case "datetime":
                    {
                        if (isNull) { Byte(0); break; }
                        DateTime d = Values.ToDateTime(v, null);
                        DateTime basis = new DateTime(1900, 1, 1);
                        int days = (int)Math.Floor((d.Date - basis).TotalDays);
                        long ticks300 = (long)Math.Round((d - d.Date).Ticks / (TimeSpan.TicksPerSecond / 300.0));
                        // A time that rounds up to midnight is clamped to the last 1/300 second of
                        // the same day, whereas SQL Server carries it over to the next day. For
                        // example, 23:59:59.999 gives 25920000 three-hundredths, which is clamped
                        // to 25919999, that is 23:59:59.997 here.
                        if (ticks300 >= 300L * 86400) { ticks300 = 300L * 86400 - 1; }
                        Byte(8); Int32(days); Int32((int)ticks300);
                        break;
                    }
                case "uniqueidentifier":
                    if (isNull) Byte(0); else { Byte(16); Bytes(Values.ToGuid(v).ToByteArray()); }
                    break;
                case "decimal": case "numeric":
                    {
                        if (isNull) { Byte(0); break; }
                        decimal dv = Math.Round(Values.ToDecimal(v), t.Scale, MidpointRounding.AwayFromZero);
                        int len = DecimalLength(t.Precision);
                        Byte(len);
                        Byte(dv < 0 ? 0 : 1);
                        decimal abs = Math.Abs(dv);
                        for (int i = 0; i < t.Scale; i++) abs *= 10;
                        System.Numerics.BigInteger big = new System.Numerics.BigInteger(Math.Truncate(abs));
                        byte[] mag = big.ToByteArray();
                        for (int i = 0; i < len - 1; i++) Byte(i < mag.Length ? mag[i] : 0);
                        break;
                    }
                case "sql_variant":
                    {
                        if (isNull) { Int32(0); break; }
                        // A long is cut to 32 bits and sent with the int base type, so a value
                        // outside the int range loses its high bits. SQL Server sends a bigint
                        // held in a sql_variant with the bigint base type.
                        if (v is long || v is int)
                        {
                            Int32(2 + 4); Byte(0x38); Byte(0); Int32((int)Values.ToLong(v));
                        }
                        else if (v is double)
                        {
                            Int32(2 + 8); Byte(0x3E); Byte(0); Bytes(BitConverter.GetBytes((double)v));
                        }
                        else
                        {
                            byte[] b = Encoding.Unicode.GetBytes(Values.ToText(v));
                            Int32(2 + 7 + b.Length); Byte(0xE7); Byte(7); Bytes(Collation); UInt16(Math.Max(b.Length, 2)); Bytes(b);
                        }
                        break;
                    }
                case "varchar": case "char": case "nvarchar": case "nchar":
                    {
                        byte[] b = null;
                        if (!isNull)
                        {
                            string s = Values.ToText(v);
                            if ((t.Name == "char" || t.Name == "nchar") && s.Length < t.Length) s = s.PadRight(t.Length);
                            b = t.IsUnicodeText ? Encoding.Unicode.GetBytes(s) : Ansi.GetBytes(s);
                        }
                        if (t.IsMax) Plp(b); else if (b == null) UInt16(0xFFFF); else { UInt16(b.Length); Bytes(b); }
                        break;
                    }
                case "varbinary": case "binary":
                    {
                        byte[] b = isNull ? null : Values.ToBytes(v);
                        if (t.IsMax) Plp(b); else if (b == null) UInt16(0xFFFF); else { UInt16(b.Length); Bytes(b); }
                        break;
                    }
                default: throw new InvalidOperationException("type " + t.Name);
            }
        }

        private void Plp(byte[] b)
        {
            if (b == null) { Int64(-1); return; }
            Int64(b.Length);
            if (b.Length > 0) { Int32(b.Length); Bytes(b); }
            Int32(0);
        }

        /// <summary>Sends the buffered stream as packets of the given type.</summary>
        public static void Send(Stream s, int type, byte[] data, int packetSize)
        {
            int max = Math.Max(512, packetSize) - 8;
            int offset = 0; byte id = 1;
            do
            {
                int n = Math.Min(max, data.Length - offset);
                bool last = offset + n >= data.Length;
                byte[] pkt = new byte[n + 8];
                pkt[0] = (byte)type; pkt[1] = (byte)(last ? 1 : 0);
                pkt[2] = (byte)((n + 8) >> 8); pkt[3] = (byte)((n + 8) & 0xFF);
                // In packets from SQL Server, bytes 4 and 5 of the header carry the session's
                // SPID. This stub always writes zero there.
                pkt[4] = 0; pkt[5] = 0; pkt[6] = id++; pkt[7] = 0;
                Buffer.BlockCopy(data, offset, pkt, 8, n);
                s.Write(pkt, 0, pkt.Length);
                offset += n;
            } while (offset < data.Length);
            s.Flush();
        }
    }

    /// <summary>Reads a TDS message payload.</summary>
    public sealed class TdsReader
    {
        public readonly byte[] Data;
        public int Pos;
        public TdsReader(byte[] data, int pos = 0) { Data = data; Pos = pos; }
        public bool Eof => Pos >= Data.Length;
        public byte Byte() => Data[Pos++];
        public int UInt16() { int v = Data[Pos] | (Data[Pos + 1] << 8); Pos += 2; return v; }
        public int Int32() { int v = BitConverter.ToInt32(Data, Pos); Pos += 4; return v; }
        public long Int64() { long v = BitConverter.ToInt64(Data, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n) { byte[] b = new byte[n]; Buffer.BlockCopy(Data, Pos, b, 0, n); Pos += n; return b; }
        public string Unicode(int chars) { string s = Encoding.Unicode.GetString(Data, Pos, chars * 2); Pos += chars * 2; return s; }
        public string BVarChar() => Unicode(Byte());
        public string UsVarChar() => Unicode(UInt16());

        /// <summary>Reads TYPE_INFO as sent by a client (RPC parameter or bulk column).</summary>
        public WireType TypeInfo()
        {
            var w = new WireType { Tds = Byte() };
            switch (w.Tds)
            {
                case 0x1F: case 0x30: case 0x32: case 0x34: case 0x38: case 0x3A: case 0x3B: case 0x3C: case 0x3D: case 0x3E: case 0x7A: case 0x7F:
                    w.Fixed = true; break;
                case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F:
                    w.MaxLen = Byte(); break;
                case 0x6A: case 0x6C:
                    w.MaxLen = Byte(); w.Precision = Byte(); w.Scale = Byte(); break;
                case 0x28: break;
                case 0x29: case 0x2A: case 0x2B: w.Scale = Byte(); break;
                case 0xA5: case 0xAD: w.MaxLen = UInt16(); w.Plp = w.MaxLen == 0xFFFF; break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                    w.MaxLen = UInt16(); Pos += 5; w.Plp = w.MaxLen == 0xFFFF; break;
                case 0x22: w.MaxLen = Int32(); w.Long = true; break;
                case 0x23: case 0x63: w.MaxLen = Int32(); Pos += 5; w.Long = true; break;
                case 0x62: w.MaxLen = Int32(); break;
                case 0xF1: { int schema = Byte(); if (schema != 0) { BVarChar(); BVarChar(); UsVarChar(); } w.Plp = true; break; }
                default: throw new NotSupportedException("TDS type 0x" + w.Tds.ToString("X2"));
            }
            return w;
        }

        /// <summary>Reads one value of the given wire type; returns null for NULL.</summary>
        public object Value(WireType w, bool inBulkRow = false)
        {
            if (w.Long)
            {
                if (inBulkRow)
                {
                    int ptr = Byte(); if (ptr == 0) return null; Pos += ptr + 8;
                }
                int len = Int32();
                if (len == -1 || (len == 0 && !inBulkRow && false)) return null;
                byte[] b = Bytes(len);
                return w.Tds == 0x22 ? (object)b : w.Tds == 0x63 ? Encoding.Unicode.GetString(b) : TdsWriter.Ansi.GetString(b);
            }
            if (w.Plp)
            {
                long total = Int64();
                if (total == -1) return null;
                var ms = new MemoryStream();
                while (true) { int chunk = Int32(); if (chunk == 0) break; ms.Write(Data, Pos, chunk); Pos += chunk; }
                return Decode(w.Tds, ms.ToArray());
            }
            if (w.Fixed)
            {
                switch (w.Tds)
                {
                    case 0x1F: return null;
                    case 0x30: return (long)Byte();
                    case 0x32: return (long)Byte();
                    case 0x34: return (long)(short)UInt16();
                    case 0x38: return (long)Int32();
                    case 0x7F: return Int64();
                    case 0x3B: { float f = BitConverter.ToSingle(Data, Pos); Pos += 4; return (double)f; }
                    case 0x3E: { double d = BitConverter.ToDouble(Data, Pos); Pos += 8; return d; }
                    case 0x3C: return Money(8);
                    case 0x7A: return Money(4);
                    case 0x3D: return DateTime8();
                    case 0x3A: { int days = UInt16(); int mins = UInt16(); return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(mins); }
                }
            }
            switch (w.Tds)
            {
                case 0xA5: case 0xAD: case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                    {
                        int len = UInt16();
                        if (len == 0xFFFF) return null;
                        return Decode(w.Tds, Bytes(len));
                    }
                case 0x62:
                    {
                        int len = Int32(); if (len == 0) return null;
                        int end = Pos + len;
                        byte bt = Byte(); int props = Byte();
                        var inner = new WireType { Tds = bt, Fixed = true };
                        object r;
                        if (bt == 0xE7 || bt == 0xA7 || bt == 0xEF || bt == 0xAF) { Pos += props; r = Decode(bt, Bytes(end - Pos)); }
                        else if (bt == 0xA5 || bt == 0xAD) { Pos += props; r = Bytes(end - Pos); }
                        else if (bt == 0x6A || bt == 0x6C) { Byte(); int sc = Byte(); r = DecimalBody(end - Pos, sc); }
                        else if (bt == 0x24) r = new Guid(Bytes(16));
                        else { Pos += props; r = Value(inner); }
                        Pos = end; return r;
                    }
            }
            int n = Byte();
            if (n == 0) return null;
            switch (w.Tds)
            {
                case 0x26:
                    if (n == 1) return (long)Byte();
                    if (n == 2) return (long)(short)UInt16();
                    if (n == 4) return (long)Int32();
                    return Int64();
                case 0x68: return (long)(Byte() != 0 ? 1 : 0);
                case 0x6D:
                    if (n == 4) { float f = BitConverter.ToSingle(Data, Pos); Pos += 4; return (double)f; }
                    { double d = BitConverter.ToDouble(Data, Pos); Pos += 8; return d; }
                case 0x6E: return Money(n);
                case 0x6F:
                    if (n == 4) { int days = UInt16(); int mins = UInt16(); return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(mins); }
                    return DateTime8();
                case 0x24: return new Guid(Bytes(16));
                case 0x6A: case 0x6C: return DecimalBody(n, w.Scale);
                case 0x28: return Date3();
                case 0x29: { long t = TimeBytes(n, w.Scale); return new DateTime(1900, 1, 1).AddTicks(t); }
                case 0x2A: { int tl = n - 3; long t = TimeBytes(tl, w.Scale); return Date3().AddTicks(t); }
                // The last two bytes of a datetimeoffset hold its offset in minutes. They are read
                // and dropped here, so the value comes back as a plain DateTime of its UTC time,
                // whereas SQL Server keeps the offset.
                case 0x2B: { int tl = n - 5; long t = TimeBytes(tl, w.Scale); DateTime d = Date3().AddTicks(t); UInt16(); return d; }
            }
            throw new NotSupportedException("TDS value 0x" + w.Tds.ToString("X2"));
        }

        private DateTime Date3()
        {
            int days = Data[Pos] | (Data[Pos + 1] << 8) | (Data[Pos + 2] << 16); Pos += 3;
            return new DateTime(1, 1, 1).AddDays(days);
        }

        private long TimeBytes(int len, int scale)
        {
            long v = 0;
            for (int i = 0; i < len; i++) v |= (long)Data[Pos + i] << (8 * i);
            Pos += len;
            for (int i = scale; i < 7; i++) v *= 10;
            return v;
        }

        private object DecimalBody(int n, int scale)
        {
            int sign = Byte();
            byte[] mag = Bytes(n - 1);
            byte[] m2 = new byte[mag.Length + 1]; Buffer.BlockCopy(mag, 0, m2, 0, mag.Length);
            var big = new System.Numerics.BigInteger(m2);
            decimal d = (decimal)big;
            for (int i = 0; i < scale; i++) d /= 10;
            return sign == 0 ? -d : d;
        }

        private decimal Money(int n)
        {
            long m;
            if (n == 4) m = Int32();
            else { long hi = Int32(); long lo = (uint)Int32(); m = (hi << 32) | lo; }
            return m / 10000m;
        }

        private DateTime DateTime8()
        {
            int days = Int32(); uint t = (uint)Int32();
            return new DateTime(1900, 1, 1).AddDays(days).AddTicks((long)Math.Round(t * (TimeSpan.TicksPerSecond / 300.0)));
        }

        private static object Decode(int tds, byte[] b)
        {
            switch (tds)
            {
                case 0xE7: case 0xEF: case 0xF1: return Encoding.Unicode.GetString(b);
                case 0xA7: case 0xAF: return TdsWriter.Ansi.GetString(b);
                default: return b;
            }
        }
    }

    public sealed class WireType
    {
        public int Tds; public int MaxLen; public int Precision; public int Scale; public bool Plp; public bool Fixed; public bool Long;

        /// <summary>The SQL Server type name used for the value (for DECLARE-like typing).</summary>
        public SqlType ToSqlType()
        {
            switch (Tds)
            {
                case 0x30: return new SqlType("tinyint");
                case 0x32: case 0x68: return new SqlType("bit");
                case 0x34: return new SqlType("smallint");
                case 0x38: return new SqlType("int");
                case 0x7F: return new SqlType("bigint");
                case 0x26: return new SqlType(MaxLen == 1 ? "tinyint" : MaxLen == 2 ? "smallint" : MaxLen == 8 ? "bigint" : "int");
                case 0x3B: return new SqlType("real");
                case 0x3E: return new SqlType("float");
                case 0x6D: return new SqlType(MaxLen == 4 ? "real" : "float");
                case 0x3C: case 0x7A: case 0x6E: return new SqlType("money");
                case 0x6A: case 0x6C: return new SqlType("decimal", 0, (byte)Precision, (byte)Scale);
                // All of these date and time parameter types become datetime here, so date, time,
                // datetime2 and datetimeoffset values lose the type and precision that SQL Server
                // keeps for them.
                case 0x3A: case 0x3D: case 0x6F: case 0x28: case 0x29: case 0x2A: case 0x2B: return new SqlType("datetime");
                case 0x24: return new SqlType("uniqueidentifier");
                case 0xA7: return new SqlType("varchar", Plp ? -1 : MaxLen);
                case 0xAF: return new SqlType("char", MaxLen);
                case 0xE7: return new SqlType("nvarchar", Plp ? -1 : MaxLen / 2);
                case 0xEF: return new SqlType("nchar", MaxLen / 2);
                case 0xA5: return new SqlType("varbinary", Plp ? -1 : MaxLen);
                case 0xAD: return new SqlType("binary", MaxLen);
                case 0x22: return new SqlType("varbinary", -1);
                case 0x23: return new SqlType("varchar", -1);
                case 0x63: case 0xF1: return new SqlType("nvarchar", -1);
                case 0x62: return new SqlType("sql_variant");
            }
            return new SqlType("nvarchar", -1);
        }
    }
}
