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
	public partial class DoCheckResponse
	{
		[MessageBodyMember(Order = 0, Name = "DoCheckResponse", Namespace = "http://www.licensing-gateway.example/")]
		public DoCheckResponseBody Body;

		public DoCheckResponse(DoCheckResponseBody Body)
		{
			this.Body = Body;
		}
	}
}
