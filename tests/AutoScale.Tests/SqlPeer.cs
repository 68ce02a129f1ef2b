using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AutoScale.Tests.Forms
{
    /// <summary>
    /// A SQL Server peer on 127.0.0.1 that speaks just enough TDS for dbHelper.DB's calls: it keeps each batch
    /// the client sends as text (an sp_executesql call as "statement | @name=value, ..."), and answers it with
    /// the table Answer gives for that text (all columns nvarchar), or with one row affected when Answer gives null.
    /// </summary>
    internal sealed class SqlPeer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port; Address reports the one chosen.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<string> requests = new List<string>();
        /// <summary>
        /// By default every statement is answered with one row affected.
        /// </summary>
        public Func<string, DataTable> Answer = sql => null;

        public SqlPeer()
        {
            listener.Start();
            // One accepting thread, plus one thread per connection, so pooled and parallel
            // connections are each served.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // Throws SocketException once Dispose stops the listener, which ends this
                        // loop.
                        TcpClient c = listener.AcceptTcpClient();
                        new Thread(() => Serve(c)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
        }

        /// <summary>The DBIP setting that points dbHelper.DB here.</summary>
        public string Address { get { return "127.0.0.1," + ((IPEndPoint)listener.LocalEndpoint).Port; } }

        /// <summary>
        /// Serving threads add concurrently, so reads take the lock and return a copy.
        /// </summary>
        public string[] Requests { get { lock (requests) return requests.ToArray(); } }

        public void Dispose()
        {
            // Stops new connections only; connections already open are served until the client
            // closes them.
            listener.Stop();
        }

        private void Serve(TcpClient c)
        {
            using (c)
            using (NetworkStream s = c.GetStream())
            {
                try
                {
                    byte type;
                    byte[] msg;
                    // Read returns null when the client closes, which ends this connection.
                    while ((msg = Read(s, out type)) != null)
                    {
                        // Type 0x12 is the prelogin message; the reply bytes are sent as they
                        // stand.
                        if (type == 0x12)
                            Send(s, new byte[] { 0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF,
                                14, 0, 0, 0, 0, 0, 2, 0, 0 });
                        else if (type == 0x10)
                        {
                            // The login message is answered with a login acknowledgement, the
                            // collation change and a final done.
                            MemoryStream m = new MemoryStream();
                            byte[] prog = Encoding.Unicode.GetBytes("peer");
                            m.WriteByte(0xAD);
                            // The length counts the six bytes written next, the program name's
                            // UTF-16 bytes and the four after it: 6 + 8 + 4 = 18 for "peer".
                            Short(m, 1 + 4 + 1 + prog.Length + 4);
                            m.Write(new byte[] { 1, 0x74, 0, 0, 4, 4 }, 0, 6);
                            m.Write(prog, 0, prog.Length);
                            m.Write(new byte[] { 14, 0, 0, 0 }, 0, 4);
                            // the server's collation, which the client writes into its nvarchar parameters
                            m.Write(new byte[] { 0xE3, 8, 0, 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 }, 0, 11);
                            Done(m, 0xFD, 0, 0);
                            Send(s, m.ToArray());
                        }
                        else if (type == 0x0E)
                        {
                            // a transaction begins (5), commits (7) or rolls back (8): the new or the ended descriptor
                            int request = msg[BitConverter.ToInt32(msg, 0)];
                            lock (requests) requests.Add(request == 5 ? "begin tran" : request == 7 ? "commit tran" : "rollback tran");
                            MemoryStream m = new MemoryStream();
                            m.Write(request == 5 ? new byte[] { 0xE3, 11, 0, 8, 8, 1, 2, 3, 4, 5, 6, 7, 8, 0 } : new byte[] { 0xE3, 11, 0, (byte)(request == 7 ? 9 : 10), 0, 8, 1, 2, 3, 4, 5, 6, 7, 8 }, 0, 14);
                            Done(m, 0xFD, 0, 0, 0);
                            Send(s, m.ToArray());
                        }
                        else if (type == 0x01 || type == 0x03)
                        {
                            // Batch and RPC requests begin with a headers block whose first four
                            // bytes hold its total length, so the content starts there.
                            int at = BitConverter.ToInt32(msg, 0);
                            string sql = type == 0x01 ? Encoding.Unicode.GetString(msg, at, msg.Length - at) : Rpc(msg, at);
                            lock (requests) requests.Add(sql);
                            // An RPC's reply must end as a procedure, so the request type is
                            // passed along.
                            Send(s, Result(Answer(sql), type == 0x03));
                        }
                    }
                }
                catch (IOException) { }
            }
        }

        /// <summary>
        /// A message may span packets; bodies are joined until a header has the end-of-message bit,
        /// bit 0 of the status byte.
        /// </summary>
        private static byte[] Read(Stream s, out byte type)
        {
            MemoryStream m = new MemoryStream();
            byte[] h = new byte[8];
            type = 0;
            do
            {
                if (!Fill(s, h))
                    return null;
                type = h[0];
                // The length is big-endian and includes the 8-byte header: a 4096-byte packet
                // carries 4088.
                byte[] body = new byte[(h[2] << 8 | h[3]) - 8];
                if (!Fill(s, body))
                    return null;
                m.Write(body, 0, body.Length);
            } while ((h[1] & 1) == 0);
            return m.ToArray();
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked, so this loops until the buffer is full.
        /// False means the stream ended first.
        /// </summary>
        private static bool Fill(Stream s, byte[] b)
        {
            for (int n = 0, r; n < b.Length; n += r)
                if ((r = s.Read(b, n, b.Length - n)) == 0)
                    return false;
            return true;
        }

        private static void Send(Stream s, byte[] payload)
        {
            byte[] p = new byte[payload.Length + 8];
            p[0] = 0x04;
            p[1] = 1;
            // A single packet marked end of message, with its big-endian total length. The field
            // is 16 bits, so a payload must stay under 65528 bytes.
            p[2] = (byte)(p.Length >> 8);
            p[3] = (byte)p.Length;
            p[6] = 1;
            Buffer.BlockCopy(payload, 0, p, 8, payload.Length);
            s.Write(p, 0, p.Length);
        }

        /// <summary>
        /// 16 bits, low byte first.
        /// </summary>
        private static void Short(Stream m, int v)
        {
            m.WriteByte((byte)v);
            m.WriteByte((byte)(v >> 8));
        }

        /// <summary>
        /// A done token: status, current command, then an 8-byte row count.
        /// </summary>
        private static void Done(Stream m, byte token, int status, long count, int command = 0xC1)
        {
            m.WriteByte(token);
            Short(m, status);
            Short(m, command);
            m.Write(BitConverter.GetBytes(count), 0, 8);
        }

        /// <summary>
        /// The length is in bytes, not characters: "ab" is written as 4, 0 followed by four bytes.
        /// </summary>
        private static void Text(Stream m, string v)
        {
            byte[] b = Encoding.Unicode.GetBytes(v);
            Short(m, b.Length);
            m.Write(b, 0, b.Length);
        }

        /// <summary>The table as nvarchar columns and rows, or one row affected; an RPC ends as a procedure.</summary>
        private static byte[] Result(DataTable dt, bool rpc)
        {
            MemoryStream m = new MemoryStream();
            if (dt != null)
            {
                m.WriteByte(0x81);
                Short(m, dt.Columns.Count);
                foreach (DataColumn dc in dt.Columns)
                {
                    // The name length is a single byte counting characters, so column names must
                    // be shorter than 256 characters.
                    m.Write(new byte[] { 0, 0, 0, 0, 1, 0, 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34, (byte)dc.ColumnName.Length }, 0, 15);
                    byte[] name = Encoding.Unicode.GetBytes(dc.ColumnName);
                    m.Write(name, 0, name.Length);
                }
                foreach (DataRow dr in dt.Rows)
                {
                    m.WriteByte(0xD1);
                    // DBNull goes out as length 0xFFFF, the null marker.
                    foreach (object v in dr.ItemArray)
                        if (v == DBNull.Value)
                            Short(m, 0xFFFF);
                        else
                            Text(m, Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            // Count status with the table's row count, or 1 when there is no table.
            Done(m, rpc ? (byte)0xFF : (byte)0xFD, 0x10, dt == null ? 1 : dt.Rows.Count, dt == null ? 0xC5 : 0xC1);
            if (rpc)
            {
                // An RPC then gets return status 0 and the procedure's closing done.
                m.Write(new byte[] { 0x79, 0, 0, 0, 0 }, 0, 5);
                Done(m, 0xFE, 0, 0);
            }
            return m.ToArray();
        }

        /// <summary>An sp_executesql call as "statement | @name=value, ...": nvarchar, int, decimal and datetime parameters.</summary>
        private static string Rpc(byte[] b, int at)
        {
            // Skips sp_executesql's procedure reference: 0xFFFF, the procedure id, and two bytes
            // of option flags.
            at += 6;
            List<string> values = new List<string>();
            List<string> names = new List<string>();
            while (at < b.Length)
            {
                // The name length counts characters; UTF-16 doubles it in bytes.
                string name = Encoding.Unicode.GetString(b, at + 1, b[at] * 2);
                // Moves past the length byte, the name and the parameter's status byte.
                at += 1 + b[at] * 2 + 1;
                byte t = b[at++];
                string value;
                if (t == 0xE7)
                {
                    // Moves past the maximum length (2 bytes) and the collation (5).
                    at += 7;
                    int len = b[at] | b[at + 1] << 8;
                    value = len == 0xFFFF ? null : Encoding.Unicode.GetString(b, at + 2, len);
                    at += 2 + (len == 0xFFFF ? 0 : len);
                }
                else if (t == 0x26)
                {
                    int len = b[at + 1];
                    // A length of 0 is null; 8 is read as a long, and anything else as four bytes.
                    value = len == 0 ? null : (len == 8 ? BitConverter.ToInt64(b, at + 2) : BitConverter.ToInt32(b, at + 2)).ToString();
                    at += 2 + len;
                }
                else if (t == 0x6C || t == 0x6A)
                {
                    // decimal: max length, precision, scale; then length, sign and the magnitude (little-endian)
                    int scale = b[at + 2], len = b[at + 3];
                    decimal d = 0;
                    // Byte 0 is the sign, so the little-endian magnitude is read from its highest
                    // byte down: scale 2 with bytes E2 04 gives 1250 / 100 = 12.5.
                    for (int i = len - 1; i >= 1; i--)
                        d = d * 256 + b[at + 4 + i];
                    value = len == 0 ? null : ((b[at + 4] == 1 ? d : -d) / (decimal)Math.Pow(10, scale)).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    at += 4 + len;
                }
                else if (t == 0x6F)
                {
                    // datetime: days since 1900-01-01 and 1/300 seconds
                    int len = b[at + 1];
                    // 300 ticks make 1000 ms, so days 1 and ticks 300 give 1900-01-02 00:00:01.
                    value = len == 0 ? null : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, at + 2)).AddMilliseconds(BitConverter.ToUInt32(b, at + 6) * 10 / 3.0).ToString("yyyy-MM-dd HH:mm:ss");
                    at += 2 + len;
                }
                else
                    throw new NotSupportedException("parameter type 0x" + t.ToString("X2"));
                names.Add(name);
                values.Add(value);
            }
            // values[0] is the statement and values[1] the parameter declarations, which are left
            // out, giving e.g. "insert ... | @Qty=25, @Barcode=...". A null value prints as
            // nothing after '='.
            StringBuilder sb = new StringBuilder(values[0]);
            for (int i = 2; i < values.Count; i++)
                sb.Append(i == 2 ? " | " : ", ").Append(names[i]).Append('=').Append(values[i]);
            return sb.ToString();
        }
    }

    /// <summary>
    /// A test whose database is a SqlPeer: the program's AutoScale.exe.config points at it while the test runs.
    /// </summary>
    public abstract class PeerDatabaseTest : IDisposable
    {
        /// <summary>
        /// Columns are split on ',' without trimming, and each row's values go in column order.
        /// </summary>
        protected static DataTable Table(string columns, params object[][] rows)
        {
            DataTable dt = new DataTable();
            foreach (string c in columns.Split(','))
                dt.Columns.Add(c);
            foreach (object[] r in rows)
                dt.Rows.Add(r);
            return dt;
        }

        /// <summary>
        /// Runs a form's click handler; the message boxes it shows are returned.
        /// </summary>
        protected static List<string> Click(object o, string name)
        {
            // Handlers are nonpublic instance methods taking (sender, EventArgs); the sender
            // passed is null.
            return Dialogs.Catch(() => o.GetType().GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(o, new object[] { null, EventArgs.Empty }));
        }

        internal readonly SqlPeer peer = new SqlPeer();
        private readonly string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoScale.exe.config");
        private readonly string configBefore;

        /// <summary>The shipped settings (001's App.config), only DBIP pointed at the peer.</summary>
        protected PeerDatabaseTest()
        {
            configBefore = File.ReadAllText(config);
            // Only DBIP's value is replaced; without that key the file is written back unchanged.
            File.WriteAllText(config, System.Text.RegularExpressions.Regex.Replace(configBefore, "key=\"DBIP\" value=\"[^\"]*\"", "key=\"DBIP\" value=\"" + peer.Address + "\""));
        }

        /// <summary>
        /// Restores the file so later tests in the collection read the shipped settings.
        /// </summary>
        public virtual void Dispose()
        {
            peer.Dispose();
            File.WriteAllText(config, configBefore);
        }

        protected static T Field<T>(object o, string name)
        {
            // Reads a nonpublic instance field by name; with a wrong name GetField returns null
            // and this throws.
            return (T)o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(o);
        }
    }
}
