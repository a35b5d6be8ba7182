namespace Ixnerix.Solvorix.Core.Sql
{
	/// <summary>
	/// Interface for Fragments.
	/// </summary>
	public interface IFragment
	{
		/// <summary>
		/// Gets the fragment's text.
		/// </summary>
		string Text { get; }
	}
}
