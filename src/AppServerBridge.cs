/*
 * Exposes a remote server's WCF operations to COM clients. ComAppServerClient implements the COM
 * interface and IAppServer by forwarding each call to a session channel that Set_Appserver builds.
 * Along the way it turns COM-style arguments (DBNull, boxed arrays) into the object[] shapes the
 * contract expects, and it reports failures as COMException. Set_Appserver must run first, and
 * ProgramLogin should follow, because InicializaServer replays the login data that ProgramLogin
 * records. For several operations a communication failure, and for some also a timeout, makes the
 * client rebuild the channel from the stored endpoint strings, log in again with the stored data
 * and retry the call once.
 */
using System;
using System.Runtime.InteropServices;

using Midas;
using ValreviaDiscovery;

namespace AppServerBridge
{
    /// <summary>
    /// COM-visible interface for these members; the fixed GUID keeps its interface ID stable, so
    /// registered COM clients keep binding to the same interface.
    /// </summary>
    [Guid("B82533FA-E5F9-4009-9901-C44FE3C26ABA")]
    [ComVisible(true)]
    public interface IComAppServerClient
    {
        /// <summary>
        /// Must be called before any other member, because every forwarding method uses the channel
        /// this creates.
        /// </summary>
        void Set_Appserver(string valueA, String valueB);
        
        /// <summary>
        /// Returns the server's result code; InicializaServer treats 1 as a failed login and raises
        /// p_txtError as the exception text.
        /// </summary>
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        Int32 Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        Int32 GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }


