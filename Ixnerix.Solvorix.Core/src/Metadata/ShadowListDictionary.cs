using System.Collections.Generic;

using Ixnerix.Solvorix.Core.Metadata.Serialization;

namespace Ixnerix.Solvorix.Core.Metadata
{
	/// <summary>
	/// A dictionary to store information about business entities solvorix stands for.
	/// </summary>
	public class ShadowListDictionary : Dictionary<string, Shadow>
	{
		/// <summary>
		/// Gets the shadow linked to the T type
		/// </summary>
		/// <typeparam name="T">A shadow type</typeparam>
		/// <returns></returns>
		public Shadow Get<T>()
			where T : Shadow
		{
			// The key is T's simple name, without a namespace. The Dictionary indexer throws
			// KeyNotFoundException when no shadow was stored under it.
			string key = typeof(T).Name;

			return this[key];
		}
	}
}
