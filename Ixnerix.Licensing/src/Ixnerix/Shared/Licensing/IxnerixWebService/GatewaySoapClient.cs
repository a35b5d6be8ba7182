using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;

namespace Ixnerix.Shared.Licensing.IxnerixWebService
{
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[DebuggerStepThrough]
	public partial class GatewaySoapClient : ClientBase<GatewaySoap>, GatewaySoap
	{
		#region Ping
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		PingResponse GatewaySoap.Ping(PingRequest request)
		{
			return base.Channel.Ping(request);
		}

		public string Ping()
		{
			PingRequest inValue = new PingRequest();
			inValue.Body = new PingRequestBody();
			PingResponse retVal = ((GatewaySoap)(this)).Ping(inValue);
			return retVal.Body.PingResult;
		}
		#endregion

		#region Timestamp
		public System.DateTime Timestamp()
		{
			return base.Channel.Timestamp();
		}
		#endregion

		#region ReportError
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		ReportErrorResponse GatewaySoap.ReportError(ReportErrorRequest request)
		{
			return base.Channel.ReportError(request);
		}

		public string ReportError(string subject, string message, string attachment, string userMessage)
		{
			ReportErrorRequest inValue = new ReportErrorRequest();
			inValue.Body = new ReportErrorRequestBody();
			inValue.Body.subject = subject;
			inValue.Body.message = message;
			inValue.Body.attachment = attachment;
			inValue.Body.userMessage = userMessage;
			ReportErrorResponse retVal = ((GatewaySoap)(this)).ReportError(inValue);
			return retVal.Body.ReportErrorResult;
		}
		#endregion

		#region GetUpdateUri
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		GetUpdateUriResponse GatewaySoap.GetUpdateUri(GetUpdateUriRequest request)
		{
			return base.Channel.GetUpdateUri(request);
		}

		public string GetUpdateUri(string product)
		{
			GetUpdateUriRequest inValue = new GetUpdateUriRequest();
			inValue.Body = new GetUpdateUriRequestBody();
			inValue.Body.product = product;
			GetUpdateUriResponse retVal = ((GatewaySoap)(this)).GetUpdateUri(inValue);
			return retVal.Body.GetUpdateUriResult;
		}
		#endregion

		#region HasUpdate
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		HasUpdateResponse GatewaySoap.HasUpdate(HasUpdateRequest request)
		{
			return base.Channel.HasUpdate(request);
		}

		public bool HasUpdate(System.DateTime binaryFileDate, string product)
		{
			HasUpdateRequest inValue = new HasUpdateRequest();
			inValue.Body = new HasUpdateRequestBody();
			inValue.Body.binaryFileDate = binaryFileDate;
			inValue.Body.product = product;
			HasUpdateResponse retVal = ((GatewaySoap)(this)).HasUpdate(inValue);
			return retVal.Body.HasUpdateResult;
		}
		#endregion

		#region GetUpdateReadme
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		GetUpdateReadmeResponse GatewaySoap.GetUpdateReadme(GetUpdateReadmeRequest request)
		{
			return base.Channel.GetUpdateReadme(request);
		}

		public string GetUpdateReadme(string product)
		{
			GetUpdateReadmeRequest inValue = new GetUpdateReadmeRequest();
			inValue.Body = new GetUpdateReadmeRequestBody();
			inValue.Body.product = product;
			GetUpdateReadmeResponse retVal = ((GatewaySoap)(this)).GetUpdateReadme(inValue);
			return retVal.Body.GetUpdateReadmeResult;
		}
		#endregion

		#region DoCheck
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		DoCheckResponse GatewaySoap.DoCheck(DoCheckRequest request)
		{
			return base.Channel.DoCheck(request);
		}

		public string DoCheck(string command)
		{
			DoCheckRequest inValue = new DoCheckRequest();
			inValue.Body = new DoCheckRequestBody();
			inValue.Body.command = command;
			DoCheckResponse retVal = ((GatewaySoap)(this)).DoCheck(inValue);
			return retVal.Body.DoCheckResult;
		}
		#endregion
	}
}
