/*
 * Declares the COM-visible contract, with a fixed interface GUID, that KNmRDane implements. COM
 * callers pick a server and port with Set_Appserver first. They then call login, query and SQL
 * operations that pass data as untyped objects holding object arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmRDaneBD
{
    [ComVisible(true), Guid("756371DB-B5FC-4314-83EC-4597C686D465")]
    public interface IKNmRDane
    {
        void Set_Appserver(string pStServidor, string pStPuerto);

        int ProgramLogin(
             object p_data_in,
             out object p_data_out,
             out string p_txtError);

        int Generic(
             object pDataIN,
             out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out  string pStError);
    }
}
