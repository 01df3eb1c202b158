using msSQLed;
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
			o.IntegratedSecurity = false;
			Assert.Equal("Data Source=srv;Initial Catalog=other;User Id=sa;Password=pw;", o.ConnectionString);
		}
	}
}
