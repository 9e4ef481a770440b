/*
 * Exposes a COM-creatable object whose calls, including the Midas IAppServer members, are
 * forwarded to a WCF service channel held in com. Set_Appserver must run first to build that
 * channel, and ProgramLogin should follow, because InicializaServer later replays both from the
 * stored endpoint and login input to reconnect. Each method converts COM variants into the object
 * arrays the service contract expects, then maps failures to COMException. Faults keep their own
 * message. Communication failures cause one reconnect-and-retry in some methods and a fixed
 * inactivity message in others. Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;

using KactusDiscovery;
using System.ServiceModel;

namespace KNmPrGeoBD
{
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("D6F9425D-9945-4B45-9ABE-571418087312"), ProgId("KNmPrGeoBD.KNmPrGeo")]
    public class KNmPrGeo : IKNmPrGeo, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Service channel; null until Set_Appserver runs and replaced by a new one on every
        /// reconnect.
        /// </summary>
        private ServiceReference.IKNmPrGeoWCF com = null;
        /// <summary>
        /// Last login input given to ProgramLogin, kept so InicializaServer can log in again with
        /// the same data after a reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Output of the login replayed by InicializaServer; only kept because ProgramLogin needs
        /// an out target.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text from the replayed login, used as the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_txtError;
        /// <summary>
        /// Endpoint from the last Set_Appserver call, reused with g_serviceName to rebuild the
        /// channel.
        /// </summary>
        private string g_appServer;
        private string g_serviceName;

        /// <summary>
        /// Text appended after the exception type name for timeout and some communication failures.
        /// Some methods put two spaces before it, others none.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Parameterless so COM can create the object by ProgId; the channel is not created here
        /// but in Set_Appserver.
        /// </summary>
        public KNmPrGeo()
        { }

        /// <summary>
        /// Rebuilds the channel from the stored endpoint, then logs in again with g_data_in.
        /// ProgramLogin turns communication and timeout failures into a return of 1 with error
        /// text, so a reconnect that cannot reach the server surfaces here as a COMException
        /// carrying that text instead of the original exception.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_appServer, g_serviceName);
            if (ProgramLogin(g_data_in, out g_data_out, out g_txtError) == 1)
                throw new COMException(g_txtError);
        }

        /// <summary>
        /// Stores the endpoint before creating the channel so InicializaServer can repeat the same
        /// call later. Each call replaces com with a new channel from ServiceWrapper.
        /// </summary>
        public void Set_Appserver(string appServer, string serviceName)
        {
            this.g_appServer = appServer;
            this.g_serviceName = serviceName;
            com = new ServiceWrapper<ServiceReference.IKNmPrGeoWCF>(appServer, serviceName).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A null result becomes DBNull.Value so the COM caller receives a null variant. On a
        /// communication failure the call is retried once after reconnecting; an exception from
        /// that retry is thrown from inside the catch block, so the sibling catches do not convert
        /// it. On timeout the channel is rebuilt but the update is not retried.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (res == null)
                    return System.DBNull.Value;
                else return res;
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (res == null)
                    return System.DBNull.Value;
                else return res;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message); }
        }

        /// <summary>
        /// Normalises COM input before the call: a null CommandText becomes "", and a DBNull Params
        /// becomes "" and is then wrapped. For example, DBNull gives p_cont = [""]. An object[] is
        /// passed through unchanged, and any other value is wrapped as a one-element array. Both
        /// communication failures and timeouts lead to one reconnect and retry.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            { CommandText = ""; }
            if (Params is System.DBNull)
            { Params = ""; }
            object[] p_cont;
            if ((Params is object[]) && !(Params is System.DBNull))
            { p_cont = (object[])Params; }
            else { p_cont = new object[1]; p_cont[0] = Params; }
            try
            {
                object result =
                    com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p_cont, ref OwnerData);

                // The caller's Params is set to "" rather than to the array the service returns
                // through p_cont.
                Params = "";

                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object result =
                    com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p_cont, ref OwnerData);

                Params = "";

                return result;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object result =
                    com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p_cont, ref OwnerData);

                Params = "";

                return result;
            }
            catch (System.Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message); }
        }

        /// <summary>
        /// Data must be DBNull or an object array. DBNull is sent as [""], while any other
        /// non-array fails the cast before the try and so reaches the caller without being
        /// converted to COMException. Only communication failures reconnect and retry once.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] p_cont;
            if (!(Data is System.DBNull))
            {
                p_cont = (object[])Data;
            }
            else { p_cont = new object[1]; p_cont[0] = ""; }
            try
            {
                return com.AS_DataRequest(ProviderName, p_cont);
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, p_cont);
            }
            catch (TimeoutException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message); }
            catch (System.Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message); }
        }

        /// <summary>
        /// Uses the same failure handling as AS_DataRequest: a communication failure leads to one
        /// reconnect and retry, and a timeout reports the inactivity message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message); }
            catch (System.Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message); }
        }

        /// <summary>
        /// OwnerData is passed by reference, so the service can change the caller's value. Failure
        /// handling matches AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message); }
            catch (System.Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message); }
        }

        /// <summary>
        /// Forwards Row unchanged and reconnects once on communication failure, as the other AS_
        /// methods do.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message); }
            catch (System.Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message); }
        }

        /// <summary>
        /// Unlike the other AS_ methods, a communication failure here does not reconnect; it is
        /// reported as a COMException with only the exception's message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (CommunicationException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (TimeoutException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message); }
            catch (System.Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message); }
        }

        /// <summary>
        /// Returns the service's own result code, and InicializaServer treats 1 as a failed login.
        /// Communication failures and timeouts do not throw here: they return 1 with p_data_out = 0
        /// and the exception message as error text. InicializaServer relies on that.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so a later reconnect replays this input
                // even if this login failed.
                g_data_in = p_data_in;
                // The cast is inside the try, so a non-array input is reported as a COMException
                // by the general catch.
                object[] dataIn = (object[])p_data_in;
                object[] pDataOUT;
                int result = com.ProgramLogin(dataIn, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (System.Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
        }

        /// <summary>
        /// A DBNull input is sent as [""], while other input must be an object array because the
        /// cast sits outside the try. No reconnect is attempted: communication failures and
        /// timeouts both report the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIn;
            if (pDataIN is System.DBNull)
            {
                dataIn = new object[1];
                dataIn[0] = "";
            }
            else
            {
                dataIn = (object[])pDataIN;
            }
            try
            {
                object[] pDataOUTLocal;
                int result = com.Generic(dataIn, out pDataOUTLocal);
                pDataOUT = pDataOUTLocal;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (CommunicationException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message); }
            catch (TimeoutException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message); }
            catch (System.Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message); }
        }

        /// <summary>
        /// This method and the simple wrappers below never reconnect. Every failure except a fault
        /// is reported as the exception type name, two spaces, and then either the inactivity
        /// message or the exception's own message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (CommunicationException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (System.Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        /// <summary>
        /// The service call returns nothing; only failures reach the caller, converted as in
        /// BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (CommunicationException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (System.Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams,
                                                string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array pArrPrograma is reported as a
                // COMException rather than an InvalidCastException.
                object[] p_cont = (object[])pArrPrograma;
                object[] pDataOUTLocal;
                com.BuscarPathProgramaArreglo(p_cont, pStParams, pStTipUsua, pStCodUsua, out pDataOUTLocal);
                // The out value is copied only on success; every failure path throws, so the
                // caller never sees an unassigned pDataOUT.
                pDataOUT = pDataOUTLocal;
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (CommunicationException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (System.Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public Int32 GenerarRMT(object pDataIN)
        {
            try
            {
                object[] p_cont = (object[])pDataIN;
                // Returns the service's integer result unchanged.
                return com.GenerarRMT(p_cont);
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (CommunicationException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (System.Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // pDataIN must be an object array; otherwise the cast fails and the general catch
                // converts the error.
                object[] p_cont = (object[])pDataIN;
                com.AsignaEmpresa(p_cont);
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (CommunicationException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (System.Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        /// <summary>
        /// On a communication failure the channel is rebuilt, the login is replayed, and the SQL
        /// call is retried once. The retry sits inside a catch block, so its own exceptions reach
        /// the caller unconverted. On timeout the channel is rebuilt, but the statement is not
        /// retried.
        /// </summary>
        public Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] p_cont = (object[])pDataIN;
                object[] pDataOUTLocal;
                Int32 vResul = com.EjecutarSQL(p_cont, out pDataOUTLocal, out pStError);
                pDataOUT = pDataOUTLocal;
                return vResul;
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // The input is cast again because p_cont from the try block is not in scope inside
                // the catch.
                object[] p_cont = (object[])pDataIN;
                object[] pDataOUTLocal;
                int vResul = com.EjecutarSQL(p_cont, out pDataOUTLocal, out pStError);
                pDataOUT = pDataOUTLocal;
                return vResul;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        #region IDisposable Members

        /// <summary>
        /// WCF channel proxies implement IClientChannel. Calling Close on a faulted channel throws,
        /// so a faulted channel is aborted instead. Nothing is done when Set_Appserver was never
        /// called.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)com).Abort();
                else
                    ((System.ServiceModel.IClientChannel)com).Close();
            }
        }

        #endregion
    }
}
