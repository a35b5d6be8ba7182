/*
 * Holds two string constants and exposes the first through a read-only instance property.
 */
namespace Ixnerix.Shared.Licensing.WhyYouDoNot
{
    public sealed class FuckYou
    {
        private const string masterKey = "MASTER_KEY_PLACEHOLDER";
        private const string fuck = "Reverse engineering is a bad, bad practice.";
        public string MasterKey { get { return masterKey; } }
    }
}
