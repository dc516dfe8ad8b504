// Stands in for SQL Server (which cannot run here) for the dashboard's SqlServerQueryRunner: a TDS 7.4 listener over a SQLite file.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStub;

public static class Program
{
    public static async Task Main(string[] args)
    {
        string Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
        int port = int.Parse(Arg("--port") ?? "14333");
        string db = Arg("--db") ?? throw new ArgumentException("usage: --port PORT --db PATH");

        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"listening on 127.0.0.1:{port}");
        while (true)
        {
            var client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => Serve(client, db));
        }
    }

    static async Task Serve(TcpClient client, string db)
    {
        using var _ = client;
        using var conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = db }.ToString());
        conn.Open();
        SqliteRunner.RegisterFunctions(conn);
        var stream = client.GetStream();
        int packetSize = 4096;
        try
        {
            while (await ReadMessage(stream) is var (type, status, data))
            {
                var w = new TdsWriter();
                // This only acknowledges the reset: the same SQLite connection serves the next
                // message with whatever state it holds, whereas SQL Server resets the session
                // first.
                if ((status & 0x18) != 0) w.EnvChange(18, "", ""); // reset-connection acknowledgement
                switch (type)
                {
                    case 0x12: // PRELOGIN: version, no encryption, no instance, no MARS
                        w.PreLogin();
                        break;
                    case 0x10: // LOGIN7: any login is accepted
                        packetSize = BitConverter.ToInt32(data, 8) is > 512 and var size ? size : 4096;
                        string database = Encoding.Unicode.GetString(data, BitConverter.ToUInt16(data, 68), BitConverter.ToUInt16(data, 70) * 2);
                        w.Login(database.Length > 0 ? database : "master", packetSize);
                        break;
                    case 0x01: // SQL batch after ALL_HEADERS
                        int headers = BitConverter.ToInt32(data, 0);
                        SqliteRunner.Run(conn, Encoding.Unicode.GetString(data, headers, data.Length - headers), null, w, rpc: false);
                        break;
                    case 0x03: // RPC
                        try
                        {
                            var (proc, parameters) = ReadRpc(data);
                            if (proc != "sp_executesql") throw new NotSupportedException($"Could not find stored procedure '{proc}'.");
                            SqliteRunner.Run(conn, (string)parameters[0].Value, parameters.Skip(2).ToList(), w, rpc: true);
                        }
                        catch (Exception e)
                        {
                            w.Error(e.Message);
                            w.Done(0xFE, 0x02, 0, 0);
                        }
                        break;
                    case 0x06: // attention: acknowledge
                        w.Done(0xFD, 0x20, 0, 0);
                        break;
                    default:
                        w.Error($"TDS message type {type} is not supported.");
                        w.Done(0xFD, 0x02, 0, 0);
                        break;
                }
                await w.SendAsync(stream, type == 0x12 || type == 0x10 ? 4096 : packetSize);
            }
        }
        catch (IOException) { }
    }

    static async Task<(byte, byte, byte[])?> ReadMessage(NetworkStream s)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        byte type = 0, status = 0;
        try
        {
            do
            {
                await s.ReadExactlyAsync(header);
                if (message.Length == 0) (type, status) = (header[0], header[1]);
                var body = new byte[(header[2] << 8 | header[3]) - 8];
                await s.ReadExactlyAsync(body);
                message.Write(body);
            } while ((header[1] & 0x01) == 0);
        }
        catch (EndOfStreamException) { return null; }
        return (type, status, message.ToArray());
    }

    /// <summary>Reads one RPC request: procedure name (or well-known id) and its parameters.</summary>
    static (string, List<KeyValuePair<string, object>>) ReadRpc(byte[] d)
    {
        int p = BitConverter.ToInt32(d, 0);
        int nameLength = BitConverter.ToUInt16(d, p); p += 2;
        string proc;
        // Of the well-known procedure ids only 10 is named; any other id becomes "#" plus its
        // number and is rejected below, whereas SQL Server runs those procedures too.
        if (nameLength == 0xFFFF) { proc = BitConverter.ToUInt16(d, p) == 10 ? "sp_executesql" : "#" + BitConverter.ToUInt16(d, p); p += 2; }
        else { proc = Encoding.Unicode.GetString(d, p, nameLength * 2); p += nameLength * 2; }
        p += 2; // option flags
        var parameters = new List<KeyValuePair<string, object>>();
        while (p < d.Length && d[p] != 0x80 && d[p] != 0xFF)
        {
            string name = Encoding.Unicode.GetString(d, p + 1, d[p] * 2); p += 1 + d[p] * 2 + 1; // name, status flags
            parameters.Add(new(name, ReadValue(d, ref p)));
        }
        return (proc, parameters);
    }

    /// <summary>TYPE_INFO followed by the value, for the types SqlClient sends for parameters.</summary>
    static object ReadValue(byte[] d, ref int p)
    {
        byte type = d[p++];
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: // INTN, BITN, FLTN, DATETIMN
                {
                    int length = d[p + 1]; p += 2;
                    var v = d.AsSpan(p, length); p += length;
                    if (length == 0) return null;
                    return (type, length) switch
                    {
                        (0x26, 1) => (long)v[0], (0x26, 2) => (long)BitConverter.ToInt16(v), (0x26, 4) => (long)BitConverter.ToInt32(v), (0x26, _) => BitConverter.ToInt64(v),
                        (0x68, _) => v[0] != 0,
                        (0x6D, 4) => (double)BitConverter.ToSingle(v), (0x6D, _) => BitConverter.ToDouble(v),
                        (0x6F, 4) => new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v)).AddMinutes(BitConverter.ToUInt16(v[2..])),
                        _ => new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v)).AddTicks(BitConverter.ToUInt32(v[4..]) * 100000L / 3),
                    };
                }
            case 0x6A: case 0x6C: // DECIMALN, NUMERICN: max length, precision, scale, then sign and magnitude
                {
                    byte scale = d[p + 2]; int length = d[p + 3]; p += 4;
                    var v = d.AsSpan(p, length); p += length;
                    if (length == 0) return null;
                    Span<byte> m = stackalloc byte[12];
                    v[1..Math.Min(length, 13)].CopyTo(m);
                    // Decimal and numeric parameters reach SQLite as double, so digits beyond
                    // double precision are lost, unlike SQL Server, which keeps the exact decimal.
                    return (double)new decimal(BitConverter.ToInt32(m), BitConverter.ToInt32(m[4..]), BitConverter.ToInt32(m[8..]), v[0] == 0, scale);
                }
            case 0x2A: case 0x28: // DATETIME2N (scale), DATEN
                {
                    int scale = type == 0x2A ? d[p++] : 0, length = d[p++];
                    var v = d.AsSpan(p, length); p += length;
                    if (length == 0) return null;
                    long time = 0;
                    for (int i = length - 4; i >= 0 && type == 0x2A; i--) time = time << 8 | v[i];
                    int days = v[^3] | v[^2] << 8 | v[^1] << 16;
                    return new DateTime(days * TimeSpan.TicksPerDay + time * (long)Math.Pow(10, 7 - scale));
                }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0x63: // NVARCHAR, NCHAR, VARCHAR, CHAR, NTEXT
                {
                    var encoding = type is 0xA7 or 0xAF ? Encoding.Latin1 : Encoding.Unicode;
                    if (type == 0x63) { p += 4 + 5; int n = BitConverter.ToInt32(d, p); p += 4; if (n < 0) return null; p += n; return encoding.GetString(d, p - n, n); }
                    int max = BitConverter.ToUInt16(d, p); p += 2 + 5; // max length, collation
                    if (max != 0xFFFF)
                    {
                        int n = BitConverter.ToUInt16(d, p); p += 2;
                        if (n == 0xFFFF) return null;
                        p += n; return encoding.GetString(d, p - n, n);
                    }
                    if (BitConverter.ToUInt64(d, p) == ulong.MaxValue) { p += 8; return null; }
                    var chunks = new MemoryStream(); p += 8; // PLP: total length, then chunks up to a zero terminator
                    for (int n; (n = BitConverter.ToInt32(d, p)) != 0; p += 4 + n) chunks.Write(d, p + 4, n);
                    p += 4;
                    return encoding.GetString(chunks.ToArray());
                }
            default:
                // Any other parameter type, such as binary or uniqueidentifier, fails the request
                // here, while SQL Server accepts it.
                throw new NotSupportedException($"Parameter type 0x{type:X2} is not supported.");
        }
    }
}
