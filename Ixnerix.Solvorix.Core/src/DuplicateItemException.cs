/*
 * Marks a duplicate item. Every constructor except the serialization one passes through a
 * SolvorixException constructor, which counts the exception and may send a report.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnerix.Solvorix.Core
{
	[Serializable]
	public class DuplicateItemException 
		: SolvorixException
	{
		public DuplicateItemException()
		{ }

		public DuplicateItemException(string message)
			: base(message)
		{ }

		public DuplicateItemException(string message, Exception inner)
			: base(message, inner)
		{ }

		protected DuplicateItemException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}
}
