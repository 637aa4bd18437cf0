// SQL Server stand-in (stubs/SqlServer): one client connection speaking TDS 7.4 as Mono's
// SqlClient does: PRELOGIN (no encryption), LOGIN7, SQL batches, RPC (sp_executesql with its
// parameters, or a stored procedure of the catalog, with OUTPUT values and the RETURN status; an
// unknown name gets error 2812), transaction manager requests, attention.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// 一个客户端连接的 TDS 会话
    /// </summary>
    public class TdsSession
    {
        // Chinese_PRC_CI_AS: LCID 0x0804, case-insensitive, code page 936.
        private static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
        private static readonly Encoding Ansi = GetAnsi();
        private static long nextTransaction;

        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly SqlEngine engine;
        private int packetSize = 4096;
        private byte[] transactionId = new byte[8];

        public TdsSession(TcpClient client, string dbFile)
        {
            this.client = client;
            stream = client.GetStream();
            engine = new SqlEngine(dbFile);
        }

        private static Encoding GetAnsi()
        {
            try { return Encoding.GetEncoding(936); }
            catch { return Encoding.UTF8; }
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte type, status;
                    byte[] msg = ReadMessage(out type, out status);
                    if (msg == null) break;
                    if ((status & 0x08) != 0 || (status & 0x10) != 0)
                    {
                        // Connection reset by the pool: an open transaction and temp tables end.
                        engine.Reset();
                    }
                    switch (type)
                    {
                        case 0x12: Prelogin(); break;
                        case 0x10: Login(msg); break;
                        case 0x01: Batch(msg); break;
                        case 0x03: Rpc(msg); break;
                        case 0x0E: TransactionRequest(msg); break;
                        // Each request runs to its end before the next message is read, so an
                        // attention only gets its acknowledgement here and cancels nothing,
                        // whereas SQL Server stops the request that is still running.
                        case 0x06: Send(Done(0xFD, 0x0020, 0, 0)); break;
                        default:
                            Send(Error(new SqlError(50000, "Unsupported TDS request type " + type)).Concat(Done(0xFD, 0x0002, 0, 0)).ToArray());
                            break;
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
            finally
            {
                engine.Dispose();
                client.Close();
            }
        }

        #region 包
        private byte[] ReadMessage(out byte type, out byte status)
        {
            MemoryStream ms = new MemoryStream();
            type = 0;
            status = 0;
            byte[] header = new byte[8];
            while (true)
            {
                if (!ReadFull(header, 8)) return null;
                type = header[0];
                status |= header[1];
                int length = (header[2] << 8) | header[3];
                byte[] body = new byte[length - 8];
                if (!ReadFull(body, body.Length)) return null;
                ms.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0) return ms.ToArray();
            }
        }

        private bool ReadFull(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;
        }

        private void Send(byte[] data)
        {
            int max = packetSize - 8;
            int offset = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(max, data.Length - offset);
                byte[] packet = new byte[n + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(offset + n >= data.Length ? 0x01 : 0x00);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                // The SPID field is fixed at 0x0033 for every session, where SQL Server puts each
                // session's own id.
                packet[5] = 0x33;
                packet[6] = id++;
                Buffer.BlockCopy(data, offset, packet, 8, n);
                stream.Write(packet, 0, packet.Length);
                offset += n;
            }
            while (offset < data.Length);
            stream.Flush();
        }
        #endregion

        #region 登录
        private void Prelogin()
        {
            // Options: VERSION, ENCRYPTION = 2 (not supported), INSTOPT, THREADID, MARS, terminator.
            byte[][] values = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            MemoryStream ms = new MemoryStream();
            int offset = values.Length * 5 + 1;
            for (int i = 0; i < values.Length; i++)
            {
                ms.WriteByte((byte)i);
                ms.WriteByte((byte)(offset >> 8));
                ms.WriteByte((byte)offset);
                ms.WriteByte(0);
                ms.WriteByte((byte)values[i].Length);
                offset += values[i].Length;
            }
            ms.WriteByte(0xFF);
            foreach (byte[] v in values) ms.Write(v, 0, v.Length);
            Send(ms.ToArray());
        }

        /// <summary>
        /// The user name and password in LOGIN7 are never read, so every login succeeds and any
        /// database name is accepted; SQL Server checks both and fails the login when they are
        /// wrong.
        /// </summary>
        private void Login(byte[] msg)
        {
            packetSize = Math.Max(512, Math.Min(32767, BitConverter.ToInt32(msg, 8)));
            int dbOffset = BitConverter.ToUInt16(msg, 68), dbLength = BitConverter.ToUInt16(msg, 70);
            string database = dbLength > 0 ? Encoding.Unicode.GetString(msg, dbOffset, dbLength * 2) : "master";
            TokenWriter w = new TokenWriter();
            w.EnvChange(1, BVarChar(database), BVarChar("master"));
            w.EnvChange(7, BVarByte(Collation), new byte[] { 0 });
            w.EnvChange(4, BVarChar(packetSize.ToString()), BVarChar("4096"));
            TokenWriter ack = new TokenWriter();
            ack.Byte(0x01);
            ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            ack.Bytes(BVarChar("Microsoft SQL Server"));
            ack.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
            w.Byte(0xAD);
            w.UShort(ack.Length);
            w.Bytes(ack.ToArray());
            w.Bytes(Done(0xFD, 0, 0, 0));
            Send(w.ToArray());
        }
        #endregion

        #region 请求
        private static int SkipHeaders(byte[] msg)
        {
            return (int)BitConverter.ToUInt32(msg, 0);
        }

        private void Batch(byte[] msg)
        {
            int pos = SkipHeaders(msg);
            string sql = Encoding.Unicode.GetString(msg, pos, msg.Length - pos);
            List<StatementResult> results = new List<StatementResult>();
            SqlError error = Run(() => engine.Execute(sql, null, results));
            Respond(results, error, false, 0, null);
        }

        private static SqlError Run(Action action)
        {
            try
            {
                action();
                return null;
            }
            catch (SqlError e)
            {
                return e;
            }
            catch (Exception e)
            {
                return new SqlError(50000, e.Message);
            }
        }

        /// <summary>
        /// 回复：每条语句一个结果集或行数（DONE / DONEINPROC），出错时 ERROR；
        /// RPC 另有 RETURNSTATUS、OUTPUT 参数的 RETURNVALUE 与 DONEPROC
        /// </summary>
        private void Respond(List<StatementResult> results, SqlError error, bool inProc, int returnStatus, List<RpcArg> args)
        {
            TokenWriter w = new TokenWriter();
            byte doneToken = inProc ? (byte)0xFF : (byte)0xFD;
            for (int i = 0; i < results.Count; i++)
            {
                StatementResult r = results[i];
                ushort status = (ushort)(i < results.Count - 1 || error != null || inProc ? 0x0001 : 0);
                if (r.Columns != null)
                {
                    WriteResult(w, r);
                    w.Bytes(Done(doneToken, (ushort)(status | 0x0010), 0xC1, r.RowCount));
                }
                else if (r.RowCount >= 0)
                {
                    w.Bytes(Done(doneToken, (ushort)(status | 0x0010), 0xC3, r.RowCount));
                }
                else
                {
                    w.Bytes(Done(doneToken, status, 0, 0));
                }
            }
            if (error != null)
            {
                w.Bytes(Error(error));
            }
            if (inProc)
            {
                w.Byte(0x79);
                w.Int(error == null ? returnStatus : -6);
                for (int i = 0; error == null && args != null && i < args.Count; i++)
                {
                    if (args[i].Output) WriteReturnValue(w, i, args[i]);
                }
                w.Bytes(Done(0xFE, (ushort)(error != null ? 0x0002 : 0), 0, 0));
            }
            else if (error != null || results.Count == 0)
            {
                w.Bytes(Done(0xFD, (ushort)(error != null ? 0x0002 : 0), 0, 0));
            }
            Send(w.ToArray());
        }

        /// <summary>
        /// RPC 的一个参数：值、是否 OUTPUT、送来时的类型（OUTPUT 值按此类型送回）
        /// </summary>
        private class RpcArg : ProcArg
        {
            public byte Type, Length, Precision, Scale;
        }

        private void Rpc(byte[] msg)
        {
            int pos = SkipHeaders(msg);
            ushort nameLength = BitConverter.ToUInt16(msg, pos);
            pos += 2;
            string name;
            if (nameLength == 0xFFFF)
            {
                ushort id = BitConverter.ToUInt16(msg, pos);
                pos += 2;
                // Only the procedure id of sp_executesql is mapped. Any other id, which SQL Server
                // maps to a system procedure such as sp_prepare or sp_execute, becomes a name the
                // catalog does not hold, so the call ends in error 2812.
                name = id == 10 ? "sp_executesql" : "sp_procid_" + id;
            }
            else
            {
                name = Encoding.Unicode.GetString(msg, pos, nameLength * 2);
                pos += nameLength * 2;
            }
            pos += 2;
            List<RpcArg> args = new List<RpcArg>();
            try
            {
                // Parameters stop at a batch flag byte. Any further RPC requests packed after it
                // in the same message are not run, whereas SQL Server runs each of them in turn.
                while (pos < msg.Length && msg[pos] != 0xFF && msg[pos] != 0x80)
                {
                    int n = msg[pos++];
                    RpcArg a = new RpcArg { Name = n > 0 ? Encoding.Unicode.GetString(msg, pos, n * 2) : null };
                    pos += n * 2;
                    a.Output = (msg[pos++] & 0x01) != 0;
                    a.Type = msg[pos];
                    if (pos + 3 < msg.Length)
                    {
                        a.Length = msg[pos + 1];
                        a.Precision = msg[pos + 2];
                        a.Scale = msg[pos + 3];
                    }
                    a.Value = ReadValue(msg, ref pos);
                    args.Add(a);
                }
            }
            catch (Exception e)
            {
                Send(Error(new SqlError(8016, "The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. " + e.Message)).Concat(Done(0xFE, 0x0002, 0, 0)).ToArray());
                return;
            }
            List<StatementResult> results = new List<StatementResult>();
            int returnStatus = 0;
            List<RpcArg> passed = args;
            SqlError error = Run(() =>
            {
                Procedure p;
                if (ProcedureCatalog.Bare(name).Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) && args.Count > 0)
                {
                    // The statement's parameters are variables of the batch, typed by the declaration.
                    p = ProcedureCatalog.ExecuteSql(Convert.ToString(args[0].Value), args.Count > 1 ? Convert.ToString(args[1].Value) : null);
                    passed = args.Skip(2).ToList();
                }
                else
                {
                    p = ProcedureCatalog.Get(name);
                }
                returnStatus = engine.Call(p, passed.Cast<ProcArg>().ToList(), results);
            });
            Respond(results, error, true, returnStatus, passed);
        }

        private void TransactionRequest(byte[] msg)
        {
            int pos = SkipHeaders(msg);
            ushort request = BitConverter.ToUInt16(msg, pos);
            TokenWriter w = new TokenWriter();
            try
            {
                // Only begin, commit and rollback change anything. Any other transaction manager
                // request, such as a save point, gets a plain DONE here, while SQL Server acts on
                // it. The isolation level and name sent with a begin request are not read.
                switch (request)
                {
                    case 5:
                        engine.Begin();
                        transactionId = BitConverter.GetBytes(System.Threading.Interlocked.Increment(ref nextTransaction));
                        w.EnvChange(8, BVarByte(transactionId), new byte[] { 0 });
                        break;
                    case 7:
                        engine.Commit();
                        w.EnvChange(9, new byte[] { 0 }, BVarByte(transactionId));
                        break;
                    case 8:
                        engine.Rollback();
                        w.EnvChange(10, new byte[] { 0 }, BVarByte(transactionId));
                        break;
                }
                w.Bytes(Done(0xFD, 0, 0, 0));
            }
            catch (Exception e)
            {
                w = new TokenWriter();
                // Every failure here is sent as error 1205 with state 1 and class 13, whatever its
                // cause, where SQL Server reports the error that actually occurred.
                w.Bytes(Error(new SqlError(1205, e.Message, 1, 13)));
                w.Bytes(Done(0xFD, 0x0002, 0, 0));
            }
            Send(w.ToArray());
        }
        #endregion

        #region 参数值
        private static object ReadValue(byte[] m, ref int p)
        {
            byte type = m[p++];
            switch (type)
            {
                case 0x1F: return DBNull.Value;
                case 0x30: return (long)m[p++];
                case 0x32: return m[p++] != 0;
                case 0x34: p += 2; return (long)BitConverter.ToInt16(m, p - 2);
                case 0x38: p += 4; return (long)BitConverter.ToInt32(m, p - 4);
                case 0x7F: p += 8; return BitConverter.ToInt64(m, p - 8);
                case 0x3B: p += 4; return (double)BitConverter.ToSingle(m, p - 4);
                case 0x3E: p += 8; return BitConverter.ToDouble(m, p - 8);
                case 0x3D: p += 8; return DateTimeValue(m, p - 8, 8);
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                    {
                        p++; // max length
                        int len = m[p++];
                        p += len;
                        if (len == 0) return DBNull.Value;
                        int at = p - len;
                        switch (type)
                        {
                            case 0x26: return len == 1 ? m[at] : len == 2 ? BitConverter.ToInt16(m, at) : len == 4 ? BitConverter.ToInt32(m, at) : BitConverter.ToInt64(m, at);
                            case 0x68: return m[at] != 0;
                            case 0x6D: return len == 4 ? BitConverter.ToSingle(m, at) : BitConverter.ToDouble(m, at);
                            case 0x6E:
                                long money = len == 4 ? BitConverter.ToInt32(m, at) : ((long)BitConverter.ToInt32(m, at) << 32) | BitConverter.ToUInt32(m, at + 4);
                                return money / 10000m;
                            case 0x6F: return DateTimeValue(m, at, len);
                            default: byte[] g = new byte[16]; Buffer.BlockCopy(m, at, g, 0, 16); return new Guid(g);
                        }
                    }
                case 0x6A: case 0x6C:
                    {
                        p += 2; // max length, precision
                        int scale = m[p++];
                        int len = m[p++];
                        p += len;
                        if (len == 0) return DBNull.Value;
                        byte[] mag = new byte[len];
                        Buffer.BlockCopy(m, p - len + 1, mag, 0, len - 1);
                        decimal v = (decimal)new BigInteger(mag);
                        for (int i = 0; i < scale; i++) v /= 10;
                        return m[p - len] == 1 ? v : -v;
                    }
                case 0x28:
                    {
                        int len = m[p++];
                        p += len;
                        return len == 0 ? (object)DBNull.Value : new DateTime(1, 1, 1).AddDays(m[p - 3] | m[p - 2] << 8 | m[p - 1] << 16);
                    }
                case 0x29: case 0x2A: case 0x2B:
                    {
                        int scale = m[p++];
                        int len = m[p++];
                        p += len;
                        if (len == 0) return DBNull.Value;
                        int timeLen = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                        long ticks = 0;
                        for (int i = timeLen - 1; i >= 0; i--) ticks = ticks << 8 | m[p - len + i];
                        for (int i = scale; i < 7; i++) ticks *= 10;
                        if (type == 0x29) return new TimeSpan(ticks).ToString();
                        int at = p - len + timeLen;
                        return new DateTime(1, 1, 1).AddDays(m[at] | m[at + 1] << 8 | m[at + 2] << 16).AddTicks(ticks);
                    }
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD: case 0xF1:
                    {
                        int max = 0xFFFF;
                        if (type == 0xF1)
                        {
                            // xml bound to a schema collection is refused here, which SQL Server
                            // accepts.
                            if (m[p++] != 0) throw new NotSupportedException("xml schema");
                        }
                        else
                        {
                            max = BitConverter.ToUInt16(m, p);
                            p += 2;
                        }
                        bool text = type != 0xA5 && type != 0xAD;
                        if (text && type != 0xF1) p += 5;
                        byte[] data;
                        if (max == 0xFFFF)
                        {
                            ulong total = BitConverter.ToUInt64(m, p);
                            p += 8;
                            if (total == ulong.MaxValue) return DBNull.Value;
                            MemoryStream ms = new MemoryStream();
                            while (true)
                            {
                                int chunk = BitConverter.ToInt32(m, p);
                                p += 4;
                                if (chunk == 0) break;
                                ms.Write(m, p, chunk);
                                p += chunk;
                            }
                            data = ms.ToArray();
                        }
                        else
                        {
                            int len = BitConverter.ToUInt16(m, p);
                            p += 2;
                            if (len == 0xFFFF) return DBNull.Value;
                            data = new byte[len];
                            Buffer.BlockCopy(m, p, data, 0, len);
                            p += len;
                        }
                        if (!text) return data;
                        return type == 0xA7 || type == 0xAF ? Ansi.GetString(data) : Encoding.Unicode.GetString(data);
                    }
                case 0x23: case 0x63: case 0x22:
                    {
                        p += 4;
                        if (type != 0x22) p += 5;
                        int len = BitConverter.ToInt32(m, p);
                        p += 4;
                        if (len == -1) return DBNull.Value;
                        p += len;
                        if (type == 0x22) { byte[] b = new byte[len]; Buffer.BlockCopy(m, p - len, b, 0, len); return b; }
                        return type == 0x23 ? Ansi.GetString(m, p - len, len) : Encoding.Unicode.GetString(m, p - len, len);
                    }
                // Types not listed are refused, such as sql_variant, table-valued parameters and
                // user-defined types, and the RPC then ends with error 8016; SQL Server accepts
                // them.
                default:
                    throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
            }
        }

        private static DateTime DateTimeValue(byte[] m, int at, int len)
        {
            DateTime basis = new DateTime(1900, 1, 1);
            if (len == 4) return basis.AddDays(BitConverter.ToUInt16(m, at)).AddMinutes(BitConverter.ToUInt16(m, at + 2));
            return basis.AddDays(BitConverter.ToInt32(m, at)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(m, at + 4) * 10 / 3.0));
        }
        #endregion

        #region 令牌
        private static byte[] BVarChar(string s)
        {
            byte[] b = Encoding.Unicode.GetBytes(s);
            return new[] { (byte)s.Length }.Concat(b).ToArray();
        }

        private static byte[] BVarByte(byte[] b)
        {
            return new[] { (byte)b.Length }.Concat(b).ToArray();
        }

        private static byte[] Done(byte token, ushort status, ushort curCmd, long count)
        {
            TokenWriter w = new TokenWriter();
            w.Byte(token);
            w.UShort(status);
            w.UShort(curCmd);
            w.Bytes(BitConverter.GetBytes(count));
            return w.ToArray();
        }

        private static byte[] Error(SqlError e)
        {
            TokenWriter body = new TokenWriter();
            body.Int(e.Number);
            body.Byte(e.State);
            body.Byte(e.Class);
            string msg = e.Message.Length > 4000 ? e.Message.Substring(0, 4000) : e.Message;
            body.UShort(msg.Length);
            body.Bytes(Encoding.Unicode.GetBytes(msg));
            // The server name is a fixed text, the procedure name is always empty and the line
            // number is always 1, where SQL Server gives the procedure and line at which the error
            // arose.
            body.Bytes(BVarChar("ZenleRix"));
            body.Bytes(BVarChar(""));
            body.Int(1);
            TokenWriter w = new TokenWriter();
            w.Byte(0xAA);
            w.UShort(body.Length);
            w.Bytes(body.ToArray());
            Console.Error.WriteLine("error {0}: {1}", e.Number, msg);
            return w.ToArray();
        }

        /// <summary>
        /// COLMETADATA 与各行
        /// </summary>
        private static void WriteResult(TokenWriter w, StatementResult r)
        {
            w.Byte(0x81);
            w.UShort(r.Columns.Count);
            foreach (Column c in r.Columns)
            {
                w.Int(0);
                w.UShort(0x0009); // nullable, updateable unknown
                WriteTypeInfo(w, c);
                w.Bytes(BVarChar(c.Name.Length > 128 ? c.Name.Substring(0, 128) : c.Name));
            }
            foreach (object[] row in r.Rows)
            {
                w.Byte(0xD1);
                for (int i = 0; i < row.Length; i++)
                {
                    WriteValue(w, r.Columns[i], row[i]);
                }
            }
        }

        private static void WriteTypeInfo(TokenWriter w, Column c)
        {
            switch (c.Type)
            {
                case ColType.TinyInt: w.Byte(0x26); w.Byte(1); break;
                case ColType.SmallInt: w.Byte(0x26); w.Byte(2); break;
                case ColType.Int: w.Byte(0x26); w.Byte(4); break;
                case ColType.BigInt: w.Byte(0x26); w.Byte(8); break;
                case ColType.Bit: w.Byte(0x68); w.Byte(1); break;
                case ColType.Float: w.Byte(0x6D); w.Byte(8); break;
                case ColType.Decimal: w.Byte(0x6A); w.Byte(17); w.Byte(c.Precision); w.Byte(c.Scale); break;
                case ColType.DateTime: w.Byte(0x6F); w.Byte(8); break;
                case ColType.VarBinary: w.Byte(0xA5); w.UShort(c.Long ? 0xFFFF : 8000); break;
                default: w.Byte(0xE7); w.UShort(c.Long ? 0xFFFF : 8000); w.Bytes(Collation); break;
            }
        }

        /// <summary>
        /// OUTPUT 参数的值（RETURNVALUE），类型与客户端送来的一致，换不过去时为文本
        /// </summary>
        private static void WriteReturnValue(TokenWriter w, int ordinal, RpcArg a)
        {
            Column c = new Column { Name = a.Name ?? "" };
            switch (a.Type)
            {
                case 0x26: c.Type = a.Length == 1 ? ColType.TinyInt : a.Length == 2 ? ColType.SmallInt : a.Length == 8 ? ColType.BigInt : ColType.Int; break;
                case 0x30: c.Type = ColType.TinyInt; break;
                case 0x34: c.Type = ColType.SmallInt; break;
                case 0x38: c.Type = ColType.Int; break;
                case 0x7F: c.Type = ColType.BigInt; break;
                case 0x68: case 0x32: c.Type = ColType.Bit; break;
                case 0x6D: case 0x3E: case 0x3B: c.Type = ColType.Float; break;
                case 0x6A: case 0x6C: c.Type = ColType.Decimal; c.Precision = a.Precision; c.Scale = a.Scale; break;
                case 0x6F: case 0x3D: case 0x28: case 0x2A: c.Type = ColType.DateTime; break;
                case 0xA5: case 0xAD: c.Type = ColType.VarBinary; break;
                default: c.Type = ColType.NVarChar; break;
            }
            object v = SqlEngine.ToSqlite(a.Value);
            try
            {
                v = SqlEngine.ConvertTo(c.Type, v);
            }
            catch (Exception)
            {
                c.Type = ColType.NVarChar;
                v = SqlEngine.ConvertTo(c.Type, v);
            }
            c.Long = v is string && ((string)v).Length > 4000 || v is byte[] && ((byte[])v).Length > 8000;
            w.Byte(0xAC);
            w.UShort(ordinal);
            w.Bytes(BVarChar(a.Name ?? ""));
            w.Byte(0x01);
            w.Int(0);
            w.UShort(0x0009);
            WriteTypeInfo(w, c);
            WriteValue(w, c, v);
        }

        private static void WriteValue(TokenWriter w, Column c, object v)
        {
            bool isNull = v is DBNull;
            switch (c.Type)
            {
                case ColType.TinyInt: w.Byte((byte)(isNull ? 0 : 1)); if (!isNull) w.Byte((byte)v); return;
                case ColType.SmallInt: w.Byte((byte)(isNull ? 0 : 2)); if (!isNull) w.Bytes(BitConverter.GetBytes((short)v)); return;
                case ColType.Int: w.Byte((byte)(isNull ? 0 : 4)); if (!isNull) w.Int((int)v); return;
                case ColType.BigInt: w.Byte((byte)(isNull ? 0 : 8)); if (!isNull) w.Bytes(BitConverter.GetBytes((long)v)); return;
                case ColType.Bit: w.Byte((byte)(isNull ? 0 : 1)); if (!isNull) w.Byte((byte)((bool)v ? 1 : 0)); return;
                case ColType.Float: w.Byte((byte)(isNull ? 0 : 8)); if (!isNull) w.Bytes(BitConverter.GetBytes((double)v)); return;
                case ColType.DateTime:
                    w.Byte((byte)(isNull ? 0 : 8));
                    if (!isNull)
                    {
                        DateTime d = (DateTime)v;
                        w.Int((d.Date - new DateTime(1900, 1, 1)).Days);
                        w.Int((int)Math.Round(d.TimeOfDay.Ticks / (TimeSpan.TicksPerMillisecond * 10 / 3.0)));
                    }
                    return;
                case ColType.Decimal:
                    w.Byte((byte)(isNull ? 0 : 17));
                    if (!isNull)
                    {
                        decimal d = Math.Round((decimal)v, c.Scale);
                        int[] bits = decimal.GetBits(d);
                        BigInteger mag = (new BigInteger((uint)bits[2]) << 64) | (new BigInteger((uint)bits[1]) << 32) | (uint)bits[0];
                        int scale = (bits[3] >> 16) & 0xFF;
                        for (; scale < c.Scale; scale++) mag *= 10;
                        for (; scale > c.Scale; scale--) mag /= 10;
                        w.Byte((byte)(d < 0 ? 0 : 1));
                        byte[] b = mag.ToByteArray();
                        byte[] fixedBytes = new byte[16];
                        Buffer.BlockCopy(b, 0, fixedBytes, 0, Math.Min(16, b.Length));
                        w.Bytes(fixedBytes);
                    }
                    return;
                default:
                    byte[] data = isNull ? null : v is byte[] ? (byte[])v : Encoding.Unicode.GetBytes((string)v);
                    if (c.Long)
                    {
                        if (data == null) { w.Bytes(BitConverter.GetBytes(ulong.MaxValue)); return; }
                        w.Bytes(BitConverter.GetBytes((ulong)data.Length));
                        if (data.Length > 0)
                        {
                            w.Int(data.Length);
                            w.Bytes(data);
                        }
                        w.Int(0);
                        return;
                    }
                    if (data == null) { w.UShort(0xFFFF); return; }
                    w.UShort(data.Length);
                    w.Bytes(data);
                    return;
            }
        }

        /// <summary>
        /// 令牌流的字节缓冲
        /// </summary>
        private class TokenWriter
        {
            private readonly MemoryStream ms = new MemoryStream();
            public int Length { get { return (int)ms.Length; } }
            public void Byte(byte b) { ms.WriteByte(b); }
            public void Bytes(byte[] b) { ms.Write(b, 0, b.Length); }
            public void UShort(int v) { ms.WriteByte((byte)v); ms.WriteByte((byte)(v >> 8)); }
            public void Int(int v) { Bytes(BitConverter.GetBytes(v)); }
            public byte[] ToArray() { return ms.ToArray(); }

            public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
            {
                Byte(0xE3);
                UShort(1 + newValue.Length + oldValue.Length);
                Byte(type);
                Bytes(newValue);
                Bytes(oldValue);
            }
        }
        #endregion
    }
}
