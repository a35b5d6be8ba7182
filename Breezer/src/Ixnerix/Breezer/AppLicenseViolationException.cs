namespace Ixnerix.Breezer
{
    /// <summary>
    /// Thrown when an action goes beyond what the licensed edition allows.
    /// </summary>
    public class AppLicenseViolationException : AppException
    {
        public AppLicenseViolationException(string message) : base(message)
        {
        }
    }
}
