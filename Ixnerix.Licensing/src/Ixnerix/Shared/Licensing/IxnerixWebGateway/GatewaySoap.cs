namespace Ixnerix.Shared.Licensing.IxnerixWebGateway {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.ixnerix-software.example/services/2013", ConfigurationName="IxnerixWebGateway.GatewaySoap")]
    public interface GatewaySoap {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ixnerix-software.example/services/2013/Ping", ReplyAction="*")]
        Ixnerix.Shared.Licensing.IxnerixWebGateway.PingResponse Ping(Ixnerix.Shared.Licensing.IxnerixWebGateway.PingRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ixnerix-software.example/services/2013/Fault", ReplyAction="*")]
        Ixnerix.Shared.Licensing.IxnerixWebGateway.FaultResponse Fault(Ixnerix.Shared.Licensing.IxnerixWebGateway.FaultRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ixnerix-software.example/services/2013/GetServerUtcTimestamp", ReplyAction="*")]
        System.DateTime GetServerUtcTimestamp();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ixnerix-software.example/services/2013/TrackUninstall", ReplyAction="*")]
        Ixnerix.Shared.Licensing.IxnerixWebGateway.TrackUninstallResponse TrackUninstall(Ixnerix.Shared.Licensing.IxnerixWebGateway.TrackUninstallRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ixnerix-software.example/services/2013/GetGatewayVersion", ReplyAction="*")]
        Ixnerix.Shared.Licensing.IxnerixWebGateway.GetGatewayVersionResponse GetGatewayVersion(Ixnerix.Shared.Licensing.IxnerixWebGateway.GetGatewayVersionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ixnerix-software.example/services/2013/TrackUpdate", ReplyAction="*")]
        Ixnerix.Shared.Licensing.IxnerixWebGateway.TrackUpdateResponse TrackUpdate(Ixnerix.Shared.Licensing.IxnerixWebGateway.TrackUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ixnerix-software.example/services/2013/GetAuth", ReplyAction="*")]
        Ixnerix.Shared.Licensing.IxnerixWebGateway.GetAuthResponse GetAuth(Ixnerix.Shared.Licensing.IxnerixWebGateway.GetAuthRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ixnerix-software.example/services/2013/ReportError", ReplyAction="*")]
        Ixnerix.Shared.Licensing.IxnerixWebGateway.ReportErrorResponse ReportError(Ixnerix.Shared.Licensing.IxnerixWebGateway.ReportErrorRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ixnerix-software.example/services/2013/SaveFeedback", ReplyAction="*")]
        Ixnerix.Shared.Licensing.IxnerixWebGateway.SaveFeedbackResponse SaveFeedback(Ixnerix.Shared.Licensing.IxnerixWebGateway.SaveFeedbackRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ixnerix-software.example/services/2013/GetLicenseInformation", ReplyAction="*")]
        Ixnerix.Shared.Licensing.IxnerixWebGateway.GetLicenseInformationResponse GetLicenseInformation(Ixnerix.Shared.Licensing.IxnerixWebGateway.GetLicenseInformationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ixnerix-software.example/services/2013/GetUpdateSize", ReplyAction="*")]
        Ixnerix.Shared.Licensing.IxnerixWebGateway.GetUpdateSizeResponse GetUpdateSize(Ixnerix.Shared.Licensing.IxnerixWebGateway.GetUpdateSizeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ixnerix-software.example/services/2013/GetUpdateReleaseDate", ReplyAction="*")]
        Ixnerix.Shared.Licensing.IxnerixWebGateway.GetUpdateReleaseDateResponse GetUpdateReleaseDate(Ixnerix.Shared.Licensing.IxnerixWebGateway.GetUpdateReleaseDateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ixnerix-software.example/services/2013/GetUpdateUri", ReplyAction="*")]
        Ixnerix.Shared.Licensing.IxnerixWebGateway.GetUpdateUriResponse GetUpdateUri(Ixnerix.Shared.Licensing.IxnerixWebGateway.GetUpdateUriRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ixnerix-software.example/services/2013/HasUpdate", ReplyAction="*")]
        Ixnerix.Shared.Licensing.IxnerixWebGateway.HasUpdateResponse HasUpdate(Ixnerix.Shared.Licensing.IxnerixWebGateway.HasUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ixnerix-software.example/services/2013/IsKilledRelease", ReplyAction="*")]
        Ixnerix.Shared.Licensing.IxnerixWebGateway.IsKilledReleaseResponse IsKilledRelease(Ixnerix.Shared.Licensing.IxnerixWebGateway.IsKilledReleaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ixnerix-software.example/services/2013/IsLicenseBlackListed", ReplyAction="*")]
        Ixnerix.Shared.Licensing.IxnerixWebGateway.IsLicenseBlackListedResponse IsLicenseBlackListed(Ixnerix.Shared.Licensing.IxnerixWebGateway.IsLicenseBlackListedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ixnerix-software.example/services/2013/GetUpdateReadme", ReplyAction="*")]
        Ixnerix.Shared.Licensing.IxnerixWebGateway.GetUpdateReadmeResponse GetUpdateReadme(Ixnerix.Shared.Licensing.IxnerixWebGateway.GetUpdateReadmeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ixnerix-software.example/services/2013/DoCheck", ReplyAction="*")]
        Ixnerix.Shared.Licensing.IxnerixWebGateway.DoCheckResponse DoCheck(Ixnerix.Shared.Licensing.IxnerixWebGateway.DoCheckRequest request);
    }
}
