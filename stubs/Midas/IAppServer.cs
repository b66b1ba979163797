// Stand-in de la biblioteca de tipos Midas de Delphi DataSnap (MIDAS), que no se puede tener aquí:
// declara solo la interfaz IAppServer con los siete miembros AS_ que KNmApdep implementa y el cliente Delphi llama.
namespace Midas
{
    /// <summary>
    /// Interfaz IAppServer de DataSnap (MIDAS), por la que el cliente Delphi lee y escribe datos del proveedor
    /// </summary>
    public interface IAppServer
    {
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData);
        object AS_DataRequest(string ProviderName, object Data);
        object AS_GetProviderNames();
        object AS_GetParams(string ProviderName, ref object OwnerData);
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
    }
}
