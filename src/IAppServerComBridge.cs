/*
 * Declares the COM interface for the login, generic execution and other service operations of the
 * bridge. The AS_ data-access methods are not declared here.
 */
using System;

using System.Runtime.InteropServices;

namespace ComServiceBridge
{
    /// <summary>
    /// COM clients bind to this Guid and to the member order, so changing either breaks compiled
    /// clients.
    /// </summary>
    [ComVisible(true), Guid("4EADBD4B-3FB0-4F79-8447-72766BEC1984")]
    public interface IAppServerComBridge
    {
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT,out string pStError);

        int EnviaEmail(object pDataIn, out object pDataOut, out string pStError);

    }
}
