using System;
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
	public partial class HasUpdateRequestBody
	{
		[DataMember(Order = 0)]
		public System.DateTime binaryFileDate;

		[DataMember(Order = 1, EmitDefaultValue = false)]
		public string product;

		public HasUpdateRequestBody(System.DateTime binaryFileDate, string product)
		{
			this.binaryFileDate = binaryFileDate;
			this.product = product;
		}
	}
}
