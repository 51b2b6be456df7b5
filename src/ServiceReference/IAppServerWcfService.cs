namespace KNmCtartBD.ServiceReference
{
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0"), 
    System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", 
    ConfigurationName="ServiceReference.IKNmCtartWCF", 
    SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IAppServerWcfService
    {
        [System.ServiceModel.OperationContractAttribute(
            Action="http://kactus/IKNmCtartWCF/AS_ApplyUpdates", 
            ReplyAction="http://kactus/IKNmCtartWCF/AS_ApplyUpdatesResponse"), 
        System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, 
                out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(
            Action="http://kactus/IKNmCtartWCF/AS_GetRecords", 
            ReplyAction="http://kactus/IKNmCtartWCF/AS_GetRecordsResponse"), 
        System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, 
            int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(
            Action="http://kactus/IKNmCtartWCF/AS_DataRequest", 
            ReplyAction="http://kactus/IKNmCtartWCF/AS_DataRequestResponse"), 
        System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(
            Action="http://kactus/IKNmCtartWCF/AS_GetProviderNames", 
            ReplyAction="http://kactus/IKNmCtartWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(
            Action="http://kactus/IKNmCtartWCF/AS_GetParams", 
            ReplyAction="http://kactus/IKNmCtartWCF/AS_GetParamsResponse"), 
        System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(
            Action="http://kactus/IKNmCtartWCF/AS_RowRequest", 
            ReplyAction="http://kactus/IKNmCtartWCF/AS_RowRequestResponse"), 
        System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, 
                ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(
            Action="http://kactus/IKNmCtartWCF/AS_Execute", 
            ReplyAction="http://kactus/IKNmCtartWCF/AS_ExecuteResponse"), 
        System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, 
            ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(
            Action="http://kactus/IKNmCtartWCF/ProgramLogin", 
            ReplyAction="http://kactus/IKNmCtartWCF/ProgramLoginResponse"), 
        System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(
            Action="http://kactus/IKNmCtartWCF/Generic", 
            ReplyAction="http://kactus/IKNmCtartWCF/GenericResponse"), 
        System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(
            Action="http://kactus/IKNmCtartWCF/BuscarFechaServidor", 
            ReplyAction="http://kactus/IKNmCtartWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(
            Action="http://kactus/IKNmCtartWCF/ActualizarSalidas", 
            ReplyAction="http://kactus/IKNmCtartWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(
            Action="http://kactus/IKNmCtartWCF/BuscarPathProgramaArreglo", 
            ReplyAction="http://kactus/IKNmCtartWCF/BuscarPathProgramaArregloResponse"), 
        System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, 
                string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(
            Action="http://kactus/IKNmCtartWCF/GenerarRMT", 
            ReplyAction="http://kactus/IKNmCtartWCF/GenerarRMTResponse"), 
        System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(
            Action="http://kactus/IKNmCtartWCF/AsignaEmpresa", 
            ReplyAction="http://kactus/IKNmCtartWCF/AsignaEmpresaResponse"), 
        System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(
            Action="http://kactus/IKNmCtartWCF/EjecutarSQL", 
            ReplyAction="http://kactus/IKNmCtartWCF/EjecutarSQLResponse"), 
        System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
