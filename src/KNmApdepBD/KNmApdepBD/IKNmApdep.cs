/*
 * Declares the COM-visible contract, under a fixed GUID, for the program-specific operations that
 * COM clients call. Parameters are typed as object so COM variants pass through, and the bridging
 * class casts most of them to object[] before forwarding.
 */
using System;
using System.Runtime.InteropServices;


namespace KNmApdepBD
{

    [ComVisible(true)]
    [Guid("52CAD17B-F0B5-4148-9AAC-8DC54CE12D01")]
    public interface IKNmApdep
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int ExecRemoteFunction(string FunctionName,object pDataIn, out object pDataOut, out string pStError);

    }
}
