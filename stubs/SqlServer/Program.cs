// Stand-in for Microsoft SQL Server (not the real product), which can't be had on this machine.
// A small TDS 7.4 server for ChildCare's data library and editor: it answers the SQL Browser's
// instance lookup on UDP 1434 (instance SQLEXPRESS), takes SqlClient's pre-login, login, SQL
// batches and transaction requests on TCP, and hands every SQL text on to PostgreSQL through
// Npgsql, logging in there as the same user with the same password and database.
// Settings (environment): SQLSTANDIN_PORT (TCP port, 1433), SQLSTANDIN_PGHOST (localhost),
// SQLSTANDIN_PGPORT (5432).
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

int tcpPort = int.Parse(Environment.GetEnvironmentVariable("SQLSTANDIN_PORT") ?? "1433");
string pgHost = Environment.GetEnvironmentVariable("SQLSTANDIN_PGHOST") ?? "localhost";
int pgPort = int.Parse(Environment.GetEnvironmentVariable("SQLSTANDIN_PGPORT") ?? "5432");

new Thread(() => Browser.Run(tcpPort)) { IsBackground = true }.Start();
// Listens on loopback only, while a real SQL Server can accept remote clients, so only callers on
// this machine can connect.
var listener = new TcpListener(IPAddress.Loopback, tcpPort);
listener.Start();
Console.WriteLine($"SQL Server stand-in: TCP {tcpPort}, browser UDP 1434, PostgreSQL {pgHost}:{pgPort}");
while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    new Thread(() => new Session(client, pgHost, pgPort).Run()) { IsBackground = true }.Start();
}

// SQL Server Browser: a CLNT_UCAST_INST request (0x04, instance name) gets the instance's TCP port.
static class Browser
{
    public static void Run(int tcpPort)
    {
        using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434));
        while (true)
        {
            IPEndPoint from = null;
            byte[] request = udp.Receive(ref from);
            // Only CLNT_UCAST_INST (0x04) is answered; the real SQL Server Browser also answers
            // the broadcast and unicast enumeration requests, which this stub ignores.
            if (request.Length < 2 || request[0] != 0x04)
                continue;
            string instance = Encoding.ASCII.GetString(request, 1, request.Length - 1).TrimEnd('\0');
            if (!instance.Equals("SQLEXPRESS", StringComparison.OrdinalIgnoreCase))
                continue;
            byte[] text = Encoding.ASCII.GetBytes("ServerName;" + Environment.MachineName
                + ";InstanceName;SQLEXPRESS;IsClustered;No;Version;11.0.3128.0;tcp;" + tcpPort + ";;");
            byte[] answer = new byte[3 + text.Length];
            answer[0] = 0x05;
            answer[1] = (byte)text.Length;
            answer[2] = (byte)(text.Length >> 8);
            text.CopyTo(answer, 3);
            udp.Send(answer, answer.Length, from);
        }
    }
}

// Tokens of a tabular result, written little-endian as TDS wants them.
class Tokens
{
    public readonly MemoryStream Buffer = new MemoryStream();
    readonly BinaryWriter w;
    public Tokens() { w = new BinaryWriter(Buffer, Encoding.Unicode); }

