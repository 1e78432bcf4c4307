// Stand-in for the application server: answers every IKEdRmetiWCF operation from what it
// receives, with all state in memory; the MIDAS providers are shared by all sessions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KEdRmetiBD.ServiceReference;

namespace AppServer
{
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
	public class AppServerService : IKEdRmetiWCF
	{
		static readonly Dictionary<string, List<object>> Providers = new Dictionary<string, List<object>>();
		static readonly Dictionary<string, object[]> ProviderParams = new Dictionary<string, object[]>();
		/// <summary>Milliseconds that each call after login waits before it runs, as on a busy server.</summary>
		public static int Delay;
		string user;
		object company;

		void RequireLogin()
		{
			if (user == null)
				throw new FaultException("Se requiere iniciar sesion");
			Thread.Sleep(Delay);
		}

		static List<object> Rows(string ProviderName)
		{
			List<object> rows;
			if (!Providers.TryGetValue(ProviderName, out rows))
				Providers[ProviderName] = rows = new List<object>();
			return rows;
		}

		public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			pDataOUT = new object[0];
			if (pDataIN == null || pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
			{
				pStError = "Usuario o clave vacios";
				return 1;
			}
			user = (string)pDataIN[0];
			pDataOUT = new object[] { user };
			pStError = "";
			return 0;
		}

		public DateTime BuscarFechaServidor()
		{
			return DateTime.Now;
		}

		public int Generic(object[] pDataIN, out object[] pDataOUT)
		{
			RequireLogin();
			pDataOUT = pDataIN;
			return pDataIN.Length;
		}

		public void AsignaEmpresa(object[] pDataIN)
		{
			RequireLogin();
			company = pDataIN[0];
		}

		public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			RequireLogin();
			pDataOUT = new object[0];
			if (string.IsNullOrEmpty(pDataIN[0] as string))
			{
				pStError = "Sentencia SQL vacia";
				return 1;
			}
			Console.WriteLine("EjecutarSQL " + pDataIN[0]);
			pDataOUT = new object[] { pDataIN[0], company };
			pStError = "";
			return 0;
		}

		public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
		{
			RequireLogin();
			pDataOUT = pArrPrograma.Select(name => (object)("/programas/" + pStCodUsua + "/" + name)).ToArray();
		}

		public int GenerarRMT(object[] pDataIN)
		{
			RequireLogin();
			Console.WriteLine("GenerarRMT " + string.Join(",", pDataIN));
			return pDataIN.Length;
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			RequireLogin();
			Console.WriteLine("ActualizarSalidas " + pStCodProg + " " + user);
		}

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			RequireLogin();
			object[] rows = Delta as object[];
			ErrorCount = rows == null ? 1 : 0;
			if (rows == null)
				return "Delta no es un arreglo de filas";
			lock (Providers)
				Rows(ProviderName).AddRange(rows);
			Console.WriteLine("AS_ApplyUpdates " + ProviderName + " " + rows.Length);
			return null;
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
		{
			RequireLogin();
			lock (Providers)
			{
				ProviderParams[ProviderName] = Params;
				object[] rows = Rows(ProviderName).Take(Count > 0 ? Count : int.MaxValue).ToArray();
				RecsOut = rows.Length;
				return rows;
			}
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			RequireLogin();
			object[] values;
			lock (Providers)
				ProviderParams.TryGetValue(ProviderName, out values);
			return values;
		}

		public object AS_GetProviderNames()
		{
			RequireLogin();
			lock (Providers)
				return string.Join(",", Providers.Keys);
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			RequireLogin();
			lock (Providers)
				return Rows(ProviderName).FirstOrDefault(r => r is object[] && Equals(((object[])r)[0], Row));
		}

		public object AS_DataRequest(string ProviderName, object[] Data)
		{
			RequireLogin();
			return Data;
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			RequireLogin();
			if (CommandText != "delete")
				throw new FaultException("Comando desconocido: " + CommandText);
			lock (Providers)
				Rows(ProviderName).Clear();
		}
	}
}
