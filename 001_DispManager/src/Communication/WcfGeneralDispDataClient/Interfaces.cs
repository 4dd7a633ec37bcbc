using System;
using System.ServiceModel;
using DispDataService.DataContract;

namespace DispDataService
{
[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[ServiceContract(ConfigurationName = "IGeneralDispData", SessionMode = SessionMode.Required, CallbackContract = typeof(IGeneralDispDataCallback))]
public interface IGeneralDispData
{
    [OperationContract(IsInitiating = false, Action = "http://tempuri.org/IGeneralDispData/AllocateDisplay", ReplyAction = "http://tempuri.org/IGeneralDispData/AllocateDisplayResponse")]
    int AllocateDisplay();

    [OperationContract(IsInitiating = false, Action = "http://tempuri.org/IGeneralDispData/ReleaseDisplay", ReplyAction = "http://tempuri.org/IGeneralDispData/ReleaseDisplayResponse")]
    bool ReleaseDisplay();

    [OperationContract(IsOneWay = true, IsInitiating = false, Action = "http://tempuri.org/IGeneralDispData/SetMetaData")]
    void SetMetaData(string dataID, byte[] buffer);

    [OperationContract(IsInitiating = false, Action = "http://tempuri.org/IGeneralDispData/Write", ReplyAction = "http://tempuri.org/IGeneralDispData/WriteResponse")]
    int Write(byte[] buffer);

    [OperationContract(IsInitiating = false, Action = "http://tempuri.org/IGeneralDispData/PersistentWrite", ReplyAction = "http://tempuri.org/IGeneralDispData/PersistentWriteResponse")]
    int PersistentWrite(byte[] buffer, string dataID);

    [OperationContract(IsInitiating = false, Action = "http://tempuri.org/IGeneralDispData/GetDispData", ReplyAction = "http://tempuri.org/IGeneralDispData/GetDispDataResponse")]
    byte[] GetDispData(string dataID);
    [OperationContract(IsInitiating = false, Action = "http://tempuri.org/IGeneralDispData/GetAllDispData", ReplyAction = "http://tempuri.org/IGeneralDispData/GetAllDispDataResponse")]
    RegData[] GetAllDispData();
    [OperationContract(IsInitiating = false, Action = "http://tempuri.org/IGeneralDispData/GetMetaData", ReplyAction = "http://tempuri.org/IGeneralDispData/GetMetaDataResponse")]
    byte[] GetMetaData(string dataID);
    [OperationContract(IsInitiating = false, Action = "http://tempuri.org/IGeneralDispData/GetAllMetaData", ReplyAction = "http://tempuri.org/IGeneralDispData/GetAllMetaDataResponse")]
    RegData[] GetAllMetaData();

    [OperationContract(Action = "http://tempuri.org/IGeneralDispData/Join", ReplyAction = "http://tempuri.org/IGeneralDispData/JoinResponse")]
    [FaultContract(typeof(GeneralException), Action = "http://tempuri.org/IGeneralDispData/JoinGeneralExceptionFault", Name = "GeneralException", Namespace = "http://schemas.datacontract.org/2004/07/DispDataService.DataContract")]
    void Join(string clientGuid, ClientDispInfo dispInfo);

    [OperationContract(IsOneWay = true, IsTerminating = true, IsInitiating=false, Action = "http://tempuri.org/IGeneralDispData/Leave")]
    void Leave();

    [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IGeneralDispData/Join", ReplyAction = "http://tempuri.org/IGeneralDispData/JoinResponse")]
    IAsyncResult BeginJoin(string clientGuid, ClientDispInfo dispInfo, AsyncCallback callback, object asyncState);

    void EndJoin(IAsyncResult result);

    [OperationContract(IsOneWay = true, IsTerminating = true, IsInitiating = false, AsyncPattern = true, Action = "http://tempuri.org/IGeneralDispData/Leave")]
    IAsyncResult BeginLeave(AsyncCallback callback, object asyncState);

    void EndLeave(IAsyncResult result);

    [OperationContract(AsyncPattern = true, IsInitiating = false, Action = "http://tempuri.org/IGeneralDispData/AllocateDisplay", ReplyAction = "http://tempuri.org/IGeneralDispData/AllocateDisplayResponse")]
    IAsyncResult BeginAllocateDisplay(AsyncCallback callback, object asyncState);

    int EndAllocateDisplay(IAsyncResult result);

    [OperationContract(AsyncPattern = true, IsInitiating = false, Action = "http://tempuri.org/IGeneralDispData/ReleaseDisplay", ReplyAction = "http://tempuri.org/IGeneralDispData/ReleaseDisplayResponse")]
    IAsyncResult BeginReleaseDisplay(AsyncCallback callback, object asyncState);

    bool EndReleaseDisplay(IAsyncResult result);
    
    
    [OperationContract(AsyncPattern = true, IsInitiating = false, Action = "http://tempuri.org/IGeneralDispData/Write", ReplyAction = "http://tempuri.org/IGeneralDispData/WriteResponse")]
    IAsyncResult BeginWrite(byte[] buffer, AsyncCallback callback, object asyncState);
    
    int EndWrite(IAsyncResult result);
    
    
    [OperationContract(AsyncPattern = true, IsInitiating = false, Action = "http://tempuri.org/IGeneralDispData/PersistentWrite", ReplyAction = "http://tempuri.org/IGeneralDispData/PersistentWriteResponse")]
    IAsyncResult BeginPersistentWrite(byte[] buffer, string dataID, AsyncCallback callback, object asyncState);
    int EndPersistentWrite(IAsyncResult result);
    
    
    [OperationContract(AsyncPattern = true, IsInitiating = false, Action = "http://tempuri.org/IGeneralDispData/GetDispData", ReplyAction = "http://tempuri.org/IGeneralDispData/GetDispDataResponse")]
    IAsyncResult BeginGetDispData(string dataID, AsyncCallback callback, object asyncState);
    
    byte[] EndGetDispData(IAsyncResult result);
    
    
    [OperationContract(AsyncPattern = true, IsInitiating = false, Action = "http://tempuri.org/IGeneralDispData/GetAllDispData", ReplyAction = "http://tempuri.org/IGeneralDispData/GetAllDispDataResponse")]
    IAsyncResult BeginGetAllDispData(AsyncCallback callback, object asyncState);
    
    RegData[] EndGetAllDispData(IAsyncResult result);

    
    [OperationContract(AsyncPattern = true, IsInitiating = false, Action = "http://tempuri.org/IGeneralDispData/GetMetaData", ReplyAction = "http://tempuri.org/IGeneralDispData/GetMetaDataResponse")]
    IAsyncResult BeginGetMetaData(string dataID, AsyncCallback callback, object asyncState);

    byte[] EndGetMetaData(IAsyncResult result);

    
    [OperationContract(AsyncPattern = true, IsInitiating = false, Action = "http://tempuri.org/IGeneralDispData/GetAllMetaData", ReplyAction = "http://tempuri.org/IGeneralDispData/GetAllMetaDataResponse")]
    IAsyncResult BeginGetAllMetaData(AsyncCallback callback, object asyncState);

    RegData[] EndGetAllMetaData(IAsyncResult result);


    [OperationContract(AsyncPattern = true, IsInitiating = false, IsOneWay = true, Action = "http://tempuri.org/IGeneralDispData/SetMetaData")]
    IAsyncResult BeginSetMetaData(string dataID, byte[] buffer, AsyncCallback callback, object asyncState);
    void EndSetMetaData(IAsyncResult result);
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
public interface IGeneralDispDataCallback
{
    [OperationContract(IsOneWay = true, Action = "http://tempuri.org/IGeneralDispData/EndOfTransmission")]
    void EndOfTransmission(EotResult result);

    [OperationContract(IsOneWay = true, AsyncPattern = true, Action = "http://tempuri.org/IGeneralDispData/EndOfTransmission")]
    IAsyncResult BeginEndOfTransmission(EotResult result, AsyncCallback callback, object asyncState);

    void EndEndOfTransmission(IAsyncResult result);

    [OperationContract(Action = "http://tempuri.org/IGeneralDispData/RxData", ReplyAction = "http://tempuri.org/IGeneralDispData/RxDataResponse")]
    void RxData(byte[] buffer);

    [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IGeneralDispData/RxData", ReplyAction = "http://tempuri.org/IGeneralDispData/RxDataResponse")]
    IAsyncResult BeginRxData(byte[] buffer, AsyncCallback callback, object asyncState);

    void EndRxData(IAsyncResult result);

    [OperationContract(Action = "http://tempuri.org/IGeneralDispData/DispDataUpdated", ReplyAction = "http://tempuri.org/IGeneralDispData/DispDataUpdatedResponse")]
    void DispDataUpdated(string senderClientID, string[] dataID, RegData[] data);

    [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IGeneralDispData/DispDataUpdated", ReplyAction = "http://tempuri.org/IGeneralDispData/DispDataUpdatedResponse")]
    IAsyncResult BeginDispDataUpdated(string senderClientID, string[] dataID, RegData[] data, AsyncCallback callback, object asyncState);

    void EndDispDataUpdated(IAsyncResult result);

    [OperationContract(Action = "http://tempuri.org/IGeneralDispData/MetaDataUpdated", ReplyAction = "http://tempuri.org/IGeneralDispData/MetaDataUpdatedResponse")]
    void MetaDataUpdated(string senderClientID, int sequenzNb, RegData data);

    [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IGeneralDispData/MetaDataUpdated", ReplyAction = "http://tempuri.org/IGeneralDispData/MetaDataUpdatedResponse")]
    IAsyncResult BeginMetaDataUpdated(string senderClientID, int sequenzNb, RegData data, AsyncCallback callback, object asyncState);

    void EndMetaDataUpdated(IAsyncResult result);
}
}

namespace DispManager.Communication.WcfGeneralDispDataClient
{
    public enum AllocDispResult
    {
        success,
        busy,
        connectionFailed,
        communicationErr
    }

    public enum WriteResult
    {
        success,
        notAllocatedErr,
        communicationErr
    }

    public interface IDispDataServiceConnection
    {
        TimeSpan BindingInactivityTout { get; set; }
        long MaxReceivedMessageSize { get; set; }
        string HostName { get; set; }
        int Port { get; set; }
        ClientDispInfo ClientInfo { get; set; }
        string ClientName { get; set; }
    }
}