    public void Byte(int b) => w.Write((byte)b);
    public void UShort(int v) => w.Write((ushort)v);
    public void Int(int v) => w.Write(v);
    public void Bytes(byte[] b) => w.Write(b);
    public void BVarChar(string s) { Byte(s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
    public void BVarByte(byte[] b) { Byte(b.Length); w.Write(b); }

    // ENVCHANGE with its new and old value already in their wire form
    public void EnvChange(int type, byte[] values)
    {
        Byte(0xE3); UShort(1 + values.Length); Byte(type); Bytes(values);
    }

    public static byte[] StringPair(string newValue, string oldValue)
    {
        var t = new Tokens(); t.BVarChar(newValue); t.BVarChar(oldValue); return t.Buffer.ToArray();
    }

    public static byte[] BytePair(byte[] newValue, byte[] oldValue)
    {
        var t = new Tokens(); t.BVarByte(newValue); t.BVarByte(oldValue); return t.Buffer.ToArray();
    }

    public void Error(int number, int severity, string message)
    {
        var t = new Tokens();
        t.Int(number); t.Byte(1); t.Byte(severity);
        t.UShort(message.Length); t.Bytes(Encoding.Unicode.GetBytes(message));
        t.BVarChar("SQLEXPRESS"); t.BVarChar(""); t.Int(1);
        byte[] body = t.Buffer.ToArray();
        Byte(0xAA); UShort(body.Length); Bytes(body);
    }

    public const int DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;

    public void Done(int status, long rows)
    {
        Byte(0xFD); UShort(status); UShort(0); w.Write(rows);
    }
}

// One client connection, with its own PostgreSQL connection.
class Session
{
    // SQL_Latin1_General_CP1_CI_AS
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    const int PacketSize = 4096;

    readonly TcpClient client;
    readonly NetworkStream stream;
    readonly string pgHost;
    readonly int pgPort;
    NpgsqlConnection pg;
    NpgsqlTransaction tx;
    long txId;

    public Session(TcpClient client, string pgHost, int pgPort)
    {
        this.client = client;
        stream = client.GetStream();
        this.pgHost = pgHost;
        this.pgPort = pgPort;
    }

    public void Run()
    {
        try
        {
            while (ReadMessage(out int type, out int status, out byte[] data))
            {
                // RESETCONNECTION without RESETCONNECTIONSKIPTRAN: a pooled connection starts anew
                if ((status & 0x08) != 0 && (status & 0x10) == 0 && tx != null)
                {
                    // Only an open transaction is rolled back on reset, whereas SQL Server's
                    // connection reset also clears other session state such as temporary tables
                    // and SET options.
                    tx.Rollback();
                    tx = null;
                }
                switch (type)
                {
                    case 0x12: Send(PreLogin()); break;
                    case 0x10: if (!Login(data)) return; break;
                    case 0x01: Send(Batch(data)); break;
                    case 0x0E: Send(Transaction(data)); break;
                    // Attention is only acknowledged, because a batch has already run to
                    // completion before the next message is read; SQL Server cancels the running
                    // request instead.
                    case 0x06: { var t = new Tokens(); t.Done(Tokens.DoneAttention, 0); Send(t); break; }
                    default:
                        {
                            var t = new Tokens();
                            t.Error(50000, 16, "Request type " + type + " is not supported by the SQL Server stand-in.");
                            t.Done(Tokens.DoneError, 0);
                            Send(t);
                            break;
                        }
                }
            }
        }
        catch (Exception ex)
        {
            if (!(ex is IOException || ex is SocketException))
                Console.WriteLine("Session ended: " + ex.Message);
        }
        finally
        {
            tx?.Dispose();
            pg?.Dispose();
            client.Dispose();
        }
    }

    bool ReadMessage(out int type, out int status, out byte[] data)
    {
        type = status = 0;
        var message = new MemoryStream();
        byte[] header = new byte[8];
        bool first = true;
        while (true)
        {
            if (!ReadExactly(header))
            {
                data = null;
                return false;
            }
            if (first)
            {
                type = header[0];
                status = header[1];
                first = false;
            }
            byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
            if (!ReadExactly(body))
            {
                data = null;
                return false;
            }
            message.Write(body);
            if ((header[1] & 0x01) != 0)
                break;
        }
        data = message.ToArray();
        return true;
    }

    bool ReadExactly(byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int n = stream.Read(buffer, read, buffer.Length - read);
            if (n == 0)
                return false;
            read += n;
        }
        return true;
    }

    // Sends a tabular result (packet type 0x04), split into packets.
    void Send(Tokens tokens)
    {
        byte[] data = tokens.Buffer.ToArray();
        int offset = 0;
        byte packetId = 1;
        do
        {
            int length = Math.Min(PacketSize - 8, data.Length - offset);
            bool last = offset + length == data.Length;
            byte[] packet = new byte[8 + length];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((8 + length) >> 8);
            packet[3] = (byte)(8 + length);
            packet[6] = packetId++;
            Array.Copy(data, offset, packet, 8, length);
            stream.Write(packet);
            offset += length;
        } while (offset < data.Length);
    }

    // Pre-login answer: version 11.0, encryption not supported (so no TLS), no MARS.
    static Tokens PreLogin()
    {
        var t = new Tokens();
        // The encryption byte 0x02 (not supported) rules out TLS, where a real SQL Server offers
        // it, so a client that demands encryption cannot connect.
        byte[] data = { 0x0B, 0x00, 0x0C, 0x38, 0x00, 0x00, 0x02, 0x00, 0x00 };
        int[,] options = { { 0x00, 0, 6 }, { 0x01, 6, 1 }, { 0x02, 7, 1 }, { 0x04, 8, 1 } };
        int start = options.GetLength(0) * 5 + 1;
        for (int i = 0; i < options.GetLength(0); i++)
        {
            t.Byte(options[i, 0]);
            t.Byte((start + options[i, 1]) >> 8); t.Byte(start + options[i, 1]);
            t.Byte(options[i, 2] >> 8); t.Byte(options[i, 2]);
        }
        t.Byte(0xFF);
        t.Bytes(data);
        return t;
    }

    // LOGIN7: the user, password and database open the PostgreSQL connection, so PostgreSQL
    // checks the password.
    bool Login(byte[] d)
    {
        int U16(int at) => d[at] | (d[at + 1] << 8);
        string Text(int at) => Encoding.Unicode.GetString(d, U16(at), U16(at + 2) * 2);

        string user = Text(40);
        string database = Text(68);
        byte[] scrambled = new byte[U16(46) * 2];
        Array.Copy(d, U16(44), scrambled, 0, scrambled.Length);
        for (int i = 0; i < scrambled.Length; i++)
        {
            int b = scrambled[i] ^ 0xA5;
            scrambled[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
        }
        var builder = new NpgsqlConnectionStringBuilder
        {
            Host = pgHost,
            Port = pgPort,
            Username = user,
            Password = Encoding.Unicode.GetString(scrambled),
            Database = database.Length > 0 ? database : user,
        };
        var t = new Tokens();
        try
        {
            pg = new NpgsqlConnection(builder.ConnectionString);
            pg.Open();
        }
        catch (Exception ex)
        {
            Console.WriteLine("Login of '" + user + "' refused: " + ex.Message);
            t.Error(18456, 14, "Login failed for user '" + user + "'.");
            t.Done(Tokens.DoneError, 0);
            Send(t);
            return false;
        }
        t.EnvChange(1, Tokens.StringPair(database, "master"));
        t.EnvChange(7, Tokens.BytePair(Collation, new byte[0]));

        var ack = new Tokens();
        ack.Byte(1);
        ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        ack.BVarChar("SQL Server stand-in");
        ack.Bytes(new byte[] { 0x0B, 0x00, 0x0C, 0x38 });
        byte[] ackBody = ack.Buffer.ToArray();
        t.Byte(0xAD); t.UShort(ackBody.Length); t.Bytes(ackBody);

        // The packet size is fixed at 4096 and reported back whatever size the client asked for in
        // its login, while SQL Server honours the requested size within its limits.
        t.EnvChange(4, Tokens.StringPair(PacketSize.ToString(), PacketSize.ToString()));
        t.Done(0, 0);
        Send(t);
        return true;
    }

    // SQL batch: skip ALL_HEADERS, run the text on PostgreSQL. Inside a transaction each batch
    // runs under a savepoint, so that a failing statement undoes only itself, as in SQL Server.
    Tokens Batch(byte[] d)
    {
        int headers = BitConverter.ToInt32(d, 0);
        // The text goes to PostgreSQL unchanged, so T-SQL that PostgreSQL does not accept fails
        // here even though SQL Server would run it.
        string sql = Encoding.Unicode.GetString(d, headers, d.Length - headers);
        var t = new Tokens();
        try
        {
            tx?.Save("tds_batch");
            using (var cmd = new NpgsqlCommand(sql, pg, tx))
            using (var reader = cmd.ExecuteReader())
            {
                do
                {
                    if (reader.FieldCount > 0)
                        t.Done(Tokens.DoneMore | Tokens.DoneCount, WriteResultSet(t, reader));
                } while (reader.NextResult());
                int affected = reader.RecordsAffected;
                t.Done(affected >= 0 ? Tokens.DoneCount : 0, Math.Max(affected, 0));
            }
            tx?.Release("tds_batch");
        }
        catch (Exception ex)
        {
            if (tx != null && pg.State == System.Data.ConnectionState.Open)
                tx.Rollback("tds_batch");
            t = new Tokens();
            // Apart from DROP TABLE of a missing table, every failure is reported as error 50000
            // with PostgreSQL's message, not the number SQL Server would give.
            AddError(t, sql, ex);
            t.Done(Tokens.DoneError, 0);
        }
        return t;
    }

    // The error as SqlClient should see it; a DROP TABLE of a missing table gets SQL Server's
    // error 3701 and its wording.
    static void AddError(Tokens t, string sql, Exception ex)
    {
        Match drop = Regex.Match(sql, @"^\s*DROP\s+TABLE\s+([\w.\[\]]+)", RegexOptions.IgnoreCase);
        if (ex is PostgresException pex && pex.SqlState == PostgresErrorCodes.UndefinedTable && drop.Success)
            t.Error(3701, 11, "Cannot drop the table '" + drop.Groups[1].Value
                + "', because it does not exist or you do not have permission.");
        else
            t.Error(50000, 16, ex is PostgresException p ? p.MessageText : ex.Message);
    }

    // COLMETADATA and ROWs: uuid as uniqueidentifier, integer as int, anything else as nvarchar.
    static long WriteResultSet(Tokens t, NpgsqlDataReader reader)
    {
        int count = reader.FieldCount;
        var kinds = new Type[count];
        t.Byte(0x81); t.UShort(count);
        for (int i = 0; i < count; i++)
        {
            Type type = reader.GetFieldType(i);
            // Every column type other than uuid, integer and smallint is sent as nvarchar text,
            // where SQL Server sends each column's own type, such as bit or datetime.
            kinds[i] = type == typeof(Guid) ? type : type == typeof(int) || type == typeof(short) ? typeof(int) : typeof(string);
            t.Int(0); t.UShort(0x0001);
            if (kinds[i] == typeof(Guid)) { t.Byte(0x24); t.Byte(16); }
            else if (kinds[i] == typeof(int)) { t.Byte(0x26); t.Byte(4); }
            else { t.Byte(0xE7); t.UShort(8000); t.Bytes(Collation); }
            t.BVarChar(reader.GetName(i));
        }
        long rows = 0;
        while (reader.Read())
        {
            t.Byte(0xD1);
            for (int i = 0; i < count; i++)
            {
                bool isNull = reader.IsDBNull(i);
                if (kinds[i] == typeof(Guid))
                {
                    if (isNull) t.Byte(0); else t.BVarByte(reader.GetGuid(i).ToByteArray());
                }
                else if (kinds[i] == typeof(int))
                {
                    if (isNull) t.Byte(0); else { t.Byte(4); t.Int(Convert.ToInt32(reader.GetValue(i))); }
                }
                else if (isNull)
                    t.UShort(0xFFFF);
                else
                {
                    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture));
                    t.UShort(text.Length); t.Bytes(text);
                }
            }
            rows++;
        }
        return rows;
    }

