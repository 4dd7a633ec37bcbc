namespace DispManager.Services {
    using System.Diagnostics;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GeneralDispDataClient : System.ServiceModel.DuplexClientBase<DispDataService.IGeneralDispData>, DispDataService.IGeneralDispData {
        
        public GeneralDispDataClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public GeneralDispDataClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public GeneralDispDataClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public GeneralDispDataClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public GeneralDispDataClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void Join(string clientGuid, DispDataService.DataContract.ClientDispInfo dispInfo) {
            base.Channel.Join(clientGuid, dispInfo);
        }
        
        public System.IAsyncResult BeginJoin(string clientGuid, DispDataService.DataContract.ClientDispInfo dispInfo, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginJoin(clientGuid, dispInfo, callback, asyncState);
        }
        
        public void EndJoin(System.IAsyncResult result) {
            base.Channel.EndJoin(result);
        }
        
        public void Leave() {
            base.Channel.Leave();
        }
        
        public System.IAsyncResult BeginLeave(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLeave(callback, asyncState);
        }
        
        public void EndLeave(System.IAsyncResult result) {
            base.Channel.EndLeave(result);
        }
        
        public int AllocateDisplay() {
            return base.Channel.AllocateDisplay();
        }
        
        public System.IAsyncResult BeginAllocateDisplay(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAllocateDisplay(callback, asyncState);
        }
        
        public int EndAllocateDisplay(System.IAsyncResult result) {
            return base.Channel.EndAllocateDisplay(result);
        }
        
        public bool ReleaseDisplay() {
            return base.Channel.ReleaseDisplay();
        }
        
        public System.IAsyncResult BeginReleaseDisplay(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginReleaseDisplay(callback, asyncState);
        }
        
        public bool EndReleaseDisplay(System.IAsyncResult result) {
            return base.Channel.EndReleaseDisplay(result);
        }
        
        public int Write(byte[] buffer) {
            return base.Channel.Write(buffer);
        }
        
        public System.IAsyncResult BeginWrite(byte[] buffer, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginWrite(buffer, callback, asyncState);
        }
        
        public int EndWrite(System.IAsyncResult result) {
            return base.Channel.EndWrite(result);
        }
        
        public int PersistentWrite(byte[] buffer, string dataID) {
            return base.Channel.PersistentWrite(buffer, dataID);
        }
        
        public System.IAsyncResult BeginPersistentWrite(byte[] buffer, string dataID, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginPersistentWrite(buffer, dataID, callback, asyncState);
        }
        
        public int EndPersistentWrite(System.IAsyncResult result) {
            return base.Channel.EndPersistentWrite(result);
        }
        
        public byte[] GetDispData(string dataID) {
            return base.Channel.GetDispData(dataID);
        }
        
        public System.IAsyncResult BeginGetDispData(string dataID, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetDispData(dataID, callback, asyncState);
        }
        
        public byte[] EndGetDispData(System.IAsyncResult result) {
            return base.Channel.EndGetDispData(result);
        }
        
        public DispDataService.DataContract.RegData[] GetAllDispData() {
            return base.Channel.GetAllDispData();
        }
        
        public System.IAsyncResult BeginGetAllDispData(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAllDispData(callback, asyncState);
        }
        
        public DispDataService.DataContract.RegData[] EndGetAllDispData(System.IAsyncResult result) {
            return base.Channel.EndGetAllDispData(result);
        }
        
        public byte[] GetMetaData(string dataID) {
            return base.Channel.GetMetaData(dataID);
        }
        
        public System.IAsyncResult BeginGetMetaData(string dataID, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetMetaData(dataID, callback, asyncState);
        }
        
        public byte[] EndGetMetaData(System.IAsyncResult result) {
            return base.Channel.EndGetMetaData(result);
        }
        
        public DispDataService.DataContract.RegData[] GetAllMetaData() {
            return base.Channel.GetAllMetaData();
        }
        
        public System.IAsyncResult BeginGetAllMetaData(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAllMetaData(callback, asyncState);
        }
        
        public DispDataService.DataContract.RegData[] EndGetAllMetaData(System.IAsyncResult result) {
            return base.Channel.EndGetAllMetaData(result);
        }
        
        public void SetMetaData(string dataID, byte[] buffer) {
            base.Channel.SetMetaData(dataID, buffer);
        }
        
        public System.IAsyncResult BeginSetMetaData(string dataID, byte[] buffer, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetMetaData(dataID, buffer, callback, asyncState);
        }
        
        public void EndSetMetaData(System.IAsyncResult result) {
            base.Channel.EndSetMetaData(result);
        }
    }
}
namespace DispDataService.DataContract {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ClientDispInfo", Namespace="http://schemas.datacontract.org/2004/07/DispDataService.DataContract")]
    public partial class ClientDispInfo : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string DispNameField;
        
        private string DispTypeField;
        
        private string IpAdrField;
        
        private int PortField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DispName {
            get {
                return this.DispNameField;
            }
            set {
                this.DispNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DispType {
            get {
                return this.DispTypeField;
            }
            set {
                this.DispTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IpAdr {
            get {
                return this.IpAdrField;
            }
            set {
                this.IpAdrField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Port {
            get {
                return this.PortField;
            }
            set {
                this.PortField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GeneralException", Namespace="http://schemas.datacontract.org/2004/07/DispDataService.DataContract")]
    public partial class GeneralException : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string InnerExceptionField;
        
        private string MessageField;
        
        private string SourceField;
        
        private string StackTraceField;
        
        private string TitleField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string InnerException {
            get {
                return this.InnerExceptionField;
            }
            set {
                this.InnerExceptionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message {
            get {
                return this.MessageField;
            }
            set {
                this.MessageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Source {
            get {
                return this.SourceField;
            }
            set {
                this.SourceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StackTrace {
            get {
                return this.StackTraceField;
            }
            set {
                this.StackTraceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Title {
            get {
                return this.TitleField;
            }
            set {
                this.TitleField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RegData", Namespace="http://schemas.datacontract.org/2004/07/DispDataService.DataContract")]
    public partial class RegData : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private byte[] DataField;
        
        private string DataIdField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] Data {
            get {
                return this.DataField;
            }
            set {
                this.DataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DataId {
            get {
                return this.DataIdField;
            }
            set {
                this.DataIdField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="EotResult", Namespace="http://schemas.datacontract.org/2004/07/DispDataService.DataContract")]
    public partial class EotResult : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ErrorField;
        
        private bool ResultField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Error {
            get {
                return this.ErrorField;
            }
            set {
                this.ErrorField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Result {
            get {
                return this.ResultField;
            }
            set {
                this.ResultField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GeneralResult", Namespace="http://schemas.datacontract.org/2004/07/DispDataService.DataContract")]
    public enum GeneralResult : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        unexpectedErr = -1,
    }
}
