// Stands in for SQL Server (which cannot run here) for the dashboard's SqlServerQueryRunner: the TDS tokens of its answers.
using System.Net.Sockets;
using System.Text;

namespace SqlServerStub;

/// <summary>The column types this stand-in answers with.</summary>
public enum ColumnKind { Int, BigInt, Float, Bit, DateTime2, NVarChar, NVarCharMax }

/// <summary>Builds one TDS response message and sends it as packets.</summary>
public class TdsWriter
{
    // SQL_Latin1_General_CP1_CI_AS
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly MemoryStream _buffer = new();
    readonly BinaryWriter _w;

    public TdsWriter() => _w = new BinaryWriter(_buffer);

    static void BVarChar(BinaryWriter w, string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

    /// <summary>A token whose body length follows the token byte as USHORT.</summary>
    void Token(byte token, Action<BinaryWriter> body)
    {
        var b = new MemoryStream();
        body(new BinaryWriter(b));
        _w.Write(token); _w.Write((ushort)b.Length); _w.Write(b.ToArray());
    }

    public void PreLogin()
    {
        // VERSION 16.0.1000, ENCRYPTION = ENCRYPT_NOT_SUP, INSTOPT = 0, MARS = off
        (byte option, byte[] data)[] options = { (0, new byte[] { 16, 0, 0x03, 0xE8, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (4, new byte[] { 0 }) };
        int offset = options.Length * 5 + 1;
        foreach (var (option, data) in options)
        {
            _w.Write(option); _w.Write((byte)(offset >> 8)); _w.Write((byte)offset); _w.Write((byte)0); _w.Write((byte)data.Length);
            offset += data.Length;
        }
        _w.Write((byte)0xFF);
        foreach (var (_, data) in options) _w.Write(data);
    }

    /// <summary>
    /// The login answer is the same whatever database name or packet size the client asked for,
    /// apart from echoing them back; the old values it reports are always "master" and "4096". A
    /// real server reports the values it actually had before the change.
    /// </summary>
    public void Login(string database, int packetSize)
    {
        EnvChange(1, database, "master");
        EnvChange(2, "us_english", "");
        Token(0xE3, w => { w.Write((byte)7); w.Write((byte)Collation.Length); w.Write(Collation); w.Write((byte)0); });
        EnvChange(4, packetSize.ToString(), "4096");
        // LOGINACK: SQL interface, TDS 7.4 (high byte first), program name and version
        Token(0xAD, w => { w.Write((byte)1); w.Write(new byte[] { 0x74, 0, 0, 4 }); BVarChar(w, "Microsoft SQL Server"); w.Write(new byte[] { 16, 0, 0x03, 0xE8 }); });
        Done(0xFD, 0, 0, 0);
    }

    public void EnvChange(byte type, string newValue, string oldValue) =>
        Token(0xE3, w => { w.Write(type); BVarChar(w, newValue); BVarChar(w, oldValue); });

    public void Error(string message) => Token(0xAA, w =>
    {
        // Every error is sent with number 50000, state 1 and class 16, whatever the failure, and
        // names this stub as its server. SQL Server sends the number, state and severity of the
        // actual error.
        w.Write(50000); w.Write((byte)1); w.Write((byte)16); // number, state, class
        w.Write((ushort)message.Length); w.Write(Encoding.Unicode.GetBytes(message));
        BVarChar(w, "SqlServerStub"); BVarChar(w, ""); w.Write(1); // server, procedure, line
    });

    /// <summary>DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF).</summary>
    public void Done(byte token, ushort status, ushort command, long count)
    {
        _w.Write(token); _w.Write(status); _w.Write(command); _w.Write(count);
    }

    public void ReturnStatus(int value) { _w.Write((byte)0x79); _w.Write(value); }

    public void ColumnMetadata(IList<(string Name, ColumnKind Kind)> columns)
    {
        _w.Write((byte)0x81); _w.Write((ushort)columns.Count);
        foreach (var (name, kind) in columns)
        {
            _w.Write(0); _w.Write((ushort)0x0009); // user type; nullable, updatability unknown
            switch (kind)
            {
                case ColumnKind.Int: _w.Write((byte)0x26); _w.Write((byte)4); break;
                case ColumnKind.BigInt: _w.Write((byte)0x26); _w.Write((byte)8); break;
                case ColumnKind.Float: _w.Write((byte)0x6D); _w.Write((byte)8); break;
                case ColumnKind.Bit: _w.Write((byte)0x68); _w.Write((byte)1); break;
                case ColumnKind.DateTime2: _w.Write((byte)0x2A); _w.Write((byte)7); break;
                // Every nvarchar column is declared with a maximum of 8000 bytes, whatever its
                // real length. SQL Server declares each column's own maximum length.
                case ColumnKind.NVarChar: _w.Write((byte)0xE7); _w.Write((ushort)8000); _w.Write(Collation); break;
                default: _w.Write((byte)0xE7); _w.Write((ushort)0xFFFF); _w.Write(Collation); break; // nvarchar(max)
            }
            BVarChar(_w, name.Length > 128 ? name[..128] : name);
        }
    }

    /// <summary>ROW token; values are already converted to the CLR type of each column's kind.</summary>
    public void Row(IList<(string Name, ColumnKind Kind)> columns, object[] values)
    {
        _w.Write((byte)0xD1);
        for (int i = 0; i < values.Length; i++)
        {
            var v = values[i];
            if (columns[i].Kind == ColumnKind.NVarChar)
            {
                var bytes = v == null ? null : Encoding.Unicode.GetBytes((string)v);
                _w.Write((ushort)(bytes?.Length ?? 0xFFFF));
                if (bytes != null) _w.Write(bytes);
                continue;
            }
            if (columns[i].Kind == ColumnKind.NVarCharMax)
            {
                if (v == null) { _w.Write(ulong.MaxValue); continue; } // PLP null
                var bytes = Encoding.Unicode.GetBytes((string)v);
                _w.Write((ulong)bytes.Length);
                if (bytes.Length > 0) { _w.Write(bytes.Length); _w.Write(bytes); }
                _w.Write(0);
                continue;
            }
            if (v == null) { _w.Write((byte)0); continue; }
            switch (v)
            {
                case int n: _w.Write((byte)4); _w.Write(n); break;
                case long n: _w.Write((byte)8); _w.Write(n); break;
                case double n: _w.Write((byte)8); _w.Write(n); break;
                case bool b: _w.Write((byte)1); _w.Write(b); break;
                case DateTime t: // datetime2(7): 5 bytes of 100ns since midnight, 3 bytes of days since 0001-01-01
                    _w.Write((byte)8);
                    long time = t.TimeOfDay.Ticks, days = t.Date.Ticks / TimeSpan.TicksPerDay;
                    for (int b = 0; b < 5; b++) _w.Write((byte)(time >> 8 * b));
                    for (int b = 0; b < 3; b++) _w.Write((byte)(days >> 8 * b));
                    break;
            }
        }
    }

    /// <summary>Sends the message as tabular-result packets of at most packetSize bytes.</summary>
    public async Task SendAsync(NetworkStream stream, int packetSize)
    {
        var payload = _buffer.ToArray();
        byte id = 1;
        for (int at = 0; at < payload.Length || at == 0; id++)
        {
            int n = Math.Min(packetSize - 8, payload.Length - at);
            bool last = at + n >= payload.Length;
            var packet = new byte[n + 8];
            packet[0] = 0x04; packet[1] = (byte)(last ? 1 : 0);
            packet[2] = (byte)((n + 8) >> 8); packet[3] = (byte)(n + 8);
            packet[4] = 0; packet[5] = 0x33; packet[6] = id;
            Array.Copy(payload, at, packet, 8, n);
            await stream.WriteAsync(packet);
            at += n;
            if (last) break;
        }
    }
}
