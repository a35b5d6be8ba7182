namespace Ixnerix.Shared.Gateway {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class GatewaySoapClient : System.ServiceModel.ClientBase<GatewaySoap>, GatewaySoap {
        
        public GatewaySoapClient() {
        }
        
        public GatewaySoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public GatewaySoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public GatewaySoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public GatewaySoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PingResponse GatewaySoap.Ping(PingRequest request) {
            return base.Channel.Ping(request);
        }
        
        public string Ping() {
            PingRequest inValue = new PingRequest();
            inValue.Body = new PingRequestBody();
            PingResponse retVal = ((GatewaySoap)(this)).Ping(inValue);
            return retVal.Body.PingResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FaultResponse GatewaySoap.Fault(FaultRequest request) {
            return base.Channel.Fault(request);
        }
        
        public string Fault() {
            FaultRequest inValue = new FaultRequest();
            inValue.Body = new FaultRequestBody();
            FaultResponse retVal = ((GatewaySoap)(this)).Fault(inValue);
            return retVal.Body.FaultResult;
        }
        
        public System.DateTime GetServerUtcTimestamp() {
            return base.Channel.GetServerUtcTimestamp();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TrackUninstallResponse GatewaySoap.TrackUninstall(TrackUninstallRequest request) {
            return base.Channel.TrackUninstall(request);
        }
        
        public void TrackUninstall(string user, string message) {
            TrackUninstallRequest inValue = new TrackUninstallRequest();
            inValue.Body = new TrackUninstallRequestBody();
            inValue.Body.user = user;
            inValue.Body.message = message;
            ((GatewaySoap)(this)).TrackUninstall(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetGatewayVersionResponse GatewaySoap.GetGatewayVersion(GetGatewayVersionRequest request) {
            return base.Channel.GetGatewayVersion(request);
        }
        
        public string GetGatewayVersion() {
            GetGatewayVersionRequest inValue = new GetGatewayVersionRequest();
            inValue.Body = new GetGatewayVersionRequestBody();
            GetGatewayVersionResponse retVal = ((GatewaySoap)(this)).GetGatewayVersion(inValue);
            return retVal.Body.GetGatewayVersionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TrackUpdateResponse GatewaySoap.TrackUpdate(TrackUpdateRequest request) {
            return base.Channel.TrackUpdate(request);
        }
        
        public void TrackUpdate(string productIdentity) {
            TrackUpdateRequest inValue = new TrackUpdateRequest();
            inValue.Body = new TrackUpdateRequestBody();
            inValue.Body.productIdentity = productIdentity;
            ((GatewaySoap)(this)).TrackUpdate(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetAuthResponse GatewaySoap.GetAuth(GetAuthRequest request) {
            return base.Channel.GetAuth(request);
        }
        
        public string GetAuth(string key, string challenge, string ninja, string clientUtcTimestamp) {
            GetAuthRequest inValue = new GetAuthRequest();
            inValue.Body = new GetAuthRequestBody();
            inValue.Body.key = key;
            inValue.Body.challenge = challenge;
            inValue.Body.ninja = ninja;
            inValue.Body.clientUtcTimestamp = clientUtcTimestamp;
            GetAuthResponse retVal = ((GatewaySoap)(this)).GetAuth(inValue);
            return retVal.Body.GetAuthResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ReportErrorResponse GatewaySoap.ReportError(ReportErrorRequest request) {
            return base.Channel.ReportError(request);
        }
        
        public string ReportError(string ticket, string report, string message, byte[] screenshot, bool hasScreenShot, string email) {
            ReportErrorRequest inValue = new ReportErrorRequest();
            inValue.Body = new ReportErrorRequestBody();
            inValue.Body.ticket = ticket;
            inValue.Body.report = report;
            inValue.Body.message = message;
            inValue.Body.screenshot = screenshot;
            inValue.Body.hasScreenShot = hasScreenShot;
            inValue.Body.email = email;
            ReportErrorResponse retVal = ((GatewaySoap)(this)).ReportError(inValue);
            return retVal.Body.ReportErrorResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SaveFeedbackResponse GatewaySoap.SaveFeedback(SaveFeedbackRequest request) {
            return base.Channel.SaveFeedback(request);
        }
        
        public string SaveFeedback(string ticket, string message, byte[] screenshot, bool hasScreenShot, string email, bool positiveFeedback) {
            SaveFeedbackRequest inValue = new SaveFeedbackRequest();
            inValue.Body = new SaveFeedbackRequestBody();
            inValue.Body.ticket = ticket;
            inValue.Body.message = message;
            inValue.Body.screenshot = screenshot;
            inValue.Body.hasScreenShot = hasScreenShot;
            inValue.Body.email = email;
            inValue.Body.positiveFeedback = positiveFeedback;
            SaveFeedbackResponse retVal = ((GatewaySoap)(this)).SaveFeedback(inValue);
            return retVal.Body.SaveFeedbackResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetLicenseInformationResponse GatewaySoap.GetLicenseInformation(GetLicenseInformationRequest request) {
            return base.Channel.GetLicenseInformation(request);
        }
        
        public string GetLicenseInformation(string ticket, string product) {
            GetLicenseInformationRequest inValue = new GetLicenseInformationRequest();
            inValue.Body = new GetLicenseInformationRequestBody();
            inValue.Body.ticket = ticket;
            inValue.Body.product = product;
            GetLicenseInformationResponse retVal = ((GatewaySoap)(this)).GetLicenseInformation(inValue);
            return retVal.Body.GetLicenseInformationResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetUpdateSizeResponse GatewaySoap.GetUpdateSize(GetUpdateSizeRequest request) {
            return base.Channel.GetUpdateSize(request);
        }
        
        public int GetUpdateSize(string ticket, string product) {
            GetUpdateSizeRequest inValue = new GetUpdateSizeRequest();
            inValue.Body = new GetUpdateSizeRequestBody();
            inValue.Body.ticket = ticket;
            inValue.Body.product = product;
            GetUpdateSizeResponse retVal = ((GatewaySoap)(this)).GetUpdateSize(inValue);
            return retVal.Body.GetUpdateSizeResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetUpdateReleaseDateResponse GatewaySoap.GetUpdateReleaseDate(GetUpdateReleaseDateRequest request) {
            return base.Channel.GetUpdateReleaseDate(request);
        }
        
        public System.DateTime GetUpdateReleaseDate(string ticket, string product) {
            GetUpdateReleaseDateRequest inValue = new GetUpdateReleaseDateRequest();
            inValue.Body = new GetUpdateReleaseDateRequestBody();
            inValue.Body.ticket = ticket;
            inValue.Body.product = product;
            GetUpdateReleaseDateResponse retVal = ((GatewaySoap)(this)).GetUpdateReleaseDate(inValue);
            return retVal.Body.GetUpdateReleaseDateResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetUpdateUriResponse GatewaySoap.GetUpdateUri(GetUpdateUriRequest request) {
            return base.Channel.GetUpdateUri(request);
        }
        
        public string GetUpdateUri(string ticket, string product) {
            GetUpdateUriRequest inValue = new GetUpdateUriRequest();
            inValue.Body = new GetUpdateUriRequestBody();
            inValue.Body.ticket = ticket;
            inValue.Body.product = product;
            GetUpdateUriResponse retVal = ((GatewaySoap)(this)).GetUpdateUri(inValue);
            return retVal.Body.GetUpdateUriResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        HasUpdateResponse GatewaySoap.HasUpdate(HasUpdateRequest request) {
            return base.Channel.HasUpdate(request);
        }
        
        public bool HasUpdate(string ticket, System.DateTime binaryFileDate, string product) {
            HasUpdateRequest inValue = new HasUpdateRequest();
            inValue.Body = new HasUpdateRequestBody();
            inValue.Body.ticket = ticket;
            inValue.Body.binaryFileDate = binaryFileDate;
            inValue.Body.product = product;
            HasUpdateResponse retVal = ((GatewaySoap)(this)).HasUpdate(inValue);
            return retVal.Body.HasUpdateResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IsKilledReleaseResponse GatewaySoap.IsKilledRelease(IsKilledReleaseRequest request) {
            return base.Channel.IsKilledRelease(request);
        }
        
        public bool IsKilledRelease(string product, System.DateTime compilationTimeStamp) {
            IsKilledReleaseRequest inValue = new IsKilledReleaseRequest();
            inValue.Body = new IsKilledReleaseRequestBody();
            inValue.Body.product = product;
            inValue.Body.compilationTimeStamp = compilationTimeStamp;
            IsKilledReleaseResponse retVal = ((GatewaySoap)(this)).IsKilledRelease(inValue);
            return retVal.Body.IsKilledReleaseResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IsLicenseBlackListedResponse GatewaySoap.IsLicenseBlackListed(IsLicenseBlackListedRequest request) {
            return base.Channel.IsLicenseBlackListed(request);
        }
        
        public bool IsLicenseBlackListed(string ticket, System.Guid licenseSerial) {
            IsLicenseBlackListedRequest inValue = new IsLicenseBlackListedRequest();
            inValue.Body = new IsLicenseBlackListedRequestBody();
            inValue.Body.ticket = ticket;
            inValue.Body.licenseSerial = licenseSerial;
            IsLicenseBlackListedResponse retVal = ((GatewaySoap)(this)).IsLicenseBlackListed(inValue);
            return retVal.Body.IsLicenseBlackListedResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetUpdateReadmeResponse GatewaySoap.GetUpdateReadme(GetUpdateReadmeRequest request) {
            return base.Channel.GetUpdateReadme(request);
        }
        
        public string GetUpdateReadme(string product) {
            GetUpdateReadmeRequest inValue = new GetUpdateReadmeRequest();
            inValue.Body = new GetUpdateReadmeRequestBody();
            inValue.Body.product = product;
            GetUpdateReadmeResponse retVal = ((GatewaySoap)(this)).GetUpdateReadme(inValue);
            return retVal.Body.GetUpdateReadmeResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DoCheckResponse GatewaySoap.DoCheck(DoCheckRequest request) {
            return base.Channel.DoCheck(request);
        }
        
        public string DoCheck(string ticket, string command) {
            DoCheckRequest inValue = new DoCheckRequest();
            inValue.Body = new DoCheckRequestBody();
            inValue.Body.ticket = ticket;
            inValue.Body.command = command;
            DoCheckResponse retVal = ((GatewaySoap)(this)).DoCheck(inValue);
            return retVal.Body.DoCheckResult;
        }
    }
}
