using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Ixnerix.Shared.Licensing.IxnerixWebService
{
	[MessageContract(IsWrapped = false)]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[DebuggerStepThrough]
	public partial class DoCheckRequest
	{
		[MessageBodyMember(Order = 0, Name = "DoCheck", Namespace = "http://www.licensing-gateway.example/")]
		public DoCheckRequestBody Body;

		public DoCheckRequest(DoCheckRequestBody Body)
		{
			this.Body = Body;
		}
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[DebuggerStepThrough]
	[DataContract(Namespace = "http://www.licensing-gateway.example/")]
	public partial class DoCheckRequestBody
	{
		[DataMember(Order = 0, EmitDefaultValue = false)]
		public string command;

		public DoCheckRequestBody(string command)
		{
			this.command = command;
		}
	}
}
