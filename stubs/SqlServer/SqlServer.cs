// A stand-in of SQL Server, not the real one: it listens on 127.0.0.1 and speaks just enough TDS 7.4
// for System.Data.SqlClient to sign in with a SQL user and password (no password is checked) and run
// "select @@servername", which it answers with its own name. Any other statement closes that connection.
// Start: SqlServer PORT [NAME]; the name defaults to the machine's name.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
	/// <summary>
	/// A stand-in SQL Server that answers select @@servername
	/// </summary>
	public class SqlServer
	{
		private TcpListener m_Listener;
		private string m_Name;
		private volatile bool m_Stopped = false;

		public SqlServer(int Port, string Name)
		{
			m_Listener = new TcpListener(IPAddress.Loopback, Port);
			m_Name = Name;
		}

		public static void Main(string[] args)
		{
			SqlServer s = new SqlServer(int.Parse(args[0]), args.Length > 1 ? args[1] : Environment.MachineName);
			s.Start();
			Console.WriteLine("Listening on 127.0.0.1," + args[0] + " as " + s.m_Name);
			Thread.Sleep(Timeout.Infinite);
		}

		#region Methods
		public void Start()
		{
			m_Listener.Start();
			new Thread(Accept) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Stops listening; an open connection is closed at its next message
		/// </summary>
		public void Stop()
		{
			m_Stopped = true;
			m_Listener.Stop();
		}

		private void Accept()
		{
			try
			{
				while(true)
					new Thread(Serve) { IsBackground = true }.Start(m_Listener.AcceptTcpClient());
			}
			catch(Exception) {}	// Stop ends the loop
		}

		private void Serve(object Client)
		{
			using(TcpClient c = (TcpClient) Client)
			{
				try
				{
					NetworkStream ns = c.GetStream();
					while(true)
					{
						// A message is packets of an 8-byte header (type, status with 0x01 on the last,
						// big-endian length with the header, spid, id, window) and a body.
						MemoryStream body = new MemoryStream();
						byte[] h;
						do
						{
							h = Read(ns, 8);
							int count = (h[2] << 8 | h[3]) - 8;
							body.Write(Read(ns, count), 0, count);
						} while((h[1] & 1) == 0);
						if(m_Stopped) return;

						MemoryStream ms = new MemoryStream();
						BinaryWriter w = new BinaryWriter(ms);
						if(h[0] == 0x12)
						{
							// PRELOGIN: VERSION and ENCRYPTION (not supported), so the login comes in clear
							w.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 0x02 });
						}
						else if(h[0] == 0x10)
						{
							// LOGIN7: LOGINACK (interface, TDS 7.4, program name, version), then DONE
							byte[] prog = Encoding.Unicode.GetBytes("SqlServer");
							w.Write((byte) 0xAD);
							w.Write((short) (10 + prog.Length));
							w.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte) (prog.Length / 2) });
							w.Write(prog);
							w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
							WriteDone(w, 0, 0);
						}
						else if(h[0] == 0x01 && IsServerName(body.ToArray()))
						{
							// COLMETADATA of one unnamed NVARCHAR(128), one ROW, then DONE with its count
							byte[] name = Encoding.Unicode.GetBytes(m_Name);
							w.Write(new byte[] { 0x81, 1, 0, 0, 0, 0, 0, 0, 0, 0xE7, 0, 1, 0x09, 0x04, 0xD0, 0x00, 0x34, 0, 0xD1 });
							w.Write((short) name.Length);
							w.Write(name);
							WriteDone(w, 0x10, 1);
						}
						else return;

						int length = (int) ms.Length + 8;
						ns.Write(new byte[] { 0x04, 0x01, (byte) (length >> 8), (byte) length, 0, 0, 1, 0 }, 0, 8);
						ns.Write(ms.ToArray(), 0, (int) ms.Length);
					}
				}
				catch(IOException) {}	// the client closed
			}
		}

		/// <summary>
		/// A SQL batch is ALL_HEADERS, whose first 4 bytes give its length, then the statement in UTF-16
		/// </summary>
		private static bool IsServerName(byte[] Batch)
		{
			int skip = BitConverter.ToInt32(Batch, 0);
			string sql = Encoding.Unicode.GetString(Batch, skip, Batch.Length - skip);
			return string.Equals(sql.Trim(), "select @@servername", StringComparison.OrdinalIgnoreCase);
		}

		private static void WriteDone(BinaryWriter w, short Status, long Rows)
		{
			w.Write((byte) 0xFD);
			w.Write(Status);
			w.Write((short) 0);
			w.Write(Rows);
		}

		private static byte[] Read(Stream s, int Count)
		{
			byte[] b = new byte[Count];
			for(int i = 0, n; i < Count; i += n)
				if((n = s.Read(b, i, Count - i)) == 0) throw new EndOfStreamException();
			return b;
		}
		#endregion
	}
}
