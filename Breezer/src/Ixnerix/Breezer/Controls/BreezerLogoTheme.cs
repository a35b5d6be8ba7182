/*
 * Picks between a light and a dark variant of the logo.
 */
namespace Ixnerix.Breezer.Controls
{
    public enum BreezerLogoTheme
    {
        Light,
        Dark
    }
}
