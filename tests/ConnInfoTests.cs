/*
 * Checks ConnInfo through its public members: the connection string for SQL sign-in and for
 * integrated security, the copy getConnDatabase returns, and how InternalServer gets the server's
 * name. The server tests start Stubs.SqlServer on a loopback port from FreePort, and it answers
 * select @@servername with the name it was given. InternalServer is expected to keep a name once
 * read, and after a failed try to return "unknown", write msSQLed.log and try again on the next
 * read.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Data.SqlClient;
using msSQLed;
using Stubs;
using Xunit;

namespace Tests
{
	public class ConnInfoTests
	{
		[Fact]
		public void ConnectionStringFollowsSignInMode()
		{
			ConnInfo c = new ConnInfo("srv", "sa", "pw", "db");
			Assert.Equal("Data Source=srv;Initial Catalog=db;User Id=sa;Password=pw;", c.ConnectionString);
			// With integrated security the string drops user and password, names the database with
			// Database instead of Initial Catalog, and has no trailing semicolon.
			c.IntegratedSecurity = true;
			Assert.Equal("Data Source=srv;Integrated Security=SSPI;Database=db", c.ConnectionString);
		}

		[Fact]
		public void GetConnDatabaseCopiesAllButDatabase()
		{
			ConnInfo c = new ConnInfo("srv", "sa", "pw", "db");
			c.IntegratedSecurity = true;
			ConnInfo o = c.getConnDatabase("other");
			Assert.Equal("other", o.Database);
			Assert.Equal("db", c.Database);
			Assert.True(o.IntegratedSecurity);
			// Switching the copy back to SQL sign-in shows it kept server, user and password and
			// only the database changed.
			o.IntegratedSecurity = false;
			Assert.Equal("Data Source=srv;Initial Catalog=other;User Id=sa;Password=pw;", o.ConnectionString);
		}

		[Fact]
		public void InternalServerCachesTheServersName()
		{
			int port = FreePort();
			SqlServer s = new SqlServer(port, "STANDIN");
			s.Start();
			ConnInfo c = new ConnInfo("127.0.0.1," + port, "sa", "pw", "master");
			Assert.Equal("STANDIN", c.InternalServer);
			// Once stopped, the server closes a connection at its next message, so the same answer
			// here shows the name was kept and not asked again.
			s.Stop();
			Assert.Equal("STANDIN", c.InternalServer);
		}

		[Fact]
		public void InternalServerLogsAFailureAndAsksAgain()
		{
			string old = Environment.CurrentDirectory;
			// A fresh temporary current directory makes sure the log read below by its relative
			// name comes from this run only.
			Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
			int port = FreePort();
			// The server is not started yet, so the first read of InternalServer fails.
			SqlServer s = new SqlServer(port, "STANDIN");
			try
			{
				ConnInfo c = new ConnInfo("127.0.0.1," + port, "sa", "pw", "master");
				Assert.Equal("unknown", c.InternalServer);
				Assert.Contains("Error getting internal server", File.ReadAllText("msSQLed.log"));
				s.Start();
				// After a failure the pool itself refuses new tries for some seconds: clearing it stands for that time
				SqlConnection.ClearAllPools();
				Assert.Equal("STANDIN", c.InternalServer);
			}
			finally
			{
				s.Stop();
				Environment.CurrentDirectory = old;
			}
		}

		/// <summary>
		/// Port 0 lets the system pick an unused port, which is released again for the server to
		/// bind.
		/// </summary>
		private static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint) l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}
	}
}
