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
		Beta,
		/// <summary>
		/// No license identity: the trial is over and no license file validates
		/// </summary>
		IdentityMissing,
		/// <summary>
		/// The stored license file does not validate
		/// </summary>
		IdentityInvalid,
		/// <summary>
		/// This release is past its kill date
		/// </summary>
		SoftwareHasExpired,
		/// <summary>
		/// Product is licensed as a free edition
		/// </summary>
		Free
	}
}
