#pragma warning disable 1591

namespace VALVANIA.TM.Test.TMWS {
    
    /// <remarks/>
    [System.Runtime.Serialization.DataContractAttribute(Name="AuthType", Namespace="https://tm.priritix.example/telemetry/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum AuthType : int {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Licensing = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SharedKey = 1,
    }
    
    /// <remarks/>
    [System.Runtime.Serialization.DataContractAttribute(Name="EncodingType", Namespace="https://tm.priritix.example/telemetry/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum EncodingType : int {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Xml = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CompressedXml = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BinaryData = 3,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CompressedBinary = 4,
    }
    
    /// <remarks/>
    [System.ServiceModel.ServiceContractAttribute(Namespace="https://tm.priritix.example/telemetry/", ConfigurationName="TMWS.TelemetrySoap")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface TelemetrySoap {
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="https://tm.priritix.example/telemetry/Authenticate", ReplyAction="*")]
        AuthenticateResponse Authenticate(AuthenticateRequest request);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="https://tm.priritix.example/telemetry/GetServerConfig", ReplyAction="*")]
        GetServerConfigResponse GetServerConfig(GetServerConfigRequest request);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="https://tm.priritix.example/telemetry/GetConfiguration", ReplyAction="*")]
        GetConfigurationResponse GetConfiguration(GetConfigurationRequest request);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="https://tm.priritix.example/telemetry/InitTransfer", ReplyAction="*")]
        InitTransferResponse InitTransfer(InitTransferRequest request);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="https://tm.priritix.example/telemetry/SendData", ReplyAction="*")]
        SendDataResponse SendData(SendDataRequest request);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="https://tm.priritix.example/telemetry/FinishTransfer", ReplyAction="*")]
        FinishTransferResponse FinishTransfer(FinishTransferRequest request);
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerConfig", Namespace="https://tm.priritix.example/telemetry/")]
    public partial class ServerConfig : object {
        
        private int TransferSizeField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TransferSize {
            get {
                return this.TransferSizeField;
            }
            set {
                this.TransferSizeField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Authenticate", WrapperNamespace="https://tm.priritix.example/telemetry/", IsWrapped=true)]
    public partial class AuthenticateRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=0)]
        public VALVANIA.TM.Test.TMWS.AuthType authType;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=1)]
        public string authInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=2)]
        public string machineID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=3)]
        public int productID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=4)]
        public string version;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=5)]
        public int edition;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="AuthenticateResponse", WrapperNamespace="https://tm.priritix.example/telemetry/", IsWrapped=true)]
    public partial class AuthenticateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=0)]
        public string AuthenticateResult;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetServerConfig", WrapperNamespace="https://tm.priritix.example/telemetry/", IsWrapped=true)]
    public partial class GetServerConfigRequest {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetServerConfigResponse", WrapperNamespace="https://tm.priritix.example/telemetry/", IsWrapped=true)]
    public partial class GetServerConfigResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=0)]
        public VALVANIA.TM.Test.TMWS.ServerConfig GetServerConfigResult;
        
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetConfiguration", WrapperNamespace="https://tm.priritix.example/telemetry/", IsWrapped=true)]
    public partial class GetConfigurationRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=0)]
        public string token;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetConfigurationResponse", WrapperNamespace="https://tm.priritix.example/telemetry/", IsWrapped=true)]
    public partial class GetConfigurationResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=0)]
        public string GetConfigurationResult;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InitTransfer", WrapperNamespace="https://tm.priritix.example/telemetry/", IsWrapped=true)]
    public partial class InitTransferRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=0)]
        public string token;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=1)]
        public VALVANIA.TM.Test.TMWS.EncodingType encodingType;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=2)]
        public int contentType;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=3)]
        public int contentVersion;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=4)]
        public string fileName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=5)]
        public long fileSize;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InitTransferResponse", WrapperNamespace="https://tm.priritix.example/telemetry/", IsWrapped=true)]
    public partial class InitTransferResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=0)]
        public string InitTransferResult;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SendData", WrapperNamespace="https://tm.priritix.example/telemetry/", IsWrapped=true)]
    public partial class SendDataRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=0)]
        public string transferID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=1)]
        public byte[] data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=2)]
        public long transferNumber;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=3)]
        public byte[] dataHash;
        
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SendDataResponse", WrapperNamespace="https://tm.priritix.example/telemetry/", IsWrapped=true)]
    public partial class SendDataResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=0)]
        public bool SendDataResult;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="FinishTransfer", WrapperNamespace="https://tm.priritix.example/telemetry/", IsWrapped=true)]
    public partial class FinishTransferRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=0)]
        public string transferID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=1)]
        public int transferCount;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=2)]
        public byte[] streamHash;
        
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="FinishTransferResponse", WrapperNamespace="https://tm.priritix.example/telemetry/", IsWrapped=true)]
    public partial class FinishTransferResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://tm.priritix.example/telemetry/", Order=0)]
        public bool FinishTransferResult;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class TelemetrySoapClient : System.ServiceModel.ClientBase<VALVANIA.TM.Test.TMWS.TelemetrySoap>, VALVANIA.TM.Test.TMWS.TelemetrySoap {
        
        public TelemetrySoapClient() {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        VALVANIA.TM.Test.TMWS.AuthenticateResponse VALVANIA.TM.Test.TMWS.TelemetrySoap.Authenticate(VALVANIA.TM.Test.TMWS.AuthenticateRequest request) {
            return base.Channel.Authenticate(request);
        }
        
        public string Authenticate(VALVANIA.TM.Test.TMWS.AuthType authType, string authInfo, string machineID, int productID, string version, int edition) {
            VALVANIA.TM.Test.TMWS.AuthenticateRequest inValue = new VALVANIA.TM.Test.TMWS.AuthenticateRequest();
            inValue.authType = authType;
            inValue.authInfo = authInfo;
            inValue.machineID = machineID;
            inValue.productID = productID;
            inValue.version = version;
            inValue.edition = edition;
            VALVANIA.TM.Test.TMWS.AuthenticateResponse retVal = ((VALVANIA.TM.Test.TMWS.TelemetrySoap)(this)).Authenticate(inValue);
            return retVal.AuthenticateResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        VALVANIA.TM.Test.TMWS.GetServerConfigResponse VALVANIA.TM.Test.TMWS.TelemetrySoap.GetServerConfig(VALVANIA.TM.Test.TMWS.GetServerConfigRequest request) {
            return base.Channel.GetServerConfig(request);
        }
        
        public VALVANIA.TM.Test.TMWS.ServerConfig GetServerConfig() {
            VALVANIA.TM.Test.TMWS.GetServerConfigRequest inValue = new VALVANIA.TM.Test.TMWS.GetServerConfigRequest();
            VALVANIA.TM.Test.TMWS.GetServerConfigResponse retVal = ((VALVANIA.TM.Test.TMWS.TelemetrySoap)(this)).GetServerConfig(inValue);
            return retVal.GetServerConfigResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        VALVANIA.TM.Test.TMWS.GetConfigurationResponse VALVANIA.TM.Test.TMWS.TelemetrySoap.GetConfiguration(VALVANIA.TM.Test.TMWS.GetConfigurationRequest request) {
            return base.Channel.GetConfiguration(request);
        }
        
        public string GetConfiguration(string token) {
            VALVANIA.TM.Test.TMWS.GetConfigurationRequest inValue = new VALVANIA.TM.Test.TMWS.GetConfigurationRequest();
            inValue.token = token;
            VALVANIA.TM.Test.TMWS.GetConfigurationResponse retVal = ((VALVANIA.TM.Test.TMWS.TelemetrySoap)(this)).GetConfiguration(inValue);
            return retVal.GetConfigurationResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        VALVANIA.TM.Test.TMWS.InitTransferResponse VALVANIA.TM.Test.TMWS.TelemetrySoap.InitTransfer(VALVANIA.TM.Test.TMWS.InitTransferRequest request) {
            return base.Channel.InitTransfer(request);
        }
        
        public string InitTransfer(string token, VALVANIA.TM.Test.TMWS.EncodingType encodingType, int contentType, int contentVersion, string fileName, long fileSize) {
            VALVANIA.TM.Test.TMWS.InitTransferRequest inValue = new VALVANIA.TM.Test.TMWS.InitTransferRequest();
            inValue.token = token;
            inValue.encodingType = encodingType;
            inValue.contentType = contentType;
            inValue.contentVersion = contentVersion;
            inValue.fileName = fileName;
            inValue.fileSize = fileSize;
            VALVANIA.TM.Test.TMWS.InitTransferResponse retVal = ((VALVANIA.TM.Test.TMWS.TelemetrySoap)(this)).InitTransfer(inValue);
            return retVal.InitTransferResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        VALVANIA.TM.Test.TMWS.SendDataResponse VALVANIA.TM.Test.TMWS.TelemetrySoap.SendData(VALVANIA.TM.Test.TMWS.SendDataRequest request) {
            return base.Channel.SendData(request);
        }
        
        public bool SendData(string transferID, byte[] data, long transferNumber, byte[] dataHash) {
            VALVANIA.TM.Test.TMWS.SendDataRequest inValue = new VALVANIA.TM.Test.TMWS.SendDataRequest();
            inValue.transferID = transferID;
            inValue.data = data;
            inValue.transferNumber = transferNumber;
            inValue.dataHash = dataHash;
            VALVANIA.TM.Test.TMWS.SendDataResponse retVal = ((VALVANIA.TM.Test.TMWS.TelemetrySoap)(this)).SendData(inValue);
            return retVal.SendDataResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        VALVANIA.TM.Test.TMWS.FinishTransferResponse VALVANIA.TM.Test.TMWS.TelemetrySoap.FinishTransfer(VALVANIA.TM.Test.TMWS.FinishTransferRequest request) {
            return base.Channel.FinishTransfer(request);
        }
        
        public bool FinishTransfer(string transferID, int transferCount, byte[] streamHash) {
            VALVANIA.TM.Test.TMWS.FinishTransferRequest inValue = new VALVANIA.TM.Test.TMWS.FinishTransferRequest();
            inValue.transferID = transferID;
            inValue.transferCount = transferCount;
            inValue.streamHash = streamHash;
            VALVANIA.TM.Test.TMWS.FinishTransferResponse retVal = ((VALVANIA.TM.Test.TMWS.TelemetrySoap)(this)).FinishTransfer(inValue);
            return retVal.FinishTransferResult;
        }
    }
}

#pragma warning restore 1591
