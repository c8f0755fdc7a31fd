// A stand-in for Microsoft SQL Server, which cannot be had here. It listens on a loopback port and
// speaks enough of TDS 7.4 for System.Data.SqlClient to log in (no encryption) and run plain
// batches and sp_executesql calls, and hands the SQL to SQLite (Mono.Data.Sqlite) in a database
// file. SQL Server's dialect that the given SQL uses is made to work there: INSERT without INTO,
// NEWID() and NVARCHAR(MAX).
// Usage: mono SqlServer.exe PORT DATABASE-FILE [SQL-FILE ...] (the SQL files are run at start).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
	[SqliteFunction(Name = "NEWID", Arguments = 0, FuncType = FunctionType.Scalar)]
	public class NewId : SqliteFunction
	{
		public override object Invoke(object[] args) { return Guid.NewGuid().ToString(); }
	}

	public static class Program
	{
		private const int PacketSize = 4096;
		private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
		private static readonly object Lock = new object();
		private static SqliteConnection _db;

		public static void Main(string[] args)
		{
			SqliteFunction.RegisterFunction(typeof(NewId));
			_db = new SqliteConnection("Data Source=" + args[1]);
			_db.Open();
			for (int i = 2; i < args.Length; i++)
				using (SqliteCommand command = new SqliteCommand(Translate(File.ReadAllText(args[i])), _db)) command.ExecuteNonQuery();
			TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
			listener.Start();
			Console.WriteLine("Listening on 127.0.0.1," + args[0]);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}

		/// <summary>SQL Server's dialect that the given SQL uses, in SQLite's.</summary>
		private static string Translate(string sql)
		{
			// Only two rewrites are made: INSERT gets the INTO that SQLite requires, and (MAX) is
			// dropped so NVARCHAR(MAX) becomes a type name SQLite accepts. Any other T-SQL goes to
			// SQLite unchanged.
			sql = Regex.Replace(sql, @"^(\s*)INSERT\s+(?!INTO\b)", "$1INSERT INTO ", RegexOptions.IgnoreCase | RegexOptions.Multiline);
			return Regex.Replace(sql, @"\(\s*MAX\s*\)", "", RegexOptions.IgnoreCase);
		}

		private static void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					byte type;
					byte[] request;
					while ((request = ReadMessage(stream, out type)) != null)
					{
						MemoryStream reply = new MemoryStream();
						BinaryWriter w = new BinaryWriter(reply);
						switch (type)
						{
							case 0x12: PreLogin(w); break;
							// The login packet is never read, so any user name and password are
							// accepted, unlike SQL Server, which checks the login and refuses a
							// wrong one.
							case 0x10: Login(w); break;
							case 0x01: Batch(w, request); break;
							case 0x03: Rpc(w, request); break;
							case 0x06: Done(w, 0xFD, 0x20, 0); break;
							default: Error(w, "Unsupported request type " + type); Done(w, 0xFD, 0x02, 0); break;
						}
						Send(stream, reply.ToArray());
					}
				}
				catch (IOException)
				{
				}
			}
		}

		private static byte[] ReadMessage(Stream stream, out byte type)
		{
			MemoryStream message = new MemoryStream();
			byte[] header = new byte[8];
			type = 0;
			do
			{
				if (!ReadFully(stream, header)) return null;
				type = header[0];
				byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
				if (!ReadFully(stream, body)) return null;
				message.Write(body, 0, body.Length);
			} while ((header[1] & 0x01) == 0);
			return message.ToArray();
		}

		private static bool ReadFully(Stream stream, byte[] buffer)
		{
			for (int read = 0, n; read < buffer.Length; read += n)
				if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0) return false;
			return true;
		}

		private static void Send(Stream stream, byte[] data)
		{
			byte id = 1;
			for (int offset = 0; offset < data.Length || offset == 0; offset += PacketSize - 8)
			{
				int length = Math.Min(PacketSize - 8, data.Length - offset);
				bool last = offset + length >= data.Length;
				byte[] header = { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, id++, 0 };
				stream.Write(header, 0, 8);
				stream.Write(data, offset, length);
				if (last) break;
			}
			stream.Flush();
		}

		#region Login

		private static void PreLogin(BinaryWriter w)
		{
			// Options: version, encryption (not supported), instance, MARS; then their data.
			byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[] { 0 } };
			byte[] tokens = { 0x00, 0x01, 0x02, 0x04 };
			int offset = options.Length * 5 + 1;
			for (int i = 0; i < options.Length; i++)
			{
				w.Write(tokens[i]);
				WriteBigEndian(w, offset);
				WriteBigEndian(w, options[i].Length);
				offset += options[i].Length;
			}
			w.Write((byte)0xFF);
			foreach (byte[] option in options) w.Write(option);
		}

		private static void WriteBigEndian(BinaryWriter w, int value)
		{
			w.Write((byte)(value >> 8));
			w.Write((byte)value);
		}

		private static void Login(BinaryWriter w)
		{
			Token(w, 0xAD, t =>
			{
				t.Write((byte)1);
				t.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
				BVarChar(t, "SQL Server stand-in");
				t.Write(new byte[] { 15, 0, 0x07, 0xD0 });
			});
			EnvChange(w, 1, "layouts");
			Token(w, 0xE3, t =>
			{
				t.Write((byte)7);
				t.Write((byte)Collation.Length);
				t.Write(Collation);
				t.Write((byte)0);
			});
			EnvChange(w, 4, PacketSize.ToString(CultureInfo.InvariantCulture));
			Done(w, 0xFD, 0, 0);
		}

		private static void EnvChange(BinaryWriter w, byte type, string value)
		{
			Token(w, 0xE3, t =>
			{
				t.Write(type);
				BVarChar(t, value);
				BVarChar(t, "");
			});
		}

		#endregion

		#region Requests

		private static void Batch(BinaryWriter w, byte[] request)
		{
			int headers = BitConverter.ToInt32(request, 0);
			Execute(w, Encoding.Unicode.GetString(request, headers, request.Length - headers), new Dictionary<string, object>(), false);
			Done(w, 0xFD, 0, 0);
		}

		/// <summary>An RPC request: sp_executesql with its statement, declarations and parameters.</summary>
		private static void Rpc(BinaryWriter w, byte[] request)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(request));
			r.ReadBytes(r.ReadInt32() - 4);
			ushort nameLength = r.ReadUInt16();
			string name = nameLength == 0xFFFF ? "#" + r.ReadUInt16() : Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
			r.ReadUInt16();
			List<object> values = new List<object>();
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			while (r.BaseStream.Position < r.BaseStream.Length)
			{
				string parameter = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
				r.ReadByte();
				object value = ReadValue(r);
				values.Add(value);
				if (parameter.Length > 0 && values.Count > 2) parameters[parameter] = value;
			}
			// Only sp_executesql, by name or by its procedure id 10, is run. Any other procedure
			// gives an error, where SQL Server would run it.
			if (name == "#10" || name.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase))
				Execute(w, (string)values[0], parameters, true);
			else
			{
				Error(w, "Could not find stored procedure '" + name + "'.");
				Done(w, 0xFF, 0x03, 0);
			}
			Token(w, 0x79, t => t.Write(0), false);
			Done(w, 0xFE, 0, 0);
		}

		private static object ReadValue(BinaryReader r)
		{
			byte type = r.ReadByte();
			switch (type)
			{
				case 0x26: case 0x68: // INTN, BITN
					r.ReadByte();
					byte size = r.ReadByte();
					if (size == 0) return null;
					byte[] bytes = r.ReadBytes(size);
					long value = 0;
					for (int i = size - 1; i >= 0; i--) value = (value << 8) | bytes[i];
					return value;
				case 0xE7: case 0xA7: case 0xEF: case 0xAF: case 0xA5: // (N)VARCHAR, (N)CHAR, VARBINARY
					bool text = type != 0xA5, unicode = type == 0xE7 || type == 0xEF;
					ushort max = r.ReadUInt16();
					if (text) r.ReadBytes(5);
					byte[] data;
					if (max == 0xFFFF)
					{
						if (r.ReadUInt64() == ulong.MaxValue) return null;
						MemoryStream plp = new MemoryStream();
						for (int chunk; (chunk = r.ReadInt32()) != 0; ) plp.Write(r.ReadBytes(chunk), 0, chunk);
						data = plp.ToArray();
					}
					else
					{
						ushort length = r.ReadUInt16();
						if (length == 0xFFFF) return null;
						data = r.ReadBytes(length);
					}
					return !text ? (object)data : (unicode ? Encoding.Unicode : Encoding.Default).GetString(data);
				default:
					throw new NotSupportedException("Parameter type " + type);
			}
		}

		/// <summary>Runs the SQL in SQLite and writes its result sets, row counts or error.</summary>
		private static void Execute(BinaryWriter w, string sql, Dictionary<string, object> parameters, bool inProc)
		{
			byte done = (byte)(inProc ? 0xFF : 0xFD);
			// One lock over the single SQLite connection runs every client's SQL one request at a
			// time, where SQL Server runs sessions side by side.
			lock (Lock)
			{
				try
				{
					using (SqliteCommand command = new SqliteCommand(Translate(sql), _db))
					{
						foreach (KeyValuePair<string, object> p in parameters)
							command.Parameters.Add(new SqliteParameter(p.Key, p.Value ?? DBNull.Value));
						using (SqliteDataReader reader = command.ExecuteReader())
						{
							bool results = false;
							do
							{
								if (reader.FieldCount == 0) continue;
								results = true;
								Done(w, done, 0x11, WriteRows(w, reader));
							} while (reader.NextResult());
							if (!results) Done(w, done, 0x11, Math.Max(0, reader.RecordsAffected), 0xC3);
						}
					}
				}
				catch (Exception e)
				{
					Error(w, e.Message);
					Done(w, done, 0x03, 0);
				}
			}
		}

		private static long WriteRows(BinaryWriter w, SqliteDataReader reader)
		{
			char[] kinds = new char[reader.FieldCount];
			w.Write((byte)0x81);
			w.Write((ushort)kinds.Length);
			for (int i = 0; i < kinds.Length; i++)
			{
				Type type = reader.GetFieldType(i);
				// Integer and bool columns go out as 8-byte ints, real and decimal as float, and
				// all others, dates included, as nvarchar(max) or varbinary(max). SQL Server
				// instead reports each column's declared type.
				kinds[i] = type == typeof(long) || type == typeof(int) || type == typeof(short) || type == typeof(byte) || type == typeof(bool) ? 'i'
					: type == typeof(double) || type == typeof(float) || type == typeof(decimal) ? 'f' : type == typeof(byte[]) ? 'b' : 's';
				w.Write(0);
				w.Write((ushort)0x0001);
				if (kinds[i] == 'i') w.Write(new byte[] { 0x26, 8 });
				else if (kinds[i] == 'f') w.Write(new byte[] { 0x6D, 8 });
				else if (kinds[i] == 'b') w.Write(new byte[] { 0xA5, 0xFF, 0xFF });
				else { w.Write(new byte[] { 0xE7, 0xFF, 0xFF }); w.Write(Collation); }
				BVarChar(w, reader.GetName(i));
			}
			long rows = 0;
			for (; reader.Read(); rows++)
			{
				w.Write((byte)0xD1);
				for (int i = 0; i < kinds.Length; i++)
				{
					object value = reader.IsDBNull(i) ? null : reader.GetValue(i);
					if (kinds[i] == 'i' || kinds[i] == 'f')
					{
						w.Write((byte)(value == null ? 0 : 8));
						if (value != null && kinds[i] == 'i') w.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture));
						else if (value != null) w.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture));
					}
					else if (value == null) w.Write(ulong.MaxValue);
					else
					{
						byte[] data = kinds[i] == 'b' ? (byte[])value : Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
						w.Write((ulong)data.Length);
						if (data.Length > 0) { w.Write(data.Length); w.Write(data); }
						w.Write(0);
					}
				}
			}
			return rows;
		}

		#endregion

		#region Tokens

		private static void Token(BinaryWriter w, byte token, Action<BinaryWriter> body, bool withLength = true)
		{
			MemoryStream data = new MemoryStream();
			body(new BinaryWriter(data));
			w.Write(token);
			if (withLength) w.Write((ushort)data.Length);
			w.Write(data.ToArray());
		}

		private static void BVarChar(BinaryWriter w, string value)
		{
			w.Write((byte)value.Length);
			w.Write(Encoding.Unicode.GetBytes(value));
		}

		/// <summary>A DONE token; its command is SELECT (a count of rows read) or INSERT (rows changed).</summary>
		private static void Done(BinaryWriter w, byte token, ushort status, long rows, ushort command = 0xC1)
		{
			w.Write(token);
			w.Write(status);
			w.Write(command);
			w.Write(rows);
		}

		private static void Error(BinaryWriter w, string message)
		{
			Token(w, 0xAA, t =>
			{
				// Every error carries number 50000, state 1 and severity 16, where SQL Server
				// gives the number of the actual error, such as a missing table.
				t.Write(50000);
				t.Write((byte)1);
				t.Write((byte)16);
				t.Write((ushort)message.Length);
				t.Write(Encoding.Unicode.GetBytes(message));
				BVarChar(t, "stand-in");
				BVarChar(t, "");
				t.Write(1);
			});
		}

		#endregion
	}
}
