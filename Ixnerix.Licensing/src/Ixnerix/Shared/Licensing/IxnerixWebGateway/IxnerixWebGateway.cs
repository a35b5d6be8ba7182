/*
 * Client proxy for a SOAP service: GatewaySoapClient turns plain method calls with string, bool,
 * DateTime, Guid and byte[] arguments into request messages, and returns the single value each
 * reply carries. Each public method builds a Request object and fills the data contract in its
 * Body. It then calls the matching explicit GatewaySoap member, which sends the message through
 * the ClientBase channel, and reads the one result field of the Response body. The other classes
 * are request/response pairs whose element names, namespace and Order values fix the XML on the
 * wire. Apart from the channel that ClientBase holds, nothing keeps state between calls.
 */
namespace Ixnerix.Shared.Licensing.IxnerixWebGateway {
    /// <summary>
    /// ClientBase owns the channel and its lifetime, and this class implements GatewaySoap on two
    /// levels: explicit members take and return message contracts, and public members take plain
    /// arguments. The client opens itself on the first call if Open was not called. After a
    /// communication-level failure it moves to the Faulted state, and every later call on the same
    /// instance throws, so a caller has to Abort it and construct a new client.
    /// DebuggerStepThroughAttribute makes the debugger step over these bodies unless a breakpoint
    /// is set inside one.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GatewaySoapClient : System.ServiceModel.ClientBase<GatewaySoap>, GatewaySoap {
        /// <summary>
        /// Takes binding, address and behaviors from the one client endpoint configured for the
        /// GatewaySoap contract. ClientBase throws InvalidOperationException when configuration has
        /// no endpoint for that contract or has more than one. With several endpoints, use an
        /// overload that names one.
        /// </summary>
        public GatewaySoapClient() {
        }
        
