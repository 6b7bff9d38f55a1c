/*
 * Exposes a COM class that forwards each call to a session-based WCF channel of type IKNmRDaneWCF.
 * It turns COM variant arguments such as DBNull or scalars into the object arrays the service
 * expects, and maps WCF errors to COMException. Set_Appserver must run first, because it creates
 * the channel held in com. ProgramLogin stores its input so InicializaServer can rebuild the
 * channel and log in again. AS_ApplyUpdates, AS_GetRecords, AS_DataRequest, AS_GetProviderNames,
 * AS_GetParams, AS_RowRequest and EjecutarSQL do this after a communication failure and retry
 * once. Only AS_ApplyUpdates, AS_GetRecords and EjecutarSQL also retry after a timeout.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using KactusDiscovery;
using KNmRDaneBD.ServiceReference;

namespace KNmRDaneBD
{
    /// <summary>
    /// AutoDual exposes a class interface with both dispatch and vtable access. The ProgId is the
    /// name COM clients use to create the object.
    /// </summary>
    [ComVisible(true)]
    [Guid("A2A4382C-8B48-4E00-9369-F8B697BDFD54")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmRDaneBD.KNmRDane")]

    public class KNmRDane : IKNmRDane, IAppServer, IDisposable
    {

        /// <summary>
        /// Appended after the exception type name when a communication or timeout failure is not
        /// retried. An example is "System.TimeoutException" followed by this text.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Null until Set_Appserver runs; any call before that fails with a NullReferenceException
        /// wrapped as COMException. Every reconnect replaces it.
        /// </summary>
        IKNmRDaneWCF com;

        /// <summary>
        /// Login input saved by ProgramLogin and replayed by InicializaServer. The two fields below
        /// receive the replay's output and error text.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Saved by Set_Appserver so InicializaServer can rebuild the channel to the same endpoint.
        /// </summary>
        string g_servidor;
        string g_puerto;

        #region IAppServer Members

        /// <summary>
        /// A null result from the service is returned as DBNull.Value, so the COM caller receives a
        /// variant Null.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object dataOut = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (dataOut == null)
                {
                    return DBNull.Value;
                }

                return dataOut;

            }

            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // above that one. Otherwise service-side faults would trigger a reconnect and a
                // second call.
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                

                // Reconnects and logs in again, then retries once. An exception thrown by the
                // retry is not caught by the sibling catch clauses, so it reaches the caller
                // unwrapped.
                InicializaServer(); 
                object dataOut = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                    if (dataOut == null)
                    {
                        return DBNull.Value;
                    }

                    return dataOut;
                


            }
            catch (TimeoutException e)
            {
               

                // A timeout takes the same reconnect-and-retry path here, unlike AS_DataRequest
                // and the other single-call methods.
                InicializaServer();

                    object dataOut = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                    if (dataOut == null)
                    {
                        return DBNull.Value;
                    }

                    return dataOut;
               

                
            }
            catch (Exception e)
            {
           // The type name is joined to the message with no separator.
           throw new COMException(e.GetType().FullName + e.Message);
            }

            
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            // A null CommandText is sent to the service as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // DBNull first becomes "", and the check below then wraps it, so the service gets
            // {""}.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] paramsvalues;

            // Arrays pass through unchanged, and any scalar is wrapped. For example, Params = 5 is
            // sent as {5}.
            if (Params is object[] && !(Params is DBNull))
            {
               paramsvalues = (object[])Params;
            }
            else
            {

                paramsvalues = new object[1];
                paramsvalues[0] = Params;
            }



            try
            {
                // paramsvalues goes by ref, but Params is then reset to "". Values the service
                // writes back are therefore not returned to the caller. The retry reuses the same
                // array.
                object dataOut = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsvalues, ref OwnerData);

                Params = "";

                return dataOut;

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
              
                    InicializaServer();

                object dataOut = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsvalues, ref OwnerData);

                Params = "";

                return dataOut;


            }
            catch (System.TimeoutException e)
            {

                InicializaServer();

                object dataOut = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsvalues, ref OwnerData);

                Params = "";

                return dataOut;

            }
            catch (Exception e)
            {
            throw new COMException(e.GetType().FullName + e.Message);
            }
            
        }

        /// <summary>
        /// DBNull Data is sent as {""}. Any other value is cast to object[] outside the try, so a
        /// non-array raises InvalidCastException directly to the caller.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {


            object[] datavalues;

            if (!(Data is DBNull))
            {
                datavalues = (object[])Data;
            }
            else
            {

                datavalues = new object[1];
                datavalues[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, datavalues);

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                

                // Reconnects and retries once after a communication failure.
                InicializaServer();
               return com.AS_DataRequest(ProviderName, datavalues);

                
            }
           catch (TimeoutException e)
            {
               

                // A timeout is not retried here; the caller gets the fixed inactivity text instead
                // of the exception's own message.
                throw new COMException(e.GetType().FullName + Message);
                
            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }


            
             
        }

        /// <summary>
        /// Follows the same pattern: reconnect and retry once on a communication failure, and no
        /// retry on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {

            try
            {
                return com.AS_GetProviderNames();

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
               

                InicializaServer();
                return com.AS_GetProviderNames();

                
            }
            catch (TimeoutException e)
            {

                
                throw new COMException(e.GetType().FullName + Message);

                
            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// OwnerData goes by ref to both the first call and the retry.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {

              
                 InicializaServer();
                 return com.AS_GetParams(ProviderName, ref OwnerData); 

                
            }
                        
            catch (TimeoutException e)
            {

                
                throw new COMException(e.GetType().FullName + Message);

                
            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }


        }

        /// <summary>
        /// Row is passed to the service as is, without the array conversion other methods apply.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {


                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
                
            }
            
            catch (TimeoutException e)
            {

                throw new COMException(e.GetType().FullName + Message);

            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Never reconnects. A communication failure becomes a COMException carrying only the
        /// exception message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {

                throw new COMException(e.GetType().FullName + Message);


            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }
            
        }

        #endregion

        /// <summary>
        /// Order matters: the channel is rebuilt first, then the saved login data is replayed over
        /// it. Only a login result of 1 throws, using the service's error text. ProgramLogin
        /// returns 0 on communication or timeout failures, so those do not throw here, and the
        /// caller still retries on the new channel.
        /// </summary>
        private void InicializaServer()
        {

                Set_Appserver(g_servidor, g_puerto); 

                // Registro User y Password

                if (
                    ProgramLogin(g_data_in, out g_data_out, out g_Txterror) ==
                    1
                   )
                {
                    throw new COMException(g_Txterror);
                }
        }


        #region IKNmRDane Members
        /// <summary>
        /// Each call replaces com with a new typed channel obtained from ServiceWrapper for this
        /// server and port.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {

            g_servidor = pStServidor;
            g_puerto = pStPuerto;

            com = new ServiceWrapper<IKNmRDaneWCF>(pStServidor ,pStPuerto).Channel;

           
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
            // the channel has faulted            

   

        }

        /// <summary>
        /// Close on a faulted WCF channel throws, so a faulted channel is aborted instead. Any
        /// other state gets a graceful close.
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
                    ((IClientChannel)com).Close();                                      
                }

            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast so InicializaServer replays exactly what the caller
                // passed.
                g_data_in = p_data_in;
                object[] datavalues;
                // A non-array input raises InvalidCastException. It lands in the last catch and
                // becomes a COMException with the message only.
                datavalues = (object[])p_data_in;

                object[] dataValuesOut;
                int result = com.ProgramLogin(datavalues, out dataValuesOut, out p_txtError);

                p_data_out = dataValuesOut;

                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Se deja de utilizar InicializaServer acá se puede generar acumulación de llamados al WCF

                p_data_out = 0;

                // Communication failures are reported through the return value and error text
                // instead of an exception. In this case p_data_out holds a boxed 0, not an array.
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

                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// DBNull is sent as {""}; other input is cast to object[] outside the try.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {

            object[] datavalues;

            if (pDataIN is DBNull)
            {
                

                datavalues = new object[1];
                datavalues[0] = "";
            }
            else
            {
               datavalues = (object[])pDataIN;
            }


            try
            {
                object[] dataValuesOut;

                int result = com.Generic(datavalues, out dataValuesOut);

                pDataOUT = dataValuesOut;

                return result;
               
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
               


                // Communication failures are not retried here; both they and timeouts return the
                // fixed inactivity text.
                throw new COMException(e.GetType().FullName + Message);
                

            }
            catch (System.TimeoutException e)
            {
              
                throw new COMException(e.GetType().FullName + Message);
              
                
            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }
            
        }

        /// <summary>
        /// Does not retry. Its error messages separate the type name from the text with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {

            try
            {
                return com.BuscarFechaServidor();

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
               
                throw new COMException(e.GetType().FullName + "  " + Message);

            }
            catch (System.TimeoutException e)
            {


                throw new COMException(e.GetType().FullName + "  " + Message);


            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Same error mapping as BuscarFechaServidor, with no retry.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {

            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {

                throw new COMException(e.GetType().FullName + "  " + Message);

            }
            catch (System.TimeoutException e)
            {


                throw new COMException(e.GetType().FullName + "  " + Message);


            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {

            try
            {
               // Because the cast is inside the try, a non-array argument becomes a COMException
               // prefixed with the exception type name.
               object[] datavalues = (object[])pArrPrograma;

               object[] dataValuesOut;

               com.BuscarPathProgramaArreglo(datavalues, pStParams, pStTipUsua, pStCodUsua, out dataValuesOut);

               pDataOUT = dataValuesOut;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {

                throw new COMException(e.GetType().FullName + "  " + Message);

            }
            catch (System.TimeoutException e)
            {


                throw new COMException(e.GetType().FullName + "  " + Message);


            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {

            try
            {
                // A non-array input is reported as a COMException that includes the type name.
                object[] datavalues = (object[])pDataIN;


                return com.GenerarRMT(datavalues);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {

                throw new COMException(e.GetType().FullName + "  " + Message);

            }
            catch (System.TimeoutException e)
            {


                throw new COMException(e.GetType().FullName + "  " + Message);


            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {

            try
            {
                // Same cast-then-forward pattern, with no return value and no retry.
                object[] datavalues = (object[])pDataIN;


                com.AsignaEmpresa(datavalues);


            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {

                throw new COMException(e.GetType().FullName + "  " + Message);

            }
            catch (System.TimeoutException e)
            {


                throw new COMException(e.GetType().FullName + "  " + Message);


            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {

            try
            {
                object[] datavalues = (object[])pDataIN;

                object[] dataValuesOut;

                
                // pStError is filled only by the service call. Every exception path either assigns
                // it through the retry or throws.
                int result = com.EjecutarSQL(datavalues, out dataValuesOut, out  pStError);

                pDataOUT = dataValuesOut;

                return result;
                
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {

                // Reconnects, then casts pDataIN again and repeats the call once. The try block's
                // locals are out of scope in this catch.
                InicializaServer();

                object[] datavalues = (object[])pDataIN;

                object[] dataValuesOut;


                int result = com.EjecutarSQL(datavalues, out dataValuesOut, out  pStError);
                pDataOUT = dataValuesOut;

                return result;

            }
            catch (System.TimeoutException)
            {

                // A timeout also reconnects and retries, the same as a communication failure.
                InicializaServer();

                object[] datavalues = (object[])pDataIN;

                object[] dataValuesOut;


                int result = com.EjecutarSQL(datavalues, out dataValuesOut, out  pStError);
                pDataOUT = dataValuesOut;

                return result;

            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        #endregion
    }
}
