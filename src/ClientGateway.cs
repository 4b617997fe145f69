/*
 * Exposes a server's operations to COM clients by forwarding each call over a session-based WCF
 * channel held in `com`. Set_Appserver must run first, because it builds that channel from the two
 * values it stores. ProgramLogin keeps its input so that InicializaServer can rebuild the channel
 * and log in again. Several methods, on a CommunicationException or TimeoutException, call
 * InicializaServer and then repeat the call once. Other failures are turned into COMException, and
 * Dispose closes or aborts the last channel.
 */
using ClientGateway.ServiceReference;
using KactusDiscovery;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;

namespace ClientGateway
{
    /// <summary>
    /// COM clients bind to this interface through its Guid, so early-bound callers depend on the
    /// Guid and on the order of its members staying the same.
    /// </summary>
    [Guid("5857AE6C-618A-4470-83F3-54DB02B2D932")]
    [ComVisible(true)]
    public interface IAppServerGateway
    {
        /// <summary>
        /// Must be called before any other member, because until then `com` is null and every
        /// forwarded call fails.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// A return of 1 is what InicializaServer treats as a failed login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int ProcesarAjuste(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);

    }

    /// <summary>
    /// AutoDual also exposes every public member of the class through a generated class interface,
    /// and the ProgId lets late-bound clients create the object by name.
    /// </summary>
    [Guid("4BBBB88D-1BB2-49D0-95EC-2A4F4EB21388")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KNmGnrolBD.KNmGnrol")]
    public class AppServerGateway : IAppServerGateway, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy for the current session. It is null until Set_Appserver runs and is cast
        /// to IClientChannel wherever its lifetime is managed.
        /// </summary>
        IAppServerService com;

        /// <summary>
        /// Text used in COM error messages for communication and timeout failures, after the full
        /// name of the exception type. It tells the user the inactivity time was exceeded and asks
        /// them to log in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// The most recent ProgramLogin input, replayed by InicializaServer. It is null if no login
        /// has run yet.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receives the output of each automatic re-login. Nothing else reads it.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Together with g_valueB, the last arguments to Set_Appserver, reused to rebuild the same
        /// channel.
        /// </summary>
        string g_valueA;
        string g_valueB;

        /// <summary>
        /// COM activation needs this parameterless constructor. It opens no channel, so callers
        /// must call Set_Appserver next.
        /// </summary>
        public AppServerGateway() { }
        /// <summary>
        /// Rebuilds the channel and replays the stored login. It throws only when the service
        /// returns 1. A communication or timeout error during the re-login makes ProgramLogin
        /// return 0, so the caller's retry still goes ahead on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            // Stored before the channel is replaced so InicializaServer can reconnect to the same
            // place later.
            g_valueA = valueA;
            g_valueB = valueB;
            // Each call replaces the channel. The previous one is aborted, not closed, as it may
            // already be broken; Dispose only ever sees the latest channel.
            if (com != null) ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IAppServerService>(valueA, valueB).Channel;
        }

        #region  Eventos de canal de comunicaciones
        void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion

