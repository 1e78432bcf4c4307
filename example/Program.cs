// Does a COM client's part: creates KEdRmeti, logs in, writes and reads through it, printing
// each answer. Usage: dotnet run --project example -- HOST PORT USER PASSWORD
using System.Runtime.InteropServices;
using KEdRmetiBD;

static string Show(object value) =>
	value is object[] values ? "{" + string.Join(", ", values.Select(Show)) + "}" : Convert.ToString(value);

using var server = new KEdRmeti();
try
{
	server.Set_Appserver(args[0], args[1]);
	Console.WriteLine($"ProgramLogin: {server.ProgramLogin(new object[] { args[2], args[3] }, out object user, out string error)} {Show(user)} {error}");
	server.AsignaEmpresa(new object[] { "EMPRESA01" });
	Console.WriteLine("AsignaEmpresa: EMPRESA01");
	object owner = null;
	object delta = new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } };
	Console.WriteLine($"AS_ApplyUpdates: {Show(server.AS_ApplyUpdates("ejemplo", delta, 0, out int errors, ref owner))} errors={errors}");
	object parameters = DBNull.Value;
	Console.WriteLine($"AS_GetRecords: {Show(server.AS_GetRecords("ejemplo", -1, out int count, 0, null, ref parameters, ref owner))} RecsOut={count}");
	Console.WriteLine($"EjecutarSQL: {server.EjecutarSQL(new object[] { "select * from empleados" }, out object rows, out error)} {Show(rows)} {error}");
	Console.WriteLine($"BuscarFechaServidor: {server.BuscarFechaServidor()}");
}
catch (COMException e)
{
	Console.WriteLine("COMException: " + e.Message);
}
