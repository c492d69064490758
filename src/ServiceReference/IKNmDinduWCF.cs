using System;
using System.ServiceModel;

namespace KNmDinduBD.ServiceReference
{
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKNmDinduWCF", SessionMode = SessionMode.Required)]
    public interface IKNmDinduWCF
    {
        [OperationContract(Action = "http://kactus/IKNmDinduWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKNmDinduWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(String ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmDinduWCF/AS_GetRecords", ReplyAction = "http://kactus/IKNmDinduWCF/AS_GetRecordsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object[] Params, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmDinduWCF/AS_DataRequest", ReplyAction = "http://kactus/IKNmDinduWCF/AS_DataRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(String ProviderName, Object[] Data);

        [OperationContract(Action = "http://kactus/IKNmDinduWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKNmDinduWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [OperationContract(Action = "http://kactus/IKNmDinduWCF/AS_GetParams", ReplyAction = "http://kactus/IKNmDinduWCF/AS_GetParamsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetParams(String ProviderName, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmDinduWCF/AS_RowRequest", ReplyAction = "http://kactus/IKNmDinduWCF/AS_RowRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(String ProviderName, object Row, int RequestType, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmDinduWCF/AS_Execute", ReplyAction = "http://kactus/IKNmDinduWCF/AS_ExecuteResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref object OwnerData);

        #region Appserver CONSULTA GENERAL

        [OperationContract(Action = "http://kactus/IKNmDinduWCF/ProgramLogin", ReplyAction = "http://kactus/IKNmDinduWCF/ProgramLoginResponse")]
        [ServiceKnownType(typeof(object[]))]
        int ProgramLogin(Object[] pDataIN, out object[] pDataOUT, out string pStError);

        [OperationContract(Action = "http://kactus/IKNmDinduWCF/Generic", ReplyAction = "http://kactus/IKNmDinduWCF/GenericResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Generic(Object[] pDataIN, out object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmDinduWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKNmDinduWCF/BuscarFechaServidorResponse")]
        DateTime BuscarFechaServidor();

        [OperationContract(Action = "http://kactus/IKNmDinduWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKNmDinduWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [OperationContract(Action = "http://kactus/IKNmDinduWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKNmDinduWCF/BuscarPathProgramaArregloResponse")]
        [ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(Object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmDinduWCF/GenerarRMT", ReplyAction = "http://kactus/IKNmDinduWCF/GenerarRMTResponse")]
        [ServiceKnownType(typeof(object[]))]
        int GenerarRMT(Object[] pDataIN);


        [OperationContract(Action = "http://kactus/IKNmDinduWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKNmDinduWCF/AsignaEmpresaResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(Object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmDinduWCF/EjecutarSQL", ReplyAction = "http://kactus/IKNmDinduWCF/EjecutarSQLResponse")]
        [ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(Object[] pDataIN, out object[] pDataOUT, out string pStError);

        [OperationContract(Action = "http://kactus/IKNmDinduWCF/Procesar", ReplyAction = "http://kactus/IKNmDinduWCF/ProcesarResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Procesar(Object[] pDataIn, out Object[] pDataOut, out string pStError);

        [OperationContract(Action = "http://kactus/IKNmDinduWCF/Progreso", ReplyAction = "http://kactus/IKNmDinduWCF/ProgresoResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Progreso(Object[] pDataIn, out Object[] pDataOut, out string pStError);

        #endregion


    }
}
