/*
 * Exposes a session-based WCF channel to COM clients. Each public method forwards its arguments to
 * the matching IAppServerService operation, and converts COM values such as DBNull and untyped
 * objects into the arrays the contract expects. Set_Appserver must run first, because it builds
 * the channel and stores the address and service name. ProgramLogin stores its input so that
 * InicializaServer can rebuild the channel and log in again after a failure. Errors reach COM
 * callers as COMException; some methods reconnect and retry once, others only report the
 * inactivity message, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServerBridge.ServiceReference;

namespace AppServerBridge
{
    /// <summary>
    /// AutoDual gives the class a dual interface, so COM clients can reach every public method both
    /// early- and late-bound, not only those declared on IAppServerComAdapter.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("5BDE8DBD-B5CB-4BDC-AD61-49649B302623")]
    [ProgId("KNmEmpgtBD.KNmEmpgt")]
    public class AppServerComAdapter : IAppServerComAdapter, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// This is the channel every call goes through. Until Set_Appserver runs it is null, so any
        /// call before then throws NullReferenceException inside the try, and the general catch
        /// turns that into a COMException.
        /// </summary>
        private IAppServerService service;
        /// <summary>
        /// Holds the last input passed to ProgramLogin, kept so that InicializaServer can replay
        /// the same login on a new channel; it is null if no login has happened yet.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// This field and g_Txterror receive the replayed login's output and error text inside
        /// InicializaServer; only the error text is read, and only when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// These hold the address and service name from the last Set_Appserver call, which
        /// InicializaServer reuses to rebuild the channel.
        /// </summary>
        private string g_serverAddress;
        private string g_serviceName;

        /// <summary>
        /// This text is appended after the exception type name for timeouts and, in some methods,
        /// communication failures; it tells the user the inactivity time was exceeded and to log in
        /// again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public AppServerComAdapter()
        {
        }

        /// <summary>
        /// On a communication or timeout failure this reconnects and logs in again through
        /// InicializaServer, then repeats the call once. An exception from that second attempt is
        /// outside the try, so it leaves the method unconverted.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = service.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply becomes DBNull.Value, which COM interop passes to the caller as a
                // null Variant.
                return result ?? DBNull.Value;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so its catch must stay above
                // the CommunicationException catch; reordering them would send service faults into
                // the reconnect-and-retry path.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object result = service.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result ?? DBNull.Value;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object result = service.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result ?? DBNull.Value;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }

            // Params is normalised to an array: an array passes through, DBNull becomes { "" } via
            // the step above, null becomes { null }, and any other single value, e.g. 5, becomes {
            // 5 }.
            object[] paramArray = Params as object[] ?? new object[] { Params };

            try
            {
                object result = service.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
                // After a successful call the caller's Params is reset to an empty string; values
                // the service writes back into paramArray are not returned.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object result = service.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object result = service.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Only CommunicationException triggers a reconnect and retry here; a timeout is reported
        /// with the inactivity message instead.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            // This conversion runs before the try, so a Data value that is neither DBNull nor an
            // object[] throws InvalidCastException directly rather than as a COMException.
            object[] data = Data is DBNull ? new object[] { "" } : (object[])Data;

            try
            {
                return service.AS_DataRequest(ProviderName, data);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return service.AS_DataRequest(ProviderName, data);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: reconnect and retry on a communication
        /// failure, report on a timeout; no arguments need conversion.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return service.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return service.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by reference, so whatever the service writes into it reaches the COM
        /// caller, including after a retry.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return service.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return service.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return service.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return service.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ methods, no failure here reconnects: a communication error is
        /// reported with its own message, and the call is not repeated.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                service.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// InicializaServer treats a result of 1 as a failed login. Communication and timeout
        /// failures do not throw here: they return 0, set p_data_out to a boxed 0 and put the
        /// exception message in p_txtError, so a failed relogin during a reconnect does not stop
        /// the retry.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the call, so even a failed attempt becomes the input
                // that is replayed on reconnect.
                g_data_in = p_data_in;
                object[] dataOut;
                // A non-array input fails this cast inside the try, and the general catch reports
                // it as a COMException carrying only the message.
                int result = service.ProgramLogin((object[])p_data_in, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull becomes { "" }. Because this runs before the try, any other non-array value
            // throws InvalidCastException unconverted.
            object[] dataIn = pDataIN is DBNull ? new object[] { "" } : (object[])pDataIN;

            try
            {
                object[] dataOut;
                int result = service.Generic(dataIn, out dataOut);
                pDataOUT = dataOut;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No failure in this method reconnects; communication and timeout errors both
                // report the inactivity message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return service.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // From here down, the type name and message are separated by two spaces, and in
                // this method and the three that follow, no failure triggers a reconnect.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                service.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] dataOut;
                // A non-array pArrPrograma fails the cast inside the try and is reported with the
                // InvalidCastException type name.
                service.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                pDataOUT = dataOut;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return service.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                service.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates, this retries once after reconnecting on both communication and
        /// timeout failures; pStError comes from whichever attempt completed.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] dataOut;
            int result;
            try
            {
                result = service.EjecutarSQL((object[])pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                result = service.EjecutarSQL((object[])pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                result = service.EjecutarSQL((object[])pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from the stored address and service name, then replays the stored
        /// login input. The contract requires sessions and a new channel starts a new one, so the
        /// login runs again before the caller's operation is retried. A result of 1 ends the retry
        /// with the service's error text, while a 0 from a failed login lets the retry go ahead.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_serverAddress, g_serviceName);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// This replaces the channel and records the values for later reconnects. A call made
        /// before this method leaves service null.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            // The values are stored before the channel is built, so later reconnects use them even
            // if building the channel throws.
            g_serverAddress = valueA;
            g_serviceName = valueB;
            (service as IClientChannel)?.Abort();
            // The old channel is aborted without a close handshake before this replacement, and
            // the null-conditional call skips that step on the first call.
            service = new KactusDiscovery.ServiceWrapper<IAppServerService>(valueA, valueB).Channel;
        }

        /// <summary>
        /// A faulted channel is only aborted, since Close on it would throw. Otherwise Close is
        /// tried, and the channel is aborted if closing fails with a communication or timeout
        /// error; any other exception from Close propagates, and with no channel nothing happens.
        /// </summary>
        public void Dispose()
        {
            if (service != null)
            {
                // This direct cast relies on the channel from Set_Appserver implementing
                // IClientChannel.
                IClientChannel channel = (IClientChannel)service;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                    return;
                }
                try
                {
                    channel.Close();
                }
                catch (CommunicationException)
                {
                    channel.Abort();
                }
                catch (TimeoutException)
                {
                    channel.Abort();
                }
            }
        }
    }
}