    // Transaction manager request: begin, commit or roll back the PostgreSQL transaction.
    Tokens Transaction(byte[] d)
    {
        int headers = BitConverter.ToInt32(d, 0);
        int request = d[headers] | (d[headers + 1] << 8);
        var t = new Tokens();
        byte[] id = BitConverter.GetBytes(txId);
        try
        {
            switch (request)
            {
                case 5:
                    tx = pg.BeginTransaction();
                    id = BitConverter.GetBytes(++txId);
                    t.EnvChange(8, Tokens.BytePair(id, new byte[0]));
                    break;
                case 7:
                case 8:
                    if (tx == null)
                        throw new InvalidOperationException("The " + (request == 7 ? "COMMIT" : "ROLLBACK")
                            + " TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                    if (request == 7) tx.Commit(); else tx.Rollback();
                    tx = null;
                    t.EnvChange(request == 7 ? 9 : 10, Tokens.BytePair(new byte[0], id));
                    break;
                default:
                    // Only begin, commit and rollback are handled; SQL Server's save-point and
                    // distributed-transaction requests are refused here.
                    throw new NotSupportedException("Transaction request " + request + " is not supported by the SQL Server stand-in.");
            }
            t.Done(0, 0);
        }
        catch (Exception ex)
        {
            t = new Tokens();
            t.Error(3902, 16, ex.Message);
            t.Done(Tokens.DoneError, 0);
        }
        return t;
    }
}
