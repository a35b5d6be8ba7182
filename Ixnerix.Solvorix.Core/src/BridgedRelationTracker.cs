/*
 * Declares an empty internal class with no members or behavior.
 */
namespace Ixnerix.Solvorix.Core
{
    internal class BridgedRelationTracker
    {
    }
}
