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
}

#pragma warning restore 1591
