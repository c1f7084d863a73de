/*
 * Declares the COM-visible contract that KBpParfv implements: pointing the client at a server host
 * and port, logging in, and forwarding generic calls, SQL execution, server-date lookup and other
 * operations, mostly with loosely typed Object payloads.
 */
using System;
using System.Runtime.InteropServices;

namespace KBpParfvBD
{
    [ComVisible(true)]
    [Guid("2241A683-5DB9-4E54-A57F-5E35DAC47609")]
    public interface IAppServerFacade
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }
}
