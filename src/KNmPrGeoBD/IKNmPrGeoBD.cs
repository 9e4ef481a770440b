/*
 * COM-visible contract that COM clients call on KNmPrGeo, whose members forward to a remote
 * service. Parameters that carry variants or arrays are typed object so they can cross the COM
 * boundary.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPrGeoBD
{
    [Guid("40A88B2D-40A6-44F0-B034-25E764BB3BAC"), ComVisible(true)]
    public interface IKNmPrGeo
    {
        /// <summary>
        /// Call this first: it creates the service channel that every other member uses.
        /// </summary>
        void Set_Appserver(string appServer, string serviceName);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams,
                                                string pStTipUsua, string pStCodUsua, out object pDataOUT);
        Int32 GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
