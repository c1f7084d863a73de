/*
 * Exposes a COM-visible class that forwards every call to a WCF client channel typed as
 * IKBpParfvWCF and turns failures into COMException for COM callers. Set_Appserver must run before
 * any other call, because it creates the channel held in com. ProgramLogin stores its input so
 * that InicializaServer can rebuild the channel from the saved host and port and replay the login.
 * Several methods use this after a CommunicationException and then retry the call once. Dispose
 * closes the channel, or aborts it if it has faulted.
 */
using KBpParfvBD.ServiceReference;
using KactusDiscovery;
using System;
using System.Runtime.InteropServices;
namespace KBpParfvBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("8FC0428C-218A-4678-B70B-EBF1916BA69C")]
    [ProgId("KBpParfvBD.KBpParfv")]
    public class KBpParfv : IAppServerFacade, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Text appended after the exception type name in COMException messages for timeouts and,
        /// in several methods, for communication failures.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Client channel created by Set_Appserver and replaced on every reconnect; it stays null
        /// until then, and Dispose skips it in that case.
        /// </summary>
        private IKBpParfvWCF com;
        /// <summary>
        /// g_data_in keeps the last login input so InicializaServer can replay it; g_data_out
        /// receives the replayed login's output.
        /// </summary>
        private Object g_data_in, g_data_out;
        /// <summary>
        /// g_Txterror receives the replayed login's error text; g_host and g_port keep the last
        /// address given to Set_Appserver, which reconnects reuse.
        /// </summary>
        private string g_Txterror, g_host, g_port;


        /// <summary>
        /// Does nothing; Set_Appserver must be called before any forwarding method, or the com call
        /// fails and is reported as a COMException.
        /// </summary>
        public KBpParfv()
        {

        }
        /// <summary>
        /// Reconnects by building a new channel from the saved address and replaying the last
        /// ProgramLogin with the saved input. A login result of 1 becomes a COMException that
        /// carries the returned error text, so the caller's single retry never runs.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // ProgramLogin returns 1 both when the service reports 1 and when it catches a
            // communication or timeout failure itself, so either case stops the reconnect here.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        /// <summary>
        /// Saves the address for later reconnects and replaces com with a new channel built for
        /// that host and port.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            com = new ServiceWrapper<IKBpParfvWCF>(host, port).Channel;
        }

        /// <summary>
        /// Forwards the update delta. A null result is mapped to DBNull.Value, which COM interop
        /// passes to the caller as a Null variant rather than an empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object Result;

            try
            {
                Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (Result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return Result;
                }
            }
            catch (System.ServiceModel.FaultException exec)
            {
                // Faults raised by the service pass through with only their message.
                throw new COMException(exec.Message);
            }
            catch (System.ServiceModel.CommunicationException exec)
            {
                // A communication failure triggers a reconnect, a re-login and one retry. An
                // exception from the retry is not caught here and reaches the caller as it is.
                InicializaServer();
                Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (Result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return Result;
                }
            }
            catch (System.TimeoutException exec)
            {
                // Timeouts are not retried in this method; the caller gets the exception type name
                // followed by the fixed Message text.
                throw new COMException(exec.GetType().FullName + Message);
            }
            catch (Exception exec)
            {
                // Any other exception is reported as its full type name joined directly to its
                // message, with no separator.
                throw new COMException(exec.GetType().FullName + exec.Message);
            }
        }

        /// <summary>
        /// Adapts COM arguments to the contract, which needs Params as object[]. For example, an
        /// object[] {1, 2} is sent unchanged, a scalar 5 is sent as [5], and DBNull is sent as
        /// [""].
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null) CommandText = "";

            // DBNull is replaced first, so the else branch below wraps it as a one-element array
            // [""].
            if (Params is DBNull) Params = "";

            object[] p;

            if ((Params is object[]) && (!(Params is DBNull)))
            {
                p = (object[])Params;

            }
            else
            {
                p = new object[1];
                p[0] = Params;
            }
            object result;
            try
            {
                // p goes by reference, but any array the service returns in it is not copied back
                // into Params.
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);

                // After a successful call Params is reset to "", so the caller never receives
                // returned parameter values.
                Params = "";
                return result;
            }
            catch (System.ServiceModel.FaultException exec)
            {
                throw new COMException(exec.Message);
            }
            catch (System.ServiceModel.CommunicationException exec)
            {
                // Here both communication failures and timeouts reconnect and retry once, unlike
                // the other methods, which do not retry timeouts.
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData); Params = "";
                return result;
            }
            catch (System.TimeoutException exec)
            {
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData); Params = "";
                return result;
            }
            catch (Exception exec)
            {
                throw new COMException(exec.GetType().FullName + exec.Message);

            }
        }

        /// <summary>
        /// A non-DBNull Data is cast to object[] before the try, so a value of another type throws
        /// InvalidCastException straight to the caller rather than a COMException. DBNull is sent
        /// as [""].
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] data;

            if (!(Data is System.DBNull))
            {
                data = (object[])Data;
            }
            else
            {
                data = new object[1];
                data[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, data);
            }
            catch (System.ServiceModel.FaultException exec)
            {
                throw new COMException(exec.Message);
            }
            catch (System.ServiceModel.CommunicationException exec)
            {
                // Reconnect, log in again and retry once; failures in the retry are not wrapped.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, data);
            }
            catch (System.TimeoutException exec)
            {
                throw new COMException(exec.GetType().FullName + Message);
            }
            catch (Exception exec)
            {
                throw new COMException(exec.GetType().FullName + exec.Message);
            }
        }

        /// <summary>
        /// Plain forward of the provider-name request, with the same single reconnect-and-retry on
        /// communication failure.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException exec)
            {
                throw new COMException(exec.Message);
            }
            catch (System.ServiceModel.CommunicationException exec)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException exec)
            {

                throw new COMException(exec.GetType().FullName + Message);
            }
            catch (Exception exec)
            {
                throw new COMException(exec.GetType().FullName + exec.Message);
            }
        }

        /// <summary>
        /// Plain forward; OwnerData goes by reference, so the service's value flows back to the
        /// caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exec)
            {
                throw new COMException(exec.Message);
            }
            catch (System.ServiceModel.CommunicationException exec)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException exec)
            {
                throw new COMException(exec.GetType().FullName + Message);
            }
            catch (Exception exec)
            {
                throw new COMException(exec.GetType().FullName + exec.Message);
            }
        }

        /// <summary>
        /// Plain forward of a row request, with the same single reconnect-and-retry on
        /// communication failure.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exec)
            {
                throw new COMException(exec.Message);
            }
            catch (System.ServiceModel.CommunicationException exec)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException exec)
            {
                throw new COMException(exec.GetType().FullName + Message);
            }
            catch (Exception exec)
            {
                throw new COMException(exec.GetType().FullName + exec.Message);
            }
        }

        /// <summary>
        /// Params and OwnerData go by reference so the service's values flow back. No retry here: a
        /// communication failure becomes a COMException with only its message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params,
            ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exec)
            {
                throw new COMException(exec.Message);
            }
            catch (System.ServiceModel.CommunicationException exec)
            {
                throw new COMException(exec.Message);
            }
            catch (System.TimeoutException exec)
            {
                throw new COMException(exec.GetType().FullName + Message);
            }
            catch (Exception exec)
            {
                throw new COMException(exec.GetType().FullName + exec.Message);
            }
        }
        #region Login

        /// <summary>
        /// Logs in through the service and records the input for later replays. Communication
        /// failures and timeouts return 1 with a boxed 0 as output and the exception message as
        /// error text instead of throwing, which is what InicializaServer checks for.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so even an input whose login fails becomes
                // the one that later reconnects replay.
                g_data_in = p_data_in;
                // The cast is inside the try, so a non-array input ends up as a COMException
                // carrying the cast error's message.
                object[] in_data_in = (object[])p_data_in;
                object[] in_data_out;


                int ret = com.ProgramLogin(in_data_in, out in_data_out, out p_txtError);

                p_data_out = in_data_out;
                return ret;
            }
            catch (System.ServiceModel.FaultException exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.Message);
            }
            catch (System.ServiceModel.CommunicationException exec)
            {
                // A boxed integer 0 stands in for the output array when the service could not be
                // reached.
                p_data_out = 0;
                p_txtError = exec.Message;
                return 1;
            }
            catch (System.TimeoutException exec)
            {
                p_data_out = 0;
                p_txtError = exec.Message;
                return 1;
            }
            catch (Exception exec)
            {
                throw new COMException(exec.Message);
            }
        }

        /// <summary>
        /// Runs the service's generic operation. A DBNull input is sent as [""], and anything else
        /// is cast to object[] before the try, so a wrong type escapes unwrapped. Communication
        /// failures and timeouts are not retried and both become COMException with the type name
        /// and Message text.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] vL_DataIN;
            if (pDataIN is System.DBNull)
            {
                vL_DataIN = new Object[1];
                vL_DataIN[0] = "";
            }
            else
            {
                vL_DataIN = (Object[])pDataIN;
            }

            try
            {
                object[] in_data_out;

                int ret = com.Generic(vL_DataIN, out in_data_out);
                pDataOUT = in_data_out;

                return ret;
            }
            catch (System.ServiceModel.FaultException exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.Message);
            }
            catch (System.ServiceModel.CommunicationException exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.GetType().FullName + Message);
            }
            catch (System.TimeoutException exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.GetType().FullName + Message);
            }
            catch (Exception exec)
            {
                throw new COMException(exec.GetType().FullName + exec.Message);
            }
        }

        #endregion

        void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returns the service's date and time. There is no retry, and messages here separate the
        /// type name from the text with two spaces.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException exec)
            {
                throw new COMException(exec.Message);
            }
            catch (System.ServiceModel.CommunicationException exec)
            {
                throw new COMException(exec.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exec)
            {
                throw new COMException(exec.GetType().FullName + "  " + Message);
            }
            catch (Exception exec)
            {
                throw new COMException(exec.GetType().FullName + "  " + exec.Message);
            }
        }

        /// <summary>
        /// Forwards the code unchanged, with no retry; every failure becomes a COMException.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.Message);
            }
            catch (System.ServiceModel.CommunicationException exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.GetType().FullName + "  " + Message);
            }
            catch (Exception exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.GetType().FullName + "  " + exec.Message);
            }
        }

        /// <summary>
        /// The program array is cast inside the try, so a wrong type becomes a COMException; the
        /// service's output array is returned as Object.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                object[] in_data_in = (object[])pArrPrograma;
                object[] in_data_out;
                com.BuscarPathProgramaArreglo(in_data_in, pStParams, pStTipUsua, pStCodUsua, out in_data_out);

                pDataOUT = in_data_out;
            }
            catch (System.ServiceModel.FaultException exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.Message);
            }
            catch (System.ServiceModel.CommunicationException exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.GetType().FullName + "  " + Message);
            }
            catch (Exception exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.GetType().FullName + "  " + exec.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged; no retry on any failure.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                object[] in_data_in = (object[])pDataIN;

                return com.GenerarRMT(in_data_in);
            }
            catch (System.ServiceModel.FaultException exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.Message);
            }
            catch (System.ServiceModel.CommunicationException exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.GetType().FullName + "  " + Message);
            }
            catch (Exception exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.GetType().FullName + "  " + exec.Message);
            }
        }

        /// <summary>
        /// Forwards the input array, with no retry; every failure becomes a COMException.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] in_data_in = (object[])pDataIN;

                com.AsignaEmpresa(in_data_in);
            }
            catch (System.ServiceModel.FaultException exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.Message);
            }
            catch (System.ServiceModel.CommunicationException exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.GetType().FullName + "  " + Message);
            }
            catch (Exception exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.GetType().FullName + "  " + exec.Message);
            }
        }
        /// <summary>
        /// Runs SQL through the service and returns its result code, output array and error text. A
        /// communication failure causes one reconnect and retry; timeouts do not.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                object[] in_data_in = (object[])pDataIN;
                object[] in_data_out;
                int ret = com.EjecutarSQL(in_data_in, out in_data_out, out pStError);
                pDataOUT = in_data_out;
                return ret;
            }
            catch (System.ServiceModel.FaultException exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.Message);
            }
            catch (System.ServiceModel.CommunicationException exec)
            {
                InicializaServer();

                // Locals declared in the try are out of scope in the catch, so the input is cast
                // again for the retry, whose own exceptions are not wrapped.
                object[] in_data_in = (object[])pDataIN;
                object[] in_data_out;
                int ret = com.EjecutarSQL(in_data_in, out in_data_out, out pStError);
                pDataOUT = in_data_out;
                return ret;
            }
            catch (System.TimeoutException exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.GetType().FullName + "  " + Message);
            }
            catch (Exception exec)
            {
                throw new System.Runtime.InteropServices.COMException(exec.GetType().FullName + "  " + exec.Message);
            }
        }

        /// <summary>
        /// Releases the channel. A faulted WCF channel must be aborted, because calling Close on it
        /// throws.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // The channel proxy is cast to IClientChannel to reach its State, Abort and Close
                // members.
                System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)com;
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
    }
}
