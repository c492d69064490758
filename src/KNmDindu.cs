/*
 * Exposes a COM-callable object that forwards each call to a WCF service channel. It converts COM
 * variants such as DBNull and single values into the object[] arguments the service contract
 * expects, and turns WCF errors into COMException. Set_Appserver must run first to build the
 * channel, and ProgramLogin should follow, because both keep their inputs in fields. On a
 * CommunicationException, and in some methods a TimeoutException, InicializaServer uses those
 * stored values to rebuild the channel, replay the login and retry the call once. Service faults
 * are never retried; they are rethrown as COMException with the fault message.
 */
using System;
using System.ServiceModel;
using KactusDiscovery;
using System.Runtime.InteropServices;
using Midas;

/// NmDindu
namespace KNmDinduBD
{
    /// <summary>
    /// COM interface under which the class is registered; most members take variants as object so
    /// COM clients can pass them, and the class converts them to the object[] shapes of the service
    /// contract.
    /// </summary>
    [ComVisible(true)]
    [Guid("AA6188E0-791B-4277-B50E-9C8EDFEA3982")]
    public interface IKNmDindu
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
    /// <summary>
    /// AutoDual exposes all public methods, including the AS_ methods, to COM clients through a
    /// dual class interface alongside IKNmDindu. Each instance owns one channel in com, replaced by
    /// Set_Appserver and InicializaServer and released by Dispose.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("53C188FD-FA46-426A-B0C6-41C4E5321CAC")]
    [ProgId("KNmDinduBD.KNmDindu")]
    public class KNmDindu : IKNmDindu, IAppServer, IDisposable
    {
        /// <summary>
        /// Fixed inactivity text appended to the exception type name when a communication or
        /// timeout error is reported without reconnecting.
        /// </summary>
        private readonly string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #region Variable globales
        /// <summary>
        /// Null until Set_Appserver runs, so a remote call made earlier fails on it and surfaces as
        /// a COMException from the general catch clause.
        /// </summary>
        private ServiceReference.IKNmDinduWCF com;
        // Guardar parametros de conexion
        private object g_data_in;
        /// <summary>
        /// Receive the output of the login replayed by InicializaServer; g_Txterror becomes the
        /// COMException message when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Address values from the last Set_Appserver call, reused to rebuild the channel on
        /// reconnect.
        /// </summary>
        private String g_valueA;
        private String g_valueB;
        #endregion
        #region "Constructor"
        /// <summary>
        /// Leaves com unset; Set_Appserver must be called before any remote method.
        /// </summary>
        public KNmDindu()
        {
        }
        #endregion
        #region "Metodos Privados"
        /// <summary>
        /// A new channel starts a new session, since the contract requires sessions, so the login
        /// is sent again before the caller retries its call. Needs Set_Appserver and ProgramLogin
        /// to have run earlier, because it reuses g_valueA, g_valueB and g_data_in.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_valueA, g_valueB);

            // Only a result of exactly 1 counts as failure; ProgramLogin returns 0 when its own
            // call hits a communication or timeout error, so that case does not throw here and the
            // caller's retry goes ahead.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
       
        #endregion
        #region "Metodos Publicos"

        #region COMMArea

        /// <summary>
        /// The address values are stored before the channel is built, so a later reconnect uses the
        /// same values. The previous channel, faulted or not, is aborted so that it is released.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            this.g_valueA = valueA;
            this.g_valueB = valueB;

            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // Set_Appserver and Dispose cast this channel to IClientChannel, so the wrapper's
            // Channel must implement that interface.
            com = new ServiceWrapper<ServiceReference.IKNmDinduWCF>(valueA, valueB).Channel;
        }

        #endregion


