/*
 * Marks a failure while serializing or deserializing objects, and builds on SolvorixException like
 * the other exceptions.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnerix.Solvorix.Core
{
	/// <summary>
	/// Represents an exception occurred during serialization\deserialization of Solvorix objects.
	/// </summary>
	[Serializable]
	public class SolvorixSerializationException
		: SolvorixException
	{
		public SolvorixSerializationException()
		{ }

		public SolvorixSerializationException(string message)
			: base(message)
		{ }

		public SolvorixSerializationException(string message, Exception inner)
			: base(message, inner)
		{ }

		/// <summary>
		/// Rebuilds the exception from serialized data. Unlike the other constructors, it neither
		/// counts the exception nor sends a report.
		/// </summary>
		protected SolvorixSerializationException(SerializationInfo info, StreamingContext context ) 
			: base(info, context)
		{
		}
	}
}
