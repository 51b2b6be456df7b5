/*
 * Declares the COM-visible interface, with a fixed GUID, that KNmCtart implements beside Midas
 * IAppServer: Set_Appserver picks the server and port, ProgramLogin logs in, and the other members
 * are passed on to the same-named WCF operations.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmCtartBD
{
    [ComVisible(true)]
    [Guid("F8086317-6493-4DF6-8E24-B971DE274EE5")]
    public interface IKNmCtart
    {
        void Set_Appserver(string pStServidor, string pStPuerto);
        
        int ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError);

        int Generic(Object pDataIN, out Object pDataOUT);

        System.DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(Object pArrPrograma,string pStParams,
            string pStTipUsua, string pStCodUsua, out Object pDataOUT);

        int GenerarRMT(Object pDataIN);

        void AsignaEmpresa(Object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
}
