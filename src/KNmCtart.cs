/*
 * Exposes a WCF client to COM callers as a Midas IAppServer plus the IKNmCtart calls, forwarding
 * each call to the same-named operation of IAppServerWcfService over the channel held in com.
 * Set_Appserver must run first to create that channel, and ProgramLogin next, since it stores the
 * login input that InicializaServer later replays. On a CommunicationException or TimeoutException
 * some calls rebuild the channel through InicializaServer, log in again and retry once, while
 * others report the error instead. Server faults are reported and not retried. Handled errors
 * leave as COMException text, apart from ProgramLogin's return of 0, and exceptions from a retry
 * or from a cast made before a try are not caught.
 */
using System;
using KactusDiscovery;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Midas;
using KNmCtartBD.ServiceReference;

namespace KNmCtartBD
{
    /// <summary>
    /// The fixed GUID and ProgId identify the class to COM clients, and AutoDual also exposes its
    /// public members through a generated dual class interface, beside IKNmCtart and IAppServer.
    /// </summary>
    [Guid("6D206EBF-E9FE-4293-B4C3-1D36C43CD53E")]
    [ProgId("KNmCtartBD.KNmCtart")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KNmCtart : KNmCtartBD.IKNmCtart, IAppServer, IDisposable
    {
        /// <summary>
        /// WCF channel for the forwarded calls; null until Set_Appserver runs, so a call made
        /// before then dereferences null and reaches the caller as a COMException naming
        /// System.NullReferenceException, or carrying only its message in ProgramLogin.
        /// </summary>
        private IAppServerWcfService com = null;

        /// <summary>
        /// Fixed text put after the exception type name when some calls report a timeout or lost
        /// connection instead of retrying.
        /// </summary>
        private string Message =
                "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Login input saved by ProgramLogin and replayed by InicializaServer; g_data_out and
        /// g_Txterror receive the replayed login's results, which InicializaServer checks and
        /// throws with.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint saved by Set_Appserver so InicializaServer can rebuild the channel without the
        /// caller passing it again.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        /// <summary>
        /// Creates the object with no channel; Set_Appserver must come next, before any forwarded
        /// call.
        /// </summary>
        public KNmCtart()
        {
        }

        /// <summary>
        /// Rebuilds the channel for the saved endpoint and logs in again with the saved input, so a
        /// retrying catch block can repeat its call on a fresh channel. Because the contract
        /// requires sessions, the new channel is a new session and needs its own login. If
        /// ProgramLogin has never run, g_data_in is null and the replay passes a null array.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(this.g_servidor, this.g_puerto);

            // A result of 1 is treated as a failed login and raised as a COMException carrying the
            // server's error text. The caught-communication and timeout paths of ProgramLogin
            // return 0 with 0 as the data; they are failed logins too, so no retry runs on a
            // channel that is not logged in.
            if (this.ProgramLogin(this.g_data_in, out this.g_data_out,
                out this.g_Txterror) == 1 || this.g_data_out is int)
            {
                // This is thrown from inside the calling method's catch block, where nothing
                // catches it, so the caller gets this login text in place of the original
                // connection or timeout error.
                throw new System.Runtime.InteropServices.COMException(this.g_Txterror);
            }
        }

        /// <summary>
        /// Records the endpoint and switches com to a new channel; it is both the first call a COM
        /// client makes and the step InicializaServer reuses to reconnect.
        /// </summary>
        public void Set_Appserver( string pStServidor, string pStPuerto)
        {
            this.g_servidor = pStServidor;
            this.g_puerto = pStPuerto;
            // Each call builds a new wrapper and replaces the channel. The previous channel is
            // released first, as Dispose does: closed, or aborted when faulted.
            this.Dispose();
            // ServiceWrapper builds the client for IAppServerWcfService from the server and port
            // strings; only its Channel is kept.
            this.com = new KactusDiscovery.ServiceWrapper<IAppServerWcfService>
                            (pStServidor, pStPuerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Forwards a Midas delta and returns the server's result, with a null result turned into
        /// DBNull.Value, which COM interop hands the caller as a Null variant. A lost connection or
        /// timeout leads to one re-login and one retry of the same call.
        /// </summary>
        public System.Object AS_ApplyUpdates(string ProviderName, 
                object Delta, int MaxErrors, out int ErrorCount,
                ref object OwnerData)
        {
            object tmp;
            try
            {
                tmp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors,
                    out ErrorCount, ref OwnerData);
                if (tmp == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return tmp;
                }
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // above the next one; otherwise a fault sent by the server would trigger a
                // re-login and retry instead of being reported with the server's message.
                System.Runtime.InteropServices.COMException tComEx =
                    new System.Runtime.InteropServices.COMException(ex.Message);
                throw tComEx;
            }
            catch (CommunicationException cex)
            {
                // InicializaServer reconnects and logs in; if that login fails, its COMException
                // leaves from here. The retry runs outside any try, so a second failure reaches
                // the caller as the raw WCF exception.
                this.InicializaServer();
                tmp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors,
                    out ErrorCount, ref OwnerData);
                if (tmp == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return tmp;
                }
            }
            catch (TimeoutException exTime)
            {
                // Same recovery for a timeout: one re-login, then one unguarded retry with the
                // same arguments.
                this.InicializaServer();
                tmp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors,
                    out ErrorCount, ref OwnerData);
                if (tmp == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return tmp;
                }
            }
            catch (Exception e)
            {
                // Any other error becomes a COMException whose text is the exception's full type
                // name followed at once by its message, with no separator between them.
                string tRetorno =
                    e.GetType().FullName + e.Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
        }


        /// <summary>
        /// Fetches records through the Midas GetRecords call. The WCF contract takes Params as an
        /// object array, so the COM values are normalised first: a null CommandText becomes an
        /// empty string, and DBNull becomes an empty string before wrapping.
        /// </summary>
        public System.Object AS_GetRecords(string ProviderName, int Count,
              out int RecsOut, int Options, string CommandText,
              ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] tstParams;
            // A non-array value, including the empty string that stands for DBNull, is wrapped as
            // the single element of a new array.
            if (Params is object[])
            {
                tstParams = (object[])Params;
            }
            else
            {
                // A null Params is not an object array either, so it is sent as a one-element
                // array holding null; an integer 5 goes as {5}.
                tstParams = new object[1];
                tstParams[0] = Params;
            }
            object tmp;
            try
            {
                tmp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options,
                    CommandText, ref tstParams, ref OwnerData);
                // After a successful call the caller's Params is replaced by an empty string, and
                // whatever the server put in tstParams is not handed back. On the fault and
                // other-error paths Params keeps its incoming value, or the empty string set for
                // DBNull.
                Params = "";
                return tmp;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                System.Runtime.InteropServices.COMException tComEx =
                    new System.Runtime.InteropServices.COMException(ex.Message);
                throw tComEx;
            }
            catch (CommunicationException cex)
            {
                // Retries with the already normalised tstParams and CommandText after one
                // re-login.
                this.InicializaServer();
                tmp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options,
                    CommandText, ref tstParams, ref OwnerData);
                Params = "";
                return tmp;
            }
            catch (TimeoutException exTime)
            {
                this.InicializaServer();
                tmp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options,
                    CommandText, ref tstParams, ref OwnerData);
                Params = "";
                return tmp;
            }
            catch (Exception e)
            {
                string tRetorno =
                    e.GetType().FullName + e.Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            
        }

        /// <summary>
        /// Sends a provider data request. DBNull is sent as a one-element array holding an empty
        /// string; any other value is cast before the try, so a non-array value fails with an
        /// InvalidCastException that no catch here handles, while null goes through as a null
        /// array.
        /// </summary>
        public System.Object AS_DataRequest(string ProviderName, object Data)
        {
            object[] tData;
            if(!( Data is System.DBNull))
            {
                tData = (object[])(Data);
            }
            else
            {
                tData = new object[1];
                tData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, tData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                System.Runtime.InteropServices.COMException tComEx =
                    new System.Runtime.InteropServices.COMException(ex.Message);
                throw tComEx;
            }
            catch (CommunicationException cexTestRed)
            {
                // One re-login and an unguarded retry; unlike AS_ApplyUpdates, a timeout is not
                // retried but reported as the type name followed by the fixed Message text.
                this.InicializaServer();
                return com.AS_DataRequest(ProviderName, tData);
            }
            catch (TimeoutException extiempo)
            {
                string tRetorno =
                    extiempo.GetType().FullName + Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            catch (Exception e)
            {
                string tRetorno =
                    e.GetType().FullName + e.Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            
        }

        /// <summary>
        /// Returns the server's provider names, with the same error handling as AS_DataRequest: one
        /// retry on a lost connection, fixed text on timeout.
        /// </summary>
        public System.Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                System.Runtime.InteropServices.COMException tComEx =
                    new System.Runtime.InteropServices.COMException(ex.Message);
                throw tComEx;
            }
            catch (CommunicationException cexTestRed)
            {
                this.InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException extiempo)
            {
                string tRetorno =
                    extiempo.GetType().FullName + Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            catch (Exception e)
            {
                string tRetorno =
                    e.GetType().FullName + e.Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            
        }

        /// <summary>
        /// Returns the parameters of the named provider, with OwnerData passed by reference in both
        /// directions; errors are handled as in AS_GetProviderNames.
        /// </summary>
        public System.Object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                System.Runtime.InteropServices.COMException tComEx =
                    new System.Runtime.InteropServices.COMException(ex.Message);
                throw tComEx;
            }
            catch (CommunicationException cexTestRed)
            {
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException extiempo)
            {
                string tRetorno =
                    extiempo.GetType().FullName + Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            catch (Exception e)
            {
                string tRetorno =
                    e.GetType().FullName + e.Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            
        }

        /// <summary>
        /// Forwards a row request with the same handling: one retry on a lost connection, fixed
        /// text on timeout.
        /// </summary>
        public System.Object AS_RowRequest(string ProviderName, object Row,
              int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType,ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                System.Runtime.InteropServices.COMException tComEx =
                    new System.Runtime.InteropServices.COMException(ex.Message);
                throw tComEx;
            }
            catch (CommunicationException cexTestRed)
            {
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException extiempo)
            {
                string tRetorno =
                    extiempo.GetType().FullName + Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            catch (Exception e)
            {
                string tRetorno =
                    e.GetType().FullName + e.Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            
        }

        /// <summary>
        /// Runs a provider command with no retry at all: a lost connection becomes a COMException
        /// carrying only the WCF message, without the type name, and a timeout gets the fixed
        /// Message text. Params and OwnerData come back by reference as the server returns them.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText,
              ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                System.Runtime.InteropServices.COMException tComEx =
                    new System.Runtime.InteropServices.COMException(ex.Message);
                throw tComEx;
            }
            catch (CommunicationException cexTestRed)
            {
                System.Runtime.InteropServices.COMException tCom =
                    new System.Runtime.InteropServices.COMException
                    (cexTestRed.Message);
                throw tCom;
            }
            catch (TimeoutException extiempo)
            {
                string tRetorno =
                    extiempo.GetType().FullName + Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            catch (Exception e)
            {
                string tRetorno =
                    e.GetType().FullName + e.Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            
        }
        
        #region interface KNmCtart

        /// <summary>
        /// Logs in on the current channel and passes the server's status, output array and error
        /// text back unchanged; a status of 1 is what InicializaServer counts as a refused login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast so the input is kept for re-login even if this attempt
                // fails; a non-array input then fails the cast and leaves through the general
                // catch as a COMException with the cast's message.
                this.g_data_in = p_data_in;
                object[] tData = (object[])(p_data_in);
                object[] tempData_out;
                int tRetorno= com.ProgramLogin(tData, out tempData_out, out p_txtError);
                p_data_out = tempData_out;
                return tRetorno;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                System.Runtime.InteropServices.COMException tComEx =
                    new System.Runtime.InteropServices.COMException(ex.Message);
                throw tComEx;
            }
            catch (CommunicationException cexTestRed)
            {
                // On connection loss or timeout this returns 0 instead of throwing, and the error
                // text goes out through p_txtError. InicializaServer tells such a failure by the 0
                // given as the data.
                p_data_out = 0;
                p_txtError = cexTestRed.Message;
                return 0;
            }
            catch (TimeoutException extiempo)
            {
                p_data_out = 0;
                p_txtError = extiempo.Message;
                return 0;
            }
            catch (Exception e)
            {
                // Other errors keep only their message, without the type name used by the other
                // methods.
                System.Runtime.InteropServices.COMException tComE =
                    new System.Runtime.InteropServices.COMException
                    (e.Message);
                throw tComE;
            }
            
        }

        /// <summary>
        /// Sends a generic request array and returns the server's status with its output array.
        /// DBNull input is sent as a one-element array holding an empty string; other input is cast
        /// before the try, so a non-array value fails with an uncaught InvalidCastException. No
        /// error here is retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] tData;
            if (pDataIN is System.DBNull)
            {
                tData = new object[1];
                tData[0] = "";
            }
            else
            {
                tData = (object[])(pDataIN);
            }
            try
            {
                object[] tempData_out;
                int tResultado;
                tResultado = com.Generic(tData, out tempData_out);
                pDataOUT = tempData_out;
                return tResultado;
            }
            catch (System.ServiceModel.FaultException exp)
            {
                System.Runtime.InteropServices.COMException tComEx =
                    new System.Runtime.InteropServices.COMException(exp.Message);
                throw tComEx;
            }
            catch (CommunicationException cexTestRed)
            {
                // A lost connection is reported like a timeout: the type name followed directly by
                // the fixed Message text.
                string tRetorno =
                    cexTestRed.GetType().FullName + Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            catch (TimeoutException extiempo)
            {
                string tRetorno =
                    extiempo.GetType().FullName + Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            catch (Exception e)
            {
                string tRetorno =
                    e.GetType().FullName + e.Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            
        }

        /// <summary>
        /// Returns the server's date and time with no retry; the reported texts put two spaces
        /// between the type name and the message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException exp)
            {
                System.Runtime.InteropServices.COMException tComEx =
                    new System.Runtime.InteropServices.COMException(exp.Message);
                throw tComEx;
            }
            catch (CommunicationException cexTestRed)
            {
                string tRetorno =
                    cexTestRed.GetType().FullName + "  " + Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            catch (TimeoutException extiempo)
            {
                string tRetorno =
                    extiempo.GetType().FullName + "  " + Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            catch (Exception e)
            {
                string tRetorno =
                    e.GetType().FullName + "  " + e.Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            
        }

        /// <summary>
        /// Passes the program code to the server with no result and no retry; errors are reported
        /// as in BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException exp)
            {
                System.Runtime.InteropServices.COMException tComEx =
                    new System.Runtime.InteropServices.COMException(exp.Message);
                throw tComEx;
            }
            catch (CommunicationException cexTestRed)
            {
                string tRetorno =
                    cexTestRed.GetType().FullName + "  " + Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            catch (TimeoutException extiempo)
            {
                string tRetorno =
                    extiempo.GetType().FullName + "  " + Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            catch (Exception e)
            {
                string tRetorno =
                    e.GetType().FullName + "  " + e.Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            
        }

        /// <summary>
        /// Sends the program array with the parameter and user strings and returns the server's
        /// output array through pDataOUT. The cast is inside the try, so a non-array value, DBNull
        /// included, becomes a COMException naming System.InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma,
            string pStParams, string pStTipUsua, string pStCodUsua,
               out object pDataOUT)
        {
            try
            {
                object[] tArrPrograma = (object[])(pArrPrograma);
                object[] tDataOUTTemp;
                com.BuscarPathProgramaArreglo(tArrPrograma, pStParams,
                    pStTipUsua, pStCodUsua, out tDataOUTTemp);
                pDataOUT = tDataOUTTemp;
            }
            catch (System.ServiceModel.FaultException exp)
            {
                System.Runtime.InteropServices.COMException tComEx =
                    new System.Runtime.InteropServices.COMException(exp.Message);
                throw tComEx;
            }
            catch (CommunicationException cexTestRed)
            {
                string tRetorno =
                    cexTestRed.GetType().FullName + "  " + Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            catch (TimeoutException extiempo)
            {
                string tRetorno =
                    extiempo.GetType().FullName + "  " + Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            catch (Exception e)
            {
                string tRetorno =
                    e.GetType().FullName + "  " + e.Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            
        }

        /// <summary>
        /// Sends the input array and returns the server's integer result; the cast and error rules
        /// match BuscarPathProgramaArreglo.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] tDataIN = (object[])(pDataIN);
                int tlnRetorno = com.GenerarRMT(tDataIN);
                return tlnRetorno;
            }
            catch (System.ServiceModel.FaultException exp)
            {
                System.Runtime.InteropServices.COMException tComEx =
                    new System.Runtime.InteropServices.COMException(exp.Message);
                throw tComEx;
            }
            catch (CommunicationException cexTestRed)
            {
                string tRetorno =
                    cexTestRed.GetType().FullName + "  " + Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            catch (TimeoutException extiempo)
            {
                string tRetorno =
                    extiempo.GetType().FullName + "  " + Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            catch (Exception e)
            {
                string tRetorno =
                    e.GetType().FullName + "  " + e.Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            
        }

        /// <summary>
        /// Sends the input array with no result; the cast and error rules match GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] tDataIN = (object[])(pDataIN);
                com.AsignaEmpresa(tDataIN);
            }
            catch (System.ServiceModel.FaultException exp)
            {
                System.Runtime.InteropServices.COMException tComEx =
                    new System.Runtime.InteropServices.COMException(exp.Message);
                throw tComEx;
            }
            catch (CommunicationException cexTestRed)
            {
                string tRetorno =
                    cexTestRed.GetType().FullName + "  " + Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            catch (TimeoutException extiempo)
            {
                string tRetorno =
                    extiempo.GetType().FullName + "  " + Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            catch (Exception e)
            {
                string tRetorno =
                    e.GetType().FullName + "  " + e.Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            
        }

        /// <summary>
        /// Forwards an EjecutarSQL request and returns its status, output array and error text. It
        /// is the only IKNmCtart call that recovers from a lost connection or timeout, by one
        /// re-login and one retry.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] tDataIN = (object[])(pDataIN);
                object[] tDataOUTTemp;
                int tResulta = com.EjecutarSQL(tDataIN, out tDataOUTTemp, out pStError);
                pDataOUT = tDataOUTTemp;
                return tResulta;
            }
            catch (System.ServiceModel.FaultException exp)
            {
                System.Runtime.InteropServices.COMException tComEx =
                    new System.Runtime.InteropServices.COMException(exp.Message);
                throw tComEx;
            }
            catch (CommunicationException cexTestRed)
            {
                // The input is cast again because the try block's locals are out of scope here;
                // the retry itself is unguarded, so its exceptions reach the caller uncaught.
                this.InicializaServer();
                object[] tDataIN = (object[])(pDataIN);
                object[] tDataOUTTemp;
                int tResulta = com.EjecutarSQL(tDataIN, out tDataOUTTemp, out pStError);
                pDataOUT = tDataOUTTemp;
                return tResulta;
            }
            catch (TimeoutException extiempo)
            {
                this.InicializaServer();
                object[] tDataIN = (object[])(pDataIN);
                object[] tDataOUTTemp;
                int tResulta = com.EjecutarSQL(tDataIN, out tDataOUTTemp, out pStError);
                pDataOUT = tDataOUTTemp;
                return tResulta;
            }
            catch (Exception e)
            {
                string tRetorno =
                    e.GetType().FullName + "  " + e.Message;
                throw new System.Runtime.InteropServices.COMException(tRetorno);
            }
            
        }

        #endregion


        #region IDisposable Members

        /// <summary>
        /// Releases the current channel without clearing com, so the field keeps the closed or
        /// aborted channel until Set_Appserver assigns a new one; Set_Appserver calls this before
        /// each new channel, so it also runs on every reconnect.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                // A faulted WCF channel throws on Close, so it must be aborted instead. Close is
                // used only for channels that can still shut down gracefully; when it fails, as it
                // does once the server is gone, the channel is aborted too.
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else
                {
                    try
                    {
                        ((IClientChannel)this.com).Close();
                    }
                    catch (CommunicationException)
                    {
                        ((IClientChannel)this.com).Abort();
                    }
                    catch (TimeoutException)
                    {
                        ((IClientChannel)this.com).Abort();
                    }
                }
            }
        }

        #endregion
    }
}
