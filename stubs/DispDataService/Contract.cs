// Stand-in of the DispDataService host: the service side of the contract that DispManager's client
// (001_DispManager/src/Communication/WcfGeneralDispDataClient/Interfaces.cs) calls, with the same
// actions, parameter names and data contracts on the wire.
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using static DispDataServiceStub.Names;

namespace DispDataServiceStub
{
    [ServiceContract(Name = "IGeneralDispData", Namespace = "http://tempuri.org/", SessionMode = SessionMode.Required, CallbackContract = typeof(IGeneralDispDataCallback))]
    public interface IGeneralDispData
    {
        [OperationContract(Action = Actions + "Join", ReplyAction = Actions + "JoinResponse")]
        void Join(string clientGuid, ClientDispInfo dispInfo);

        [OperationContract(IsOneWay = true, IsInitiating = false, IsTerminating = true, Action = Actions + "Leave")]
        void Leave();

        [OperationContract(IsInitiating = false, Action = Actions + "AllocateDisplay", ReplyAction = Actions + "AllocateDisplayResponse")]
        int AllocateDisplay();

        [OperationContract(IsInitiating = false, Action = Actions + "ReleaseDisplay", ReplyAction = Actions + "ReleaseDisplayResponse")]
        bool ReleaseDisplay();

        [OperationContract(IsInitiating = false, Action = Actions + "Write", ReplyAction = Actions + "WriteResponse")]
        int Write(byte[] buffer);

        [OperationContract(IsInitiating = false, Action = Actions + "PersistentWrite", ReplyAction = Actions + "PersistentWriteResponse")]
        int PersistentWrite(byte[] buffer, string dataID);

        [OperationContract(IsInitiating = false, Action = Actions + "GetDispData", ReplyAction = Actions + "GetDispDataResponse")]
        byte[] GetDispData(string dataID);

        [OperationContract(IsInitiating = false, Action = Actions + "GetAllDispData", ReplyAction = Actions + "GetAllDispDataResponse")]
        RegData[] GetAllDispData();

        [OperationContract(IsInitiating = false, Action = Actions + "GetMetaData", ReplyAction = Actions + "GetMetaDataResponse")]
        byte[] GetMetaData(string dataID);

        [OperationContract(IsInitiating = false, Action = Actions + "GetAllMetaData", ReplyAction = Actions + "GetAllMetaDataResponse")]
        RegData[] GetAllMetaData();

        [OperationContract(IsOneWay = true, IsInitiating = false, Action = Actions + "SetMetaData")]
        void SetMetaData(string dataID, byte[] buffer);

        /// <summary>
        /// Takes the client's replies to RxData, DispDataUpdated and MetaDataUpdated. Mono's WCF hands
        /// the reply of a two-way callback to the service dispatcher instead of the waiting caller, so
        /// the callbacks are sent one-way here and their replies end in this operation.
        /// </summary>
        [OperationContract(IsOneWay = true, IsInitiating = false, Action = "*")]
        void CallbackReply(Message reply);
    }

    public interface IGeneralDispDataCallback
    {
        [OperationContract(IsOneWay = true, Action = Actions + "EndOfTransmission")]
        void EndOfTransmission(EotResult result);

        [OperationContract(IsOneWay = true, Action = Actions + "RxData")]
        void RxData(byte[] buffer);

        [OperationContract(IsOneWay = true, Action = Actions + "DispDataUpdated")]
        void DispDataUpdated(string senderClientID, string[] dataID, RegData[] data);

        [OperationContract(IsOneWay = true, Action = Actions + "MetaDataUpdated")]
        void MetaDataUpdated(string senderClientID, int sequenzNb, RegData data);
    }

    static class Names
    {
        public const string Actions = "http://tempuri.org/IGeneralDispData/";
        public const string DataNs = "http://schemas.datacontract.org/2004/07/DispDataService.DataContract";
    }

    [DataContract(Namespace = DataNs)]
    public class ClientDispInfo
    {
        [DataMember] public string DispName { get; set; }
        [DataMember] public string DispType { get; set; }
        [DataMember] public string IpAdr { get; set; }
        [DataMember] public int Port { get; set; }
    }

    [DataContract(Namespace = DataNs)]
    public class RegData
    {
        [DataMember] public string DataId { get; set; }
        [DataMember] public byte[] Data { get; set; }
    }

    [DataContract(Namespace = DataNs)]
    public class EotResult
    {
        [DataMember] public bool Result { get; set; }
        [DataMember] public string Error { get; set; }
    }
}
