/*
 * COM-visible contract of the client object: the login and generic calls, the server-date and
 * program-path lookups, and the SQL execution call. Untyped object parameters take COM arrays; the
 * implementation casts them to object arrays before forwarding to the service.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmNomarBD
{
    [ComVisible(true)]
    [Guid("21052B2B-D686-4466-9EBE-00E16AC1AF95")]
    public interface IKNmNomar
    {
        void Set_Appserver(string pStServidor, string pStServicio);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
