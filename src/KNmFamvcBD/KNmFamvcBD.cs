/*
 * Exposes a WCF session service to COM clients. KNmFamvc implements the COM-visible IProgramClient
 * and IAppServer contracts by forwarding each call to an IKNmFamvcWCF channel and turning service
 * errors into COMException. A caller first calls Set_Appserver to build the channel and then
 * ProgramLogin, whose input is kept so that a dropped session can be rebuilt. On a communication
 * error, and in some methods also on a timeout, InicializaServer replays those two steps and the
 * call is retried once. Other methods report the failure with a fixed inactivity message. COM
 * variants such as DBNull are mapped to the object arrays the service contract expects before
 * forwarding.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Runtime.InteropServices;
using KNmFamvcBD.ServiceReference;
using Midas;


namespace KNmFamvcBD
{
    /// <summary>
    /// COM-facing contract with a fixed interface GUID, so registered clients keep binding to the
    /// same identity. Every member except Set_Appserver maps onto the service operation of the same
    /// name.
    /// </summary>
    [Guid("627969C3-6DD7-44C4-93F1-039A85A3AD8B")]
    [ComVisible(true)]
    public interface IProgramClient
    {
        void Set_Appserver(string direccion, string servicio);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }


    /// <summary>
    /// AutoDual exposes the public members to both late- and early-bound COM callers under the
    /// given ProgId. One instance holds one service channel and the login data needed to reopen it.
    /// </summary>
    [Guid("66B15C69-E79B-4806-B146-21F86FA5864D")]
    [ClassInterface(ClassInterfaceType.AutoDual)] 
    [ComVisible(true)]
    [ProgId("KNmFamvcBD.KNmFamvc")]
    public class KNmFamvc : IProgramClient, Midas.IAppServer, System.IDisposable
    {
        /// <summary>
        /// Fixed user-facing text used in place of the exception's own message for timeouts that
        /// are not retried and for some communication errors. It is appended to the exception type
        /// name.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Service channel, null until Set_Appserver runs. A call made before that throws
        /// NullReferenceException inside the try, and the general catch wraps it into a
        /// COMException.
        /// </summary>
        IKNmFamvcWCF com = null;

        /// <summary>
        /// Login input and outputs from the last ProgramLogin call. InicializaServer sends
        /// g_data_in again when reopening the session, and the replayed login's outputs land in
        /// these fields instead of reaching any caller.
        /// </summary>
        private object g_data_in, g_data_out;
        /// <summary>
        /// Address and service name from the last Set_Appserver call, reused by InicializaServer to
        /// rebuild the channel.
        /// </summary>
        private string g_Txterror, g_direccion, g_servicio;

        public KNmFamvc()
        {

        }


        /// <summary>
        /// Rebuilds the channel and logs in again with the saved data. A login result of 1 is
        /// raised as a COMException carrying the service's error text. Any other result, including
        /// the 0 ProgramLogin returns on its own connection failures, lets the caller go on to its
        /// retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_direccion, g_servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public void Set_Appserver(string direccion, string servicio)
        {
            g_direccion = direccion;
            g_servicio = servicio;
            // Only the wrapper's Channel is kept. The stored address and service let
            // InicializaServer repeat this step after a failure.
            com = new KactusDiscovery.ServiceWrapper<IKNmFamvcWCF>(direccion, servicio).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted channel is aborted because Close on a faulted WCF channel throws. A channel in
        /// any other state is closed gracefully.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }

        //AppServer
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Object rta;
            try
            {
                // A null result becomes DBNull.Value, so the COM caller receives a null variant
                // rather than an empty one.
                rta = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (rta == null)
                    return DBNull.Value;
                else
                    return rta;
            }
            catch (FaultException Ex)
            {
                // FaultException derives from CommunicationException, so it is caught first.
                // Service-side faults are therefore reported by their message and never trigger a
                // reconnect.
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                // Connection lost: reopen the session and retry once. An exception from the retry
                // is not handled by the catches of this try and leaves the method unwrapped.
                InicializaServer();
                rta = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (rta == null)
                    return DBNull.Value;
                else
                    return rta;
            }
            catch (TimeoutException)
            {
                // Timeouts are treated like a lost connection here, in AS_GetRecords and in
                // EjecutarSQL.
                InicializaServer();
                rta = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (rta == null)
                    return DBNull.Value;
                else
                    return rta;
            }
            catch (Exception Ex)
            {
                // Any other error is reported as its full type name followed directly by its
                // message.
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object[] p;

            // The contract takes a string, so a null command text from COM is sent as an empty
            // string.
            if (CommandText == null) CommandText = "";
            // DBNull becomes an empty string, which the next step wraps into a one-element array.
            // DBNull gives {""} and 5 gives {5}, while an object[] is passed through as is.
            if (Params is System.DBNull) Params = "";

            if (Params is object[] && !(Params is DBNull))
                p = (object[])Params;
            else
            {
                p = new object[1];
                p[0] = Params;
            }
            try
            {
                object rta = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                // Whatever the service writes back into p is dropped. On each successful path the
                // caller's Params comes back as an empty string.
                Params = "";
                return rta;
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object rta = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = "";
                return rta;

            }
            catch (TimeoutException)
            {
                InicializaServer();
                object rta = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = "";
                return rta;

            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] data;
            // The cast runs before the try, so data that is neither DBNull nor an array fails with
            // an unwrapped InvalidCastException. DBNull is sent as {""}.
            if (!(Data is System.DBNull))
                data = (object[])Data;
            else
            {
                data = new object[1];
                data[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, data);
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                // Only communication errors are retried here. A timeout is reported with the fixed
                // inactivity message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, data);

            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);

            }
        }

        /// <summary>
        /// Same handling as AS_DataRequest: one retry after a communication error and the fixed
        /// message on timeout. AS_GetParams and AS_RowRequest follow the same pattern.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();

            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);

            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);

            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ methods, a communication error is not retried and is reported with
        /// its own message. Params and OwnerData are passed by reference through the contract.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call, so InicializaServer can replay the login even if this
                // attempt fails.
                g_data_in = p_data_in;
                object[] p_data_out2;
                // The cast is inside the try, so a non-array input becomes a COMException with the
                // cast error's message.
                int rta = com.ProgramLogin((object[])p_data_in, out p_data_out2, out p_txtError);
                p_data_out = p_data_out2;
                return rta;
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                // Connection errors and timeouts are not thrown. The caller gets 0, a boxed 0 as
                // output and the exception message instead.
                p_data_out = 0;
                p_txtError = Ex.Message;
                return 0;
            }
            catch (TimeoutException Ex)
            {
                p_data_out = 0;
                p_txtError = Ex.Message;
                return 0;
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] data;

            // DBNull input becomes {""}. Any other value is cast outside the try, so a non-array
            // fails with an unwrapped InvalidCastException.
            if (pDataIN is System.DBNull)
            {
                data = new object[1];
                data[0] = "";
            }
            else
                data = (object[])pDataIN;

            try
            {
                object[] data_out;

                int rta = com.Generic(data, out data_out);

                pDataOUT = data_out;

                return rta;
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                // No reconnect here: a lost connection is reported with the fixed inactivity
                // message.
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }

        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                // From here down, each COMException that pairs a type name with a message
                // separates the two with two spaces.
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataOUT2;
                // The array cast is inside the try, so a wrong input type surfaces as a
                // COMException that starts with the InvalidCastException type name.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT2);
                pDataOUT = pDataOUT2;
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same error mapping as GenerarRMT. Faults keep their message, and connection loss
                // or timeouts get the fixed inactivity message.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataOUT2;
                // The service sets pStError and the return code. This method passes both on
                // without interpreting them.
                int rta = com.EjecutarSQL((object[])pDataIN, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return rta;
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                // The reopen-and-retry runs once, with the same input array, for both connection
                // loss and timeouts. Exceptions from the retry leave the method unwrapped.
                InicializaServer();
                object[] pDataOUT2;
                int rta = com.EjecutarSQL((object[])pDataIN, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return rta;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] pDataOUT2;
                int rta = com.EjecutarSQL((object[])pDataIN, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return rta;
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }


    }
}
