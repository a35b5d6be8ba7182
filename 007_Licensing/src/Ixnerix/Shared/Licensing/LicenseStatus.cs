namespace Ixnerix.Shared.Licensing
{
	/// <summary>
	/// Provides an object to track the current product status as it pertains to licensing
	/// </summary>
	public enum LicenseStatus
	{
		/// <summary>
		/// Product is in trial mode
		/// </summary>
		Trial,
		/// <summary>
		/// Product is activated
		/// </summary>
		Full,
		/// <summary>
		/// Product trial period has expired
		/// </summary>
		Expired,
		/// <summary>
		/// Product status cannot be determined
		/// </summary>
		Unknown,
		/// <summary>
		/// Product licenecce has expired
		/// </summary>
		BetaPeriodEnded,
		/// <summary>
		/// Product is in beta mode
		/// </summary>
		Beta
	}
}
