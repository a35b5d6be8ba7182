using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Ixnerix.Shared.Licensing.IxnerixWebService
{
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[DebuggerStepThrough]
	[DataContract(Namespace = "http://www.licensing-gateway.example/")]
	public partial class GetUpdateUriRequestBody
	{
		[DataMember(Order = 0, EmitDefaultValue = false)]
		public string product;

		public GetUpdateUriRequestBody(string product)
		{
			this.product = product;
		}
	}
}