        #region  Implementación Metodo IAppServer
        /// <summary>
        /// Forwards the update and turns a null result into DBNull.Value, so the COM caller
        /// receives a null variant rather than an empty reference. A communication or timeout error
        /// triggers one reconnect and one repeat of the call.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null) return DBNull.Value;
                return obj;
            }
            catch (FaultException Faultexp)
            {
                // A FaultException is an error the service reported, so it is passed on with its
                // own message and no retry.
                throw new COMException(Faultexp.Message);
            }
            catch (CommunicationException)
            {
                // The old channel cannot be reused after this error, so a new channel and session
                // are set up before the call is repeated. An exception thrown here or in the
                // repeat is not caught by the sibling catch blocks and reaches the caller as is.
                InicializaServer();
                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null) return DBNull.Value;
                return obj;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null) return DBNull.Value;
                return obj;
            }
            catch (Exception ex)
            {
                // Prefixing the exception type name shows the COM caller what kind of .NET error
                // occurred.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Turns the COM arguments into the shapes the contract expects, calls the service, and on
        /// communication or timeout errors reconnects and repeats once.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null) CommandText = "";
            // A DBNull Params is sent as an empty string. The next step then wraps it, giving { ""
            // }.
            if (Params is DBNull) Params = "";
            object[] Opara;
            // The contract takes object[], so an array is passed through and any other value is
            // wrapped. For example, Params = 5 becomes Opara = { 5 }.
            if (Params is object[]) Opara = (object[])Params;
            else
            {
                Opara = new object[1];
                Opara[0] = Params;
            }
            try
            {
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Opara, ref OwnerData);
                // Whatever the service returns through Opara is not copied back. The caller's
                // Params always ends up as an empty string after a successful call.
                Params = "";
                return obj;
            }
            catch (FaultException Faultexp)
            {
                throw new COMException(Faultexp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Opara, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Opara, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike AS_GetRecords, only a communication error is retried here. A timeout is reported
        /// to the caller as a COMException carrying the inactivity message.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Parametros;
            // Any non-DBNull Data must already be an object[]. This cast runs before the try, so
            // another type surfaces as InvalidCastException rather than COMException.
            if (!(Data is DBNull)) Parametros = (object[])Data;
            else
            {
                // DBNull is sent as a one-element array holding an empty string.
                Parametros = new object[1];
                Parametros[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, Parametros);
            }
            catch (FaultException Faultexp)
            {
                throw new COMException(Faultexp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Parametros);
            }
            catch (TimeoutException Timeoutexp)
            {
                // The error text is the exception type name followed directly by Message, with no
                // separator.
                throw new COMException(Timeoutexp.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after a communication error. Timeouts become a COMException with the
        /// inactivity message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException Faultexp)
            {
                throw new COMException(Faultexp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException Timeoutexp)
            {
                throw new COMException(Timeoutexp.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same error handling as AS_GetProviderNames. OwnerData is passed by ref, so the service's
        /// value for it is returned to the caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException Faultexp)
            {
                throw new COMException(Faultexp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException Timeoutexp)
            {
                throw new COMException(Timeoutexp.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same error handling as AS_GetProviderNames.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException Faultexp)
            {
                throw new COMException(Faultexp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException Timeoutexp)
            {
                throw new COMException(Timeoutexp.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Nothing is retried here. A communication error becomes a COMException with only the
        /// exception's own message, not the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException Faultexp)
            {
                throw new COMException(Faultexp.Message);
            }
            catch (CommunicationException Communicationexp)
            {
                throw new COMException(Communicationexp.Message);
            }
            catch (TimeoutException Timeoutexp)
            {
                throw new COMException(Timeoutexp.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Forwards the login and returns the service's result code. Communication and timeout
        /// errors do not throw; the method returns 0 and puts the error text in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so even a login that fails or throws becomes the input
                // InicializaServer replays later.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException here. It is caught below and
                // rethrown as a COMException with only its message.
                object[] ArrParametros = (object[])p_data_in;
                object[] pDataOUT2;
                var result = com.ProgramLogin(ArrParametros, out pDataOUT2, out p_txtError);
                // The object[] result is stored in the object out parameter so COM sees it as a
                // variant.
                p_data_out = pDataOUT2;
                return result;
            }
            catch (FaultException Faultexp)
            {
                throw new COMException(Faultexp.Message);
            }
            catch (CommunicationException Communicationexp)
            {
                // A boxed 0 is set as the output because out parameters must be assigned before
                // returning.
                p_data_out = 0;
                p_txtError = Communicationexp.Message;
                return 0;
            }
            catch (TimeoutException Timeoutexp)
            {
                p_data_out = 0;
                p_txtError = Timeoutexp.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// Runs a generic server request. A DBNull input is sent as { "" }, and any other input
        /// must be an object[]; that cast runs before the try. No error is retried: communication
        /// and timeout errors become COMExceptions carrying the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] Parametros;
            if (pDataIN is DBNull)
            {
                Parametros = new object[1];
                Parametros[0] = "";
            }
            else
            {
                Parametros = (object[])pDataIN;
            }
            try
            {
                object[] pDataOUT2;
                var result = com.Generic(Parametros, out pDataOUT2);
                pDataOUT = pDataOUT2;
                return result;
            }
            catch (FaultException Faultexp)
            {
                throw new COMException(Faultexp.Message);
            }
            catch (CommunicationException Communicationexp)
            {
                throw new COMException(Communicationexp.GetType().FullName + Message);
            }
            catch (TimeoutException Timeoutexp)
            {
                throw new COMException(Timeoutexp.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's date. Every failure becomes a COMException, and nothing is retried.
        /// The type name and message are joined with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException Faultexp)
            {
                throw new COMException(Faultexp.Message);
            }
            catch (CommunicationException Communicationexp)
            {
                throw new COMException(Communicationexp.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Timeoutexp)
            {
                throw new COMException(Timeoutexp.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same error handling as BuscarFechaServidor. The program code is passed to the service
        /// unchanged.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException Faultexp)
            {
                throw new COMException(Faultexp.Message);
            }
            catch (CommunicationException Communicationexp)
            {
                throw new COMException(Communicationexp.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Timeoutexp)
            {
                throw new COMException(Timeoutexp.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The first argument must be an object[]. A cast failure is caught and reported as a
        /// COMException. The result array comes back through the object out parameter.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] ArrParametros = (object[])pArrPrograma;
                object[] pDataOUT2;
                com.BuscarPathProgramaArreglo(ArrParametros, pStParams, pStTipUsua, pStCodUsua, out pDataOUT2);
                pDataOUT = pDataOUT2;
            }
            catch (FaultException Faultexp)
            {
                throw new COMException(Faultexp.Message);
            }
            catch (CommunicationException Communicationexp)
            {
                throw new COMException(Communicationexp.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Timeoutexp)
            {
                throw new COMException(Timeoutexp.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same error handling as BuscarFechaServidor. The service's integer result is returned
        /// unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] ArrParametros = (object[])pDataIN;
                return com.GenerarRMT(ArrParametros);
            }
            catch (FaultException Faultexp)
            {
                throw new COMException(Faultexp.Message);
            }
            catch (CommunicationException Communicationexp)
            {
                throw new COMException(Communicationexp.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Timeoutexp)
            {
                throw new COMException(Timeoutexp.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same handling as GenerarRMT, with no return value.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] parametros = (object[])pDataIN;
                com.AsignaEmpresa(parametros);
            }
            catch (FaultException Faultexp)
            {
                throw new COMException(Faultexp.Message);
            }
            catch (CommunicationException Communicationexp)
            {
                throw new COMException(Communicationexp.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Timeoutexp)
            {
                throw new COMException(Timeoutexp.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates, a communication or timeout error leads to one reconnect and one
        /// repeat of the call.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] ArrParametros = (object[])pDataIN;
                object[] pDataOUT2;
                var result = com.EjecutarSQL(ArrParametros, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return result;
            }
            catch (FaultException Faultexp)
            {
                throw new COMException(Faultexp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The cast is repeated because ArrParametros from the try block is out of scope in
                // this catch.
                object[] ArrParametros = (object[])pDataIN;
                object[] pDataOUT2;
                var result = com.EjecutarSQL(ArrParametros, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] ArrParametros = (object[])pDataIN;
                object[] pDataOUT2;
                var result = com.EjecutarSQL(ArrParametros, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Errors are handled as in ProgramLogin: communication and timeout failures return 0 with
        /// the message in pStError and a boxed 0 in pDataOut, instead of throwing.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] ArrParametros = (object[])pDataIn;
                object[] pDataOUT2;
                var result = com.Procesar(ArrParametros, out pDataOUT2, out pStError);
                pDataOut = pDataOUT2;
                return result;
            }
            catch (FaultException Faultexp)
            {
                throw new COMException(Faultexp.Message);
            }
            catch (CommunicationException Communicationexp)
            {
                pDataOut = 0;
                pStError = Communicationexp.Message;
                return 0;
            }
            catch (TimeoutException Timeoutexp)
            {
                pDataOut = 0;
                pStError = Timeoutexp.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// No retry here. Communication and timeout errors throw a COMException with the inactivity
        /// message, unlike Procesar, which returns 0.
        /// </summary>
        public int ProcesarAjuste(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] ArrParametros = (object[])pDataIn;
                object[] pDataOUT2;
                var result = com.ProcesarAjuste(ArrParametros, out pDataOUT2, out pStError);
                pDataOut = pDataOUT2;
                return result;
            }
            catch (FaultException Faultexp)
            {
                throw new COMException(Faultexp.Message);
            }
            catch (CommunicationException Communicationexp)
            {
                throw new COMException(Communicationexp.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Timeoutexp)
            {
                throw new COMException(Timeoutexp.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after a communication or timeout error, as EjecutarSQL does. The cast is
        /// repeated in each catch because the try block's local is out of scope.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] ArrParametros = (object[])pDataIn;
                object[] pDataOUT2;
                var result = com.Progreso(ArrParametros, out pDataOUT2, out pStError);
                pDataOut = pDataOUT2;
                return result;
            }
            catch (FaultException Faultexp)
            {
                throw new COMException(Faultexp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] ArrParametros = (object[])pDataIn;
                object[] pDataOUT2;
                var result = com.Progreso(ArrParametros, out pDataOUT2, out pStError);
                pDataOut = pDataOUT2;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] ArrParametros = (object[])pDataIn;
                object[] pDataOUT2;
                var result = com.Progreso(ArrParametros, out pDataOUT2, out pStError);
                pDataOut = pDataOUT2;
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Only the current channel is released. Channels replaced earlier were already aborted by
        /// Set_Appserver.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted. Any
                // other channel is closed normally.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
