using System.Security.Cryptography;
using Ixnerix.Shared.Licensing;

/// <summary>
/// Encapsulation class for the cryptography routines
/// </summary>
public sealed class SSTCryptographer
{
	private static string _key;

	/// <summary>
	/// Encrypts the given text
	/// </summary>
	/// <returns>string (encrypted result)</returns>
	/// <param name="clearText">string (text to encrypt)</param>
    public static string Encrypt(string clearText)
    {
		// The cast requires the invoked member to return a string or null. Any other type throws
		// InvalidCastException.
		return (string)ReflectionHelper.GetInstance().Invoke(ReflectionHelper.GetTarget(), "W]ag$A7]@c", new object[] { clearText });
    }

    public static string Decrypt(string strEncrypted)
    {
		return (string)ReflectionHelper.GetInstance().Invoke(ReflectionHelper.GetTarget(), @"2.C$)A7]@c", new object[] { strEncrypted });
    }

    /// <summary>
    /// The pass phrase is forwarded together with the text, in the same argument order.
    /// </summary>
    public static string Encrypt(string clearText, string pass)
    {
		return (string)ReflectionHelper.GetInstance().Invoke(ReflectionHelper.GetTarget(), ".Xki:A7]@c", new object[] { clearText, pass });
    }

    public static string Decrypt(string strEncrypted, string strKey)
    {
		return (string)ReflectionHelper.GetInstance().Invoke(ReflectionHelper.GetTarget(), "X[?Q-A7]@c", new object[] { strEncrypted, strKey });
    }

	/// <summary>
	/// Sets a new _key for the class
	/// </summary>
	public static string Key { set { SSTCryptographer._key = value; } }

}
