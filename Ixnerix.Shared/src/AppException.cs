using System;

// In the namespace the program's services and windows see without a using of their own.
namespace Ixnerix.Breezer
{
    /// <summary>
    /// An error of the program's own logic, as opposed to one of the framework.
    /// </summary>
    [Serializable]
    public class AppException : Exception
    {
        public AppException()
        {
        }

        public AppException(string message)
            : base(message)
        {
        }
    }
}