        #endregion

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Close on a faulted WCF channel throws, so a faulted channel is aborted instead and any
        /// other state is closed normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((ICommunicationObject)com).Close();
                }
            }
        }

        #region "Appserver"
        /// <summary>
        /// Forwards the delta unchanged. On a CommunicationException or TimeoutException it
        /// reconnects through InicializaServer and sends the same call once more; an exception from
        /// that retry is not caught by the later clauses and leaves the method unwrapped.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var ResultApplyUpdates = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced by DBNull.Value so the COM caller receives a Null
                // variant rather than an empty one.
                return (ResultApplyUpdates != null) ? ResultApplyUpdates : DBNull.Value;
            }
            catch (FaultException wce)
            {
                // FaultException derives from CommunicationException, so it must be caught first;
                // a fault raised by the service is reported as is rather than treated as a broken
                // connection.
                throw new COMException(wce.Message);
            }
            catch (CommunicationException ce)
            {
                // If the replayed login returns 1, a COMException is thrown here and the update is
                // not resent.
                this.InicializaServer();
                var ResultApplyUpdates = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (ResultApplyUpdates != null) ? ResultApplyUpdates : DBNull.Value;
            }
            catch (TimeoutException te)
            {
                this.InicializaServer();
                var ResultApplyUpdates = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (ResultApplyUpdates != null) ? ResultApplyUpdates : DBNull.Value;

            }
            catch (Exception e)
            {
                // Type name and message are joined with no separator between them.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes the variants for the contract: a null CommandText becomes an empty string, a
        /// DBNull Params becomes the one-element array {""}, any other non-array value v becomes
        /// {v}, and an object[] passes through. Retries once after reconnecting on communication
        /// and timeout errors.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) { CommandText = ""; }
            if ((Params is DBNull)) { Params = ""; }
            object[] arrParams;
            // DBNull was already turned into "" above, so at this point only a real object[] is
            // passed through unwrapped.
            if ((Params is object[]) && !(Params is DBNull)) { arrParams = (object[])Params; }
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }

            try
            {
                Object ret = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // Params is reset to an empty string after every successful call, so the caller
                // does not get back what the service wrote into arrParams.
                Params = "";
                return ret;
            }
            catch (FaultException wce)
            {
                throw new COMException(wce.Message);
            }
            catch (CommunicationException ce)
            {
                this.InicializaServer();
                Object ret = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (TimeoutException te)
            {
                this.InicializaServer();
                Object ret = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);

            }


        }

        /// <summary>
        /// DBNull becomes {""}; anything else is cast to object[], and a non-array value throws
        /// InvalidCastException before the try, so it reaches the caller unwrapped. Communication
        /// errors reconnect and retry once; timeouts are reported with the inactivity text instead.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrData;
            if (!(Data is DBNull)) { arrData = (object[])Data; }
            else
            {
                arrData = new object[1];
                arrData[0] = "";
            }

            try
            {
                return this.com.AS_DataRequest(ProviderName, arrData);
            }
            catch (FaultException wce)
            {
                throw new COMException(wce.Message);
            }
            catch (CommunicationException ce)
            {
                this.InicializaServer();
                return this.com.AS_DataRequest(ProviderName, arrData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same error handling as AS_DataRequest: reconnect and retry once on a communication
        /// error, inactivity text on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException wce)
            {
                throw new COMException(wce.Message);
            }
            catch (CommunicationException ce)
            {
                this.InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by reference to the service, so the caller sees whatever the service
        /// writes into it, including on the retried call.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException wce)
            {
                throw new COMException(wce.Message);
            }
            catch (CommunicationException ce)
            {
                this.InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is forwarded without conversion; errors are handled as in AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException wce)
            {
                throw new COMException(wce.Message);
            }
            catch (CommunicationException ce)
            {
                this.InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ methods, a communication error here is not retried but reported
        /// with its own message, and Params and OwnerData are passed through without normalizing.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException wce)
            {
                throw new COMException(wce.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        #region ConsultaGeneral

        /// <summary>
        /// Stores the login data in g_data_in before the call, so InicializaServer can replay it
        /// even if this call fails. A communication or timeout error does not throw: it returns 0,
        /// sets p_data_out to a boxed 0 and puts the exception text in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                this.g_data_in = p_data_in;
                // A non-array p_data_in throws InvalidCastException here, which the last clause
                // turns into a COMException carrying only the message.
                object[] pDataIn = (object[])p_data_in;
                object[] pDataOut; //  Retorno de parametros
                int ResultProlo = this.com.ProgramLogin(pDataIn, out pDataOut, out p_txtError);
                p_data_out = pDataOut;
                return ResultProlo;
            }
            catch (FaultException wce)
            {
                throw new COMException(wce.Message);
            }
            catch (CommunicationException ce)
            {
                p_data_out = 0;
                p_txtError = ce.Message;
                return 0;
            }
            catch (TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// A DBNull input becomes {""}. Communication and timeout errors are not retried; both
        /// become a COMException with the type name followed by the inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrDataIN;
            if ((pDataIN is DBNull)) { arrDataIN = new object[1]; arrDataIN[0] = ""; }
            else { arrDataIN = (object[])pDataIN; }
            try
            {
                object[] arrDataOUT;
                int resultg = this.com.Generic(arrDataIN, out arrDataOUT);
                pDataOUT = arrDataOUT;
                return resultg;
            }
            catch (FaultException wce)
            {
                throw new COMException(wce.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// From here through AsignaEmpresa nothing reconnects, and each non-fault error becomes a
        /// COMException whose text puts two spaces between the type name and the inactivity text or
        /// exception message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException wce)
            {
                throw new COMException(wce.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException wce)
            {
                throw new COMException(wce.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[]; the array the service returns is handed back as
        /// pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrPrograma = (object[])pArrPrograma;
                object[] ArrPathProgramaOut;
                this.com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out ArrPathProgramaOut);
                pDataOUT = ArrPathProgramaOut;
            }
            catch (FaultException wce)
            {
                throw new COMException(wce.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        /// <summary>
        /// DBNull is not converted here as it is in Generic, so a DBNull input fails the cast and
        /// reaches the caller as a COMException from the last clause.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] arrDataIN = (object[])pDataIN;
                return this.com.GenerarRMT(arrDataIN);
            }
            catch (FaultException wce)
            {
                throw new COMException(wce.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Same input rule as GenerarRMT: only an object[] gets past the cast.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arrDataIN = (object[])pDataIN;
                this.com.AsignaEmpresa(arrDataIN);
            }
            catch (FaultException wce)
            {
                throw new COMException(wce.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Retries once after InicializaServer on both communication and timeout errors. The input
        /// is cast again inside each catch clause because locals declared in the try block are out
        /// of scope there.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arrDataIN = (object[])pDataIN;
                object[] arrDataOUT;
                int resultg = this.com.EjecutarSQL(arrDataIN, out arrDataOUT, out pStError);
                pDataOUT = arrDataOUT;
                return resultg;
            }
            catch (FaultException wce)
            {
                throw new COMException(wce.Message);
            }
            catch (CommunicationException ce)
            {
                this.InicializaServer();
                object[] arrDataIN = (object[])pDataIN;
                object[] arrDataOUT;
                int resultg = this.com.EjecutarSQL(arrDataIN, out arrDataOUT, out pStError);
                pDataOUT = arrDataOUT;
                return resultg;

            }
            catch (TimeoutException te)
            {
                this.InicializaServer();
                object[] arrDataIN = (object[])pDataIN;
                object[] arrDataOUT;
                int resultg = this.com.EjecutarSQL(arrDataIN, out arrDataOUT, out pStError);
                pDataOUT = arrDataOUT;
                return resultg;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion

        #region ConsultaGeneral Nueva implementacion

        /// <summary>
        /// Same error contract as ProgramLogin: communication and timeout errors return 0 with a
        /// boxed 0 in pDataOut and the exception text in pStError, without reconnecting.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] arrData = (object[])pDataIn;
                object[] arrDataOut;
                int resultg = this.com.Procesar(arrData, out arrDataOut, out pStError);
                pDataOut = arrDataOut;
                return resultg;
            }
            catch (FaultException wce)
            {
                throw new COMException(wce.Message);
            }
            catch (CommunicationException ce)
            {
                pDataOut = 0;
                pStError = ce.Message;
                return 0;
            }
            catch (TimeoutException te)
            {
                pDataOut = 0;
                pStError = te.Message;
                return 0;

            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion


        /// <summary>
        /// Handles errors like EjecutarSQL rather than Procesar, reconnecting and retrying once on
        /// communication or timeout errors.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] arrData = (object[])pDataIn;
                object[] arrDataOut;
                int resultg = this.com.Progreso(arrData, out arrDataOut, out pStError);
                pDataOut = arrDataOut;
                return resultg;
            }
            catch (FaultException wce)
            {
                throw new COMException(wce.Message);
            }
            catch (CommunicationException ce)
            {
                this.InicializaServer();
                object[] arrData = (object[])pDataIn;
                object[] arrDataOut;
                int resultg = this.com.Progreso(arrData, out arrDataOut, out pStError);
                pDataOut = arrDataOut;
                return resultg;

            }
            catch (TimeoutException te)
            {
                this.InicializaServer();
                object[] arrData = (object[])pDataIn;
                object[] arrDataOut;
                int resultg = this.com.Progreso(arrData, out arrDataOut, out pStError);
                pDataOut = arrDataOut;
                return resultg;
               
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
    }
}
