using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KEdRmetiBD;
using Xunit;

public class KEdRmetiTests : IClassFixture<AppServerFixture>
{
	readonly AppServerFixture server;

	/// <summary>
	/// xUnit hands every test of this class the same fixture, so providers written by one test stay
	/// on the server for later tests until a Restart starts a new process.
	/// </summary>
	public KEdRmetiTests(AppServerFixture server) => this.server = server;

	/// <summary>
	/// Only sets the address without logging in, so calls that need a login fail with the server's
	/// "Se requiere iniciar sesion". The port argument points a client at another server, or at a
	/// port with nothing listening.
	/// </summary>
	KEdRmeti Connect(string port = null)
	{
		var client = new KEdRmeti();
		client.Set_Appserver("localhost", port ?? server.Port);
		return client;
	}

	/// <summary>
	/// Asserting 0 here makes a failed login stop the test at once instead of in a later call.
	/// </summary>
	KEdRmeti Login(string user = "ana", string port = null)
	{
		var client = Connect(port);
		Assert.Equal(0, client.ProgramLogin(new object[] { user, "secreta" }, out _, out _));
		return client;
	}

	[Fact]
	public void ProgramLogin_AcceptsUserAndPassword_AndReturnsTheServersErrorOtherwise()
	{
		using var client = Connect();
		Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secreta" }, out object user, out string error));
		Assert.Equal(new object[] { "ana" }, user);
		Assert.Equal("", error);

		Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "" }, out _, out error));
		Assert.Equal("Usuario o clave vacios", error);
	}

	[Fact]
	public void Generic_ReturnsTheServersAnswer_AndSendsDBNullAsOneEmptyString()
	{
		using var client = Login();
		Assert.Equal(2, client.Generic(new object[] { "a", 7 }, out object answer));
		Assert.Equal(new object[] { "a", 7 }, answer);

		Assert.Equal(1, client.Generic(DBNull.Value, out answer));
		Assert.Equal(new object[] { "" }, answer);
	}

	[Fact]
	public void BuscarFechaServidor_ReturnsTheServersDate()
	{
		using var client = Connect();
		Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
	}

	[Fact]
	public void ActualizarSalidas_AndGenerarRMT_ReachTheServer()
	{
		using var client = Login("luis");
		client.ActualizarSalidas("NOM001");
		// WaitForLine removes the matching line, so a later wait for the same text needs a new
		// print.
		server.WaitForLine("ActualizarSalidas NOM001 luis");

		Assert.Equal(2, client.GenerarRMT(new object[] { "rmt", 5 }));
		server.WaitForLine("GenerarRMT rmt,5");
	}

	[Fact]
	public void BuscarPathProgramaArreglo_ReturnsOnePathForEachProgram()
	{
		using var client = Login();
		client.BuscarPathProgramaArreglo(new object[] { "nomina", "cartera" }, "", "A", "U7", out object paths);
		Assert.Collection((object[])paths,
			path => Assert.Matches("U7.*nomina", (string)path),
			path => Assert.Matches("U7.*cartera", (string)path));
	}

	[Fact]
	public void EjecutarSQL_RunsForTheChosenCompany_AndReportsAnEmptyStatement()
	{
		using var client = Login();
		// The company is kept in the server session, so seeing "EMP01" in the rows shows that both
		// calls ran in the same session.
		client.AsignaEmpresa(new object[] { "EMP01" });
		Assert.Equal(0, client.EjecutarSQL(new object[] { "select 1" }, out object rows, out string error));
		Assert.Equal(new object[] { "select 1", "EMP01" }, rows);
		Assert.Equal("", error);

		Assert.Equal(1, client.EjecutarSQL(new object[] { "" }, out _, out error));
		Assert.Equal("Sentencia SQL vacia", error);
	}

	[Fact]
	public void MidasProvider_WritesReadsAndEmpties()
	{
		using var client = Login();
		object owner = null;
		object delta = new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } };
		Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("empleados", delta, 0, out int errors, ref owner));
		Assert.Equal(0, errors);

		object parameters = new object[] { "activos" };
		Assert.Equal(delta, client.AS_GetRecords("empleados", -1, out int count, 0, null, ref parameters, ref owner));
		Assert.Equal(2, count);
		// Other tests may have created providers as well, so only membership is checked.
		Assert.Contains("empleados", ((string)client.AS_GetProviderNames()).Split(','));
		Assert.Equal(new object[] { "activos" }, client.AS_GetParams("empleados", ref owner));
		Assert.Equal(new object[] { 2, "dos" }, client.AS_RowRequest("empleados", 2, 0, ref owner));
		Assert.Equal(new object[] { "x" }, client.AS_DataRequest("empleados", new object[] { "x" }));

		client.AS_Execute("empleados", "delete", ref parameters, ref owner);
		Assert.Empty((object[])client.AS_GetRecords("empleados", -1, out count, 0, "", ref parameters, ref owner));
		Assert.Equal(0, count);
	}

	[Fact]
	public void AS_GetRecords_SendsDBNullParamsAsOneEmptyString_AndResetsThem()
	{
		using var client = Login();
		object owner = null, parameters = DBNull.Value;
		client.AS_GetRecords("cargos", 0, out _, 0, null, ref parameters, ref owner);
		Assert.Equal("", parameters);
		Assert.Equal(new object[] { "" }, client.AS_GetParams("cargos", ref owner));
	}

	[Fact]
	public void LostChannel_LogsInAgainWithTheLastLogin()
	{
		using var records = Login();
		using var sql = Login();
		using var rejected = Login();
		rejected.ProgramLogin(new object[] { "ana", "" }, out _, out _);

		server.Restart();

		object owner = null, parameters = DBNull.Value;
		// The restarted process starts with no providers, so the read succeeds but comes back
		// empty.
		Assert.Empty((object[])records.AS_GetRecords("perdido", 0, out int count, 0, "", ref parameters, ref owner));
		Assert.Equal(0, sql.EjecutarSQL(new object[] { "select 2" }, out object rows, out _));
		// The new session only logged in again, so no company was assigned and the second value is
		// null.
		Assert.Equal(new object[] { "select 2", null }, rows);
		var error = Assert.Throws<COMException>(() => rejected.AS_GetRecords("perdido", 0, out count, 0, "", ref parameters, ref owner));
		Assert.Equal("Usuario o clave vacios", error.Message);
	}

	[Fact]
	public void TimedOutStatementsAndUpdates_AreNotSentAgain()
	{
		// Each call after login waits 1500 ms on this server, while these clients time out at 500
		// ms. The server still runs each call and prints its line after the client has given up.
		using var slowServer = new AppServerFixture(1500);
		KEdRmeti LoginWithShortTimeout()
		{
			var client = Login(port: slowServer.Port);
			// Reads the private field com by name. Renaming that field breaks this test.
			var channel = (IContextChannel)typeof(KEdRmeti).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
			channel.OperationTimeout = TimeSpan.FromMilliseconds(500);
			return client;
		}

		// Both log in first: the stand-in opens no new session soon after a call times out.
		using var sql = LoginWithShortTimeout();
		using var writer = LoginWithShortTimeout();
		var error = Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "insert into nomina" }, out _, out _));
		// The COMException message is the exception's type name followed by its text.
		Assert.StartsWith("System.TimeoutException", error.Message);
		slowServer.WaitForLine("EjecutarSQL insert into nomina");

		object owner = null;
		error = Assert.Throws<COMException>(() => writer.AS_ApplyUpdates("vacaciones", new object[] { new object[] { 1, "uno" } }, 0, out _, ref owner));
		Assert.StartsWith("System.TimeoutException", error.Message);
		slowServer.WaitForLine("AS_ApplyUpdates vacaciones 1");
	}

	[Fact]
	public void Errors_ComeBackAsComExceptions()
	{
		using var client = Connect();
		var error = Assert.Throws<COMException>(() => client.Generic(new object[] { "a" }, out _));
		// A fault sent by the server comes back as its bare text, without the type name that
		// client-side exceptions carry.
		Assert.Equal("Se requiere iniciar sesion", error.Message);

		Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secreta" }, out _, out _));
		error = Assert.Throws<COMException>(() => client.EjecutarSQL("select 1", out _, out _));
		Assert.StartsWith("System.InvalidCastException", error.Message);

		// FreePort releases the port it finds, so nothing listens there. The login does not throw:
		// the test expects result 0, answer 0 and a non-empty error text.
		using var nowhere = Connect(AppServerFixture.FreePort());
		Assert.Equal(0, nowhere.ProgramLogin(new object[] { "ana", "secreta" }, out object answer, out string text));
		Assert.Equal(0, answer);
		Assert.NotEmpty(text);
	}

	[Fact]
	public void Dispose_ClosesTheChannel_AndAbortsAFaultedOne()
	{
		var client = Login();
		client.Dispose();
		var error = Assert.Throws<COMException>(() => client.Generic(new object[] { "a" }, out _));
		Assert.StartsWith("System.ObjectDisposedException", error.Message);

		var faulted = Login();
		server.Restart();
		// Generic does not log in again: the first call finds the connection gone, the second
		// faults the channel.
		for (var call = 0; call < 2; call++)
		{
			error = Assert.Throws<COMException>(() => faulted.Generic(new object[] { "a" }, out _));
			Assert.Equal("System.ServiceModel.CommunicationExceptionEl tiempo de inactividad ha sido superado, por favor ingrese nuevamente", error.Message);
		}
		// Dispose must still succeed on the faulted channel without throwing.
		faulted.Dispose();
	}
}
