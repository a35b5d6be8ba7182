using System.Globalization;

namespace App
{
    /// <summary>
    /// The program's table of hidden strings, looked up by key. The table's texts are not part of
    /// this source: each key gives a name made from the key alone, and the
    /// same key always gives the same name.
    /// </summary>
    public static class StringTable
    {
        public static string dz(int key)
        {
            return "dz" + key.ToString(CultureInfo.InvariantCulture).Replace('-', 'n');
        }
    }
}
