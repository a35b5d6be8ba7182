/// <summary>
/// Access to the program's hidden strings. Decoding them is not part of this build:
/// DecodeFromBase64 returns its argument as it is.
/// </summary>
public static class StringHelper
{
    public static string DecodeFromBase64(string value)
    {
        return value;
    }
}