    /// <summary>
    /// AutoDual gives COM callers both IDispatch late binding and a vtable class interface, so
    /// scripting clients and early-bound clients can both call the public members.
    /// </summary>
    [Guid("86EE6E29-7DB8-419F-8D41-2D3EB02F3E41")]
    [ProgId("KNmRprgaBD.KNmRprga")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class ComAppServerClient : IComAppServerClient, IAppServer, IDisposable
    {
        /// <summary>
        /// Appended to the exception type name when a communication or timeout error is reported
        /// instead of retried; the text asks the user to log in again after the inactivity limit
        /// was exceeded.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Replaced as a whole by Set_Appserver, including during a reconnect. The contract
        /// requires a session, so a new channel starts unauthenticated until ProgramLogin runs on
        /// it. Set_Appserver aborts the old channel first.
        /// </summary>
        private ServiceReference.IAppServerWcfContract com;
        /// <summary>
        /// The last input given to ProgramLogin, which InicializaServer replays to authenticate a
        /// replacement channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// g_data_out and g_Txterror receive the outputs of the replayed login; only g_Txterror is
        /// read, as the message of the COMException raised when that login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// These are the endpoint arguments from the last Set_Appserver call, kept so a reconnect
        /// builds the new channel with the same values.
        /// </summary>
        private string g_valueA;
        private string g_valueB;



        /// <summary>
        /// COM activation needs a public parameterless constructor; no channel exists until
        /// Set_Appserver runs.
        /// </summary>
        public ComAppServerClient()
        {
            
        }

        #region Administracion de Conexion

        /// <summary>
        /// Reconnect step used by the retry branches: a new channel first, then a new login,
        /// because a fresh session channel is not authenticated. If ProgramLogin returns 1, a
        /// COMException carrying the server's error text is thrown and the caller's retry never
        /// runs. If that login itself hits a communication or timeout failure, ProgramLogin returns
        /// 0, so nothing is thrown here and the retried call proceeds on the new channel.
        /// </summary>
        private void InicializaServer()
        {

            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }
        /// <summary>
        /// The arguments are stored before the channel is replaced, so a later InicializaServer
        /// rebuilds with exactly these values.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // The channel is null only before the first call.
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();
            com = new ServiceWrapper<ServiceReference.IAppServerWcfContract>(valueA, valueB).Channel;
            
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #endregion

        #region AppServer
        /// <summary>
        /// Aplica las actualizaciones hechas en los datos, de manera que se hacen transitorias
        /// y se graban en disco.
        /// </summary>
        /// <param name="ProviderName">Nombre de la fuente de datos</param>
        /// <param name="Delta">Datos que se actualizarán</param>
        /// <param name="MaxErrors">Máximo número permisible de errores</param>
        /// <param name="ErrorCount">Salida. Copia a memoria de los errores encontrados.</param>
        /// <param name="OwnerData">Datos del propietario.</param>
        /// <returns>Interfaz de Datos</returns>
        public Object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // Pattern shared by the forwarding methods: FaultException is caught before
            // CommunicationException because it derives from it. Swapping the two clauses would
            // send server-side faults into the reconnect branch instead of reporting them.
            try
            {
                object TempApplayUpdate = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so a COM caller receives a Null variant
                // rather than an Empty one.
                if (TempApplayUpdate == null)
                    return System.DBNull.Value;
                else
                    return TempApplayUpdate;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException )  // soap:CommunicationException !!!
            {
                #region reconeccion al servidor
                // Retried only once. An exception from InicializaServer or from the repeated call
                // leaves this catch block unwrapped, because later catch clauses of the same try
                // do not see it. ErrorCount and OwnerData take the values of this second call.
                InicializaServer();
                object TempApplayUpdate = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (TempApplayUpdate == null)
                    return System.DBNull.Value;
                else
                    return TempApplayUpdate; 
                #endregion
            }
            catch (System.TimeoutException)
            {
                #region reconeccion al servidor
                // Unlike most operations, a timeout here is also retried after reconnecting, under
                // the same single-attempt rule.
                InicializaServer();
                object TempApplayUpdate = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (TempApplayUpdate == null)
                    return System.DBNull.Value;
                else
                    return TempApplayUpdate; 
                #endregion
            }
            catch (Exception Ex)
            {
                // The full type name is joined to the message with no separator; the methods in
                // the Metodos region insert two spaces instead.
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }


        public Object AS_GetRecords(string ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, String CommandText, ref Object Params, ref Object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // A COM Null for Params becomes an empty string, which the next step wraps, because
            // the contract takes only object[].
            if (Params is DBNull)
                Params = "";

            object[] paramsTemp;
            if (Params is object[] && !(Params is DBNull))
            {
                paramsTemp = (object[])Params;
            }
            else
            {
                // Any value that is not an array is wrapped. For example, Params = 5 is sent as {
                // 5 }, and a Null is sent as { "" }.
                paramsTemp = new object[1];
                paramsTemp[0] = Params;
            }

            try
            {
                Object TempGetRecord = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsTemp, ref OwnerData);
                // The caller's Params comes back as an empty string after every successful call;
                // changes the server makes to the ref array are not copied back.
                Params = "";
                return TempGetRecord;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException )  // soap:CommunicationException !!!
            {
                #region reconeccion al servidor
                // Both communication failures and timeouts reconnect and resend the same
                // paramsTemp and CommandText once.
                InicializaServer();
                Object TempGetRecord = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsTemp, ref OwnerData);
                Params = "";
                return TempGetRecord;
                #endregion
            }
            catch (System.TimeoutException)
            {
                #region reconeccion al servidor
                InicializaServer();
                Object TempGetRecord = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsTemp, ref OwnerData);
                Params = "";
                return TempGetRecord;
                #endregion
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Permite al cliente ejecutarun comando determinado específico, específicamente la actualización de los registros
        /// activos de las tablas en el servidor.
        /// </summary>
        /// <param name="ProviderName">Nombre del Proveedor (casi siempre EmpresaReferida)</param>
        /// <param name="Data">Datos que se enviarán al servidor para una  parametrización (si se desea). 
        /// Usualmente el contexto del programa.
        /// </param>
        /// <returns>Objeto con información dada por el servidor</returns>
        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            object[] dataTemp;
            
            // Anything other than DBNull is cast to object[]. The cast runs before the try, so a
            // non-array value raises InvalidCastException to the caller rather than a
            // COMException.
            if (!(Data is DBNull))
            {
                dataTemp = (object[])Data;
                
            }
            else
            {
                // A Null becomes a one-element array holding an empty string.
                dataTemp = new object[1];
                dataTemp[0] = "";

            }
            
            try
            {
                return com.AS_DataRequest(ProviderName, dataTemp);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException )  // soap:CommunicationException !!!
            {
                #region reconeccion al servidor
                // Communication failures reconnect and retry once; a timeout is not retried but
                // reported with the inactivity message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, dataTemp);
                #endregion
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException )  // soap:CommunicationException !!!
            {
                #region reconeccion al servidor
                // Same single retry after a communication failure as AS_DataRequest; there are no
                // arguments to rebuild.
                InicializaServer();
                return com.AS_GetProviderNames();
                #endregion
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public Object AS_GetParams(string ProviderName, ref Object OwnerData)
        {
            try
            {
                // OwnerData travels by reference in both directions, so the caller sees whatever
                // the channel returns for it.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException )  // soap:CommunicationException !!!
            {
                #region reconeccion al servidor
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
                #endregion
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        //Obtener registro
        public Object AS_RowRequest(string ProviderName, Object Row, Int32 RequestType, ref Object OwnerData)
        {
            try
            {
                // Row goes through unchanged, without the DBNull or array conversion that other
                // operations apply.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException )  // soap:CommunicationException !!!
            {
                #region reconeccion al servidor
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
                #endregion
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }


        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                // Params and OwnerData are passed by reference straight to the channel, with no
                // DBNull handling.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)  // soap:CommunicationException !!!
            {
                // This operation is never retried: a communication failure surfaces as a
                // COMException with the WCF message.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }

        }
        #endregion

        #region Metodos

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Recorded before the call, so even a failed login replaces the data that a later
                // reconnect will replay.
                g_data_in = p_data_in;
                // The input must be an object[] or null; any other type raises
                // InvalidCastException, which the last catch reports with its message only,
                // without the type name.
                object[] dataIn = (object[])p_data_in;
                object[] dataOut;
                Int32 IntRetorno = com.ProgramLogin(dataIn, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return IntRetorno;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Communication and timeout failures do not throw. The caller gets a return value
                // of 0, a boxed integer 0 in p_data_out and the exception text in p_txtError.
                p_data_out = 0;
                p_txtError = ex.Message;
                return (0);
            }
            catch (System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return (0);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] DataINTemp;
            // DBNull becomes a one-element array with an empty string; any other value must
            // already be object[], and the cast happens outside the try.
            if (pDataIN is DBNull)
            {
                DataINTemp = new object[1];
                DataINTemp[0] = "";
            }
            else
            {
                DataINTemp = (object[])pDataIN;
            }
            try
            {
                object[] pDataOUTTemp;
                Int32 IntRetorno = com.Generic(DataINTemp, out pDataOUTTemp);
                pDataOUT = pDataOUTTemp;
                return IntRetorno;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)  // soap:CommunicationException !!!
            {
                // No reconnect for Generic: communication and timeout failures both become a
                // COMException whose text is the type name followed directly by the inactivity
                // message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the server's DateTime as received; the client does no time-zone
                // conversion.
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)  // soap:CommunicationException !!!
            {
                // From this method on, messages put two spaces between the type name and the text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Sends the code as given; failure is signalled only by the exceptions below,
                // never by a return value.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)  // soap:CommunicationException !!!
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {

                // The cast sits inside the try, so a non-array argument ends in the generic catch
                // as a COMException naming InvalidCastException.
                object[] arrPrograma = (object[])pArrPrograma;
                object[] pDataOUTTemp;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUTTemp);
                // The server's array is handed to COM boxed as object, matching the out object
                // declared in the COM interface.
                pDataOUT = pDataOUTTemp;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)  // soap:CommunicationException !!!
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] codeTemp = (object[])pDataIN;
                // The server's integer is returned unchanged; none of its values is treated
                // specially here.
                return com.GenerarRMT(codeTemp);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)  // soap:CommunicationException !!!
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same object[] requirement as GenerarRMT; a null argument passes the cast and is
                // sent as null.
                object[] codeTemp = (object[])pDataIN;
                com.AsignaEmpresa(codeTemp);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)  // soap:CommunicationException !!!
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] DataIN;
            object[] DataOUT;
            int result;
            try
            {
                // The cast is inside the try, so an InvalidCastException lands in the final catch
                // with the two-space format.
                DataIN = (object[])pDataIN;
                result = com.EjecutarSQL(DataIN, out DataOUT, out pStError);
                pDataOUT = DataOUT;

                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException )  // soap:CommunicationException !!!
            {
                #region reconeccion al servidor
                // Both communication failures and timeouts reconnect and repeat the call once.
                // pDataIN is cast again because, under the C# definite-assignment rules, DataIN is
                // not usable in a catch block when it was assigned only in the try.
                InicializaServer();

                object[] DataIN1 = (object[])pDataIN;
                int result1 = com.EjecutarSQL(DataIN1, out DataOUT, out pStError);
                pDataOUT = DataOUT;

                return result1;
                #endregion
            }
            catch (System.TimeoutException)
            {
                #region reconeccion al servidor
                InicializaServer();

                object[] DataIN1 = (object[])pDataIN;
                int result1 = com.EjecutarSQL(DataIN1, out DataOUT, out pStError);
                pDataOUT = DataOUT;

                return result1;
                #endregion
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Close on a channel in the Faulted state throws, so a faulted channel is aborted instead;
        /// any other channel is closed gracefully, which also ends its server session.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
        }
    }
}
