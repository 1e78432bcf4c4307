/*
 * Lets COM clients call a sessionful WCF service through one channel held in a field, adding a
 * data-provider interface alongside its own. Set_Appserver must run first, because until then the
 * channel is null and every call ends up as a COMException. Most members cast their COM argument
 * to object[], forward it, and turn WCF errors into COMException. ProgramLogin stores its input,
 * and InicializaServer replays that input on a rebuilt channel. Some methods call InicializaServer
 * after a lost connection and then retry once.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using KEdRmetiBD.ServiceReference;
using KactusDiscovery;

namespace KEdRmetiBD
{
	[ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("7885A8F6-D5DA-41E3-ABBD-393FE8D5F9F4"), ProgId("KEdRmetiBD.KEdRmeti")]
	public class KEdRmeti : IKEdRmeti, IAppServer, IDisposable
	{

		/// <summary>
		/// Current service channel. Only Set_Appserver assigns it, and Dispose releases it.
		/// </summary>
		IKEdRmetiWCF com;
		/// <summary>
		/// Appended to the exception type name when a call times out or loses its connection. The
		/// AS_* methods and Generic join the two with no separator; the remaining methods put two
		/// spaces between them.
		/// </summary>
		String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
		/// <summary>
		/// Login input saved by the last ProgramLogin so InicializaServer can send the same login
		/// again. The next two fields only receive that replayed login's outputs.
		/// </summary>
		object g_data_in;
		object g_data_out;
		string g_Txterror;
		/// <summary>
		/// Endpoint kept by Set_Appserver so InicializaServer can reconnect to the same place.
		/// </summary>
		string g_host;
		string g_port;
		
		#region Construccion
		/// <summary>
		/// COM creates the object through this parameterless constructor, so no channel exists
		/// until Set_Appserver is called.
		/// </summary>
		public KEdRmeti()
		{
		}
		#endregion

		/// <summary>
		/// Rebuilds the channel and logs in again with the saved input. A login result of 1 is
		/// raised with the server's error text. ProgramLogin turns lost connections and timeouts
		/// into a result of 0, so an unreachable server does not throw here; the caller's retried
		/// call fails instead.
		/// </summary>
		private void InicializaServer()
		{
			this.Set_Appserver(g_host, g_port);
			if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
			{
				throw new System.Runtime.InteropServices.COMException(g_Txterror);
			}
		}

		public void Set_Appserver(string host, string port)
		{
			g_host = host;
			g_port = port;

			// Each call aborts the previous channel and replaces it; host and port are passed
			// straight to ServiceWrapper and kept so a later re-login can rebuild the same connection.
			if (this.com != null)
				((System.ServiceModel.IClientChannel)(this.com)).Abort();
			this.com = new ServiceWrapper<IKEdRmetiWCF>(host, port).Channel;
		}

		#region IAppServer Members

		/// <summary>
		/// On a communication failure this logs in again and retries once; a failure during the
		/// retry escapes as a raw .NET exception, not a COMException. A timeout is passed back as a
		/// COM error, since the server may already have applied the delta.
		/// </summary>
		public object AS_ApplyUpdates(String ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			try
			{
				// Passing DBNull.Value instead of null gives the COM caller a null variant rather
				// than an empty one.
				object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				if (obj == null)
					return DBNull.Value;
				return obj;
			}
			catch (System.ServiceModel.FaultException e)
			{
				// FaultException derives from CommunicationException, so this handler must stay
				// above the next one. Otherwise server faults would trigger a reconnect instead of
				// reporting their message.
				throw new System.Runtime.InteropServices.COMException(e.Message);
			}
            catch (System.ServiceModel.CommunicationException)
            {
				// The retry runs on the new channel and sets ErrorCount and OwnerData again.
				// Nothing here catches a second failure.
				InicializaServer();
				object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				if (obj == null)
					return DBNull.Value;
				return obj;
            }
            catch (System.TimeoutException e)
            {
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
			catch (Exception e)
			{
				// The exception type name and message are joined with no separator.
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
			}
		}
		public object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options, String CommandText, ref object Params, ref object OwnerData)
		{
			// Normalises the COM arguments before the call. A null CommandText becomes "". A
			// non-array Params is wrapped in a one-element array: DBNull gives {""} and 7 gives
			// {7}, while an object array such as {a, b} is passed as is.
			if (CommandText == null) CommandText = "";
			if (Params is DBNull) Params = "";
			object[] pStrParam;
			if ((Params is object[]) && !(Params is DBNull))
				pStrParam = (object[])Params;
			else
			{
				pStrParam = new object[1];
				pStrParam[0] = Params;
			}
			try
			{
				object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pStrParam, ref OwnerData);
				// The caller's Params always comes back as "". Values the service writes into
				// pStrParam are not copied back.
				Params = "";
				return obj;
			}
			catch (System.ServiceModel.FaultException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.Message);
			}
            catch (System.ServiceModel.CommunicationException)
            {
				InicializaServer();
				object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pStrParam, ref OwnerData);
				Params = "";
				return obj;
            }
            catch (System.TimeoutException)
            {
				// Unlike the other AS_* methods, a timeout here also reconnects and retries once.
				// That retry repeats the read with the same arguments.
				InicializaServer();
				object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pStrParam, ref OwnerData);
				Params = "";
				return obj;
			}
			catch (Exception e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
			}
		}
		public object AS_DataRequest(String ProviderName, object Data)
		{
			object[] pStrParam;
			// Any Data that is not DBNull must be an object array. This cast sits outside the try,
			// so a failed cast is not wrapped by the handlers below.
			if(!(Data is DBNull))
				pStrParam = (object[])Data;
			else
			{
				pStrParam = new object[1];
				pStrParam[0] = "";
			}
			try
			{
				return com.AS_DataRequest(ProviderName, pStrParam);
			}
			catch (System.ServiceModel.FaultException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.Message);
			}
            catch (System.ServiceModel.CommunicationException)
            {
				InicializaServer();
				return com.AS_DataRequest(ProviderName, pStrParam);
			}
            catch (System.TimeoutException e)
            {
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
			}
		}
		public object AS_GetProviderNames()
		{
			try
			{
				// Takes no arguments, so a retry after reconnecting simply repeats the call.
				return com.AS_GetProviderNames();
			}
			catch (System.ServiceModel.FaultException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.Message);
			}
            catch (System.ServiceModel.CommunicationException)
            {
				InicializaServer();
				return com.AS_GetProviderNames();
			}
            catch (System.TimeoutException e)
            {
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
			}
		}
		public object AS_GetParams(String ProviderName, ref object OwnerData)
		{
			try
			{
				// OwnerData travels to the service and back by reference. A retry sends the value
				// left by the failed attempt.
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (System.ServiceModel.FaultException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.Message);
			}
            catch (System.ServiceModel.CommunicationException)
            {
				InicializaServer();
				return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
			}
		}
		public object AS_RowRequest(String ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			try
			{
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (System.ServiceModel.FaultException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.Message);
			}
            catch (System.ServiceModel.CommunicationException)
            {
				InicializaServer();
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
            catch (System.TimeoutException e)
            {
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
			}
		}

		/// <summary>
		/// This method never reconnects: a lost connection is reported with its own message, not
		/// the inactivity text.
		/// </summary>
		public void AS_Execute(String ProviderName, String CommandText, ref object Params, ref object OwnerData)
		{
			try
			{
				com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
			}
			catch (System.ServiceModel.FaultException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.Message);
			}
            catch (System.ServiceModel.CommunicationException e)
            {
				throw new System.Runtime.InteropServices.COMException(e.Message);
			}
			catch (System.TimeoutException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
			}
			catch (Exception e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
			}
		}

		#endregion

		#region IKEdRmeti Members
		/// <summary>
		/// The input is saved before the call, so InicializaServer later replays it even if this
		/// login failed.
		/// </summary>
		public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
		{
			try
			{
				g_data_in = p_data_in;
				object[] pDataOUT;
                // This cast is inside the try, so a non-array input lands in the last handler and
                // is raised with only its message.
                int Retorno = com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
				return Retorno;
			}
			catch (System.ServiceModel.FaultException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.Message);
			}
            catch (System.ServiceModel.CommunicationException e)
            {
                // A lost connection or timeout does not throw. The method returns 0, sets
                // p_data_out to the integer 0 instead of an array, and puts the error text in
                // p_txtError.
                p_data_out = 0;
				p_txtError = e.Message;
                return 0;
            }
            catch (System.TimeoutException e)
            {
                p_data_out = 0;
				p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
			{
				throw new System.Runtime.InteropServices.COMException(e.Message);
			}
		}

		/// <summary>
		/// DBNull input is sent as the one-element array {""}. Any other value must already be an
		/// object array, and the cast happens before the try.
		/// </summary>
		public int Generic(object pDataIN, out object pDataOUT)
		{
			object[] pDataIN1;
			if (pDataIN is DBNull)
			{
				pDataIN1 = new object[1];
				pDataIN1[0] = "";
			}
			else pDataIN1 = (object[])pDataIN;
			try
			{
				object[] pDataOUT1;
				int Retorno = com.Generic(pDataIN1, out pDataOUT1);
				pDataOUT = pDataOUT1;
				return Retorno;
			}
			catch (System.ServiceModel.FaultException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.Message);
			}
            catch (System.ServiceModel.CommunicationException e)
            {
				// No reconnect here; a lost connection is reported as the type name followed
				// directly by the inactivity text.
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
			}
			catch (System.TimeoutException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
			}
			catch (Exception e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
			}
		}

		/// <summary>
		/// The server's date and time pass through unchanged. Errors are formatted as type name,
		/// two spaces, then text.
		/// </summary>
		public DateTime BuscarFechaServidor()
		{
			try
			{
                return com.BuscarFechaServidor();
			}
			catch (System.ServiceModel.FaultException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.Message);
			}
            catch (System.ServiceModel.CommunicationException e)
            {
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
			}
			catch (System.TimeoutException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
			}
			catch (Exception e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
			}
		}

		/// <summary>
		/// The program code is forwarded unchanged, and nothing is returned.
		/// </summary>
		public void ActualizarSalidas(string pStCodProg)
		{
			try
			{
				com.ActualizarSalidas(pStCodProg);
			}
			catch (System.ServiceModel.FaultException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.Message);
			}
            catch (System.ServiceModel.CommunicationException e)
            {
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
			}
			catch (System.TimeoutException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
			}
			catch (Exception e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
			}
		}

        /// <summary>
        /// pArrPrograma must be an object array; a failed cast is raised by the last handler. The
        /// service's output array goes back to COM as a single object.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
		{
			try
			{
				object[] pDataOUT1;
				com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT1);
				pDataOUT = pDataOUT1;
			}
			catch (System.ServiceModel.FaultException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.Message);
			}
            catch (System.ServiceModel.CommunicationException e)
            {
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
			}
			catch (System.TimeoutException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
			}
			catch (Exception e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
			}
		}

		/// <summary>
		/// The input is forwarded as an object array, and the service's integer result is returned
		/// unchanged.
		/// </summary>
		public int GenerarRMT(object pDataIN)
		{
			try
			{
				return com.GenerarRMT((object[])pDataIN);
			}
			catch (System.ServiceModel.FaultException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.Message);
			}
            catch (System.ServiceModel.CommunicationException e)
            {
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
			}
			catch (System.TimeoutException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
			}
			catch (Exception e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
			}
		}

		/// <summary>
		/// Same array-cast rule as GenerarRMT, with no result returned.
		/// </summary>
		public void AsignaEmpresa(object pDataIN)
		{
			try
			{
				com.AsignaEmpresa((object[])pDataIN);
			}
			catch (System.ServiceModel.FaultException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.Message);
			}
            catch (System.ServiceModel.CommunicationException e)
            {
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
			}
			catch (System.TimeoutException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
			}
			catch (Exception e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
			}
		}

		/// <summary>
		/// A lost connection triggers InicializaServer and one retry, which repeats the SQL request
		/// on the new channel. Timeouts are not retried.
		/// </summary>
		public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
		{
			try
			{
				object[] pDataOUT1;
				int Retorno = com.EjecutarSQL((object[])pDataIN, out pDataOUT1, out pStError);
				pDataOUT = pDataOUT1;
				return Retorno;
			}
			catch (System.ServiceModel.FaultException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.Message);
			}
            catch (System.ServiceModel.CommunicationException)
            {
				InicializaServer();
				object[] pDataOUT1;
				// pStError and pDataOUT come only from the retried call. A failure during the
				// retry leaves this method uncaught.
				int Retorno = com.EjecutarSQL((object[])pDataIN, out pDataOUT1, out pStError);
				pDataOUT = pDataOUT1;
				return Retorno;
			}
			catch (System.TimeoutException e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
			}
			catch (Exception e)
			{
				throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
			}
		}

        #endregion

        #region Dispose
        /// <summary>
        /// A faulted WCF channel throws on Close, so it must be aborted instead; only the current
        /// channel is released here, as Set_Appserver aborts the ones it replaces.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // A channel in any other state, including one already closed, goes through Close.
                if (((System.ServiceModel.IClientChannel)(com)).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)(com)).Abort();
                }
                else
                {
                    ((System.ServiceModel.ICommunicationObject)(com)).Close();
                }
            }
        }
        #endregion
    }
}
