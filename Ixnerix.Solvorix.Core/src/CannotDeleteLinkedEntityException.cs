using System;
using System.Runtime.Serialization;

namespace Ixnerix.Solvorix.Core
{
	/// <summary>
	/// Represents the exception to be thrown when the referential integrity of persisted data is about to be compromised upon
	/// 'deletion' of the object involved.
	/// </summary>
	[Serializable]
	public class CannotDeleteLinkedEntityException : SolvorixException
	{
		/// <summary>
		/// Every constructor except the deserialization one runs the base signalling.
		/// </summary>
		public CannotDeleteLinkedEntityException()
		{ }

		public CannotDeleteLinkedEntityException(string message)
			: base(message)
		{ }

		public CannotDeleteLinkedEntityException(string message, Exception inner)
			: base(message, inner)
		{ }

		/// <summary>
		/// Creates an instance of this exception in the context of the entity against which the delete operations was called
		/// </summary>
		public CannotDeleteLinkedEntityException(string message, Entity entity)
			: base(message)
		{
			// Entity has a protected setter, so only constructors like this one can supply it. It
			// is listed under Custom properties in the report.
			this.Entity = entity;
		}

		/// <summary>
		/// Skips signalling, so a deserialized copy is neither counted nor mailed.
		/// </summary>
		protected CannotDeleteLinkedEntityException(SerializationInfo info, StreamingContext context )
			:base(info, context)
		{ 
		}
	}
}
