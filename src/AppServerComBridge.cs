/*
 * Exposes a session-based WCF service to COM clients. Each public method reshapes COM variants
 * (DBNull, single values) into the object[] arguments the service contract expects, calls the
 * shared channel in com, and rethrows failures as COMException. Set_Appserver must run first to
 * create the channel. ProgramLogin records its input, so InicializaServer can later rebuild the
 * channel and log in again. On a communication or timeout failure, some methods reconnect that way
 * and retry once; others only report the inactivity text. A service fault is never retried, and
 * Dispose releases the channel.
 */
using System;
using System.Runtime.InteropServices;

namespace ComServiceBridge
{
    /// <summary>
    /// AutoDual lets COM clients call the public methods of this class directly through a generated
    /// dual interface, in addition to IAppServerComBridge. Clients use the ProgId to create the
    /// object by late binding. Changing the Guid or the ProgId breaks existing registrations.
    /// </summary>
    [ComVisible(true), Guid("0ABB2BF0-8867-446B-B847-B7B2C81F59D7"), ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("TelneDex.QuadeVik")]
    public class AppServerComBridge : IAppServerComBridge, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Text appended after the exception type name when a timeout, or in some methods a
        /// communication failure, is reported to the COM caller; it is never sent to the service.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// The single channel every call goes through. It is null until Set_Appserver runs, so a
        /// call made before that raises NullReferenceException, which the general catch turns into
        /// a COMException.
        /// </summary>
        private ServiceReference.IAppServerService com;

        // Metodos para reconexiones 
        private object g_data_in;
        /// <summary>
        /// Reconnect state. g_data_in holds the last login input, and g_server and g_service hold
        /// the last Set_Appserver arguments, so InicializaServer can replay both. g_data_out and
        /// g_Txterror only receive the outputs of that replayed login.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        private string g_server;
        private string g_service;

        

        /// <summary>
        /// Rebuilds the channel from the stored endpoint values, then repeats the login with the
        /// stored input, in that order, because the new session starts unauthenticated. If the
        /// replayed login hits a communication or timeout failure, ProgramLogin returns 0 rather
        /// than throwing, so nothing is thrown here and the caller's retry still runs.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_server, g_service);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                // Only a login result of 1 counts as refused; the service's error text becomes the
                // COM error message.
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// The arguments are kept so that InicializaServer can build an equivalent channel later.
        /// Each call aborts the previous channel, which is often faulted on a reconnect, before
        /// replacing it.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            this.g_server = valueA;
            this.g_service = valueB;

            // Abort ends the previous session at once, without waiting for the server. On the
            // first call com is null and there is nothing to release.
            if (this.com != null)
            {
                ((System.ServiceModel.IClientChannel)this.com).Abort();
            }

