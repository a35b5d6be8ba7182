using System;

namespace Ixnerix.Solvorix.Core
{
	/// <summary>
	/// Options when filling entity collections.
	/// </summary>
	[Flags()]
	public enum FillOptions : short
	{
		/// <summary>
		/// No options. Entities will be discarded in case of change to the list.
		/// </summary>
		None = 0,
		/// <summary>
		/// Deletes the content of the list before filling it.
		/// </summary>
		ClearBeforeFill = 1,
		/// <summary>
		/// Appends onto the list, even in case of change operations to the list, entities are retained into the list.
		/// </summary>
		Append = 2,
		/// <summary>
		/// Refreshes values in existent entities instead of instantiate new ones.
		/// </summary>
		Refresh = 4
	}
}
