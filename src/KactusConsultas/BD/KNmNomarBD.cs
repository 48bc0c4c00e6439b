/*
 * Exposes a COM-visible object that forwards each call of its COM interface and of
 * Midas.IAppServer to a WCF channel of type IKNmNomarWCF. Set_Appserver must run first to build
 * the channel, and ProgramLogin records the login data. Both are kept in fields so that
 * InicializaServer can rebuild the channel and log in again after a communication failure. Several
 * methods then retry the call once. Most methods turn DBNull or plain values into object arrays
 * before forwarding and report failures to the COM caller as COMException. Dispose closes the
 * channel, or aborts it if it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using System.ServiceModel;
using KNmNomarBD.ServiceReference;

namespace KNmNomarBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("0A901528-1697-4069-843F-BBC00D4B7810")]
    [ProgId("KNmNomarBD.KNmNomar")]
    public class KNmNomar : IKNmNomar, Midas.IAppServer, IDisposable
   {
        /// <summary>
        /// Service channel proxy; stays null until Set_Appserver runs, so any call made before that
        /// fails on a null reference.
        /// </summary>
        private IKNmNomarWCF com = null;
        /// <summary>
        /// Last login input passed to ProgramLogin; InicializaServer replays it to log in again on
        /// a new channel.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Server and service passed to Set_Appserver, kept so the channel can be rebuilt with the
        /// same endpoint.
        /// </summary>
        private string g_Servidor, g_Servicio;

        /// <summary>
        /// On a CommunicationException it reconnects and retries once. A timeout reconnects and
        /// then throws the inactivity message. A service fault passes on only its message.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try {
                object d = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // COM callers get DBNull instead of null when the service returns nothing.
                return d == null ? DBNull.Value : d;
            }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { InicializaServer(); object d = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData); return d == null ? DBNull.Value : d; }
            catch (TimeoutException e)
            { InicializaServer(); throw new COMException(e.GetType().FullName + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Inactivity text appended after the exception type name when a communication or timeout
        /// failure is reported to the COM caller.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Normalises CommandText and Params for the service contract, which needs a string and an
        /// object array. On a communication failure or timeout it reconnects and retries once.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText becomes an empty string before it is sent.
            if (CommandText == null)
                CommandText = "";

            // DBNull becomes "", so the next test sees a plain value and wraps it: DBNull ends up
            // as the one-element array [""].
            if (Params == DBNull.Value)
                Params = "";

            object[] ParamsObj;
            // An array passes through unchanged; any other value, such as a single string, is
            // wrapped as element 0 of a new one-element array.
            if (Params != DBNull.Value && Params is object[])
                ParamsObj = (object[])Params;
            else
            { ParamsObj = new object[1];
            ParamsObj[0] = Params; }

            try
            { object d = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsObj, ref OwnerData);
            // The ref Params handed back to the COM caller is reset to an empty string, not to the
            // array the service may have changed.
            Params = "";
            return d; }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            {
                // Rebuild the channel and log in again with the stored login data, then repeat the
                // same request; a failure during this retry is not caught here.
                InicializaServer();
                object d = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsObj, ref OwnerData);
                Params = "";
                return d;
            }
            catch (TimeoutException e)
            {
                // Timeouts are retried the same way here.
                InicializaServer();
                object d = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsObj, ref OwnerData);
                Params = "";
                return d;
            }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Unlike AS_GetRecords, only DBNull is wrapped (as [""]); any other Data is cast to
        /// object[] outside the try, so a non-array value raises InvalidCastException rather than a
        /// COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pDataObj;
            if (Data != DBNull.Value)
                pDataObj = (object[])Data;
            else
            { pDataObj = new object[1];
            pDataObj[0] = ""; }

            try
            { return com.AS_DataRequest(ProviderName, pDataObj); }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { InicializaServer(); return com.AS_DataRequest(ProviderName, pDataObj); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Retries once after a CommunicationException by reconnecting; a timeout is reported with
        /// the inactivity message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            { return com.AS_GetProviderNames(); }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { InicializaServer(); return com.AS_GetProviderNames(); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Same error handling as AS_GetProviderNames, with OwnerData passed through by reference.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            { return com.AS_GetParams(ProviderName, ref OwnerData); }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { InicializaServer(); return com.AS_GetParams(ProviderName, ref OwnerData); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Row is forwarded unconverted; error handling matches AS_GetProviderNames.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try 
            { return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { InicializaServer(); return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Has no reconnect path: a communication failure is reported right away as a COMException.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            { com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData); }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { throw new COMException(e.Message); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + Message);  }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Stores the endpoint for later reconnection, then replaces the channel field with a new
        /// channel from ServiceWrapper.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStServicio)
        {
            g_Servidor = pStServidor;
            g_Servicio = pStServicio;

            com = new ServiceWrapper<IKNmNomarWCF>(pStServidor, pStServicio).Channel;
        }

        /// <summary>
        /// Recreates the channel, then replays ProgramLogin with the stored input; a result of 1 (a
        /// failed login) becomes a COMException carrying the login error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Servidor, g_Servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Records the input before calling, so reconnection can replay it. Communication failures
        /// and timeouts are returned as result 1 with the message in p_txtError and p_data_out set
        /// to 0, rather than thrown; InicializaServer relies on that result.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            { g_data_in = p_data_in; object[] pDataINObj = (object[])p_data_in; object[] outData; int res = com.ProgramLogin(pDataINObj, out outData, out p_txtError);
            p_data_out = outData; return res; }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { p_data_out = 0; p_txtError = e.Message; return 1; }
            catch (TimeoutException e)
            { p_data_out = 0; p_txtError = e.Message; return 1; }
            catch (Exception e)
            { throw new COMException(e.Message); }
        }

        /// <summary>
        /// DBNull becomes the one-element array [""]; any other input is cast to object[] outside
        /// the try. There is no retry: a communication failure or timeout is reported with the
        /// inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataINObj;
            if (pDataIN is DBNull) { pDataINObj = new object[1]; pDataINObj[0] = ""; }
            else { pDataINObj = (object[])pDataIN; }

            try
            {
                object[] outData;
                int res = com.Generic(pDataINObj, out outData);
                pDataOUT = outData;
                return res;
            }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { throw new COMException(e.GetType().FullName + this.Message); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + this.Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Returns the service's date; failures are reported with two spaces between the exception
        /// type and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            { return com.BuscarFechaServidor(); }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { throw new COMException(e.GetType().FullName + "  " + this.Message); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + "  " + this.Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        /// <summary>
        /// Forwards the program code; no retry, same error formatting as BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg); 
            }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { throw new COMException(e.GetType().FullName + "  " + this.Message); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + "  " + this.Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        /// <summary>
        /// The cast sits inside the try, so a non-array pArrPrograma is reported as a COMException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pArrProgramaObj = (object[])pArrPrograma;
                object[] outData;
                com.BuscarPathProgramaArreglo(pArrProgramaObj,  pStParams,  pStTipUsua,  pStCodUsua, out outData);
                pDataOUT = outData;
            }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { throw new COMException(e.GetType().FullName + "  " + this.Message); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + "  " + this.Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        /// <summary>
        /// Returns the service's integer result unchanged; no retry.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pDataINObj = (object[])pDataIN;
                return com.GenerarRMT(pDataINObj);
            }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { throw new COMException(e.GetType().FullName + "  " + this.Message); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + "  " + this.Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        /// <summary>
        /// Forwards the array as is; no retry.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pDataINObj = (object[])pDataIN;
                com.AsignaEmpresa(pDataINObj);
            }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { throw new COMException(e.GetType().FullName + "  " + this.Message); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + "  " + this.Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        /// <summary>
        /// A CommunicationException reconnects and retries once. A timeout reconnects but still
        /// throws, leaving the channel ready for the next call.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataINObj = (object[])pDataIN;
                object[] outData;
                int res = com.EjecutarSQL(pDataINObj, out outData, out pStError);
                pDataOUT = outData;
                return res;
            }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            {
                // The retry runs inside the catch, so an exception it raises escapes unwrapped
                // instead of reaching the later catch clauses.
                InicializaServer();
                object[] pDataINObj = (object[])pDataIN;
                object[] outData;
                int res = com.EjecutarSQL(pDataINObj, out outData, out pStError);
                pDataOUT = outData;
                return res;
            }
            catch (TimeoutException e)
            {
                // Reconnect first so that the next call uses a fresh, logged-in channel.
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted WCF channel cannot be closed normally, so it is aborted; otherwise it is
        /// closed gracefully.
        /// </summary>
        public void Dispose()
        {
            // Nothing to release when Set_Appserver never ran.
            if (com != null)
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
        }
    }
}
