using System;
using System.Runtime.Serialization;

namespace Ixnerix.Solvorix.Core
{
	/// <summary>
	/// Represents an Solvorix exception used to notify an inconsistent denomralized entity can not be persisted.
	/// </summary>
	[Serializable]
	public class CanNotSaveInconsistentEntityException : SolvorixException
	{
		public CanNotSaveInconsistentEntityException()
		{ }

		public CanNotSaveInconsistentEntityException(string message)
			: base(message)
		{ }

		public CanNotSaveInconsistentEntityException(string message, Exception inner)
			: base(message, inner)
		{ }

		/// <summary>
		/// Carries the entity that could not be saved. It is listed under Custom properties in the
		/// report.
		/// </summary>
		public CanNotSaveInconsistentEntityException(string message, Entity entity)
			: base(message)
		{
			this.Entity = entity;
		}

		/// <summary>
		/// Skips signalling when deserialized.
		/// </summary>
		protected CanNotSaveInconsistentEntityException(SerializationInfo info, StreamingContext context) 
			: base(info, context)
		{ }
	}
}