            // Only the wrapper's Channel is kept; it replaces the old channel for every later
            // call.
            KactusDiscovery.ServiceWrapper<ServiceReference.IAppServerService> wrapper = new KactusDiscovery.ServiceWrapper<ServiceReference.IAppServerService>(valueA, valueB);
            this.com = wrapper.Channel;
        }


        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// On a communication or timeout failure this reconnects and retries once, and the caller
        /// receives the ErrorCount and OwnerData from that retry. An exception thrown by the retry
        /// leaves the catch block unwrapped, unlike one from the first attempt.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            { 
                object result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    // COM interop marshals DBNull.Value as a null variant, whereas a plain null
                    // would become an empty variant.
                    return DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                object result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (System.TimeoutException e)
            {
                InicializaServer();
                object result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return result;
                }

            }
            catch (Exception e)
            {
                // The exception's full type name is prefixed to its message so the COM caller can
                // tell failure kinds apart.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The contract needs non-null command text and an object[] of parameters. Null text
            // becomes "". A null variant becomes "", which the next step wraps. For example,
            // DBNull gives {""}, 5 gives {5}, and an existing array passes through as it is.
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";
            object[] g_object;

            if (Params is object[])
            {
                g_object = (object[])Params;
            }else{
                g_object = new object[1];
                g_object[0] = Params;
            }

            try {
                object result = this.com.AS_GetRecords(ProviderName, Count , out RecsOut, Options , CommandText, ref g_object, ref OwnerData);
                // Params is reset to "" after each successful call, so the array the service
                // returns through ref g_object never reaches the caller.
                Params = "";
                return result;
            }catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                // The retry reuses g_object, so it sends the same parameter array as the first
                // attempt.
                object result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref g_object, ref OwnerData);
                Params = "";
                return result;
            }
            catch (System.TimeoutException e)
            {
                InicializaServer();
                object result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref g_object, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Unlike AS_ApplyUpdates, only a communication failure reconnects and retries here; a
        /// timeout is reported with the inactivity text.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] g_object;
            // Any value other than DBNull must be an object[]. This cast runs before the try, so
            // other values reach the caller as InvalidCastException. A null variant is sent as
            // {""}.
            if (!(Data is DBNull))
            {
                g_object = (object[])Data;
            }else{
                g_object = new object[1];
                g_object[0] = "";
            }
            try {
                return this.com.AS_DataRequest(ProviderName, g_object);
            }catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                return this.com.AS_DataRequest(ProviderName, g_object);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// This follows the same pattern as AS_GetParams and AS_RowRequest: a communication failure
        /// reconnects and retries once, and a timeout becomes a COMException with the inactivity
        /// text.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Neither transport failure reconnects here. Communication errors keep their own message,
        /// while timeouts get the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
         {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText,ref Params,ref OwnerData);
            } catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

         // COM EQUIPO KACTUS 
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The raw input is stored before the cast so InicializaServer can replay the same
                // login. It is stored even when the cast then fails.
                g_data_in = p_data_in;
                object[] g_objeto = (object[])p_data_in;
                object[] g_objeto_2;
                // The login uses the current channel. Set_Appserver must have run first, or com is
                // null and the general catch reports the failure.
                int i = com.ProgramLogin(g_objeto, out g_objeto_2, out p_txtError);
                p_data_out = g_objeto_2;
                return i;
            }catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Communication and timeout failures are returned, not thrown: the result is 0,
                // the message goes to p_txtError, and p_data_out gets a boxed 0 instead of an
                // array.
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

        //Ejecucion generica
        /// <param name="pDataIN">
        /// [0] Tipo de ejecucion
        /// [1] Objeto con los parametros necesarios para la ejecucion
        /// </param>
        /// <param name="pDataOUT">Object con una lista aleatoria de return que sea necesitado</param>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] g_objeto;
            // A null variant is sent as {""}. Any other value that is not an array fails the cast
            // outside the try and reaches the caller as InvalidCastException.
            if (pDataIN is DBNull)
            {
                g_objeto = new object[1];
                g_objeto[0] = "";
            }
            else
            {
                g_objeto = (object[])pDataIN;
            }
            
            try
            {
                object[] g_objeto_2;
                int i = com.Generic(g_objeto, out g_objeto_2);
                pDataOUT = g_objeto_2;
                return i;
            }catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Generic never reconnects; both transport failures become the inactivity text.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }


        #region EVENTOS
        /// <summary>
        /// The methods in this region never reconnect. Each failure becomes a COMException whose
        /// type name and text are joined by two spaces, and service faults keep only their own
        /// message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {

                com.ActualizarSalidas(pStCodProg);
            }catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so input that is not an array is reported as a
                // COMException through the general catch.
                object[] g_objeto = (object[])pArrPrograma;
                object[] g_objeto_2;
                com.BuscarPathProgramaArreglo(g_objeto, pStParams, pStTipUsua, pStCodUsua, out g_objeto_2);
                // The array the service returns is passed to the caller unchanged, or as null if
                // the service sends none.
                pDataOUT = g_objeto_2;
            }catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The int result is passed straight through; this code gives its value no meaning.
                object[] g_objeto = (object[])pDataIN;
                return com.GenerarRMT(g_objeto);
            }catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // AsignaEmpresa returns nothing, so success is signalled only by the absence of a
                // COMException.
                object[] g_objeto = (object[])pDataIN;
                com.AsignaEmpresa(g_objeto);
            }catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        /// <summary>
        /// Like AS_ApplyUpdates, this reconnects and retries once on communication or timeout
        /// failures. Because the cast sits inside the try, input that is not an array becomes a
        /// COMException from the general catch.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] g_objeto;
            object[] g_objeto_2;
            int i;

            try
            {
                g_objeto = (object[])pDataIN;
                i = com.EjecutarSQL(g_objeto, out g_objeto_2, out pStError);
                pDataOUT = g_objeto_2;
                return i;
            } catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                // The input is cast again for the retry, since the first assignment is not
                // guaranteed to have happened before the exception.
                g_objeto = (object[])pDataIN;
                i = com.EjecutarSQL(g_objeto, out g_objeto_2, out pStError);
                pDataOUT = g_objeto_2;
                return i;
            }
            catch (System.TimeoutException e)
            {
                InicializaServer();
                g_objeto = (object[])pDataIN;
                i = com.EjecutarSQL(g_objeto, out g_objeto_2, out pStError);
                pDataOUT = g_objeto_2;
                return i;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// No reconnect happens here: transport failures are reported with the inactivity text, and
        /// a service fault keeps its own message.
        /// </summary>
        public int EnviaEmail(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] g_objeto = (object[])pDataIn;
                object[] g_objeto_2;
                int i;
                i = com.EnviaEmail(g_objeto, out g_objeto_2, out pStError);
                pDataOut = g_objeto_2;
                return i;
            }catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Close on a faulted channel throws, so a faulted channel is aborted instead and any other
        /// state is closed normally. The casts assume the channel object also implements
        /// IClientChannel. When Set_Appserver never ran, com is null and nothing happens.
        /// </summary>
        public void Dispose()
        {

            if (this.com != null)
            {
                if (((System.ServiceModel.IClientChannel)this.com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)this.com).Abort();
                }else{
                    ((System.ServiceModel.IClientChannel)this.com).Close();
                }
            }

        }

        #endregion
    }
}
