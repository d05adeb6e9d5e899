// SQL Server stand-in (not SQL Server): it speaks only the part of TDS 7.4 that System.Data.SqlClient sends
// for this project's pages (PRELOGIN, LOGIN7, RPC and transaction requests) and runs each request on PostgreSQL
// through Npgsql.
// Usage: SqlServer <port on 127.0.0.1> <PostgreSQL connection string>
using System.Net;
using System.Net.Sockets;
using System.Text;
using Npgsql;
using NpgsqlTypes;

var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => { using (client) new TdsSession(client.GetStream(), args[1]).Run(); }).Start();
}

sealed class TdsSession(Stream net, string postgres)
{
    static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34]; // Latin1_General_CI_AS
    const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF, DoneCount = 0x10, DoneMore = 0x01, DoneError = 0x02;
    NpgsqlConnection? db;
    byte[] msg = [];
    int pos;

    public void Run()
    {
        try
        {
            for (byte type; (type = ReadMessage()) != 0;)
            {
                if (type == 0x12) Send(PreLogin());
                else if (type == 0x10) Send(Login());
                else if (type == 0x03) Send(Rpc());
                else if (type == 0x0E) Send(Transaction());
                else throw new NotSupportedException($"TDS message type {type}");
            }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { db?.Dispose(); }
    }

    // One message: the data of its packets up to the one with the end-of-message bit; 0 when the client has gone.
    byte ReadMessage()
    {
        var data = new MemoryStream();
        var header = new byte[8];
        do
        {
            if (net.ReadAtLeast(header, 8, false) < 8) return 0;
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            net.ReadExactly(body);
            data.Write(body);
        } while ((header[1] & 1) == 0);
        msg = data.ToArray();
        pos = 0;
        return header[0];
    }

    // A reply as tabular-result packets of at most 4096 bytes, the size every client accepts.
    void Send(MemoryStream reply)
    {
        var data = reply.ToArray();
        for (int at = 0, packet = 1; ; packet++)
        {
            int size = Math.Min(4088, data.Length - at);
            bool last = at + size == data.Length;
            net.Write([0x04, (byte)(last ? 1 : 0), (byte)((size + 8) >> 8), (byte)(size + 8), 0, 0, (byte)packet, 0]);
            net.Write(data, at, size);
            at += size;
            if (last) break;
        }
    }

    static MemoryStream PreLogin()
    {
        var reply = new MemoryStream();
        // option tokens VERSION and ENCRYPTION, then their data: version 16.0, encryption not supported
        reply.Write([0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 0x02]);
        return reply;
    }

    MemoryStream Login()
    {
        db = new NpgsqlConnection(postgres);
        db.Open();
        var reply = new MemoryStream();
        var ack = new MemoryStream();
        ack.WriteByte(1); // SQL_TSQL
        ack.Write([0x74, 0x00, 0x00, 0x04]); // TDS 7.4
        WriteBVarChar(ack, "SQL Server stand-in");
        ack.Write([16, 0, 0, 0]);
        reply.WriteByte(0xAD);
        WriteShort(reply, (int)ack.Length);
        ack.WriteTo(reply);
        // ENVCHANGE of the collation, which SqlClient gives its string parameters
        reply.Write([0xE3, 8, 0, 7, 5, .. Collation, 0]);
        WriteDone(reply, Done, 0, 0, 0);
        return reply;
    }

    // An RPC: sp_executesql (statement, parameter list, parameters) or a stored procedure by name,
    // which runs as the PostgreSQL function of that name.
    MemoryStream Rpc()
    {
        pos += BitConverter.ToInt32(msg, pos); // ALL_HEADERS
        int nameLength = ReadShort();
        string? procedure = nameLength == 0xFFFF ? null : ReadChars(nameLength);
        int procId = procedure == null ? ReadShort() : 0;
        pos += 2; // option flags
        var parameters = new List<NpgsqlParameter>();
        while (pos < msg.Length)
        {
            string name = ReadChars(msg[pos++]);
            pos++; // status flags
            object? value = ReadValue();
            parameters.Add(value is string text
                ? new NpgsqlParameter(name, NpgsqlDbType.Unknown) { Value = text }
                : new NpgsqlParameter(name, value ?? DBNull.Value));
        }
        string sql;
        if (procedure == null)
        {
            if (procId != 10) throw new NotSupportedException($"RPC procedure id {procId}");
            sql = (string)parameters[0].Value!;
            parameters.RemoveRange(0, 2);
        }
        else sql = $"select * from {procedure}({string.Join(",", parameters.Select(p => p.ParameterName))})";

        var reply = new MemoryStream();
        try
        {
            using var cmd = new NpgsqlCommand(sql, db);
            cmd.Parameters.AddRange(parameters.ToArray());
            using var reader = cmd.ExecuteReader();
            long rows = 0;
            bool select = reader.FieldCount > 0;
            if (select)
            {
                WriteColumns(reply, reader);
                for (; reader.Read(); rows++) WriteRow(reply, reader);
            }
            reader.Close();
            if (!select) rows = Math.Max(reader.RecordsAffected, 0);
            WriteDone(reply, DoneInProc, DoneCount | DoneMore, select ? 0xC1 : 0, rows);
            reply.WriteByte(0x79); // RETURNSTATUS
            reply.Write(BitConverter.GetBytes(0));
            WriteDone(reply, DoneProc, 0, 0, 0);
        }
        catch (NpgsqlException e)
        {
            WriteError(reply, e.Message);
            WriteDone(reply, DoneProc, DoneError, 0, 0);
        }
        return reply;
    }

    // A transaction manager request: begin (at its isolation level), commit or rollback, run as that PostgreSQL
    // statement, and answered with the ENVCHANGE that gives SqlClient the transaction's descriptor or ends it.
    MemoryStream Transaction()
    {
        pos += BitConverter.ToInt32(msg, pos); // ALL_HEADERS
        int request = ReadShort();
        string[] levels = ["", " isolation level read uncommitted", " isolation level read committed",
            " isolation level repeatable read", " isolation level serializable", " isolation level repeatable read"];
        var (sql, change) = request switch
        {
            5 => ("begin" + levels[msg[pos]], 8),
            7 => ("commit", 9),
            8 => ("rollback", 10),
            _ => throw new NotSupportedException($"TDS transaction request {request}"),
        };
        using (var cmd = new NpgsqlCommand(sql, db)) cmd.ExecuteNonQuery();
        byte[] descriptor = [8, 1, 0, 0, 0, 0, 0, 0, 0];
        var reply = new MemoryStream();
        // ENVCHANGE: a begin gives the new descriptor, a commit or rollback the old one
        reply.Write([0xE3, 11, 0, (byte)change, .. change == 8 ? descriptor : [0], .. change == 8 ? [0] : descriptor]);
        WriteDone(reply, Done, 0, 0, 0);
        return reply;
    }

    // A parameter's TYPE_INFO and value: the types SqlClient gives ints and strings.
    object? ReadValue()
    {
        byte type = msg[pos++];
        if (type == 0x26) // INTN
        {
            pos++;
            int length = msg[pos++];
            pos += length;
            return length switch { 0 => null, 4 => BitConverter.ToInt32(msg, pos - 4), _ => BitConverter.ToInt64(msg, pos - 8) };
        }
        if (type != 0xE7) throw new NotSupportedException($"TDS parameter type {type:X2}");
        int maxLength = ReadShort();
        pos += 5; // collation
        if (maxLength != 0xFFFF)
        {
            int length = ReadShort();
            return length == 0xFFFF ? null : ReadChars(length / 2);
        }
        if (BitConverter.ToInt64(msg, pos) == -1) { pos += 8; return null; }
        pos += 8;
        var text = new StringBuilder();
        for (int chunk; (chunk = BitConverter.ToInt32(msg, pos)) != 0;)
        {
            pos += 4;
            text.Append(Encoding.Unicode.GetString(msg, pos, chunk));
            pos += chunk;
        }
        pos += 4;
        return text.ToString();
    }

    // The TDS type that a column's values go as: INTN, FLTN, DATETIMN of that size, or nvarchar(4000) (size 0).
    static (byte Token, byte Size) TdsType(Type type) =>
        type == typeof(int) || type == typeof(short) ? ((byte)0x26, (byte)4)
        : type == typeof(long) ? ((byte)0x26, (byte)8)
        : type == typeof(double) || type == typeof(float) || type == typeof(decimal) ? ((byte)0x6D, (byte)8)
        : type == typeof(DateTime) ? ((byte)0x6F, (byte)8)
        : ((byte)0xE7, (byte)0);

    static void WriteColumns(MemoryStream reply, NpgsqlDataReader reader)
    {
        reply.WriteByte(0x81); // COLMETADATA
        WriteShort(reply, reader.FieldCount);
        for (int i = 0; i < reader.FieldCount; i++)
        {
            reply.Write([0, 0, 0, 0, 1, 0]); // user type, flags: nullable
            var (token, size) = TdsType(reader.GetFieldType(i));
            if (size > 0) reply.Write([token, size]);
            else reply.Write([token, 0x40, 0x1F, .. Collation]); // nvarchar(4000)
            WriteBVarChar(reply, reader.GetName(i));
        }
    }

    static void WriteRow(MemoryStream reply, NpgsqlDataReader reader)
    {
        reply.WriteByte(0xD1); // ROW
        for (int i = 0; i < reader.FieldCount; i++)
        {
            var (token, size) = TdsType(reader.GetFieldType(i));
            if (reader.IsDBNull(i))
            {
                if (size > 0) reply.WriteByte(0);
                else WriteShort(reply, 0xFFFF);
                continue;
            }
            if (size > 0) reply.WriteByte(size);
            if (token == 0x26) reply.Write(BitConverter.GetBytes(Convert.ToInt64(reader.GetValue(i))), 0, size);
            else if (token == 0x6D) reply.Write(BitConverter.GetBytes(Convert.ToDouble(reader.GetValue(i))));
            else if (token == 0x6F)
            {
                var value = reader.GetDateTime(i);
                reply.Write(BitConverter.GetBytes((value.Date - new DateTime(1900, 1, 1)).Days));
                reply.Write(BitConverter.GetBytes((int)(value.TimeOfDay.Ticks * 3 / 100000))); // 1/300 s
            }
            else
            {
                var bytes = Encoding.Unicode.GetBytes(reader.GetValue(i).ToString()!);
                WriteShort(reply, bytes.Length);
                reply.Write(bytes);
            }
        }
    }

    static void WriteError(MemoryStream reply, string message)
    {
        var error = new MemoryStream();
        error.Write(BitConverter.GetBytes(50000)); // number
        error.Write([1, 16]); // state, class
        WriteShort(error, message.Length);
        error.Write(Encoding.Unicode.GetBytes(message));
        WriteBVarChar(error, "stand-in");
        WriteBVarChar(error, "");
        error.Write(BitConverter.GetBytes(1)); // line
        reply.WriteByte(0xAA);
        WriteShort(reply, (int)error.Length);
        error.WriteTo(reply);
    }

    static void WriteDone(MemoryStream reply, byte token, int status, int command, long rows)
    {
        reply.WriteByte(token);
        WriteShort(reply, status);
        WriteShort(reply, command);
        reply.Write(BitConverter.GetBytes(rows));
    }

    static void WriteShort(MemoryStream stream, int value) => stream.Write([(byte)value, (byte)(value >> 8)]);

    static void WriteBVarChar(MemoryStream stream, string text)
    {
        stream.WriteByte((byte)text.Length);
        stream.Write(Encoding.Unicode.GetBytes(text));
    }

    int ReadShort() => msg[pos++] | msg[pos++] << 8;

    string ReadChars(int count)
    {
        pos += count * 2;
        return Encoding.Unicode.GetString(msg, pos - count * 2, count * 2);
    }
}
