/*
 * Encrypts strings to Base64 and decrypts them back with a key derived from a pass phrase. Both
 * methods derive a 32-byte key with PasswordDeriveBytes and no salt, and both use the same
 * constant initialization vector in CBC mode. A given pass phrase and text therefore always
 * produce the same ciphertext. Text can only be decrypted with the pass phrase used to encrypt it.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace tactical.persistentstorage{
public class EncryptionHelpers  {

		/// <summary>
		/// Encodes to 16 UTF-8 bytes, which matches the 128-bit block size RijndaelManaged uses by
		/// default; both methods must use the same value or decryption fails.
		/// </summary>
		const string initVector="INIT_VECTOR_0016";
		/// <summary>
		/// Key size in bits, so both methods ask PasswordDeriveBytes for 256 / 8 = 32 key bytes.
		/// </summary>
		const int keysize = 256;
		/// <summary>
		/// With the default PKCS7 padding the ciphertext is always a whole number of 16-byte
		/// blocks: 5 bytes of text give 16 bytes, or 24 Base64 characters, and 16 bytes of text
		/// give 32.
		/// </summary>
		public static string EncryptString(string plainText,string passPhrase)
		{
			
			byte[] initVectorBytes = Encoding.UTF8.GetBytes(initVector);
			byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
			
			PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, null);
			byte[] keyBytes = password.GetBytes(keysize/8);
			RijndaelManaged symmetricKey = new RijndaelManaged();
			symmetricKey.Mode = CipherMode.CBC;
			
			ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes,initVectorBytes);
			
			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream,encryptor,CryptoStreamMode.Write);
			cryptoStream.Write(plainTextBytes, 0,plainTextBytes.Length);
			// FlushFinalBlock writes the padded last block, so it must come before ToArray or the
			// final block would not be in the result.
			cryptoStream.FlushFinalBlock();
			byte[] cipherTextBytes = memoryStream.ToArray();
			memoryStream.Close();
			cryptoStream.Close();
			
			return Convert.ToBase64String(cipherTextBytes);
		}
		
		/// <summary>
		/// Decrypts a string encrypted with EncryptString.
		/// </summary>
		/// <param name="cipherText">Encrypted Text</param>
		/// <param name="passPhrase">Password</param>
		/// <returns></returns>
		public static string DecryptString(string cipherText,string passPhrase)
		{		
			// Any exception, such as bad Base64, a null argument or a padding error from a wrong
			// pass phrase, becomes an empty string, so callers cannot tell a failure from an
			// encrypted empty string.
			try
			{
				byte[] initVectorBytes = Encoding.UTF8.GetBytes(initVector);
				byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
				
				PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, null);
				byte[] keyBytes = password.GetBytes(keysize/8);
				RijndaelManaged symmetricKey = new RijndaelManaged();
				symmetricKey.Mode = CipherMode.CBC;
				
				ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes,initVectorBytes);
				
				MemoryStream memoryStream = new MemoryStream(cipherTextBytes);
				CryptoStream cryptoStream = new CryptoStream(memoryStream,decryptor,CryptoStreamMode.Read);
				
				// Decrypted data is never longer than the ciphertext, so this buffer always
				// suffices; the loop reads until Read returns 0, and the running count trims the
				// unused tail.
				byte[] plainTextBytes = new byte[cipherTextBytes.Length];
				
				int decryptedByteCount = 0, readCount;
				while ((readCount = cryptoStream.Read(plainTextBytes, decryptedByteCount, plainTextBytes.Length - decryptedByteCount)) > 0) decryptedByteCount += readCount;
				memoryStream.Close();
				cryptoStream.Close();
				return Encoding.UTF8.GetString(plainTextBytes,0,decryptedByteCount);
			}
			catch (System.Exception)
			{
				return string.Empty;
			}
		}
		
		
	}
}
