// SQL Server stand-in, not SQL Server: SQL Server cannot be had here, so this small program listens on
// 127.0.0.1, speaks just the part of TDS 7.4 that Mono's SqlClient sends for this site, and runs each
// statement on SQLite, one database file per Initial Catalog in the data folder named at its start.
// Only the T-SQL that BookService sends is translated. Usage: mono SqlServer.exe DATA_FOLDER [PORT]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

class SqlServer
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static string dataFolder;

    static void Main(string[] args)
    {
        dataFolder = args[0];
        var listener = new TcpListener(IPAddress.Loopback, args.Length > 1 ? int.Parse(args[1]) : 1433);
        listener.Start();
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        SqliteConnection db = null;
        try
        {
            using (client)
            using (Stream net = client.GetStream())
            {
                int type;
                byte[] msg;
                while ((msg = ReadMessage(net, out type)) != null)
                {
                    var reply = new MemoryStream();
                    if (type == 0x12) reply.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 0, 0, 0, 0, 2 }, 0, 18);
                    else if (type == 0x10) db = Login(msg, reply);
                    else if (type == 0x01) Execute(db, Encoding.Unicode.GetString(msg, Headers(msg), msg.Length - Headers(msg)), null, reply);
                    else if (type == 0x03) Rpc(db, msg, reply);
                    else continue;
                    WriteMessage(net, reply.ToArray());
                }
            }
        }
        catch (IOException) { }
        finally { if (db != null) db.Dispose(); }
    }

    /// <summary>Reassembles one message from its packets; null when the client has gone.</summary>
    static byte[] ReadMessage(Stream net, out int type)
    {
        var msg = new MemoryStream();
        byte[] header = new byte[8];
        type = 0;
        while (true)
        {
            if (!ReadFull(net, header, 8)) return null;
            type = header[0];
            byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
            if (!ReadFull(net, body, body.Length)) return null;
            msg.Write(body, 0, body.Length);
            if ((header[1] & 0x01) != 0) return msg.ToArray();
        }
    }

    static bool ReadFull(Stream net, byte[] buf, int count)
    {
        for (int got = 0, n; got < count; got += n)
            if ((n = net.Read(buf, got, count - got)) <= 0) return false;
        return true;
    }

    static void WriteMessage(Stream net, byte[] data)
    {
        int offset = 0;
        do
        {
            int n = Math.Min(4088, data.Length - offset);
            bool last = offset + n == data.Length;
            net.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, 1, 0 }, 0, 8);
            net.Write(data, offset, n);
            offset += n;
        } while (offset < data.Length);
    }

    /// <summary>LOGIN7: opens the Initial Catalog's file, attached as dbo, and acknowledges.</summary>
    static SqliteConnection Login(byte[] msg, MemoryStream reply)
    {
        string database = Encoding.Unicode.GetString(msg, BitConverter.ToUInt16(msg, 68), 2 * BitConverter.ToUInt16(msg, 70));
        // Any user name and password are accepted, because only the Initial Catalog is read from
        // LOGIN7; SQL Server rejects a login whose credentials fail.
        var db = new SqliteConnection("Data Source=:memory:");
        db.Open();
        using (var cmd = new SqliteCommand("ATTACH DATABASE @file AS dbo", db))
        {
            cmd.Parameters.AddWithValue("@file", Path.Combine(dataFolder, database + ".db"));
            cmd.ExecuteNonQuery();
        }
        var w = new BinaryWriter(reply, Encoding.Unicode);
        w.Write((byte)0xE3); w.Write((ushort)8); w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0);
        byte[] name = Encoding.Unicode.GetBytes("SqlServer stand-in");
        w.Write((byte)0xAD); w.Write((ushort)(10 + name.Length)); w.Write((byte)1);
        w.Write(new byte[] { 0x74, 0, 0, 4, (byte)(name.Length / 2) }); w.Write(name); w.Write(new byte[] { 15, 0, 0, 0 });
        Done(w, 0, 0, 0);
        return db;
    }

    /// <summary>Length of ALL_HEADERS, which counts itself.</summary>
    static int Headers(byte[] msg)
    {
        return BitConverter.ToInt32(msg, 0);
    }

    /// <summary>RPC sp_executesql: @stmt, @params, then the named values.</summary>
    static void Rpc(SqliteConnection db, byte[] msg, MemoryStream reply)
    {
        var r = new BinaryReader(new MemoryStream(msg), Encoding.Unicode);
        // The procedure name or id and the option flags are skipped, so every RPC is run as
        // sp_executesql; SQL Server runs whichever procedure the request names.
        r.ReadBytes(Headers(msg) + 6);
        var values = new List<KeyValuePair<string, object>>();
        while (r.BaseStream.Position < msg.Length)
        {
            string name = new string(r.ReadChars(r.ReadByte()));
            r.ReadByte();
            values.Add(new KeyValuePair<string, object>(name, ReadValue(r)));
        }
        Execute(db, (string)values[0].Value, values.GetRange(2, values.Count - 2), reply);
    }

    static object ReadValue(BinaryReader r)
    {
        byte type = r.ReadByte();
        if (type == 0x26)
        {
            r.ReadByte();
            int len = r.ReadByte();
            return len == 0 ? (object)DBNull.Value : len == 8 ? r.ReadInt64() : r.ReadInt32();
        }
        if (type == 0x63)
        {
            r.ReadBytes(4 + 5);
            return Encoding.Unicode.GetString(r.ReadBytes(r.ReadInt32()));
        }
        if (type != 0xE7) throw new NotSupportedException("TDS type " + type);
        ushort max = r.ReadUInt16();
        r.ReadBytes(5);
        if (max != 0xFFFF)
        {
            ushort len = r.ReadUInt16();
            return len == 0xFFFF ? (object)DBNull.Value : Encoding.Unicode.GetString(r.ReadBytes(len));
        }
        if (r.ReadUInt64() == ulong.MaxValue) return DBNull.Value;
        var text = new MemoryStream();
        for (int chunk; (chunk = r.ReadInt32()) > 0;) text.Write(r.ReadBytes(chunk), 0, chunk);
        return Encoding.Unicode.GetString(text.ToArray());
    }

    /// <summary>The T-SQL that BookService sends, in SQLite's words.</summary>
    static string Translate(string sql)
    {
        sql = Regex.Replace(sql, @"\[int\] IDENTITY\(1,1\)", "INTEGER", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bCLUSTERED\b|\bWITH\s*\([^)]*\)|\b(TEXTIMAGE_)?ON\s+\[PRIMARY\]", "", RegexOptions.IgnoreCase);
        return Regex.Replace(sql, @"^\s*delete\s+(?!from\b)", "delete from ", RegexOptions.IgnoreCase);
    }

    static void Execute(SqliteConnection db, string sql, List<KeyValuePair<string, object>> values, MemoryStream reply)
    {
        var w = new BinaryWriter(reply, Encoding.Unicode);
        try
        {
            using (var cmd = new SqliteCommand(Translate(sql), db))
            {
                if (values != null)
                    foreach (var v in values) cmd.Parameters.AddWithValue(v.Key, v.Value);
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.FieldCount == 0)
                    {
                        Done(w, 0x10, 0, Math.Max(reader.RecordsAffected, 0));
                        return;
                    }
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                    WriteResult(w, reader, rows);
                }
            }
        }
        catch (SqliteException e)
        {
            // Every SQLite failure is reported as error number 50000 with severity 16, whereas SQL
            // Server reports each engine error under its own number and severity.
            w.Write((byte)0xAA); w.Write((ushort)(4 + 1 + 1 + 2 + 2 * e.Message.Length + 1 + 1 + 4));
            w.Write(50000); w.Write((byte)1); w.Write((byte)16);
            w.Write((ushort)e.Message.Length); w.Write(e.Message.ToCharArray()); w.Write((byte)0); w.Write((byte)0); w.Write(0);
            Done(w, 0x02, 0, 0);
        }
    }

    /// <summary>COLMETADATA, a ROW a row, DONE: whole numbers as bigint, everything else as nvarchar(max).</summary>
    static void WriteResult(BinaryWriter w, SqliteDataReader reader, List<object[]> rows)
    {
        var text = new bool[reader.FieldCount];
        foreach (object[] row in rows)
            for (int i = 0; i < text.Length; i++) text[i] |= !(row[i] is long || row[i] is DBNull);
        w.Write((byte)0x81); w.Write((ushort)text.Length);
        for (int i = 0; i < text.Length; i++)
        {
            w.Write(0); w.Write((ushort)1);
            if (text[i]) { w.Write(new byte[] { 0xE7, 0xFF, 0xFF }); w.Write(Collation); }
            else w.Write(new byte[] { 0x26, 8 });
            w.Write((byte)reader.GetName(i).Length); w.Write(reader.GetName(i).ToCharArray());
        }
        foreach (object[] row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < text.Length; i++)
            {
                if (!text[i]) { if (row[i] is DBNull) w.Write((byte)0); else { w.Write((byte)8); w.Write((long)row[i]); } continue; }
                if (row[i] is DBNull) { w.Write(ulong.MaxValue); continue; }
                byte[] data = Encoding.Unicode.GetBytes(Convert.ToString(row[i]));
                w.Write((ulong)data.Length);
                if (data.Length > 0) { w.Write(data.Length); w.Write(data); }
                w.Write(0);
            }
        }
        Done(w, 0x10, 0xC1, rows.Count);
    }

    static void Done(BinaryWriter w, int status, int command, long rows)
    {
        w.Write((byte)0xFD); w.Write((ushort)status); w.Write((ushort)command); w.Write(rows);
    }
}
