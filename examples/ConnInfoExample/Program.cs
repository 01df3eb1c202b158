using System;
using msSQLed;

namespace ConnInfoExample
{
	/// <summary>
	/// Prints the connection texts and the server's own name.
	/// Arguments: server user password database otherDatabase
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			ConnInfo c = new ConnInfo(args[0], args[1], args[2], args[3]);
			Console.WriteLine("ConnectionString: " + c.ConnectionString);
			Console.WriteLine("getConnDatabase(" + args[4] + "): " + c.getConnDatabase(args[4]).ConnectionString);
			Console.WriteLine("InternalServer: " + c.InternalServer);
		}
	}
}
