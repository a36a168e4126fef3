/*
 * Encrypts text with Triple DES in ECB mode under a key hashed from a secret, storing it as Base64
 * in PlayerPrefs, and decrypts such Base64 back to text.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class CryptString
{
	public void Encrypt(string secret, string content, string key)
	{
		var md5 = new MD5CryptoServiceProvider();
		byte[] bytes = Encoding.UTF8.GetBytes(content);
		var des = new TripleDESCryptoServiceProvider();
		// MD5 gives 16 bytes, a key size Triple DES accepts.
		des.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(secret));
		des.Mode = CipherMode.ECB;
		ICryptoTransform encryptor = des.CreateEncryptor();
		// The final block is padded, so the result is a whole number of 8-byte blocks.
		byte[] data = encryptor.TransformFinalBlock(bytes, 0, bytes.Length);
		
		PlayerPrefs.SetString(key, System.Convert.ToBase64String(data, 0, data.Length));
	}
	
	public string Decrypt(string secret, string content)
	{
		var md5 = new MD5CryptoServiceProvider();
		byte[] bytes = System.Convert.FromBase64String(content);
		var des = new TripleDESCryptoServiceProvider();
		des.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(secret));
		des.Mode = CipherMode.ECB;
		
		ICryptoTransform decryptor = des.CreateDecryptor();
		byte[] data = decryptor.TransformFinalBlock(bytes, 0, bytes.Length);
		return Encoding.UTF8.GetString(data);
	}
}

/// <summary>
/// The save file's cipher: hands on to CryptString with the password as its secret.
/// </summary>
public static class StringCipher
{
	public static string Decrypt(string text, string password)
	{
		// Arguments swap order: password becomes the secret, text the content.
		return new CryptString().Decrypt(password, text);
	}
}
