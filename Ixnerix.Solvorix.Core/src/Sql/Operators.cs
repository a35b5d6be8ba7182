namespace Ixnerix.Solvorix.Core.Sql
{
	/// <summary>
	/// SQL comparison operators
	/// </summary>
	public enum Operators
	{
		/// <summary>
		/// =
		/// </summary>
		Equal = 0, //=

		/// <summary>
		/// &lt;&gt;
		/// </summary>
		NotEqual = 1, //<>

		/// <summary>
		/// ~= (TSQL-specific)
		/// </summary>
		ExpressionNotEqual = 2, //~=

		/// <summary>
		/// &gt;
		/// </summary>
		GreaterThan = 3, //>

		/// <summary>
		/// &gt;=
		/// </summary>
		GreatherOrEqual = 4, //>=

		/// <summary>
		/// !&gt; (TSQL-specific)
		/// </summary>
		NotGreatherThanExpression = 5, //!>

		/// <summary>
		/// &lt;
		/// </summary>
		LessThan = 6, //<
	}
}
