using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// PlayerPrefs strings stored encrypted: the key is saved under its SHA-256 hash and the value as
/// base64 of a random IV followed by the AES-CBC ciphertext. A missing or unreadable value reads
/// as an empty string, like PlayerPrefs.GetString.
/// </summary>
public static class EncryptedPlayerPrefs
{
	private static readonly byte[] _key = SHA256.HashData(Encoding.UTF8.GetBytes("EncryptedPlayerPrefs.v1"));

	private static string HashKey(string key)
	{
		return "e_" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key)));
	}

	public static void SetString(string key, string value)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = _key;
			aes.GenerateIV();
			byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value ?? string.Empty), aes.IV);
			byte[] data = new byte[aes.IV.Length + cipher.Length];
			Buffer.BlockCopy(aes.IV, 0, data, 0, aes.IV.Length);
			Buffer.BlockCopy(cipher, 0, data, aes.IV.Length, cipher.Length);
			PlayerPrefs.SetString(HashKey(key), Convert.ToBase64String(data));
		}
	}

	public static string GetString(string key)
	{
		string stored = PlayerPrefs.GetString(HashKey(key), string.Empty);
		if (string.IsNullOrEmpty(stored))
		{
			return string.Empty;
		}
		try
		{
			byte[] data = Convert.FromBase64String(stored);
			using (Aes aes = Aes.Create())
			{
				aes.Key = _key;
				byte[] iv = new byte[16];
				Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
				return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(data, iv.Length, data.Length - iv.Length), iv));
			}
		}
		catch (Exception)
		{
			return string.Empty;
		}
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(HashKey(key));
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}
}
