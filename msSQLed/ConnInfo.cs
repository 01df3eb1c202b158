using System;
using System.Data.SqlClient;

namespace msSQLed
{
	[Serializable()]
	public class ConnInfo
	{
		private string m_Server = "";
		private string m_User = "";
		private string m_Password = "";
		private string m_Database = "";
		private bool m_IntegratedSecurity = false;
		/// <summary>
		/// Cache for the name the server reports about itself; it stays null until a lookup
		/// succeeds, and a null value makes InternalServer query the server again.
		/// </summary>
		private string m_InternalServer = null;

		#region Constructors
		public ConnInfo()
		{}

		/// <summary>
		/// For Windows authentication: User and Password keep their empty initial values.
		/// </summary>
		public ConnInfo(string Server, string Database, bool IntegratedSecurity)
		{
			m_Server = Server;
			m_Database = Database;
			m_IntegratedSecurity = IntegratedSecurity;
		}

		/// <summary>
		/// For SQL authentication: IntegratedSecurity stays false, so ConnectionString puts the
		/// user id and password in the string.
		/// </summary>
		public ConnInfo(string Server, string User, string Password, string Database) : this()
		{
			m_Server = Server;
			m_User = User;
			m_Password = Password;
			m_Database = Database;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Duplicate this object, but change the database
		/// </summary>
		public ConnInfo getConnDatabase(string Database)
		{
			// The cached internal server name is not copied, so the copy runs its own lookup the
			// first time it is read.
			ConnInfo o = new ConnInfo();
			o.Server = this.Server;
			o.IntegratedSecurity = this.IntegratedSecurity;
			o.User = this.User;
			o.Password = this.Password;
			o.Database = Database;
			return o;
		}

		/// <summary>
		/// Error messages are always written; other messages are written only when the program was
		/// started with a "log" argument. Any failure here is silently ignored.
		/// </summary>
		private void logMessage(string Message, bool Error)
		{
			try{
			// Scan command line looking for log argument
			string [] args = Environment.GetCommandLineArgs();
			bool flagLogging = false;
			foreach(string arg in args)
			{
				if(arg.ToLower()=="log") {
					flagLogging = true;
					break;
				}
			}

			if(Error || flagLogging) {
				System.IO.FileStream fs = null;
				System.IO.StreamWriter sw = null;
				try {
					// The relative name resolves against the current working directory, and each
					// entry is appended to the end of the file.
					fs = new System.IO.FileStream("msSQLed.log",System.IO.FileMode.Append,System.IO.FileAccess.Write);
					sw = new System.IO.StreamWriter(fs);
					sw.WriteLine(System.DateTime.Now.ToString());
					sw.WriteLine(Message);
					sw.WriteLine("-----------------------------------------------------------");
					sw.WriteLine("");
					sw.Close();
					fs.Close();
				} catch(Exception) {
				} finally {
					sw = null;
					fs = null;
				}
			}
			} catch(Exception) {}
		}
		#endregion

		#region Properties
		public string InternalServer
		{
			get {
				try {
					// Check if it's already cached
					if(m_InternalServer != null) return m_InternalServer;

					// Get it from the real server
					SqlConnection cnn = new SqlConnection(this.ConnectionString);
					SqlCommand cmd = new SqlCommand("select @@servername",cnn);
					try {
						cnn.Open();
						// On any exception, m_InternalServer stays null and the getter returns
						// "unknown", so a later read tries the server again.
						m_InternalServer = (string) cmd.ExecuteScalar();
					} finally {
						if(cmd != null) cmd.Dispose();
						if(cnn != null) { cnn.Close();cnn.Dispose();}
					}
				} catch (Exception e) {
					logMessage("Error getting internal server : " + e.Message + "\r\n" + e.StackTrace,true);
					return "unknown";
				}

				return m_InternalServer;
			}
		}

		public string ConnectionString
		{
			get {
				string sConn = string.Format("Data Source={0};",this.Server);
				// For example, Server "s" and Database "d" with integrated security give "Data
				// Source=s;Integrated Security=SSPI;Database=d".
				if(this.IntegratedSecurity)
					sConn += "Integrated Security=SSPI;Database=" + Database;
				else
					sConn += string.Format("Initial Catalog={0};User Id={1};Password={2};",
						this.Database, this.User, this.Password);
				return sConn;
			}
		}

		public string Server
		{
			get { return m_Server; }
			set { m_Server = value; }
		}

		public string User
		{
			get { return m_User; }
			set { m_User = value; }
		}

		public string Password
		{
			get { return m_Password; }
			set { m_Password = value; }
		}

		public string Database
		{
			get { return m_Database; }
			set { m_Database = value; }
		}

		public bool IntegratedSecurity
		{
			get { return m_IntegratedSecurity; }
			set { m_IntegratedSecurity = value; }
		}
		#endregion
	}
}
