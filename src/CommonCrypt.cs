using System;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// AES-256-CBC with a string key: the key is SHA-256 of the key's UTF-8, the IV the first 16 bytes
/// of MD5 of it, so one text under one key always gives the same base64 (saved passwords are
/// compared encrypted).
/// </summary>
public static class CommonCrypt
{
	// The rhythm game's score is kept only in this form in memory.
	const string scoreKey = "rhythmScore";

	static Aes createAes(string key) {
		Aes aes = Aes.Create();
		byte[] keyBytes = Encoding.UTF8.GetBytes(key);
		aes.Key = SHA256.HashData(keyBytes);
		aes.IV = MD5.HashData(keyBytes);
		return aes;
	}

	public static string EncryptString_Aes(string plainText, string key) {
		using(Aes aes = createAes(key)) {
			byte[] data = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
			return Convert.ToBase64String(aes.EncryptCbc(data, aes.IV));
		}
	}

	public static string DecryptString_Aes(string cipherText, string key) {
		using(Aes aes = createAes(key)) {
			return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipherText), aes.IV));
		}
	}

	public static string Encrypt_score(int score) {
		return EncryptString_Aes(score.ToString(), scoreKey);
	}

	// No score set yet reads as 0.
	public static int Decrypt_score(string encrypted) {
		if(string.IsNullOrEmpty(encrypted)) return 0;
		return int.Parse(DecryptString_Aes(encrypted, scoreKey));
	}
}
