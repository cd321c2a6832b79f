/*
 * Forwards each COM call on KNmPrctl to the WCF channel in com and turns WCF failures into
 * COMException, so COM clients only see one error type. Each method follows the same pattern. It
 * adapts COM values (DBNull or an untyped object) to the object[] shapes the service contract
 * expects, calls com, and then maps exceptions in a fixed order. In some methods a
 * CommunicationException or TimeoutException runs InicializaServer, which rebuilds the channel and
 * logs in again from stored values, and then repeats the call once. Other methods report
 * MensajeInactividad instead. A reconnect depends on Set_Appserver and ProgramLogin having already
 * run on the same instance.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using System.ServiceModel;
using KNmPrctlBD.ServiceReference;
using System.ServiceModel.Channels;
using KactusDiscovery;

namespace KNmPrctlBD
{
    /// <summary>
    /// Interface de Appserver
    /// </summary>

    #region Appserver de Metodos

    public partial class KNmPrctl : IKNmPrctl
    {
        /// <summary>
        /// A null result from the service is replaced with DBNull.Value, which COM interop marshals
        /// as a null variant. On a communication or timeout failure the session is rebuilt and the
        /// update is sent one more time.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object objResult;

            try
            {
                objResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (objResult == null)
                    return System.DBNull.Value;
                else
                    return objResult;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // ahead of the CommunicationException one. A fault reported by the service is
                // passed on with only its message, and no reconnect is tried.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // The channel is rebuilt and logged in again before the single repeat. An
                // exception from the repeated call is not caught here, so it reaches the COM
                // caller unconverted.
                InicializaServer();
                objResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (objResult == null)
                    return System.DBNull.Value;
                else
                    return objResult;
            }
            catch (TimeoutException ex)
            {
                // TimeoutException does not derive from CommunicationException, so it needs its
                // own handler here; it gets the same rebuild-and-repeat treatment.
                InicializaServer();

                objResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (objResult == null)
                    return System.DBNull.Value;
                else
                    return objResult;

            }
            catch (Exception ex)
            {
                // Any other error is reported as its full type name followed directly by its
                // message, with no separator between them.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object[] pObjParams;
            object objValue;

            objValue = null;

            // The contract wants a string and an object[] parameter list. Null command text
            // becomes empty, and a non-array Params is wrapped: DBNull becomes "" and then the
            // one-element array {""}, and a scalar 5 becomes {5}. An object[] is passed through
            // unchanged.
            if (CommandText == null)
                CommandText = "";

            if (Params is DBNull)
                Params = "";

            if (Params is object[] && !(Params is DBNull))
                pObjParams = (object[])Params;
            else
            {
                pObjParams = new object[1];
                pObjParams[0] = Params;
            }

            try
            {
                objValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pObjParams, ref OwnerData);

                // After the call, the caller's Params is set to an empty string. The pObjParams
                // array that the service receives by ref is not copied back to the caller.
                Params = "";
                return objValue;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                objValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pObjParams, ref OwnerData);
                Params = "";
                return objValue;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                objValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pObjParams, ref OwnerData);
                Params = "";
                return objValue;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objValue;
            // A non-DBNull Data is cast to object[] outside the try block, so any other type
            // raises InvalidCastException directly instead of a COMException. DBNull becomes the
            // one-element array {""}.
            if (!(Data is DBNull))
                objValue = (object[])Data;
            else
            {
                objValue = new object[1];
                objValue[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, objValue);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, objValue);
            }
            catch (TimeoutException ex)
            {
                // Here, unlike a dropped connection, a timeout is not retried; the caller gets the
                // inactivity message with the exception type name in front of it.
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Uses the same mapping as AS_DataRequest: one reconnect and repeat for a communication
        /// failure, and the inactivity message for a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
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
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // AS_Execute never reconnects; a CommunicationException becomes a COMException
                // carrying its message, just like a service fault.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region Interfaz Metodos de Conexion

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // g_data_in is stored before the cast and the call, so InicializaServer can replay
                // this same login after a reconnect even if this attempt fails.
                this.g_data_in = p_data_in;
                // A p_data_in that is not an object[] fails here with InvalidCastException, which
                // the last handler reports as a COMException.
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;

                int result = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);

                p_data_out = pDataOUT;

                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection and timeout failures are not thrown: p_data_out becomes 0, the error
                // text is returned and the result is 0. InicializaServer only treats a result of 1
                // as a login failure, so a reconnect whose login hits one of these failures still
                // goes on to repeat the original call.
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

        #endregion

        #region Metodos Publicos

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pObjDataIn;

            // DBNull input becomes {""}, and any other value must be an object[]. This cast is
            // outside the try, so an invalid type raises InvalidCastException unconverted. Generic
            // never reconnects, and both connection and timeout failures report
            // MensajeInactividad.
            if (pDataIN is DBNull)
            {
                pObjDataIn = new object[1];
                pObjDataIn[0] = "";
            }
            else
                pObjDataIn = (object[])pDataIN;

            try
            {
                object[] pDataOUTs;

                int result = com.Generic(pObjDataIn, out pDataOUTs);

                pDataOUT = pDataOUTs;

                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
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
                // The server time is fetched with no reconnect. Connection and timeout failures
                // report the inactivity message, separated from the type name by two spaces.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);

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
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,
                                         out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument is reported as a
                // COMException naming InvalidCastException; GenerarRMT and AsignaEmpresa handle
                // their input the same way.
                object[] pObjArrayPrograma = (object[])pArrPrograma;

                object[] pDataOUTs;
                com.BuscarPathProgramaArreglo(pObjArrayPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUTs);

                pDataOUT = pDataOUTs;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);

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
                object[] pObjDataIN = (object[])pDataIN;

                int result = com.GenerarRMT(pObjDataIN);

                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);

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
                object[] pObjDataIN = (object[])pDataIN;

                com.AsignaEmpresa(pObjDataIN);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] pDataOuts;

            try
            {
                object[] pObjDataIN = (object[])pDataIN;
                int result = com.EjecutarSQL(pObjDataIN, out pDataOuts, out pStError);
                pDataOUT = pDataOuts;

                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // EjecutarSQL is the only method in this group that reconnects and repeats the
                // call. The input is cast again here because pObjDataIN is scoped to the try
                // block.
                InicializaServer();

                int result = com.EjecutarSQL((object[])pDataIN, out pDataOuts, out pStError);
                pDataOUT = pDataOuts;

                return result;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();

                int result = com.EjecutarSQL((object[])pDataIN, out pDataOuts, out pStError);
                pDataOUT = pDataOuts;

                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion
    }
}
