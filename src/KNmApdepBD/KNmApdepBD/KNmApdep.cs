/*
 * Exposes a WCF service client to COM callers: each public method forwards its arguments to the
 * session channel held in com and turns service errors into COMException. Set_Appserver must run
 * first, since it builds that channel and keeps the two connection values. ProgramLogin keeps its
 * input, so InicializaServer can later rebuild the channel and log in again with the same data. On
 * a CommunicationException or TimeoutException, several methods reconnect that way and retry the
 * call once, while others throw with the stored inactivity message. Dispose closes the channel, or
 * aborts it when it is faulted.
 */
using KactusDiscovery;
using KNmApdepBD.ServiceReference;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;


namespace KNmApdepBD
{

    /// <summary>
    /// AutoDual generates a dual class interface, so COM clients can bind early or through
    /// IDispatch, and the ProgId is the name they create the object by; the AS_ methods below serve
    /// the Midas.IAppServer side.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("044A01E6-5670-4418-A87F-55F3278F0DBF")]
    [ProgId("KNmApdepBD.KNmApdep")]

    /// <summary>
    /// Clase puente para la comunicación con el servicio WCF perteneciente al programa Nmapdep
    /// </summary>
    public class KNmApdep : IKNmApdep, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Channel that every call goes through; it stays null until Set_Appserver runs and is
        /// replaced on each reconnect.
        /// </summary>
        IKNmApdepWCF com;
        /// <summary>
        /// Text appended to the exception type name when a timeout, or in some methods a connection
        /// failure, is reported instead of retried.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Login input saved by ProgramLogin and replayed by InicializaServer after a reconnect.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the outputs of a replayed login; g_Txterror becomes the COMException text when
        /// that login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Connection values saved by Set_Appserver so InicializaServer can rebuild the channel
        /// with the same settings.
        /// </summary>
        string g_valueA;
        string g_valueB;

        /// <summary>
        /// Constructor
        /// </summary>
        public KNmApdep()
        {
        }


