using System;
using System.Runtime.Serialization;

namespace Ixnerix.Solvorix.Core
{
	/// <summary>
	/// Represents an exception thrown by persistence classes tracking changes on data access layer
	/// </summary>
	[Serializable]
	public class ConcurrencyException : SolvorixException
	{
		/// <summary>
		/// Like every SolvorixException, creating one counts it and may send a report.
		/// </summary>
		public ConcurrencyException()
		{ }

		public ConcurrencyException(string message)
			: base(message)
		{ }

		public ConcurrencyException(string message, Exception inner)
			: base(message, inner)
		{ }

		/// <summary>
		/// Deserialization skips the count and the mail.
		/// </summary>
		protected ConcurrencyException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}
}