        /// <summary>
        /// endpointConfigurationName must equal the name attribute of a client endpoint in
        /// configuration. The endpoint is loaded while the client is constructed, so a wrong name
        /// fails here rather than on the first call.
        /// </summary>
        public GatewaySoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <summary>
        /// Keeps the binding and behaviors of the named endpoint but replaces its address with
        /// remoteAddress. The string is turned into an EndpointAddress, so it must be an absolute
        /// URI or construction throws.
        /// </summary>
        public GatewaySoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Same as the string-address overload. An EndpointAddress can also carry an identity and
        /// address headers, which then go out with each message sent through this client.
        /// </summary>
        public GatewaySoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Needs no configuration section at all. Message size limits, timeouts and security come
        /// from the Binding object the caller passes, so those settings must be made on it before
        /// this constructor runs.
        /// </summary>
        public GatewaySoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Explicit implementation that takes the whole message contract. It can be reached only
        /// through a GatewaySoap reference, which is why the public Ping casts this.
        /// EditorBrowsable Advanced keeps it out of ordinary completion lists. It forwards straight
        /// to the channel, so serialization and transport errors surface here.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        PingResponse GatewaySoap.Ping(PingRequest request) {
            return base.Channel.Ping(request);
        }
        
        public string Ping() {
            // An empty PingRequestBody is attached instead of leaving Body null, so the message
            // carries an empty operation element. Fault and GetGatewayVersion follow the same two
            // steps.
            PingRequest inValue = new PingRequest();
            inValue.Body = new PingRequestBody();
            // The class has no public Ping that takes a PingRequest, so without the cast to
            // GatewaySoap this call would not compile. A failed exchange throws out of this line,
            // so the return below runs only after a reply has been deserialized.
            PingResponse retVal = ((GatewaySoap)(this)).Ping(inValue);
            // Reads the result straight off retVal.Body. The code assumes the reply always carries
            // a body element; if Body came back null, this line would throw instead of returning
            // null.
            return retVal.Body.PingResult;
        }
        
        /// <summary>
        /// Explicit member for Fault, forwarding to the channel. Exceptions from the channel pass
        /// through unchanged, for example FaultException for a SOAP fault the server returns,
        /// TimeoutException or CommunicationException; nothing in this class catches them.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        FaultResponse GatewaySoap.Fault(FaultRequest request) {
            return base.Channel.Fault(request);
        }
        
        public string Fault() {
            FaultRequest inValue = new FaultRequest();
            inValue.Body = new FaultRequestBody();
            // Fault mirrors Ping: an empty body goes out and one string comes back. The result
            // field uses EmitDefaultValue=false and is not IsRequired, so a reply that omits it
            // makes this method return null.
            FaultResponse retVal = ((GatewaySoap)(this)).Fault(inValue);
            return retVal.Body.FaultResult;
        }
        
        /// <summary>
        /// The only operation here with no message-contract wrapper. The DateTime is returned as it
        /// comes from the channel, so callers comparing it with local time should check its Kind
        /// before relying on it as UTC.
        /// </summary>
        public System.DateTime GetServerUtcTimestamp() {
            // Goes to the channel without any Request or Response wrapper, so there is no Body to
            // unwrap and no null-body case. A transport failure still throws to the caller.
            return base.Channel.GetServerUtcTimestamp();
        }
        
        /// <summary>
        /// Explicit member for TrackUninstall. Its response body type declares no members, so the
        /// returned object carries no data; only completing without an exception matters.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        TrackUninstallResponse GatewaySoap.TrackUninstall(TrackUninstallRequest request) {
            return base.Channel.TrackUninstall(request);
        }
        
        /// <summary>
        /// The reply is discarded, but the call still waits for it. A slow or failing server
        /// therefore delays or throws in the caller, just as the operations that return values do.
        /// </summary>
        public void TrackUninstall(string user, string message) {
            // user and message are copied into the body exactly as given. A null in either is
            // dropped from the XML, so TrackUninstall(null, null) sends an empty TrackUninstall
            // element and still waits for the reply.
            TrackUninstallRequest inValue = new TrackUninstallRequest();
            inValue.Body = new TrackUninstallRequestBody();
            inValue.Body.user = user;
            inValue.Body.message = message;
            ((GatewaySoap)(this)).TrackUninstall(inValue);
        }
        
        /// <summary>
        /// Explicit member for GetGatewayVersion. It forwards the wrapper unchanged and adds no
        /// handling of its own.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        GetGatewayVersionResponse GatewaySoap.GetGatewayVersion(GetGatewayVersionRequest request) {
            return base.Channel.GetGatewayVersion(request);
        }
        
        public string GetGatewayVersion() {
            GetGatewayVersionRequest inValue = new GetGatewayVersionRequest();
            inValue.Body = new GetGatewayVersionRequestBody();
            // GetGatewayVersionRequestBody has no data members, so this request is only the empty
            // operation element, and the single string read from the reply is the whole result.
            GetGatewayVersionResponse retVal = ((GatewaySoap)(this)).GetGatewayVersion(inValue);
            return retVal.Body.GetGatewayVersionResult;
        }
        
        /// <summary>
        /// Explicit member for TrackUpdate. As with TrackUninstall, the response body type declares
        /// no members.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        TrackUpdateResponse GatewaySoap.TrackUpdate(TrackUpdateRequest request) {
            return base.Channel.TrackUpdate(request);
        }
        
        /// <summary>
        /// Like TrackUninstall, the response is dropped, but an exception from the service still
        /// reaches the caller.
        /// </summary>
        public void TrackUpdate(string productIdentity) {
            // productIdentity is the only field of the request body. A null value leaves the
            // element out, which gives an empty TrackUpdate element; the call is still sent and
            // still waits for its reply.
            TrackUpdateRequest inValue = new TrackUpdateRequest();
            inValue.Body = new TrackUpdateRequestBody();
            inValue.Body.productIdentity = productIdentity;
            ((GatewaySoap)(this)).TrackUpdate(inValue);
        }
        
        /// <summary>
        /// Explicit member for GetAuth. The public four-string overload is its only caller in this
        /// class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        GetAuthResponse GatewaySoap.GetAuth(GetAuthRequest request) {
            return base.Channel.GetAuth(request);
        }
        
        /// <summary>
        /// All four arguments are passed as strings without validation or formatting. Whatever
        /// format the server expects for clientUtcTimestamp is the caller's responsibility. Each
        /// null argument is left out of the message entirely (see EmitDefaultValue on
        /// GetAuthRequestBody) rather than sent as an empty value.
        /// </summary>
        public string GetAuth(string key, string challenge, string ninja, string clientUtcTimestamp) {
            // Fields are set one by one on a fresh body, and the four-argument GetAuthRequestBody
            // constructor would build the same object. The order of these assignments has no
            // effect on the XML; the Order values on the data members fix it as key, challenge,
            // ninja, clientUtcTimestamp.
            GetAuthRequest inValue = new GetAuthRequest();
            inValue.Body = new GetAuthRequestBody();
            inValue.Body.key = key;
            inValue.Body.challenge = challenge;
            inValue.Body.ninja = ninja;
            inValue.Body.clientUtcTimestamp = clientUtcTimestamp;
            // This is a blocking request-reply call. The thread waits until the reply arrives or
            // the binding's send timeout expires, and the latter throws TimeoutException.
            GetAuthResponse retVal = ((GatewaySoap)(this)).GetAuth(inValue);
            // The result string is passed through untouched. Any parsing or checking of it happens
            // in the caller.
            return retVal.Body.GetAuthResult;
        }
        
        /// <summary>
        /// Explicit member shared by both ReportError overloads. Each overload sends the same
        /// ReportErrorRequestBody type with a different subset of its fields filled in.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        ReportErrorResponse GatewaySoap.ReportError(ReportErrorRequest request) {
            return base.Channel.ReportError(request);
        }
        
        /// <summary>
        /// Five free-form strings go out in the order key-for-key with ReportErrorRequestBody. The
        /// attachment travels as a string, so binary content must already be encoded into text by
        /// the caller.
        /// </summary>
        public string ReportError(string ticket, string subject, string message, string attachment, string userMessage) {
            // Fills ticket, subject, message, attachment and userMessage. report, screenshot and
            // email stay null and are omitted. hasScreenShot stays false but is still written,
            // because that bool member lacks EmitDefaultValue=false. For example, ReportError("t",
            // "s", "m", "a", "u") sends ticket, subject, message, attachment, userMessage and then
            // hasScreenShot=false, in that order.
            ReportErrorRequest inValue = new ReportErrorRequest();
            inValue.Body = new ReportErrorRequestBody();
            inValue.Body.ticket = ticket;
            inValue.Body.subject = subject;
            inValue.Body.message = message;
            inValue.Body.attachment = attachment;
            inValue.Body.userMessage = userMessage;
            ReportErrorResponse retVal = ((GatewaySoap)(this)).ReportError(inValue);
            return retVal.Body.ReportErrorResult;
        }
        
        /// <summary>
        /// This overload fills a different subset: ticket, report, message, screenshot,
        /// hasScreenShot and email. subject, attachment and userMessage stay null and are omitted.
        /// Only ticket and message are common to both overloads, and both produce a ReportError
        /// element, so a receiver can tell them apart only by which children appear. hasScreenShot
        /// is sent exactly as passed; nothing here ties it to whether screenshot is null.
        /// </summary>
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
        
        /// <summary>
        /// Explicit member shared by both SaveFeedback overloads. Both send SaveFeedbackRequestBody
        /// and read the same single string back.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        SaveFeedbackResponse GatewaySoap.SaveFeedback(SaveFeedbackRequest request) {
            return base.Channel.SaveFeedback(request);
        }
        
        /// <summary>
        /// The screenshot is sent as a byte array. Its size adds directly to the message, so large
        /// images can exceed the binding's configured message size limits and fail the call.
        /// </summary>
        public string SaveFeedback(string ticket, string message, byte[] screenshot) {
            // The three-argument overload leaves email null, so email is omitted, and leaves
            // hasScreenShot and positiveFeedback at false. Both bools are always written, so
            // SaveFeedback("t", "m", bytes) sends hasScreenShot=false and positiveFeedback=false
            // even when bytes holds an image.
            SaveFeedbackRequest inValue = new SaveFeedbackRequest();
            inValue.Body = new SaveFeedbackRequestBody();
            inValue.Body.ticket = ticket;
            inValue.Body.message = message;
            inValue.Body.screenshot = screenshot;
            SaveFeedbackResponse retVal = ((GatewaySoap)(this)).SaveFeedback(inValue);
            return retVal.Body.SaveFeedbackResult;
        }
        
        /// <summary>
        /// Sets every field of SaveFeedbackRequestBody. Only a null ticket, message, screenshot or
        /// email can drop out of the XML; the two bools always appear, at positions 3 and 5 of the
        /// wire order.
        /// </summary>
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
        
        /// <summary>
        /// Explicit member for GetLicenseInformation. It forwards to the channel and adds no
        /// handling of its own.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        GetLicenseInformationResponse GatewaySoap.GetLicenseInformation(GetLicenseInformationRequest request) {
            return base.Channel.GetLicenseInformation(request);
        }
        
        public string GetLicenseInformation(string ticket, string product) {
            GetLicenseInformationRequest inValue = new GetLicenseInformationRequest();
            inValue.Body = new GetLicenseInformationRequestBody();
            inValue.Body.ticket = ticket;
            inValue.Body.product = product;
            // ticket and product each go out as given and are omitted when null. The returned
            // string is not parsed here.
            GetLicenseInformationResponse retVal = ((GatewaySoap)(this)).GetLicenseInformation(inValue);
            return retVal.Body.GetLicenseInformationResult;
        }
        
        /// <summary>
        /// Explicit member for GetUpdateSize. It forwards to the channel and adds no handling of
        /// its own.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        GetUpdateSizeResponse GatewaySoap.GetUpdateSize(GetUpdateSizeRequest request) {
            return base.Channel.GetUpdateSize(request);
        }
        
        /// <summary>
        /// The size comes back as an int. A value larger than int.MaxValue could not be represented
        /// by this contract.
        /// </summary>
        public int GetUpdateSize(string ticket, string product) {
            GetUpdateSizeRequest inValue = new GetUpdateSizeRequest();
            inValue.Body = new GetUpdateSizeRequestBody();
            inValue.Body.ticket = ticket;
            inValue.Body.product = product;
            GetUpdateSizeResponse retVal = ((GatewaySoap)(this)).GetUpdateSize(inValue);
            // GetUpdateSizeResult is an int member that is not marked IsRequired. A reply that
            // omits it leaves the field at its default, so this method then returns 0, the same
            // value as a real size of zero.
            return retVal.Body.GetUpdateSizeResult;
        }
        
        /// <summary>
        /// Explicit member for GetUpdateReleaseDate. It forwards to the channel and adds no
        /// handling of its own.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        GetUpdateReleaseDateResponse GatewaySoap.GetUpdateReleaseDate(GetUpdateReleaseDateRequest request) {
            return base.Channel.GetUpdateReleaseDate(request);
        }
        
        /// <summary>
        /// The returned DateTime's Kind depends on how the server serialized it, so normalize it
        /// before comparing with local file dates.
        /// </summary>
        public System.DateTime GetUpdateReleaseDate(string ticket, string product) {
            GetUpdateReleaseDateRequest inValue = new GetUpdateReleaseDateRequest();
            inValue.Body = new GetUpdateReleaseDateRequestBody();
            inValue.Body.ticket = ticket;
            inValue.Body.product = product;
            GetUpdateReleaseDateResponse retVal = ((GatewaySoap)(this)).GetUpdateReleaseDate(inValue);
            // The result member is not marked IsRequired. A reply without it gives
            // DateTime.MinValue here, the field's default, instead of an error.
            return retVal.Body.GetUpdateReleaseDateResult;
        }
        
        /// <summary>
        /// Explicit member for GetUpdateUri. It forwards to the channel and adds no handling of its
        /// own.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        GetUpdateUriResponse GatewaySoap.GetUpdateUri(GetUpdateUriRequest request) {
            return base.Channel.GetUpdateUri(request);
        }
        
        public string GetUpdateUri(string ticket, string product) {
            GetUpdateUriRequest inValue = new GetUpdateUriRequest();
            inValue.Body = new GetUpdateUriRequestBody();
            inValue.Body.ticket = ticket;
            inValue.Body.product = product;
            GetUpdateUriResponse retVal = ((GatewaySoap)(this)).GetUpdateUri(inValue);
            // The address comes back as a plain string, not a Uri, so nothing here checks that it
            // is well formed or absolute. A null produced by an omitted element is returned as is.
            return retVal.Body.GetUpdateUriResult;
        }
        
        /// <summary>
        /// Explicit member for HasUpdate. It forwards to the channel and adds no handling of its
        /// own.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        HasUpdateResponse GatewaySoap.HasUpdate(HasUpdateRequest request) {
            return base.Channel.HasUpdate(request);
        }
        
        /// <summary>
        /// binaryFileDate is a DateTime, and the serializer writes its Kind. A Local value carries
        /// the machine's offset, while an Unspecified one carries none, so the same file date can
        /// compare differently on the server depending on how the caller built it.
        /// </summary>
        public bool HasUpdate(string ticket, System.DateTime binaryFileDate, string product) {
            HasUpdateRequest inValue = new HasUpdateRequest();
            inValue.Body = new HasUpdateRequestBody();
            inValue.Body.ticket = ticket;
            inValue.Body.binaryFileDate = binaryFileDate;
            inValue.Body.product = product;
            HasUpdateResponse retVal = ((GatewaySoap)(this)).HasUpdate(inValue);
            // The bool result is not IsRequired. A reply that omits it returns false, which cannot
            // be told apart from the server answering false.
            return retVal.Body.HasUpdateResult;
        }
        
        /// <summary>
        /// Explicit member for IsKilledRelease. It forwards to the channel and adds no handling of
        /// its own.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        IsKilledReleaseResponse GatewaySoap.IsKilledRelease(IsKilledReleaseRequest request) {
            return base.Channel.IsKilledRelease(request);
        }
        
        /// <summary>
        /// The same DateTime Kind caveat applies to compilationTimeStamp as to binaryFileDate in
        /// HasUpdate.
        /// </summary>
        public bool IsKilledRelease(string product, System.DateTime compilationTimeStamp) {
            IsKilledReleaseRequest inValue = new IsKilledReleaseRequest();
            inValue.Body = new IsKilledReleaseRequestBody();
            inValue.Body.product = product;
            inValue.Body.compilationTimeStamp = compilationTimeStamp;
            IsKilledReleaseResponse retVal = ((GatewaySoap)(this)).IsKilledRelease(inValue);
            // Unlike most per-product calls here, this request carries no ticket, only product and
            // the timestamp. An absent result element gives false.
            return retVal.Body.IsKilledReleaseResult;
        }
        
        /// <summary>
        /// Explicit member for IsLicenseBlackListed. It forwards to the channel and adds no
        /// handling of its own.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        IsLicenseBlackListedResponse GatewaySoap.IsLicenseBlackListed(IsLicenseBlackListedRequest request) {
            return base.Channel.IsLicenseBlackListed(request);
        }
        
        /// <summary>
        /// licenseSerial is a Guid value type, so it is always sent. A default Guid is sent as a
        /// real value, not as "no serial".
        /// </summary>
        public bool IsLicenseBlackListed(string ticket, System.Guid licenseSerial) {
            IsLicenseBlackListedRequest inValue = new IsLicenseBlackListedRequest();
            inValue.Body = new IsLicenseBlackListedRequestBody();
            inValue.Body.ticket = ticket;
            inValue.Body.licenseSerial = licenseSerial;
            IsLicenseBlackListedResponse retVal = ((GatewaySoap)(this)).IsLicenseBlackListed(inValue);
            // Returns false when the reply omits the result element, the same value as an explicit
            // false.
            return retVal.Body.IsLicenseBlackListedResult;
        }
        
        /// <summary>
        /// Explicit member for GetUpdateReadme. It forwards to the channel and adds no handling of
        /// its own.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        GetUpdateReadmeResponse GatewaySoap.GetUpdateReadme(GetUpdateReadmeRequest request) {
            return base.Channel.GetUpdateReadme(request);
        }
        
        /// <summary>
        /// Like IsKilledRelease, this request carries no ticket; product is the only value sent.
        /// </summary>
        public string GetUpdateReadme(string product) {
            GetUpdateReadmeRequest inValue = new GetUpdateReadmeRequest();
            inValue.Body = new GetUpdateReadmeRequestBody();
            inValue.Body.product = product;
            GetUpdateReadmeResponse retVal = ((GatewaySoap)(this)).GetUpdateReadme(inValue);
            return retVal.Body.GetUpdateReadmeResult;
        }
        
        /// <summary>
        /// Explicit member for DoCheck. It forwards to the channel and adds no handling of its own.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        DoCheckResponse GatewaySoap.DoCheck(DoCheckRequest request) {
            return base.Channel.DoCheck(request);
        }
        
        /// <summary>
        /// command is passed through as an opaque string; the set of accepted commands is decided
        /// by the server.
        /// </summary>
        public string DoCheck(string ticket, string command) {
            DoCheckRequest inValue = new DoCheckRequest();
            inValue.Body = new DoCheckRequestBody();
            inValue.Body.ticket = ticket;
            inValue.Body.command = command;
            DoCheckResponse retVal = ((GatewaySoap)(this)).DoCheck(inValue);
            // The result string is returned unchanged, and a null from an omitted element reaches
            // the caller.
            return retVal.Body.DoCheckResult;
        }
    }
    
    /// <summary>
    /// Unwrapped message contract: Body becomes the SOAP body element directly. Its element name
    /// and namespace therefore must match the service's operation exactly, or the server will not
    /// recognize the request.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetAuthRequest {
        
        /// <summary>
        /// Name and Namespace form the wire identity of the operation's element. Renaming the C#
        /// member is harmless, but changing either string breaks the contract with the server.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="GetAuth", Namespace="http://gateway.example/services/2013", Order=0)]
        public GetAuthRequestBody Body;
        
        /// <summary>
        /// Used when Body is assigned afterwards, as GatewaySoapClient does. Body stays null until
        /// then.
        /// </summary>
        public GetAuthRequest() {
        }
        
        /// <summary>
        /// Wraps an already built body in one step. The parameter shadows the field, so the
        /// assignment has to go through this.Body.
        /// </summary>
        public GetAuthRequest(GetAuthRequestBody Body) {
            this.Body = Body;
        }
    }
    
    /// <summary>
    /// Data contract for the GetAuth parameters. The namespace must equal the one on the enclosing
    /// message body member.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class GetAuthRequestBody {
        
        /// <summary>
        /// EmitDefaultValue=false means a null key is omitted from the XML instead of being sent as
        /// nil. The server then sees an absent element, which it may treat differently from an
        /// empty string.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
        
        /// <summary>
        /// The Order values fix the element sequence on the wire, here 0 to 3. Reordering,
        /// renumbering or inserting a member changes the XML the server receives.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string challenge;
        
        /// <summary>
        /// ninja is third in the sequence (Order 2) and, like the other three strings, is omitted
        /// when null.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string ninja;
        
        /// <summary>
        /// clientUtcTimestamp is a string, not a DateTime, so the serializer applies no date format
        /// and no Kind handling; the text goes out exactly as the caller built it.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string clientUtcTimestamp;
        
        /// <summary>
        /// Parameterless constructor used by the serializer, and by the proxy, which then sets each
        /// field.
        /// </summary>
        public GetAuthRequestBody() {
        }
        
        /// <summary>
        /// Parameters follow the wire order. All four are strings, so a call with two arguments
        /// swapped compiles and sends each value under the wrong element name.
        /// </summary>
        public GetAuthRequestBody(string key, string challenge, string ninja, string clientUtcTimestamp) {
            this.key = key;
            this.challenge = challenge;
            this.ninja = ninja;
            this.clientUtcTimestamp = clientUtcTimestamp;
        }
    }
    
    /// <summary>
    /// Response side of GetAuth. It is also unwrapped, so the reply's body element maps directly
    /// onto Body.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetAuthResponse {
        
        /// <summary>
        /// The response element name follows the operation name plus "Response". It must match what
        /// the server emits, or deserialization cannot find the body.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="GetAuthResponse", Namespace="http://gateway.example/services/2013", Order=0)]
        public GetAuthResponseBody Body;
        
        public GetAuthResponse() {
        }
        
        /// <summary>
        /// Builds a reply object directly from a body. GatewaySoapClient itself only reads Body and
        /// never calls this constructor.
        /// </summary>
        public GetAuthResponse(GetAuthResponseBody Body) {
            this.Body = Body;
        }
    }
    
    /// <summary>
    /// Holds the single GetAuth result string. Every data contract in this namespace stores its
    /// values in public fields, which the serializer reads and writes directly.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class GetAuthResponseBody {
        
        /// <summary>
        /// With EmitDefaultValue=false on the server side as well, an absent element deserializes
        /// to null. Callers of GetAuth must handle a null result.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetAuthResult;
        
        /// <summary>
        /// DataContractSerializer creates instances without running any constructor. Code added
        /// here would therefore not run for replies received from the server.
        /// </summary>
        public GetAuthResponseBody() {
        }
        
        public GetAuthResponseBody(string GetAuthResult) {
            this.GetAuthResult = GetAuthResult;
        }
    }
    
    /// <summary>
    /// Request for GetGatewayVersion. Its body type has no data members, so the message holds only
    /// the empty operation element.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetGatewayVersionRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="GetGatewayVersion", Namespace="http://gateway.example/services/2013", Order=0)]
        public GetGatewayVersionRequestBody Body;
        
        public GetGatewayVersionRequest() {
        }
        
        public GetGatewayVersionRequest(GetGatewayVersionRequestBody Body) {
            this.Body = Body;
        }
    }
    
    /// <summary>
    /// Reply for GetGatewayVersion. The client reads only Body.GetGatewayVersionResult from it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetGatewayVersionResponse {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="GetGatewayVersionResponse", Namespace="http://gateway.example/services/2013", Order=0)]
        public GetGatewayVersionResponseBody Body;
        
        public GetGatewayVersionResponse() {
        }
        
        public GetGatewayVersionResponse(GetGatewayVersionResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class GetGatewayVersionResponseBody {
        
        /// <summary>
        /// May be null when the server omits the element. GetGatewayVersion returns that null
        /// unchanged.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetGatewayVersionResult;
        
        public GetGatewayVersionResponseBody() {
        }
        
        /// <summary>
        /// Builds a body with a result already set. Received replies are filled field by field by
        /// the serializer, not through this constructor.
        /// </summary>
        public GetGatewayVersionResponseBody(string GetGatewayVersionResult) {
            this.GetGatewayVersionResult = GetGatewayVersionResult;
        }
    }
    
    /// <summary>
    /// Request for GetLicenseInformation. The client creates it with the parameterless constructor
    /// and then assigns Body.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetLicenseInformationRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="GetLicenseInformation", Namespace="http://gateway.example/services/2013", Order=0)]
        public GetLicenseInformationRequestBody Body;
        
        public GetLicenseInformationRequest() {
        }
        
        public GetLicenseInformationRequest(GetLicenseInformationRequestBody Body) {
            this.Body = Body;
        }
    }
    
    /// <summary>
    /// Two optional strings. A request with both null serializes as an empty GetLicenseInformation
    /// element.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class GetLicenseInformationRequestBody {
        
        /// <summary>
        /// ticket comes first (Order 0) and product second (Order 1). The same pairing and order
        /// recur in the other per-product request bodies, and each must stay matched to the
        /// server's schema independently.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string ticket;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string product;
        
        public GetLicenseInformationRequestBody() {
        }
        
        /// <summary>
        /// Parameters follow the wire order, ticket then product. Both are strings, so swapping
        /// them compiles and sends each value under the other's element name.
        /// </summary>
        public GetLicenseInformationRequestBody(string ticket, string product) {
            this.ticket = ticket;
            this.product = product;
        }
    }
    
    /// <summary>
    /// Reply for GetLicenseInformation. Its body carries one optional string.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetLicenseInformationResponse {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="GetLicenseInformationResponse", Namespace="http://gateway.example/services/2013", Order=0)]
        public GetLicenseInformationResponseBody Body;
        
        public GetLicenseInformationResponse() {
        }
        
        public GetLicenseInformationResponse(GetLicenseInformationResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class GetLicenseInformationResponseBody {
        
        /// <summary>
        /// Null when the server sends no element. GetLicenseInformation hands the null straight to
        /// its caller.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetLicenseInformationResult;
        
        public GetLicenseInformationResponseBody() {
        }
        
        public GetLicenseInformationResponseBody(string GetLicenseInformationResult) {
            this.GetLicenseInformationResult = GetLicenseInformationResult;
        }
    }
    
    /// <summary>
    /// Request for GetUpdateReadme. Its body is the only request body here with product as its sole
    /// member.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetUpdateReadmeRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="GetUpdateReadme", Namespace="http://gateway.example/services/2013", Order=0)]
        public GetUpdateReadmeRequestBody Body;
        
        public GetUpdateReadmeRequest() {
        }
        
        public GetUpdateReadmeRequest(GetUpdateReadmeRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class GetUpdateReadmeRequestBody {
        
        /// <summary>
        /// The only field in this body, so a null product produces an empty request element with no
        /// children.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string product;
        
        public GetUpdateReadmeRequestBody() {
        }
        
        public GetUpdateReadmeRequestBody(string product) {
            this.product = product;
        }
    }
    
    /// <summary>
    /// Reply for GetUpdateReadme. Like the other string results, its value may arrive as null.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetUpdateReadmeResponse {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="GetUpdateReadmeResponse", Namespace="http://gateway.example/services/2013", Order=0)]
        public GetUpdateReadmeResponseBody Body;
        
        public GetUpdateReadmeResponse() {
        }
        
        public GetUpdateReadmeResponse(GetUpdateReadmeResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class GetUpdateReadmeResponseBody {
        
        /// <summary>
        /// Null when absent, and passed through by GetUpdateReadme unchanged.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetUpdateReadmeResult;
        
        public GetUpdateReadmeResponseBody() {
        }
        
        public GetUpdateReadmeResponseBody(string GetUpdateReadmeResult) {
            this.GetUpdateReadmeResult = GetUpdateReadmeResult;
        }
    }
    
    /// <summary>
    /// Request for GetUpdateReleaseDate. Its body has the same ticket-and-product shape as
    /// GetLicenseInformation's, but it is bound to a different element name, so the two request
    /// types cannot stand in for each other.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetUpdateReleaseDateRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="GetUpdateReleaseDate", Namespace="http://gateway.example/services/2013", Order=0)]
        public GetUpdateReleaseDateRequestBody Body;
        
        public GetUpdateReleaseDateRequest() {
        }
        
        public GetUpdateReleaseDateRequest(GetUpdateReleaseDateRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class GetUpdateReleaseDateRequestBody {
        
        /// <summary>
        /// When ticket is null it is omitted, not sent empty. The server decides what an anonymous
        /// request returns.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string ticket;
        
        /// <summary>
        /// product follows ticket at Order 1 and is omitted when null.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string product;
        
        public GetUpdateReleaseDateRequestBody() {
        }
        
        /// <summary>
        /// Parameter order matches the wire order, ticket then product.
        /// </summary>
        public GetUpdateReleaseDateRequestBody(string ticket, string product) {
            this.ticket = ticket;
            this.product = product;
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetUpdateReleaseDateResponse {
        
        /// <summary>
        /// Carries the DateTime result that GetUpdateReleaseDate unwraps. A missing Body here would
        /// make that method throw.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="GetUpdateReleaseDateResponse", Namespace="http://gateway.example/services/2013", Order=0)]
        public GetUpdateReleaseDateResponseBody Body;
        
        public GetUpdateReleaseDateResponse() {
        }
        
        public GetUpdateReleaseDateResponse(GetUpdateReleaseDateResponseBody Body) {
            this.Body = Body;
        }
    }
    
    /// <summary>
    /// Body for GetGatewayVersion, declared apart from the other GetGatewayVersion types.
    /// Declaration order in C# has no effect on the contract. With no data members, it serializes
    /// as an empty element.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class GetGatewayVersionRequestBody {
        
        public GetGatewayVersionRequestBody() {
        }
    }
    
    /// <summary>
    /// Body of the GetUpdateReleaseDate reply. Its only member is a value type, so it never holds
    /// null.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class GetUpdateReleaseDateResponseBody {
        
        /// <summary>
        /// The serializer reads the DateTime with whatever zone marker the XML carries. A value
        /// ending in Z becomes Utc, a value with an explicit offset is converted to Local, and a
        /// value with neither becomes Unspecified.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public System.DateTime GetUpdateReleaseDateResult;
        
        public GetUpdateReleaseDateResponseBody() {
        }
        
        public GetUpdateReleaseDateResponseBody(System.DateTime GetUpdateReleaseDateResult) {
            this.GetUpdateReleaseDateResult = GetUpdateReleaseDateResult;
        }
    }
    
    /// <summary>
    /// Request for Ping. Its body is always empty.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class PingRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="Ping", Namespace="http://gateway.example/services/2013", Order=0)]
        public PingRequestBody Body;
        
        public PingRequest() {
        }
        
        public PingRequest(PingRequestBody Body) {
            this.Body = Body;
        }
    }
    
    /// <summary>
    /// Has no data members, so it serializes as an empty element whose name and namespace come from
    /// the Body member of PingRequest.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class PingRequestBody {
        
        public PingRequestBody() {
        }
    }
    
    /// <summary>
    /// Reply for Ping. Ping reads Body.PingResult from it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class PingResponse {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="PingResponse", Namespace="http://gateway.example/services/2013", Order=0)]
        public PingResponseBody Body;
        
        public PingResponse() {
        }
        
        public PingResponse(PingResponseBody Body) {
            this.Body = Body;
        }
    }
    
    /// <summary>
    /// One optional string. An absent element leaves PingResult null, and Ping returns that null
    /// unchanged.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class PingResponseBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string PingResult;
        
        public PingResponseBody() {
        }
        
        public PingResponseBody(string PingResult) {
            this.PingResult = PingResult;
        }
    }
    
    /// <summary>
    /// Request for Fault, built the same way as PingRequest.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FaultRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="Fault", Namespace="http://gateway.example/services/2013", Order=0)]
        public FaultRequestBody Body;
        
        public FaultRequest() {
        }
        
        public FaultRequest(FaultRequestBody Body) {
            this.Body = Body;
        }
    }
    
    /// <summary>
    /// Empty body, like PingRequestBody, so the Fault request carries no values.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class FaultRequestBody {
        
        public FaultRequestBody() {
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FaultResponse {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="FaultResponse", Namespace="http://gateway.example/services/2013", Order=0)]
        public FaultResponseBody Body;
        
        public FaultResponse() {
        }
        
        public FaultResponse(FaultResponseBody Body) {
            this.Body = Body;
        }
    }
    
    /// <summary>
    /// FaultResult is an ordinary string read from a normal reply body, and the client does not
    /// treat it as a SOAP fault. A real SOAP fault from the server throws FaultException instead
    /// and never fills this field.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class FaultResponseBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string FaultResult;
        
        public FaultResponseBody() {
        }
        
        public FaultResponseBody(string FaultResult) {
            this.FaultResult = FaultResult;
        }
    }
    
    /// <summary>
    /// Request for TrackUninstall. Its body carries two optional strings.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TrackUninstallRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="TrackUninstall", Namespace="http://gateway.example/services/2013", Order=0)]
        public TrackUninstallRequestBody Body;
        
        public TrackUninstallRequest() {
        }
        
        public TrackUninstallRequest(TrackUninstallRequestBody Body) {
            this.Body = Body;
        }
    }
    
    /// <summary>
    /// Members in wire order user, message. Each is omitted when null.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class TrackUninstallRequestBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string user;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string message;
        
        public TrackUninstallRequestBody() {
        }
        
        /// <summary>
        /// Parameters follow the wire order, user then message. Both are strings, so swapped
        /// arguments compile without complaint.
        /// </summary>
        public TrackUninstallRequestBody(string user, string message) {
            this.user = user;
            this.message = message;
        }
    }
    
    /// <summary>
    /// Reply for TrackUninstall. The client reads nothing from it and drops the object.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TrackUninstallResponse {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="TrackUninstallResponse", Namespace="http://gateway.example/services/2013", Order=0)]
        public TrackUninstallResponseBody Body;
        
        public TrackUninstallResponse() {
        }
        
        public TrackUninstallResponse(TrackUninstallResponseBody Body) {
            this.Body = Body;
        }
    }
    
    /// <summary>
    /// Has no members. Children the server puts in the reply element are skipped, because the class
    /// does not implement IExtensibleDataObject to keep them.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class TrackUninstallResponseBody {
        
        public TrackUninstallResponseBody() {
        }
    }
    
    /// <summary>
    /// Request for TrackUpdate. Its body carries a single optional string.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TrackUpdateRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="TrackUpdate", Namespace="http://gateway.example/services/2013", Order=0)]
        public TrackUpdateRequestBody Body;
        
        public TrackUpdateRequest() {
        }
        
        public TrackUpdateRequest(TrackUpdateRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class TrackUpdateRequestBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string productIdentity;
        
        public TrackUpdateRequestBody() {
        }
        
        public TrackUpdateRequestBody(string productIdentity) {
            this.productIdentity = productIdentity;
        }
    }
    
    /// <summary>
    /// Reply for TrackUpdate, which the client drops after the call returns.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TrackUpdateResponse {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="TrackUpdateResponse", Namespace="http://gateway.example/services/2013", Order=0)]
        public TrackUpdateResponseBody Body;
        
        public TrackUpdateResponse() {
        }
        
        public TrackUpdateResponse(TrackUpdateResponseBody Body) {
            this.Body = Body;
        }
    }
    
    /// <summary>
    /// Empty, like TrackUninstallResponseBody. The reply must still deserialize, so a reply whose
    /// body element does not match makes TrackUpdate throw even though nothing is read from it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class TrackUpdateResponseBody {
        
        public TrackUpdateResponseBody() {
        }
    }
    
    /// <summary>
    /// One request type serves both ReportError overloads. Body is the only part of the message.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ReportErrorRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="ReportError", Namespace="http://gateway.example/services/2013", Order=0)]
        public ReportErrorRequestBody Body;
        
        public ReportErrorRequest() {
        }
        
        public ReportErrorRequest(ReportErrorRequestBody Body) {
            this.Body = Body;
        }
    }
    
    /// <summary>
    /// Holds the fields of both ReportError overloads, nine in all. The wire order is ticket,
    /// subject, message, attachment, userMessage, report, screenshot, hasScreenShot, email. Each
    /// overload leaves the fields it does not take at their defaults.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class ReportErrorRequestBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string ticket;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string subject;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string message;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string attachment;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string userMessage;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string report;
        
        /// <summary>
        /// A byte[] is written as base64 text inside its element, so the XML grows by about a
        /// third: 300,000 raw bytes become 400,000 characters. A null array is omitted, while an
        /// empty array still produces an empty element.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public byte[] screenshot;
        
        /// <summary>
        /// This member has no EmitDefaultValue=false and is a bool, so it is always written, false
        /// included. It is the only member of this body that always appears.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=7)]
        public bool hasScreenShot;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string email;
        
        public ReportErrorRequestBody() {
        }
        
        /// <summary>
        /// Parameters follow the wire order. The first six are all strings, so a swapped argument
        /// compiles and lands in the wrong element.
        /// </summary>
        public ReportErrorRequestBody(string ticket, string subject, string message, string attachment, string userMessage, string report, byte[] screenshot, bool hasScreenShot, string email) {
            this.ticket = ticket;
            this.subject = subject;
            this.message = message;
            this.attachment = attachment;
            this.userMessage = userMessage;
            this.report = report;
            this.screenshot = screenshot;
            this.hasScreenShot = hasScreenShot;
            this.email = email;
        }
    }
    
    /// <summary>
    /// Reply for ReportError. Both overloads read the same single result from it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ReportErrorResponse {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="ReportErrorResponse", Namespace="http://gateway.example/services/2013", Order=0)]
        public ReportErrorResponseBody Body;
        
        public ReportErrorResponse() {
        }
        
        public ReportErrorResponse(ReportErrorResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class ReportErrorResponseBody {
        
        /// <summary>
        /// Optional result string returned by both ReportError overloads. It is null when the reply
        /// omits it.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string ReportErrorResult;
        
        public ReportErrorResponseBody() {
        }
        
        public ReportErrorResponseBody(string ReportErrorResult) {
            this.ReportErrorResult = ReportErrorResult;
        }
    }
    
    /// <summary>
    /// Request for SaveFeedback. One type serves both overloads.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SaveFeedbackRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="SaveFeedback", Namespace="http://gateway.example/services/2013", Order=0)]
        public SaveFeedbackRequestBody Body;
        
        public SaveFeedbackRequest() {
        }
        
        public SaveFeedbackRequest(SaveFeedbackRequestBody Body) {
            this.Body = Body;
        }
    }
    
    /// <summary>
    /// Six members in wire order: ticket, message, screenshot, hasScreenShot, email,
    /// positiveFeedback. The three-argument overload sets only the first three.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class SaveFeedbackRequestBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string ticket;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string message;
        
        /// <summary>
        /// Omitted when null, while an empty array still writes an element. As base64, a 3,000-byte
        /// image becomes 4,000 characters.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public byte[] screenshot;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public bool hasScreenShot;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string email;
        
        /// <summary>
        /// Like hasScreenShot, positiveFeedback is always written, so a false sent because the
        /// field was never set looks the same as a deliberate false.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public bool positiveFeedback;
        
        public SaveFeedbackRequestBody() {
        }
        
        /// <summary>
        /// Parameters follow the wire order. The bools at positions 3 and 5 are the only members
        /// that are always sent.
        /// </summary>
        public SaveFeedbackRequestBody(string ticket, string message, byte[] screenshot, bool hasScreenShot, string email, bool positiveFeedback) {
            this.ticket = ticket;
            this.message = message;
            this.screenshot = screenshot;
            this.hasScreenShot = hasScreenShot;
            this.email = email;
            this.positiveFeedback = positiveFeedback;
        }
    }
    
    /// <summary>
    /// Reply for SaveFeedback. Both overloads read its single string.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SaveFeedbackResponse {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="SaveFeedbackResponse", Namespace="http://gateway.example/services/2013", Order=0)]
        public SaveFeedbackResponseBody Body;
        
        public SaveFeedbackResponse() {
        }
        
        public SaveFeedbackResponse(SaveFeedbackResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class SaveFeedbackResponseBody {
        
        /// <summary>
        /// Optional result; null when the reply omits it.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string SaveFeedbackResult;
        
        public SaveFeedbackResponseBody() {
        }
        
        public SaveFeedbackResponseBody(string SaveFeedbackResult) {
            this.SaveFeedbackResult = SaveFeedbackResult;
        }
    }
    
    /// <summary>
    /// Request for GetUpdateSize. Its body uses the ticket-then-product layout.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetUpdateSizeRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="GetUpdateSize", Namespace="http://gateway.example/services/2013", Order=0)]
        public GetUpdateSizeRequestBody Body;
        
        public GetUpdateSizeRequest() {
        }
        
        public GetUpdateSizeRequest(GetUpdateSizeRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class GetUpdateSizeRequestBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string ticket;
        
        /// <summary>
        /// product follows ticket at Order 1 and is omitted when null.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string product;
        
        public GetUpdateSizeRequestBody() {
        }
        
        public GetUpdateSizeRequestBody(string ticket, string product) {
            this.ticket = ticket;
            this.product = product;
        }
    }
    
    /// <summary>
    /// Reply for GetUpdateSize. Its body carries an int, not a string.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetUpdateSizeResponse {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="GetUpdateSizeResponse", Namespace="http://gateway.example/services/2013", Order=0)]
        public GetUpdateSizeResponseBody Body;
        
        public GetUpdateSizeResponse() {
        }
        
        public GetUpdateSizeResponse(GetUpdateSizeResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class GetUpdateSizeResponseBody {
        
        /// <summary>
        /// Written as a 32-bit integer. The field can only be 0 or a value the reply supplied;
        /// there is no null state.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int GetUpdateSizeResult;
        
        /// <summary>
        /// The serializer does not run this constructor for received replies. A missing element
        /// therefore leaves the field at the default an uninitialized object has, which is 0.
        /// </summary>
        public GetUpdateSizeResponseBody() {
        }
        
        public GetUpdateSizeResponseBody(int GetUpdateSizeResult) {
            this.GetUpdateSizeResult = GetUpdateSizeResult;
        }
    }
    
    /// <summary>
    /// Request for GetUpdateUri. Its body uses the ticket-then-product layout.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetUpdateUriRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="GetUpdateUri", Namespace="http://gateway.example/services/2013", Order=0)]
        public GetUpdateUriRequestBody Body;
        
        public GetUpdateUriRequest() {
        }
        
        public GetUpdateUriRequest(GetUpdateUriRequestBody Body) {
            this.Body = Body;
        }
    }
    
    /// <summary>
    /// Same two optional strings in the same order as the other ticket-and-product bodies, bound
    /// here to the GetUpdateUri element.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class GetUpdateUriRequestBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string ticket;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string product;
        
        public GetUpdateUriRequestBody() {
        }
        
        public GetUpdateUriRequestBody(string ticket, string product) {
            this.ticket = ticket;
            this.product = product;
        }
    }
    
    /// <summary>
    /// Reply for GetUpdateUri. The client reads one string from it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetUpdateUriResponse {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="GetUpdateUriResponse", Namespace="http://gateway.example/services/2013", Order=0)]
        public GetUpdateUriResponseBody Body;
        
        public GetUpdateUriResponse() {
        }
        
        public GetUpdateUriResponse(GetUpdateUriResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class GetUpdateUriResponseBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetUpdateUriResult;
        
        public GetUpdateUriResponseBody() {
        }
        
        public GetUpdateUriResponseBody(string GetUpdateUriResult) {
            this.GetUpdateUriResult = GetUpdateUriResult;
        }
    }
    
    /// <summary>
    /// Request for HasUpdate. It is the only request body here that mixes two strings and a
    /// DateTime.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class HasUpdateRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="HasUpdate", Namespace="http://gateway.example/services/2013", Order=0)]
        public HasUpdateRequestBody Body;
        
        public HasUpdateRequest() {
        }
        
        public HasUpdateRequest(HasUpdateRequestBody Body) {
            this.Body = Body;
        }
    }
    
    /// <summary>
    /// Three members with the DateTime in the middle, so the wire order is ticket, binaryFileDate,
    /// product. The method's parameter order matches.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class HasUpdateRequestBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string ticket;
        
        /// <summary>
        /// Always written, because it is a value type without EmitDefaultValue=false. A body built
        /// without setting it sends DateTime.MinValue.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public System.DateTime binaryFileDate;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string product;
        
        public HasUpdateRequestBody() {
        }
        
        /// <summary>
        /// Parameters follow the wire order. The DateTime between the two strings prevents ticket
        /// and product from being swapped silently.
        /// </summary>
        public HasUpdateRequestBody(string ticket, System.DateTime binaryFileDate, string product) {
            this.ticket = ticket;
            this.binaryFileDate = binaryFileDate;
            this.product = product;
        }
    }
    
    /// <summary>
    /// Reply for HasUpdate. The client reads one bool from it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class HasUpdateResponse {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="HasUpdateResponse", Namespace="http://gateway.example/services/2013", Order=0)]
        public HasUpdateResponseBody Body;
        
        public HasUpdateResponse() {
        }
        
        public HasUpdateResponse(HasUpdateResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class HasUpdateResponseBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool HasUpdateResult;
        
        public HasUpdateResponseBody() {
        }
        
        public HasUpdateResponseBody(bool HasUpdateResult) {
            this.HasUpdateResult = HasUpdateResult;
        }
    }
    
    /// <summary>
    /// Request for IsKilledRelease. It carries no ticket.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class IsKilledReleaseRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="IsKilledRelease", Namespace="http://gateway.example/services/2013", Order=0)]
        public IsKilledReleaseRequestBody Body;
        
        public IsKilledReleaseRequest() {
        }
        
        public IsKilledReleaseRequest(IsKilledReleaseRequestBody Body) {
            this.Body = Body;
        }
    }
    
    /// <summary>
    /// product comes first here and the timestamp second. HasUpdate has the reverse layout, with
    /// its date before product.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class IsKilledReleaseRequestBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string product;
        
        /// <summary>
        /// Always written. A body built without setting it sends DateTime.MinValue.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public System.DateTime compilationTimeStamp;
        
        public IsKilledReleaseRequestBody() {
        }
        
        /// <summary>
        /// Parameters follow the wire order, product then compilationTimeStamp.
        /// </summary>
        public IsKilledReleaseRequestBody(string product, System.DateTime compilationTimeStamp) {
            this.product = product;
            this.compilationTimeStamp = compilationTimeStamp;
        }
    }
    
    /// <summary>
    /// Reply for IsKilledRelease. The client reads one bool from it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class IsKilledReleaseResponse {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="IsKilledReleaseResponse", Namespace="http://gateway.example/services/2013", Order=0)]
        public IsKilledReleaseResponseBody Body;
        
        public IsKilledReleaseResponse() {
        }
        
        public IsKilledReleaseResponse(IsKilledReleaseResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class IsKilledReleaseResponseBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool IsKilledReleaseResult;
        
        public IsKilledReleaseResponseBody() {
        }
        
        public IsKilledReleaseResponseBody(bool IsKilledReleaseResult) {
            this.IsKilledReleaseResult = IsKilledReleaseResult;
        }
    }
    
    /// <summary>
    /// Request for IsLicenseBlackListed. It is the only request here that sends a Guid.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class IsLicenseBlackListedRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="IsLicenseBlackListed", Namespace="http://gateway.example/services/2013", Order=0)]
        public IsLicenseBlackListedRequestBody Body;
        
        public IsLicenseBlackListedRequest() {
        }
        
        public IsLicenseBlackListedRequest(IsLicenseBlackListedRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class IsLicenseBlackListedRequestBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string ticket;
        
        /// <summary>
        /// The Guid is written in its standard hyphenated text form inside the element, and, as a
        /// value type without EmitDefaultValue=false, it appears in every request.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public System.Guid licenseSerial;
        
        public IsLicenseBlackListedRequestBody() {
        }
        
        /// <summary>
        /// Parameters follow the wire order, ticket then licenseSerial.
        /// </summary>
        public IsLicenseBlackListedRequestBody(string ticket, System.Guid licenseSerial) {
            this.ticket = ticket;
            this.licenseSerial = licenseSerial;
        }
    }
    
    /// <summary>
    /// Reply for IsLicenseBlackListed. The client reads one bool from it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class IsLicenseBlackListedResponse {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="IsLicenseBlackListedResponse", Namespace="http://gateway.example/services/2013", Order=0)]
        public IsLicenseBlackListedResponseBody Body;
        
        public IsLicenseBlackListedResponse() {
        }
        
        public IsLicenseBlackListedResponse(IsLicenseBlackListedResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class IsLicenseBlackListedResponseBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool IsLicenseBlackListedResult;
        
        public IsLicenseBlackListedResponseBody() {
        }
        
        public IsLicenseBlackListedResponseBody(bool IsLicenseBlackListedResult) {
            this.IsLicenseBlackListedResult = IsLicenseBlackListedResult;
        }
    }
    
    /// <summary>
    /// Request for DoCheck. Its body carries two optional strings.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class DoCheckRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="DoCheck", Namespace="http://gateway.example/services/2013", Order=0)]
        public DoCheckRequestBody Body;
        
        public DoCheckRequest() {
        }
        
        public DoCheckRequest(DoCheckRequestBody Body) {
            this.Body = Body;
        }
    }
    
    /// <summary>
    /// Members in wire order ticket, command. Both are omitted when null, so a request with neither
    /// sends an empty DoCheck element.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class DoCheckRequestBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string ticket;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string command;
        
        public DoCheckRequestBody() {
        }
        
        /// <summary>
        /// Parameters follow the wire order. Both are strings, so swapped arguments compile and
        /// send each value under the other's element name.
        /// </summary>
        public DoCheckRequestBody(string ticket, string command) {
            this.ticket = ticket;
            this.command = command;
        }
    }
    
    /// <summary>
    /// Reply for DoCheck. The client reads one string from it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class DoCheckResponse {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="DoCheckResponse", Namespace="http://gateway.example/services/2013", Order=0)]
        public DoCheckResponseBody Body;
        
        public DoCheckResponse() {
        }
        
        public DoCheckResponse(DoCheckResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://gateway.example/services/2013")]
    public class DoCheckResponseBody {
        
        /// <summary>
        /// Optional result. Like the other string results, it is null when the reply omits the
        /// element.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string DoCheckResult;
        
        public DoCheckResponseBody() {
        }
        
        public DoCheckResponseBody(string DoCheckResult) {
            this.DoCheckResult = DoCheckResult;
        }
    }
}
