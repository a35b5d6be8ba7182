using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;

namespace Ixnerix.Shared.Licensing.IxnerixWebService
{
	[MessageContract(IsWrapped = false)]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[DebuggerStepThrough]
	public partial class GetUpdateReadmeResponse
	{
		[MessageBodyMember(Order = 0, Name = "GetUpdateReadmeResponse", Namespace = "http://www.licensing-gateway.example/")]
		public GetUpdateReadmeResponseBody Body;

		public GetUpdateReadmeResponse(GetUpdateReadmeResponseBody Body)
		{
			this.Body = Body;
		}
	}
}
