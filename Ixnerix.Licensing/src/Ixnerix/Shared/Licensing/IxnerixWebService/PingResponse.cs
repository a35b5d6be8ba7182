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
	public partial class PingResponse
	{
		[MessageBodyMember(Order = 0, Name = "PingResponse", Namespace = "http://www.licensing-gateway.example/")]
		public PingResponseBody Body;

		public PingResponse(PingResponseBody Body)
		{
			this.Body = Body;
		}
	}
}
