/*
 * Encrypts UTF-8 text to base64 with AES and decrypts it back, with key and IV both cut from the
 * lowercase SHA-256 hex digest of a token; getKey and getIV supply the strings the two transforms
 * take.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CryptographySSL
{
    /// <summary>
    /// AES-256 (CBC, PKCS7) over base64 text, the encoding of the game server's encrypted fields.
    /// Key and IV both come from the session token.
    /// </summary>
    public class AES
    {
        public string getKey(string token)
        {
            // The hex digest has 64 characters; the first 32 become 32 key bytes in Create, which
            // selects AES-256.
            return Hex(token).Substring(0, 32);
        }

        public string getIV(string token)
        {
            // Characters 32 to 47 give the 16-byte IV, apart from the key's part.
            return Hex(token).Substring(32, 16);
        }

        public string AESEncrypt256(string text, string key, string iv)
        {
            using (Aes aes = Create(key, iv))
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public string AESDecrypt256(string text, string key, string iv)
        {
            using (Aes aes = Create(key, iv))
            {
                byte[] cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        static Aes Create(string key, string iv)
        {
            Aes aes = Aes.Create();
            // Hex text is one byte per character; Aes.Create defaults to CBC with PKCS7 padding.
            aes.Key = Encoding.UTF8.GetBytes(key);
            aes.IV = Encoding.UTF8.GetBytes(iv);
            return aes;
        }

        static string Hex(string token)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(token ?? ""))).ToLowerInvariant();
        }
    }
}
