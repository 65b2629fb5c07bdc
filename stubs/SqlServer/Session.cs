// Stands in for Microsoft SQL Server: one client connection (PRELOGIN, LOGIN7, batches, RPC, transactions, bulk load).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    public sealed class Var
    {
        public SqlType Type; public object Value; public bool Output;
        public Var(SqlType t, object v) { Type = t; Value = v; }
    }

    public sealed class RpcParam { public string Name; public WireType Wire; public object Value; public bool Output; }

    public sealed partial class Session : IDisposable
    {
        private readonly Server srv;
        private readonly TcpClient client;
        private readonly Stream net;
        private int packetSize = 4096;
        private uint tdsVersion = 0x74000004;
        public readonly int Spid;
        public TdsWriter Out = new TdsWriter();

        public string LoginName;
        public bool IsWindows;
        public string LoginDb;
        public string Db;
        public Db Conn;

        public Session(Server server, TcpClient c)
        {
            srv = server; client = c; net = c.GetStream(); Spid = server.NextSpid();
        }

        /// <summary>A session with no client, as SQL Server Agent uses to run job steps.</summary>
        public Session(Server server, string login, string db)
        {
            srv = server; Spid = server.NextSpid();
            LoginName = login; IsSysadmin = true; LoginDb = db;
            OpenDatabase(db);
        }

        public void Dispose()
        {
            try { Conn?.Dispose(); } catch { }
            try { client?.Close(); } catch { }
        }

        private bool ReadMessage(out int type, out int status, out byte[] payload)
        {
            var ms = new MemoryStream();
            type = 0; status = 0; payload = null;
            byte[] hdr = new byte[8];
            while (true)
            {
                if (!ReadExact(hdr, 8)) return false;
                type = hdr[0];
                int st = hdr[1];
                status |= st & ~1;
                int len = (hdr[2] << 8) | hdr[3];
                byte[] body = new byte[len - 8];
                if (!ReadExact(body, body.Length)) return false;
                ms.Write(body, 0, body.Length);
                if ((st & 1) != 0) break;
            }
            payload = ms.ToArray();
            return true;
        }

        private bool ReadExact(byte[] b, int n)
        {
            int off = 0;
            while (off < n)
            {
                int r = net.Read(b, off, n - off);
                if (r <= 0) return false;
                off += r;
            }
            return true;
        }

        private void Flush()
        {
            if (Environment.GetEnvironmentVariable("SQLSTANDIN_HEX") == "1") Console.WriteLine("[" + Spid + "] OUT " + BitConverter.ToString(Out.ToArray()));
            TdsWriter.Send(net, 0x04, Out.ToArray(), packetSize);
            Out.Clear();
        }

        public void Run()
        {
            try
            {
                while (ReadMessage(out int type, out int status, out byte[] payload))
                {
                    if ((status & 0x08) != 0 || (status & 0x10) != 0) ResetConnection((status & 0x10) != 0);
                    switch (type)
                    {
                        case 0x12: PreLogin(payload); break;
                        case 0x10: if (!Login7(payload)) return; break;
                        case 0x01: SqlBatch(payload); break;
                        case 0x03: Rpc(payload); break;
                        case 0x0E: TransactionManager(payload); break;
                        case 0x07: BulkLoadMessage(payload); break;
                        // An attention gets an immediate DONE with the attention bit. A batch
                        // always runs to its end on this thread before the next message is read,
                        // so nothing is cancelled part-way through as SQL Server would do.
                        case 0x06: Out.Done(0xFD, 0x20, 0, 0); Flush(); break;
                        default:
                            Out.Message(true, 50000, 1, 16, "Unsupported TDS message type " + type + ".", "STANDIN", "", 1);
                            Out.Done(0xFD, 0x02, 0, 0); Flush(); break;
                    }
                }
            }
            catch (IOException) { }
            catch (Exception ex) { Console.Error.WriteLine("session " + Spid + ": " + ex); }
            finally
            {
                try { if (SqliteTx) Conn.Exec("ROLLBACK"); } catch { }
            }
        }

        // ------------------------------------------------------------ login

        private void PreLogin(byte[] p)
        {
            // The client's PRELOGIN options in p are ignored and the same fixed reply is sent
            // every time, whereas SQL Server answers according to what the client asked for, such
            // as its encryption request.
            var w = new TdsWriter();
            // option table: VERSION, ENCRYPTION, INSTOPT, THREADID, MARS, terminator
            int headerLen = 5 * 5 + 1;
            var data = new List<byte>();
            var opts = new List<(int, byte[])>
            {
                (0, new byte[] { 13, 0, 0x13, 0xA2, 0, 0 }),
                (1, new byte[] { 2 }),
                (2, new byte[] { 0 }),
                (3, new byte[] { 0, 0, 0, 0 }),
                (4, new byte[] { 0 }),
            };
            int off = headerLen;
            foreach (var (tok, val) in opts)
            {
                w.Byte(tok); w.Byte(off >> 8); w.Byte(off & 0xFF); w.Byte(val.Length >> 8); w.Byte(val.Length & 0xFF);
                off += val.Length;
            }
            w.Byte(0xFF);
            foreach (var (tok, val) in opts) w.Bytes(val);
            TdsWriter.Send(net, 0x04, w.ToArray(), 4096);
        }

        private static string LoginString(byte[] p, int at)
        {
            int off = p[at] | (p[at + 1] << 8); int len = p[at + 2] | (p[at + 3] << 8);
            if (len == 0) return "";
            return Encoding.Unicode.GetString(p, off, len * 2);
        }

        private bool Login7(byte[] p)
        {
            tdsVersion = BitConverter.ToUInt32(p, 4);
            int reqPacket = BitConverter.ToInt32(p, 8);
            if (reqPacket >= 512 && reqPacket <= 32767) packetSize = reqPacket;
            bool integrated = (p[25] & 0x80) != 0;
            string user = LoginString(p, 40);
            int pwOff = p[44] | (p[45] << 8), pwLen = p[46] | (p[47] << 8);
            byte[] pw = new byte[pwLen * 2];
            for (int k = 0; k < pw.Length; k++)
            {
                byte b = (byte)(p[pwOff + k] ^ 0xA5);
                pw[k] = (byte)(((b & 0x0F) << 4) | ((b & 0xF0) >> 4));
            }
            string password = Encoding.Unicode.GetString(pw);
            string database = LoginString(p, 68);
            if (Program.Verbose) Console.WriteLine("[" + Spid + "] LOGIN7 tds=" + tdsVersion.ToString("X8") + " user='" + user + "' integrated=" + integrated + " db='" + database + "'");

            Login login;
            // Integrated login runs no SSPI exchange. Any client that asks for it is accepted as
            // the account running this process and made sysadmin, while SQL Server authenticates
            // the client's own Windows identity and applies that login's rights.
            if (integrated)
            {
                LoginName = Environment.MachineName + "\\" + Environment.UserName;
                IsWindows = true;
                login = srv.FindLogin(LoginName) ?? new Login { Name = LoginName, IsWindows = true, Sysadmin = true, DefaultDb = "master" };
                login.Sysadmin = true;
            }
            else
            {
                login = srv.FindLogin(user);
                if (login == null || login.IsWindows || login.Password != password)
                {
                    LoginFailed(user, 18456, "Login failed for user '" + user + "'.");
                    return false;
                }
                LoginName = login.Name;
            }
            IsSysadmin = login.Sysadmin;
            string db = string.IsNullOrEmpty(database) ? (login.DefaultDb ?? "master") : database;
            string found = srv.FindDatabase(db);
            if (found == null || !HasDbAccess(found))
            {
                Out.Message(true, 4060, 1, 11, "Cannot open database \"" + db + "\" requested by the login. The login failed.", "STANDIN", "", 1);
                LoginFailed(integrated ? LoginName : user, 18456, "Login failed for user '" + (integrated ? LoginName : user) + "'.");
                return false;
            }
            OpenDatabase(found);
            LoginDb = found;
            Out.EnvChange(1, found, "master");
            Out.Message(false, 5701, 2, 0, "Changed database context to '" + found + "'.", "STANDIN", "", 1);
            Out.EnvChangeBytes(7, TdsWriter.Collation, null);
            Out.EnvChange(2, "us_english", "");
            Out.Message(false, 5703, 1, 0, "Changed language setting to us_english.", "STANDIN", "", 1);
            uint ver = tdsVersion >= 0x74000004 ? 0x74000004 : tdsVersion;
            Out.Token(0xAD, w =>
            {
                w.Byte(1);
                w.Byte((int)(ver >> 24)); w.Byte((int)(ver >> 16) & 0xFF); w.Byte((int)(ver >> 8) & 0xFF); w.Byte((int)ver & 0xFF);
                w.BVarChar("Microsoft SQL Server");
                w.Byte(13); w.Byte(0); w.Byte(0x13); w.Byte(0xA2);
            });
            Out.EnvChange(4, packetSize.ToString(), "4096");
            Out.Done(0xFD, 0, 0, 0);
            Flush();
            return true;
        }

        private void LoginFailed(string user, int number, string msg)
        {
            Out.Message(true, number, 1, 14, msg, "STANDIN", "", 1);
            Out.Done(0xFD, 0x02, 0, 0);
            Flush();
        }

        // ------------------------------------------------------------ requests

        private static int SkipAllHeaders(byte[] p)
        {
            if (p.Length < 4) return 0;
            int total = BitConverter.ToInt32(p, 0);
            // ALL_HEADERS is present for TDS 7.2+: its length covers itself
            if (total >= 4 && total <= p.Length && total < 1024) return total;
            return 0;
        }

        private void SqlBatch(byte[] p)
        {
            int off = SkipAllHeaders(p);
            string sql = Encoding.Unicode.GetString(p, off, p.Length - off);
            if (Program.Verbose) Console.WriteLine("[" + Spid + "] BATCH " + Shorten(sql));
            InProc = false;
            try
            {
                if (IsInsertBulk(sql)) { Out.Done(0xFD, 0, 0, 0); Flush(); return; }
                ExecuteBatch(sql, new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase));
                Out.Done(0xFD, 0, 0, 0);
            }
            catch (Exception ex)
            {
                WriteError(ex);
                Out.Done(0xFD, 0x02, 0, 0);
            }
            Flush();
        }

        public static string Shorten(string s)
        {
            s = s.Replace("\r", " ").Replace("\n", " ");
            return s.Length > 300 ? s.Substring(0, 300) + "..." : s;
        }

        public void WriteError(Exception ex)
        {
            if (ex is SqlError se)
            {
                Out.Message(true, se.Number, 1, se.Class, se.Message, "STANDIN", CurrentProc ?? "", 1);
            }
            else
            {
                Console.Error.WriteLine("[" + Spid + "] internal: " + ex);
                Out.Message(true, 50000, 1, 16, ex.Message, "STANDIN", CurrentProc ?? "", 1);
            }
            if (Program.Verbose) Console.WriteLine("[" + Spid + "] ERROR " + ex.Message);
        }

        private void Rpc(byte[] p)
        {
            var r = new TdsReader(p, SkipAllHeaders(p));
            while (!r.Eof)
            {
                string proc;
                int nameLen = r.UInt16();
                if (nameLen == 0xFFFF)
                {
                    int id = r.UInt16();
                    proc = id == 10 ? "sp_executesql" : id == 13 ? "sp_prepexec" : id == 12 ? "sp_execute" : id == 11 ? "sp_prepare" : id == 15 ? "sp_unprepare" : "#" + id;
                }
                else proc = r.Unicode(nameLen);
                r.UInt16(); // option flags
                var ps = new List<RpcParam>();
                while (!r.Eof && r.Data[r.Pos] != 0xFF && r.Data[r.Pos] != 0x80 && r.Data[r.Pos] != 0xFE)
                {
                    var rp = new RpcParam { Name = r.BVarChar() };
                    int flags = r.Byte();
                    rp.Output = (flags & 1) != 0;
                    rp.Wire = r.TypeInfo();
                    rp.Value = r.Value(rp.Wire);
                    ps.Add(rp);
                }
                bool more = !r.Eof;
                if (more) r.Byte();
                if (Program.Verbose) Console.WriteLine("[" + Spid + "] RPC " + proc + " " + string.Join(", ", ps.ConvertAll(x => x.Name + "=" + Shorten(Values.ToText(Values.ToStorage(x.Value)) ?? "NULL"))));
                InProc = true;
                try
                {
                    ExecuteRpc(proc, ps);
                }
                catch (Exception ex)
                {
                    WriteError(ex);
                    Out.Done(0xFE, 0x02, 0, 0);
                }
                if (!more) break;
            }
            Flush();
        }

        // ------------------------------------------------------------ transactions

        public int TranCount;
        public bool SqliteTx;
        private long txDescriptor;
        private static long txCounter;

        public void EnsureTx()
        {
            // SQLite locks the whole database file for writing, so while this transaction writes,
            // other sessions cannot write to the same database, whereas SQL Server locks rows or
            // ranges.
            if (TranCount > 0 && !SqliteTx)
            {
                // REPEATABLE READ and SERIALIZABLE take the database's write lock up front
                Conn.Exec(Isolation >= 3 && Isolation != 5 ? "BEGIN IMMEDIATE" : "BEGIN");
                SqliteTx = true;
            }
        }

        public void BeginTran()
        {
            TranCount++;
            if (TranCount == 1)
            {
                txDescriptor = System.Threading.Interlocked.Increment(ref txCounter);
                Out.EnvChangeBytes(8, BitConverter.GetBytes(txDescriptor), null);
            }
        }

        public void CommitTran()
        {
            if (TranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            TranCount--;
            if (TranCount == 0)
            {
                if (SqliteTx) { SqliteTx = false; Conn.Exec("COMMIT"); }
                Out.EnvChangeBytes(9, null, BitConverter.GetBytes(txDescriptor));
            }
        }

        public void RollbackTran()
        {
            if (TranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            TranCount = 0;
            if (SqliteTx) { SqliteTx = false; try { Conn.Exec("ROLLBACK"); } catch { } }
            Out.EnvChangeBytes(10, null, BitConverter.GetBytes(txDescriptor));
        }

        private void TransactionManager(byte[] p)
        {
            var r = new TdsReader(p, SkipAllHeaders(p));
            int req = r.UInt16();
            if (Program.Verbose) Console.WriteLine("[" + Spid + "] TM " + req);
            try
            {
                switch (req)
                {
                    case 5: // begin
                        if (!r.Eof) { int iso = r.Byte(); if (iso != 0) Isolation = iso; }
                        BeginTran();
                        break;
                    case 7: // commit
                        {
                            if (!r.Eof) r.BVarChar();
                            bool again = !r.Eof && (r.Byte() & 1) != 0;
                            CommitTran();
                            if (again) { if (!r.Eof) { int iso = r.Byte(); if (iso != 0) Isolation = iso; } BeginTran(); }
                            break;
                        }
                    case 8: // rollback
                        {
                            string name = r.Eof ? "" : r.BVarChar();
                            bool again = !r.Eof && (r.Byte() & 1) != 0;
                            if (!string.IsNullOrEmpty(name) && TranCount > 0 && SqliteTx) Conn.Exec("ROLLBACK TO " + TokUtil.QId(name));
                            else RollbackTran();
                            if (again) { if (!r.Eof) { int iso = r.Byte(); if (iso != 0) Isolation = iso; } BeginTran(); }
                            break;
                        }
                    case 9: // save
                        {
                            string name = r.BVarChar();
                            EnsureTx();
                            Conn.Exec("SAVEPOINT " + TokUtil.QId(name));
                            break;
                        }
                    default:
                        // Every request other than begin, commit, rollback and save is refused,
                        // including enlisting in a distributed transaction, which SQL Server
                        // accepts through MSDTC.
                        throw new SqlError(8517, "Distributed transactions are not supported by this server.");
                }
                Out.Done(0xFD, 0, 0, 0);
            }
            catch (Exception ex)
            {
                WriteError(ex);
                Out.Done(0xFD, 0x02, 0, 0);
            }
            Flush();
        }

        private void ResetConnection(bool keepTran)
        {
            if (!keepTran && TranCount > 0)
            {
                TranCount = 0;
                if (SqliteTx) { SqliteTx = false; try { Conn.Exec("ROLLBACK"); } catch { } }
            }
            ResetOptions();
            DropTempTables();
            if (!string.Equals(Db, LoginDb, StringComparison.OrdinalIgnoreCase) && TranCount == 0) OpenDatabase(LoginDb);
        }
    }
}
