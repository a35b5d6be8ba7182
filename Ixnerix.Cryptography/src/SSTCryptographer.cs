// ReSharper disable UnusedMember.Global
using System;
using System.Security.Cryptography;

using System.Resources;

public class SSTCryptographer
{
    /// <summary>
    /// Stays null until Key is set, and the one-argument overloads then fail inside GetBytes.
    /// </summary>
    private static string key;

    public static string Key
    {
        set { key = value; }
    }

    #region "Enctypt/Decrypt Strings"

    /// <summary>
    /// Encrypts the given string using the default key
    /// </summary>
    /// <param name="clearText">The string to encrypt</param>
    /// <returns>An encrypted string</returns>
    public static string Encrypt(string clearText)
    {
        try
        {
            // The two-argument overload has already wrapped any failure, so the message carries
            // the prefix twice.
            return Encrypt(clearText, key);
        }
        catch (Exception e)
        {
            throw new ApplicationException("Encryption Error: " + e.Message, e);
        }
    }

    /// <summary>
    /// Decrypts the given string using the default key
    /// </summary>
    /// <param name="strEncrypted">The string to decrypt</param>
    /// <returns>The string that was decrypted</returns>
    public static string Decrypt(string strEncrypted)
    {
        try
        {
            return Decrypt(strEncrypted, key);
        }
        catch (Exception ex)
        {
            throw new ApplicationException("Decryption Error: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Encrypts the given string using the given key
    /// </summary>
    /// <param name="clearText">The string to encrypt</param>
    /// <param name="pass">Password from which the TripleDES key is derived</param>
    /// <returns>An encrypted string</returns>
    public static string Encrypt(string clearText, string pass)
    {
        try
        {
            // Encryption Code
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            string strKey = pass;
            // MD5 yields 16 bytes, which TripleDES takes as a 128-bit two-part key. The same
            // password always gives the same key, and characters outside ASCII become '?' before
            // hashing.
            byte[] key = md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(strKey));
            md5 = null;
            des.Key = key;
            // ECB uses no IV, so the password alone is enough to decrypt. The default padding
            // rounds output up to whole 8-byte blocks, e.g. 5 bytes of text give 8 cipher bytes
            // and 12 Base64 characters.
            des.Mode = CipherMode.ECB;

            // Buffer holding the clear text
            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(clearText);

            // Encrypt the text and return it as Base64
            return (Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(buffer, 0, buffer.Length)));
        }
        catch (Exception e)
        {
            throw new ApplicationException("Encryption Error: " + e.Message, e);
        }
    }

    /// <summary>
    /// Decrypts the given string using the given key
    /// </summary>
    /// <param name="strEncrypted">The string to decrypt</param>
    /// <param name="strKey">The key to decrypt the string</param>
    /// <returns>The string that was decrypted</returns>
    public static string Decrypt(string strEncrypted, string strKey)
    {
        try
        {
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            string key = strKey;
            // The key must be derived exactly as Encrypt does it. Otherwise the padding in the
            // last block usually fails to check and TransformFinalBlock throws.
            byte[] bkey = md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(key));
            md5 = null;
            des.Key = bkey;
            des.Mode = CipherMode.ECB;

            // Buffer to decrypt the cypher text
            byte[] buffer = Convert.FromBase64String(strEncrypted);

            // Decrypt the message
            string strDecrypted = (System.Text.Encoding.ASCII.GetString(des.CreateDecryptor().TransformFinalBlock(buffer, 0, buffer.Length)));
            des = null;
            return strDecrypted;
        }

        catch (Exception e)
        {
            throw new ApplicationException("Decryption Error: " + e.Message, e);
        }
    }
    #endregion
    /// <summary>
    /// Creates a MD5 hash of a string
    /// </summary>
    /// <param name="input">Sting to hash</param>
    /// <returns>MD5 hash string</returns>
    public static string CalculateMD5Hash(string input)
    {
        // step 1, calculate MD5 hash from input
        System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
        byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
        byte[] hash = md5.ComputeHash(inputBytes);

        // step 2, convert byte array to hex string
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            // "X2" keeps leading zeros, e.g. 0x0A gives "0A", so the result is always 32 uppercase
            // hex digits.
            sb.Append(hash[i].ToString("X2"));
        }
        return sb.ToString();
    }
}
