/*
 * Names three ways of scaling bar heights: decibel, square root, or linear.
 */
namespace Ixnerix.Breezer.Controls
{
    public enum BarHeightScalingStyles
    {
        Decibel,
        Sqrt,
        Linear
    }
}