        /// <summary>
        /// Reconnects by rebuilding the channel from the saved values and then repeating the saved
        /// login; callers use it right before their single retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // Only status 1 counts as failure here; ProgramLogin returns 0 on connection failure
            // or timeout, so such a relogin does not throw and the caller still retries.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Crea el cliente de WCF
        /// </summary>
        /// <param name="valueA"></param>
        /// <param name="valueB"></param>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // Each call creates a fresh channel and overwrites com, which is how InicializaServer
            // reconnects.
            com = new ServiceWrapper<IKNmApdepWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        #region Implementaciòn de la interface OLE

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object data;
            try
            {
                data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull.Value, which COM interop marshals as a null
                // VARIANT rather than an empty object.
                if (data == null) return DBNull.Value;
                return data;
            }
            catch (FaultException ex)
            {
                // This clause must stay ahead of the CommunicationException one, because
                // FaultException derives from it and a service fault would otherwise trigger a
                // reconnect and retry.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnect, then retry exactly once; an exception from InicializaServer or from
                // the retried call leaves this method without COMException conversion.
                InicializaServer();
                data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null) return DBNull.Value;
                return data;
            }
            catch (System.TimeoutException)
            {
                // A timeout gets the same reconnect and single retry as a connection failure.
                InicializaServer();
                data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null) return DBNull.Value;
                return data;
            }
            catch (Exception ex)
            {
                // Any other error carries its type name directly followed by its message, with no
                // separator.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }


        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null) CommandText = "";
            // A DBNull Params becomes "" so the next step wraps it as a one-element array.
            if (Params is DBNull) Params = "";
            object[] tmp_params;
            // An object[] is sent as is; any other value is wrapped as the single element of a new
            // array, e.g. the int 5 is sent as {5} and a DBNull as {""}.
            if (Params is object[] && (Params is DBNull == false)) tmp_params = (object[])Params;
            else
            {
                tmp_params = new object[1];
                tmp_params[0] = Params;
            }

            object data;

            try
            {
                // tmp_params is passed by reference, but nothing the service returns in it is
                // copied back to the caller.
                data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tmp_params, ref OwnerData);

                // After success the caller's Params is reset to "" instead of receiving the
                // returned parameters.
                Params = "";
                return data;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tmp_params, ref OwnerData);
                Params = "";
                return data;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tmp_params, ref OwnerData);
                Params = "";
                return data;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] data_aux;

            // A non-DBNull Data must be an object[]; any other type throws InvalidCastException
            // here, before the try, so it reaches the caller unconverted. DBNull is sent as {""}.
            if ((Data is DBNull) == false) data_aux = (object[])Data; else
            {
                data_aux = new object[1];
                data_aux[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, data_aux);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only a connection failure is retried after reconnecting; the retry's own errors
                // are not converted.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, data_aux);
            }
            catch (System.TimeoutException ex)
            {
                // A timeout is not retried here; it is reported with the inactivity message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same reconnect-and-retry-once rule as AS_DataRequest, with timeouts reported
                // rather than retried.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnect and retry once; OwnerData is passed by reference again on the retry.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnect and retry once on connection failure, as in the other AS_ read
                // methods.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // No reconnect here: a connection failure surfaces as a COMException carrying its
                // own message.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion Implementaciòn de la interface OLE

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call so InicializaServer can repeat this login after any later
                // reconnect.
                g_data_in = p_data_in;
                object[] aux_data;

                // p_data_in must be an object[] or null; any other type throws
                // InvalidCastException, which the last catch converts.
                int status = com.ProgramLogin((object[])p_data_in, out aux_data, out p_txtError);
                p_data_out = aux_data;
                return status;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // A connection failure is reported, not thrown: status 0, p_data_out set to the
                // integer 0 and the message in p_txtError.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.TimeoutException ex)
            {
                // A timeout is reported the same way as a connection failure.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] vg_data_in;
            // DBNull input is sent as the one-element array {""}; any other value is cast before
            // the try, so a wrong type escapes uncaught.
            if (pDataIN is DBNull)
            {
                vg_data_in = new object[1];
                vg_data_in[0] = "";
            }
            else vg_data_in = (object[])pDataIN;
            try
            {
                object[] aux_data;

                int status = com.Generic(vg_data_in, out aux_data);
                pDataOUT = aux_data;
                return status;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // No reconnect: both connection failures and timeouts report the type name joined
                // to the inactivity message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Función que busca la fecha del servidor.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the service's date unchanged, with no local adjustment.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Here and in the methods below, the type name and the message are separated by
                // two spaces.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Funcion que ejecuta procedimiento almacenado de actualizacion de salidas del programa
        /// </summary>
        /// <param name="pStCodProg"></param>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Only the program code string is sent; there is no result to return.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Funcion para buscar el path de programas de nomina electronicos
        /// </summary>
        /// <param name="pArrPrograma"></param>
        /// <param name="pStParams"></param>
        /// <param name="pStTipUsua"></param>
        /// <param name="pStCodUsua"></param>
        /// <param name="pDataOUT"></param>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] aux_dataout;
                // pArrPrograma must be an object[] or null; the cast runs inside the try, so a
                // wrong type becomes a COMException through the last catch.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out aux_dataout);
                // The returned array is handed back to COM through the object out parameter.
                pDataOUT = aux_dataout;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /// <summary>
        /// Función que genera el reporte en txt
        /// </summary>
        /// <param name="pDataIN"></param>
        /// <returns></returns>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The service's integer result is returned unchanged.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Función que mueve los datos de la KNetform con los datos de la empresa que exprta la nomina
        /// </summary>
        /// <param name="pDataIN"></param>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // pDataIN is cast to object[] inside the try, so a wrong type ends in the last
                // catch.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Función para ejecutar una instrucción SQL desde el programa
        /// </summary>
        /// <param name="pDataIN"></param>
        /// <param name="pDataOUT"></param>
        /// <param name="pStError"></param>
        /// <returns></returns>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            // Declared outside the try so the retry blocks can reuse it.
            object[] data_out;
            try
            {
                int bandera = com.EjecutarSQL((object[])pDataIN, out data_out, out pStError);
                pDataOUT = data_out;
                return bandera;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Like AS_ApplyUpdates, reconnects and retries once on a connection failure; the
                // retry recasts pDataIN, and its out values supply pDataOUT and pStError.
                InicializaServer();

                int bandera = com.EjecutarSQL((object[])pDataIN, out data_out, out pStError);
                pDataOUT = data_out;
                return bandera;
            }
            catch (System.TimeoutException)
            {
                // A timeout gets the same reconnect and single retry.
                InicializaServer();

                int bandera = com.EjecutarSQL((object[])pDataIN, out data_out, out pStError);
                pDataOUT = data_out;
                return bandera;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Función Generica que ejecuta las funciones de la clase KNmApdepClass que estan dentro del servicio
        /// </summary>
        /// <param name="FunctionName"></param>
        /// <param name="pDataIn"></param>
        /// <param name="pDataOut"></param>
        /// <param name="pStError"></param>
        /// <returns></returns>
        public int ExecRemoteFunction(string FunctionName, object pDataIn, out object pDataOut, out string pStError)
        {
            object[] aux_dataout;

            try
            {
                // FunctionName is passed through unchanged together with the array, and the
                // service's integer result is returned as is.
                int bandera = com.ExecRemoteFunction(FunctionName, (object[])pDataIn, out aux_dataout, out pStError);
                pDataOut = aux_dataout;

                return bandera;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // No reconnect here: connection failures and timeouts both surface with the
                // inactivity message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Metodo Dispose para liberar la sesiòn wcf cuando se libera la instancia del cliente wcf
        /// </summary>
        public void Dispose()
        {
            // Does nothing when Set_Appserver never ran.
            if (com != null)
            {
                // Relies on the channel object also implementing IClientChannel, as WCF channel
                // proxies do.
                IClientChannel channel = (IClientChannel)com;
                // A faulted channel is aborted because Close on a faulted channel throws;
                // otherwise Close ends the session normally.
                if (channel.State == System.ServiceModel.CommunicationState.Faulted) channel.Abort();
                else channel.Close();
            }
        }
    }
}
