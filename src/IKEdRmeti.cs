/*
 * Declares the COM-visible contract that COM clients call for connection setup, login, generic
 * requests, the server date, program paths, company assignment and SQL execution. Arguments and
 * results are passed as untyped objects.
 */
using System;
using System.Runtime.InteropServices;

namespace KEdRmetiBD
{
	[ComVisible(true), Guid("22110F25-AAA3-4A31-B570-D69632E4D397")]
	public interface IKEdRmeti
	{
        void Set_Appserver(string host, string port);
		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
		int Generic(object pDataIN, out object pDataOUT);
		DateTime BuscarFechaServidor();
		void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
		int GenerarRMT(object pDataIN);
		void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
	}
}
